// Stand-in for the Unity engine's TextMesh: its text and size, no drawing.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }
}
