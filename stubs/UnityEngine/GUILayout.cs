// Stand-in for the Unity engine's GUILayout: Button(text) is true in the frame after the host
// clicked that text; what is shown is recorded for the host to read (Host.ShownText).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Host.ShownText.Add(text);
            return Host.activeGuiClick == text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            Host.ShownText.Add(text);
            return text;
        }
    }
}
