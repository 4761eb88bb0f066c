// Stand-in for the Unity engine's Shader: the global level of detail only.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static int globalMaximumLOD = int.MaxValue;
    }
}
