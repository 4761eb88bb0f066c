// Stand-in for the Unity engine's Collider2D: the base of the 2D colliders whose overlaps the
// host turns into OnTriggerEnter2D/Stay2D/Exit2D messages.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;

        public virtual Bounds bounds { get { return new Bounds(Center, Vector3.zero); } }

        internal Vector3 Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 p = transform.position;
                return new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z);
            }
        }

        internal float Radius
        {
            get
            {
                var circle = this as CircleCollider2D;
                if (circle == null) return 0f;
                Vector3 s = transform.lossyScale;
                return circle.radius * System.Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        /// <summary>
        /// Boxes are tested as axis-aligned with rotation ignored, unlike Unity's physics, which
        /// turns colliders with their transform. A base Collider2D counts as a zero-size box at its
        /// centre.
        /// </summary>
        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D && other is CircleCollider2D)
            {
                Vector3 d = Center - other.Center;
                float r = Radius + other.Radius;
                return d.x * d.x + d.y * d.y <= r * r;
            }
            if (this is CircleCollider2D) return other.Overlaps(this);
            Bounds a = bounds;
            if (other is CircleCollider2D)
            {
                Vector3 c = other.Center;
                float x = System.Math.Max(a.min.x, System.Math.Min(c.x, a.max.x));
                float y = System.Math.Max(a.min.y, System.Math.Min(c.y, a.max.y));
                float r = other.Radius;
                return (x - c.x) * (x - c.x) + (y - c.y) * (y - c.y) <= r * r;
            }
            Bounds b = other.bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }
    }
}
