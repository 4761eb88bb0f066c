// Stand-in for the Unity engine's AudioClip: a named clip with a length in seconds (one second
// unless the host says otherwise through Host.NewAudioClip); no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float clipLength = 1f;

        public float length { get { return clipLength; } }
    }
}
