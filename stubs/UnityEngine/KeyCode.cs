// Stand-in for the Unity engine's KeyCode: the keys the game reads.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
}
