// Stand-in for the Unity engine's TrailRenderer: its trail time, no drawing.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }
}
