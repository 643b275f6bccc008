/*
 * Steers an AI rocket with raycasts from its rigidbody and fires a burst gun when a ray meets an
 * object named "Mesh_Rocket". FixedUpdate runs a small state machine. Accelerating thrusts until
 * the ship is fast, a second has passed, or a wall is under 2 units ahead. MovingForward turns
 * toward the freer side while a wall is within 6 units and returns to Accelerating once the way is
 * clear. Rotating turns until the heading differs from the velocity by over 140 degrees. Start
 * puts the ship in Debug, which combines turning, throttling and firing in one branch.
 */
using UnityEngine;

public class AIBehavior : MonoBehaviour
{
    public enum State
    {
        Rotating,
        MovingForward,
        Accelerating,
        Debug,
    };

    public State initialState = State.Accelerating;

    public float rotationSpeed;
    public float shipAccelerationSpeed;
    public float shipMaxSpeed;
    private Weapon weapon;
    /// <summary>
    /// Time.time when Accelerating last began; that state gives up 1 s after it.
    /// </summary>
    private float timeWhenStartedAccelerating;
    private State state;
    private bool rotationDirectionLeft = true;
    
    private void Start()
    {
        weapon = new BurstGunWeapon(5.0f);
        weapon.setRemainingAmmunition(999999999);

        string AIWeaponAttachmentPointName = "AIWeaponAttachmentPoint1";
        // The scene must hold an object named "AIWeaponAttachmentPoint1", otherwise Find returns
        // null and this throws.
        Transform AIWeaponAttachmentPoint = GameObject.Find(AIWeaponAttachmentPointName).transform;
        weapon.attachToShip(rigidbody, AIWeaponAttachmentPoint);

        state = State.Debug;
    }

    private void rotateShip(float rotationSpeed)
    {
        // Torque about local z, applied as an immediate angular velocity change scaled by the
        // frame time; positive values turn left, negative values turn right.
        rigidbody.AddRelativeTorque(
            Vector3.forward * Time.deltaTime * rotationSpeed, ForceMode.VelocityChange);
    }

    private void rotateShipLeft(float rotationSpeed)
    {
        rotateShip(rotationSpeed);
    }

    private void rotateShipRight(float rotationsSpeed)
    {
        rotateShip(-rotationsSpeed);
    }

    private void moveShipForward(float shipSpeed)
    {
        // Thrust along local up, the direction this code treats as the ship's nose.
        rigidbody.AddRelativeForce(
            Vector3.up * shipSpeed * Time.deltaTime, ForceMode.VelocityChange);

        // Over the cap, the same amount is taken back along the velocity, roughly cancelling the
        // push instead of clamping: with shipSpeed 50 and a 0.02 s step, 1 unit/s is added and
        // then 1 unit/s removed.
        if(rigidbody.velocity.sqrMagnitude > shipMaxSpeed * shipMaxSpeed)
        {
            Vector3 normalizedVelocity = rigidbody.velocity.normalized;
            rigidbody.AddForce(-1.0f * normalizedVelocity * shipSpeed * Time.deltaTime, ForceMode.VelocityChange);
        }
    }
    
