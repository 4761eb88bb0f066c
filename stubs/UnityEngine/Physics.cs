// Stand-in for the Unity engine's Physics: a camera ray tested against the x and y bounds of the
// active BoxColliders of the given layers; the nearest along the ray wins.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    Bounds b = box.bounds;
                    Vector3 o = ray.origin;
                    if (o.x < b.min.x || o.x > b.max.x || o.y < b.min.y || o.y > b.max.y) continue;
                    float distance = Mathf.Abs(b.center.z - o.z);
                    if (distance > maxDistance || distance >= best) continue;
                    best = distance;
                    hitInfo = new RaycastHit { collider = box, point = new Vector3(o.x, o.y, b.center.z) };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
