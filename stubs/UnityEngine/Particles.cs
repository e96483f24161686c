// Stand-in for the engine's ParticleSystem: particles are emitted, kept for their lifetime and counted.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color value) => new MinMaxGradient { color = value };
        }

        /// <summary>Reads and writes the settings of its particle system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get => system.duration; set => system.duration = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        readonly List<Particle> particles = new List<Particle>();
        readonly System.Random random = new System.Random(7);
        float duration = 1f;
        MinMaxCurve startLifetime = 1f;
        MinMaxGradient startColor = Color.white;
        float playTime;
        bool playing;

        /// <summary>Whether it starts playing when its object wakes, as the engine's default does.</summary>
        public bool playOnAwake = true;

        /// <summary>Particles emitted when it starts playing.</summary>
        public int burstCount = 10;

        public MainModule main => new MainModule(this);
        public int particleCount => particles.Count;

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        public void Play()
        {
            playing = true;
            playTime = 0;
            Emit(burstCount);
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Directions lie in the XY plane, with speed 1 to 3 and size 0.1 to 0.5 from a
                // fixed-seed generator. The start color is stored but never given to particles.
                float angle = (float)(random.NextDouble() * 2 * System.Math.PI);
                float speed = 1f + (float)random.NextDouble() * 2f;
                particles.Add(new Particle
                {
                    position = transform.position,
                    velocity = new Vector3(Mathf.Cos(angle) * speed, Mathf.Sin(angle) * speed, 0),
                    startSize = 0.1f + (float)random.NextDouble() * 0.4f,
                    remainingLifetime = startLifetime.constant,
                });
            }
        }

        public void Clear() => particles.Clear();

        public bool IsAlive() => playing || particles.Count > 0;

        public int GetParticles(Particle[] array)
        {
            int n = System.Math.Min(array.Length, particles.Count);
            for (int i = 0; i < n; i++) array[i] = particles[i];
            return n;
        }

        public void SetParticles(Particle[] array, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < array.Length; i++) particles.Add(array[i]);
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            if (playing)
            {
                playTime += dt;
                // Playback always ends after duration, as in a non-looping system, unlike the
                // engine's default, which loops.
                if (playTime >= duration) playing = false;
            }
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0) particles.RemoveAt(i);
                else particles[i] = p;
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
