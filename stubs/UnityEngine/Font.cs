// Stand-in for the Unity engine's Font: an asset reference only.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
