// Stand-in for the Unity engine (UnityEngine): legacy networking. Placeholder, being written.
namespace UnityEngine
{
    public class NetworkView : Behaviour { }
}
