// Stand-in for the Unity engine's SpriteRenderer: its color, no drawing.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}
