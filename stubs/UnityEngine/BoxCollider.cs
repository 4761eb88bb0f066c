// Stand-in for the Unity engine's BoxCollider: a box of a size around a center, in world space
// by the object's position and scale.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 scaled = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z));
                return new Bounds(transform.TransformPoint(center), scaled);
            }
        }
    }
}
