// Stand-in for the Unity engine's AsyncOperation: a scene load that a coroutine can wait for.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public bool isDone { get { return done; } }
    }
}
