// Stand-in for the Unity engine's RuntimePlatform: the platforms the game tells apart.
namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
}
