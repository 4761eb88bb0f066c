// Stand-in for the Unity engine's ParticleSystem: plays for its duration (for ever when
// looping); no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        float startedAt = -1f;

        public bool isPlaying { get { return startedAt >= 0f && (loop || Time.time - startedAt < duration); } }

        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = -1f; }
        public void Clear() { }
    }
}
