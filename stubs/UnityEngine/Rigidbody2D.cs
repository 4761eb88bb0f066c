// Stand-in for the Unity engine's Rigidbody2D: state only, no simulation.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
    }
}
