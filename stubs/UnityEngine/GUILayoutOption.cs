// Stand-in for the Unity engine's GUILayoutOption.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
