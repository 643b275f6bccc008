// Stand-in for the Unity engine (UnityEngine): rigidbodies, box and sphere colliders, raycasts, trigger and collision
// messages and the camera projection, written from how the game calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public Vector3 velocity, angularVelocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Unity collects forces and applies them at the next physics step. This stub changes
        /// velocity at once, so velocity read straight after AddForce or AddTorque already includes
        /// the change.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += change(force, mode); }
        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(rotation * force, mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += change(torque, mode); }
        public void AddRelativeTorque(Vector3 torque) { AddRelativeTorque(torque, ForceMode.Force); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(rotation * torque, mode); }
        /// <summary>
        /// Unity carries out MovePosition and MoveRotation during the next physics step. This stub
        /// sets the transform at once and does not interpolate.
        /// </summary>
        public void MovePosition(Vector3 p) { position = p; }
        public void MoveRotation(Quaternion r) { rotation = r; }

        private Vector3 change(Vector3 v, ForceMode mode)
        {
            if (isKinematic) return Vector3.zero;
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }

        internal Vector3 freeze(Vector3 v, int shift)
        {
            int c = (int)constraints >> shift;
            if ((c & 1) != 0) v.x = 0;
            if ((c & 2) != 0) v.y = 0;
            if ((c & 4) != 0) v.z = 0;
            return v;
        }

        internal void integrate(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity = freeze(velocity * (1f / (1f + drag * dt)), 1);
            angularVelocity = freeze(angularVelocity * (1f / (1f + angularDrag * dt)), 4);
            if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f;
            position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) rotation = (Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * rotation).normalized;
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && blo.x <= hi.x && lo.y <= bhi.y && blo.y <= hi.y && lo.z <= bhi.z && blo.z <= hi.z;
        }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;

        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

        public Transform transform
        {
            get { return collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform; }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        internal Collision(Collider self, Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
            ContactPoint contact = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
            // Unity can report several contact points for one collision. This stub always gives
            // exactly one, placed at the middle of the overlap of the two bounds boxes.
            contacts = new[] { contact };
        }

        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        public abstract Bounds bounds { get; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal abstract bool cast(Ray ray, out float distance, out Vector3 normal);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 n;
            if (!enabled || !gameObject.activeInHierarchy || !cast(ray, out d, out n) || d > maxDistance) return false;
            hitInfo.point = ray.GetPoint(d);
            hitInfo.normal = n;
            hitInfo.distance = d;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Unity's Collider.bounds is the world box that encloses the rotated collider. Here the
        /// size is only scaled and the transform's rotation is ignored, so a rotated box gets the
        /// same bounds as an unrotated one. Since cast below tests the ray against these bounds,
        /// raycasts also treat every box as axis-aligned.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool cast(Ray ray, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = Physics.at(ray.origin, i), d = Physics.at(ray.direction, i);
                float lo = Physics.at(b.min, i), hi = Physics.at(b.max, i);
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > enter) { enter = t1; normal = Physics.axis(i, d > 0 ? -1f : 1f); }
                exit = Math.Min(exit, t2);
            }
            if (enter < 0 || enter > exit) return false;
            distance = enter;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        private float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            // Unlike Unity, which tests a true sphere in contacts, the stub's contact step uses
            // only these bounds. Spheres therefore touch and separate as cubes of side twice the
            // world radius.
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * worldRadius)); }
        }

        internal override bool cast(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = worldRadius, b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
            distance = 0;
            normal = Vector3.zero;
            if (cc < 0 || b > 0 || b * b - cc < 0) return false;
            distance = -b - (float)Math.Sqrt(b * b - cc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in colliders())
            {
                RaycastHit h;
                if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        // Enabled colliders of active objects whose body (if any) detects collisions.
        internal static List<Collider> colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in GameObject.scene)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col == null || !col.enabled) continue;
                    Rigidbody r = col.attachedRigidbody;
                    if (r == null || r.detectCollisions) list.Add(col);
                }
            }
            return list;
        }

        internal static float at(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        internal static Vector3 axis(int i, float sign)
        {
            return new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        private Rect rect;
        private bool rectSet;

        public Rect pixelRect
        {
            get { return rectSet ? rect : new Rect(0, 0, Screen.width, Screen.height); }
            set { rect = value; rectSet = true; }
        }

        // Direction in camera space to a screen point, with depth 1.
        private Vector3 direction(Vector3 screen)
        {
            Rect r = pixelRect;
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(((screen.x - r.x) * 2f - r.width) / r.height * t, ((screen.y - r.y) * 2f / r.height - 1f) * t, 1f);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (direction(position) * position.z);
        }

        /// <summary>
        /// Unity starts this ray on the camera's near clip plane. This stub starts it at the camera
        /// position.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * direction(position));
        }
    }

    public static partial class EngineLoop
    {
        private static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static partial void resetPhysics()
        {
            touching.Clear();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        // Integrates the bodies, then pushes apart and reports the collider pairs that touch (overlap within a skin).
        static partial void physicsStep()
        {
            // Unity also sends OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit.
            // This step only ever delivers the Enter messages, on the first step a pair touches.
            foreach (GameObject go in GameObject.scene.ToArray())
                if (go.activeInHierarchy)
                    foreach (Rigidbody r in go.GetComponents<Rigidbody>()) r.integrate(Time.fixedDeltaTime);
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            List<Collider> all = Physics.colliders();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Unity tests the colliders' real shapes for contacts. This stub tests
                    // axis-aligned bounds, grown by 0.02 on each axis for the first collider only.
                    if (ra == rb || !new Bounds(a.bounds.center, a.bounds.size + Vector3.one * 0.02f).Intersects(b.bounds)) continue;
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    bool entered = !touching.Contains(pair) && !touching.Contains(new KeyValuePair<Collider, Collider>(b, a));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (!entered) continue;
                        deliver(a, "OnTriggerEnter", b);
                        deliver(b, "OnTriggerEnter", a);
                        continue;
                    }
                    bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
                    if (!da && !db) continue;
                    Vector3 va = da ? ra.velocity : Vector3.zero, vb = db ? rb.velocity : Vector3.zero;
                    Vector3 normal, point;
                    separate(a, b, da ? ra : null, db ? rb : null, out normal, out point);
                    if (!entered) continue;
                    deliver(a, "OnCollisionEnter", new Collision(a, b, point, normal, va - vb));
                    deliver(b, "OnCollisionEnter", new Collision(b, a, point, -normal, vb - va));
                }
            touching = now;
        }

        // Pushes the dynamic body (or both, half each) out along the axis of least penetration that isn't frozen and
        // removes the velocity into the surface. normal points from b towards a; point is the middle of the overlap.
        private static void separate(Collider a, Collider b, Rigidbody ra, Rigidbody rb, out Vector3 normal, out Vector3 point)
        {
            Bounds A = a.bounds, B = b.bounds;
            Vector3 lo = new Vector3(Math.Max(A.min.x, B.min.x), Math.Max(A.min.y, B.min.y), Math.Max(A.min.z, B.min.z));
            Vector3 hi = new Vector3(Math.Min(A.max.x, B.max.x), Math.Min(A.max.y, B.max.y), Math.Min(A.max.z, B.max.z));
            point = (lo + hi) * 0.5f;
            int frozen = (int)((ra != null ? ra.constraints : 0) | (rb != null ? rb.constraints : 0));
            float depth = float.PositiveInfinity;
            normal = (A.center - B.center).normalized;
            for (int i = 0; i < 3; i++)
            {
                if ((frozen & (2 << i)) != 0) continue;
                float down = Physics.at(A.max, i) - Physics.at(B.min, i), up = Physics.at(B.max, i) - Physics.at(A.min, i);
                if (Math.Min(down, up) >= depth) continue;
                depth = Math.Min(down, up);
                normal = Physics.axis(i, up <= down ? 1f : -1f);
            }
            if (depth <= 0 || float.IsInfinity(depth)) return;
            // Unlike Unity's solver, this stub applies no friction, bounciness or mass ratio. It
            // only shifts positions and removes the velocity into the surface, splitting the push
            // evenly when both bodies are dynamic.
            float share = ra != null && rb != null ? 0.5f : 1f;
            if (ra != null)
            {
                ra.position += normal * (depth * share);
                ra.velocity -= normal * Math.Min(0f, Vector3.Dot(ra.velocity, normal));
            }
            if (rb != null)
            {
                rb.position -= normal * (depth * share);
                rb.velocity += normal * Math.Min(0f, Vector3.Dot(rb.velocity, -normal));
            }
        }

        // Trigger and collision messages go to the collider's object and to its body's object if that is another one.
        private static void deliver(Collider c, string message, object arg)
        {
            Rigidbody r = c.attachedRigidbody;
            deliverTo(c.gameObject, message, arg);
            if (r != null && r.gameObject != c.gameObject) deliverTo(r.gameObject, message, arg);
        }

        private static void deliverTo(GameObject go, string message, object arg)
        {
            if (go.dying || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.dying && !b.destroyed && b.enabled && b.awoken) send(b, message, arg);
            }
        }
    }
}
