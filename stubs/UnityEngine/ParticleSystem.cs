// Stand-in for UnityEngine.ParticleSystem (Unity is not available here): no particles are simulated. A
// playing system holds live particles; after Stop they die within the particles' lifetime (Unity's
// default start lifetime, 5 s of game time), so code that waits for particleCount to reach 0 goes on.
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        const float startLifetime = 5f;
        double stoppedAt = double.NegativeInfinity;

        public bool isPlaying { get; private set; }
        public int particleCount => isPlaying || Time.timeD < stoppedAt + startLifetime ? 1 : 0;

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren).Where(p => !p.isPlaying)) ps.isPlaying = true;
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren).Where(p => p.isPlaying)) { ps.isPlaying = false; ps.stoppedAt = Time.timeD; }
        }
    }
}
