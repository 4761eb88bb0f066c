// Stand-in for the Unity engine's MonoBehaviour: coroutines and Invoke; the life-cycle methods
// (Awake, OnEnable, Start, Update, ...) are found by name and called by the host's frame loop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here; Unity throws a NullReferenceException.
            if (routine == null) return null;
            return Host.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }

    }
}
