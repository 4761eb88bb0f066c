// Stand-in for the Unity engine's CharacterController: Move shifts the object (no collision).
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }
    }
}
