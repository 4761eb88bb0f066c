// Stand-in for the Unity engine's Animation: plays for its clip's length (one second), then stops;
// nothing moves.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        internal float clipLength = 1f;
        float startedAt = -1f;

        public bool isPlaying { get { return startedAt >= 0f && Time.time - startedAt < clipLength; } }

        public bool Play()
        {
            startedAt = Time.time;
            return true;
        }

        public bool Play(string animation) { return Play(); }

        public void Stop() { startedAt = -1f; }

        public void Stop(string name) { Stop(); }
    }
}
