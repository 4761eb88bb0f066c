// Stand-in for the Unity engine's Camera: an orthographic camera's state (aspect, size) and its
// screen-to-world mapping over the host's Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(position);
            return new Ray(new Vector3(origin.x, origin.y, transform.position.z), transform.forward);
        }
    }
}
