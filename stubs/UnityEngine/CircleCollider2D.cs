// Stand-in for the Unity engine's CircleCollider2D: a circle of a radius around its offset, scaled by the object.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                float r = Radius;
                return new Bounds(Center, new Vector3(2f * r, 2f * r, 0f));
            }
        }
    }
}
