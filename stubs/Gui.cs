// Stand-in for the Unity engine (UnityEngine): GUI. Placeholder, being written.
namespace UnityEngine
{
    public class GUITexture : Behaviour { }
    public class GUIText : Behaviour { }
}
