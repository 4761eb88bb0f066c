// Stand-in for the Unity engine's LayerMask: the project's layer names are engine settings that
// are not part of the sources, so every name is unknown (-1), as the engine answers for one.
namespace UnityEngine
{
    public struct LayerMask
    {
        public static int NameToLayer(string layerName) { return -1; }
    }
}
