// Stand-in for the Unity engine's AudioSource: plays its clip for the clip's length (for ever
// when looping), then stops; no sound output.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startedAt;
        float pausedElapsed = -1f;

        float Elapsed { get { return Time.time - startedAt; } }

        public bool isPlaying
        {
            get
            {
                if (!playing || pausedElapsed >= 0f) return false;
                if (clip == null) return false;
                return loop || Elapsed < clip.length;
            }
        }

        /// <summary>
        /// Seconds since Play, minus pauses. Unlike Unity's, it keeps growing past the clip's
        /// length, even when looping.
        /// </summary>
        public float time { get { return playing ? (pausedElapsed >= 0f ? pausedElapsed : Elapsed) : 0f; } }

        public void Play()
        {
            if (pausedElapsed >= 0f && playing) startedAt = Time.time - pausedElapsed;
            else startedAt = Time.time;
            pausedElapsed = -1f;
            playing = true;
        }

        public void Pause()
        {
            if (isPlaying) pausedElapsed = Elapsed;
        }

        public void Stop()
        {
            playing = false;
            pausedElapsed = -1f;
        }

    }
}
