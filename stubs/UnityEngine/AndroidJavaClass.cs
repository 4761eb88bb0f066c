// Stand-in for the Unity engine's AndroidJavaClass: a Java class whose static methods the game calls.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
