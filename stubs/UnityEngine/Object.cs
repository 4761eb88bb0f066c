// Stand-in for the Unity engine's Object: names, instantiation (deep clone of a hierarchy),
// destruction at the end of the frame, and Unity's "destroyed equals null" comparison.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        string objectName = "";
        internal bool isDestroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }

        /// <summary>
        /// Uses the short type name, as in "Cube (GameObject)", where Unity prints the
        /// namespace-qualified one, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && isDestroyed); }

        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Host.DestroyLater(obj, Time.time + t);
            else Host.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored, unlike Unity, which refuses to destroy assets unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of any object's hierarchy, where Unity only keeps root objects and
            // warns for others.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, false, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, true, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        static Object Instantiate(Object original, Vector3? position, bool placed, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // MemberwiseClone copies instanceId, so the copy shares the original's
                // GetInstanceID, unlike Unity.
                Object copy = (Object)original.MemberwiseClone();
                copy.isDestroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Cloner.Clone(source);
            clone.name = source.name + "(Clone)";
            if (placed)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            Host.Activate(clone);
            if (original is Component)
                return clone.GetComponent(original.GetType());
            return clone;
        }
    }
}