    private void FixedUpdate()
    {
        if (state == State.Debug)
        {
            // Debug fixes the cap at 20, replacing the inspector value.
            shipMaxSpeed = 20.0f;

            if (thereIsMoreSpaceOnLeftThanRight() == true)
            {
                rotateShipLeft(rotationSpeed);
            }
            else
            {
                rotateShipRight(rotationSpeed);
            }

            RaycastHit leftHit, forwardHit;
            Physics.Raycast(new Ray(rigidbody.position, rigidbody.velocity), out forwardHit);

            Physics.Raycast(new Ray(rigidbody.position, transform.up), out leftHit);
            // Compares against (20 * 0.5)^2 = 100. Above 10 units/s, the ship thrusts only if the
            // ray along its nose reaches farther than the ray along its velocity, and a missed ray
            // leaves distance 0. Below 10 units/s it always thrusts.
            if (rigidbody.velocity.sqrMagnitude > shipMaxSpeed * shipMaxSpeed * 0.25f)
            {
                if(leftHit.distance > forwardHit.distance)
                {
                    moveShipForward(shipAccelerationSpeed);
                }
            }
            else
            {
                moveShipForward(shipAccelerationSpeed);
            }

            RaycastHit hit;
            // AngleAxis with 0 degrees is the identity, so this ray runs straight along
            // transform.up.
            Vector3 rightVector = Quaternion.AngleAxis(0.0f, transform.forward) * transform.up;
            if (Physics.Raycast(new Ray(rigidbody.position, rightVector), out hit) &&
                hit.collider.gameObject.name.Equals("Mesh_Rocket"))
            {
                weapon.createNewShot();
            }
        }

        if (state == State.Accelerating)
        {
            moveShipForward(shipAccelerationSpeed);
            // Every exit leads to MovingForward. The first two return at once, while the
            // short-wall exit falls through so MovingForward also runs in this step.
            if (rigidbody.velocity.sqrMagnitude > shipMaxSpeed * shipMaxSpeed)
            {
                state = State.MovingForward;
                return;
            }

            if (Time.time > timeWhenStartedAccelerating + 1.0f)
            {
                state = State.MovingForward;
                return;
            }            
            
            RaycastHit hit;
            if (Physics.Raycast(new Ray(rigidbody.position, rigidbody.velocity), out hit) && hit.distance < 2.0f)
            {
                state = State.MovingForward;
            }
        }

        if (state == State.MovingForward)
        {
            RaycastHit hit;
            // A wall within 6 units along the velocity keeps the ship steering toward the freer
            // side and thrusting; open space sends it back to Accelerating with a fresh timer.
            if (Physics.Raycast(new Ray(rigidbody.position, rigidbody.velocity), out hit, 6.0f))
            {
                rotationDirectionLeft = thereIsMoreSpaceOnLeftThanRight();
                if (rotationDirectionLeft)
                {
                    rotateShipLeft(rotationSpeed);
                }
                else
                {
                    rotateShipRight(rotationSpeed);
                }
                moveShipForward(shipAccelerationSpeed);
            }
            else
            {
                state = State.Accelerating;
                timeWhenStartedAccelerating = Time.time;
                rotationDirectionLeft = thereIsMoreSpaceOnLeftThanRight();
            }
        }

        RaycastHit hitt;
        // Runs in every state, so in Debug the ship can fire twice in one step, once from each
        // ray.
        if (Physics.Raycast(new Ray(rigidbody.position, transform.forward), out hitt))
        {
            if (hitt.collider.gameObject.name.Equals("Mesh_Rocket"))
            {
                weapon.createNewShot();
            }
        }

        if (state == State.Rotating)
        {
            rotateShipLeft(rotationSpeed);
            moveShipForward(shipAccelerationSpeed); 
            // Measures the angle between the velocity's look rotation and the ship's rotation;
            // past 140 degrees the ship gets a tenfold push and restarts Accelerating.
            if (Quaternion.Angle(Quaternion.LookRotation(rigidbody.velocity), rigidbody.transform.rotation) > 140.0f)
            {
                moveShipForward(shipAccelerationSpeed * 10.0f);
                timeWhenStartedAccelerating = Time.time;
                state = State.Accelerating;
            }
        }
    }

    private bool aboutToHitTheWorld(float distance = 500.0f)
    {
        Vector3 rightVector = Quaternion.AngleAxis(0.0f, transform.forward) * transform.up;

        GameObject theWorld = GameObject.FindGameObjectWithTag("World");

        RaycastHit rightHit;
        theWorld.collider.Raycast(new Ray(rigidbody.position, rightVector), out rightHit, distance);
        if (rightHit.transform.gameObject.CompareTag("World"))
        {
            return true;
        }
        else
            return false;
    }

    private bool thereIsMoreSpaceOnLeftThanRight()
    {
        // Rays at -50 and +50 degrees around local z from the nose, tested only against the
        // collider tagged "World", up to 1000 units.
        Vector3 leftRightVector = Quaternion.AngleAxis(-50.0f, transform.forward) * transform.up;
        Vector3 rightRightVector = Quaternion.AngleAxis(50.0f, transform.forward) * transform.up;

        GameObject theWorld = GameObject.FindGameObjectWithTag("World");

        RaycastHit leftRightHit;
        theWorld.collider.Raycast(new Ray(rigidbody.position, leftRightVector), out leftRightHit, 1000.0f);

        RaycastHit rightRightHit;
        theWorld.collider.Raycast(new Ray(rigidbody.position, rightRightVector), out rightRightHit, 1000.0f);

        // A miss leaves the hit's transform null, hence the null checks.
        bool leftHitCollides = leftRightHit.transform != null && leftRightHit.transform.gameObject.CompareTag("World");
        bool rightHitCollides = rightRightHit.transform != null && rightRightHit.transform.gameObject.CompareTag("World");

        // Returns true if only the -50 degree ray hits and false if only the +50 degree ray hits;
        // otherwise it returns true when the +50 hit is farther, so two misses (both distance 0)
        // give false.
        if(leftHitCollides && !rightHitCollides)
        {
            return true;
        }
        else if (rightHitCollides && !leftHitCollides)
        {
            return false;
        }
        else if (rightRightHit.distance > leftRightHit.distance)
        {
            return true;
        }
        else
            return false;
    }
}
