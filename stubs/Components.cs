// Stand-in for the Unity engine (UnityEngine): renderers and materials, audio, particle systems, animators and line
// renderers, written from how the game calls them; and the world part of the text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material shared;
        [NonSerialized] private bool ownsMaterial;

        // As in Unity: reading gives this renderer its own copy of the material it shares with others.
        public Material material
        {
            get
            {
                if (!ownsMaterial) shared = shared == null ? new Material() : new Material(shared);
                ownsMaterial = true;
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            shader = source.shader;
        }
    }

    public class Shader : Object
    {
        private Shader(string name) { this.name = name; }

        public static Shader Find(string name) { return new Shader(name); }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; }

        public void Stop() { playing = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            EngineLoop.addSound(clip.name + " (" + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
        }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public int maxParticles = 1000;
        [NonSerialized] private double lastPlay = double.NaN;
        [NonSerialized] private double awakeTime = double.NaN;

        internal override void onAdded()
        {
            if (!gameObject.isPrefab) awakeTime = Time.exactTime;
        }

        public void Play() { lastPlay = Time.exactTime; }

        public void Emit(int count) { lastPlay = Time.exactTime; }

        // Particles live 1 s: alive until 1 s after the last play or emit (or the start, when it plays on awake).
        public bool IsAlive()
        {
            double last = lastPlay;
            if (playOnAwake && !(last >= awakeTime)) last = awakeTime;
            return Time.exactTime - last < 1.0 - 1e-6;
        }
    }

    public struct AnimatorStateInfo
    {
        internal float time;

        public float normalizedTime { get { return time; } }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool animatePhysics;
        [NonSerialized] private float time;
        [NonSerialized] private string state;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            time = normalizedTime;
        }

        // Enabled and moving through a state at a speed the screen shows.
        internal string describe()
        {
            if (!enabled || state == null || speed < 0.005f) return null;
            return "animator " + name + " " + state + " speed " + speed.ToString("0.00", CultureInfo.InvariantCulture) + "\n";
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.time = time;
            return info;
        }

        // Called once a frame by the engine loop: a state's normalized time grows by time x speed.
        internal static void advanceAll()
        {
            foreach (GameObject go in GameObject.scene)
                if (go.activeInHierarchy)
                    foreach (Animator a in go.GetComponents<Animator>())
                        if (a.enabled) a.time += Time.deltaTime * a.speed;
        }
    }

    public class LineRenderer : Renderer
    {
        [NonSerialized] internal Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public static partial class EngineLoop
    {
        // What is drawn in the world: bodies, live particle effects that aren't on a body, and lines.
        internal static void describeWorld(StringBuilder sb)
        {
            List<GameObject> bodies = new List<GameObject>(), effects = new List<GameObject>();
            StringBuilder lines = new StringBuilder();
            foreach (GameObject go in GameObject.scene)
            {
                if (!go.activeInHierarchy) continue;
                ParticleSystem particles = go.GetComponent<ParticleSystem>();
                if (go.GetComponent<Rigidbody>() != null) bodies.Add(go);
                else if (particles != null && particles.IsAlive()) effects.Add(go);
                LineRenderer line = go.GetComponent<LineRenderer>();
                if (line != null && line.enabled)
                    lines.Append("line ").Append(go.name).Append(' ').Append(line.positions[0]).Append(" -> ").Append(line.positions[1]).Append('\n');
                foreach (Animator animator in go.GetComponents<Animator>()) lines.Append(animator.describe());
            }
            listed(sb, "bodies: ", bodies);
            listed(sb, "effects: ", effects);
            sb.Append(lines);
        }

        // Names in the order they first appear: a lone one with its place, more of a name counted.
        private static void listed(StringBuilder sb, string title, List<GameObject> objects)
        {
            if (objects.Count == 0) return;
            List<string> names = new List<string>();
            foreach (IGrouping<string, GameObject> g in objects.GroupBy(o => o.name))
                names.Add(g.Key + (g.Count() == 1 ? " " + g.First().transform.position : " x" + g.Count()));
            sb.Append(title).Append(string.Join(", ", names)).Append('\n');
        }
    }
}
