// Stand-in for the Unity engine's Coroutine: one running iterator of a MonoBehaviour, stepped
// once a frame by the host.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitingFor;
        internal float resumeTime;
        internal bool done;
        internal int resumeFrame;

        internal Coroutine() { }
    }
}
