// Stand-in for the Unity engine (UnityEngine): plain components. Placeholder, being written.
namespace UnityEngine
{
    public class Renderer : Component { }
    public class ParticleSystem : Component { }
}
