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
        /// <summary>
        /// Unlike Unity, which counts the particles actually alive, this stub reports exactly 1
        /// while playing and for 5 s of game time after Stop, then 0. It ignores any lifetime the
        /// system sets and never reports more than one particle.
        /// </summary>
        public int particleCount => isPlaying || Time.timeD < stoppedAt + startLifetime ? 1 : 0;

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren).Where(p => !p.isPlaying)) ps.isPlaying = true;
        }
        // The modules hold their settings for the system; nothing is emitted.
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public CollisionModule collision => new CollisionModule(this);
        internal MinMaxGradient startColor = new MinMaxGradient(Color.white);
        internal MinMaxCurve startSpeed = new MinMaxCurve(5f);
        internal Burst[] bursts = new Burst[0];
        internal Transform[] collisionPlanes = new Transform[0];

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float probability;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) => this.system = system;
            public void SetBursts(Burst[] bursts) => system.bursts = (Burst[])bursts.Clone();
        }

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) => this.system = system;
            public void SetPlane(int index, Transform transform)
            {
                if (system.collisionPlanes.Length <= index) System.Array.Resize(ref system.collisionPlanes, index + 1);
                system.collisionPlanes[index] = transform;
            }
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren).Where(p => p.isPlaying)) { ps.isPlaying = false; ps.stoppedAt = Time.timeD; }
        }
    }
}
