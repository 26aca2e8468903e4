// Stand-in for UnityEngine's ParticleSystem: no particles are made; it holds whether it is playing (Pause stops that).
// Play and Pause with withChildren set also reach the particle systems under it.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.isPlaying = true;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.isPlaying = false;
            }
        }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
