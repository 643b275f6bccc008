// Stand-in for the Unity engine (UnityEngine): physics. Placeholder, being written.
namespace UnityEngine
{
    public class Rigidbody : Component { }
    public class Collider : Component { }
    public class Camera : Behaviour { }
}
