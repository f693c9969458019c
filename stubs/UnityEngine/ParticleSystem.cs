// Engine stand-in (not Unity's code): ParticleSystem as state: playing, paused, its particles (emitted
// ones age on the clock and die), gravity modifier; nothing is simulated or drawn. A system that plays
// on awake starts when it becomes active; one that does not loop stops after its duration.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        /// <summary>The main module's settings, held by the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system) { m_system = system; }

            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }

            public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }

            public bool playOnAwake { get { return m_system.m_playOnAwake; } set { m_system.m_playOnAwake = value; } }

            /// <summary>
            /// A plain float here, while Unity's startLifetime is a MinMaxCurve that a float
            /// converts to implicitly.
            /// </summary>
            public float startLifetime { get { return m_system.m_startLifetime; } set { m_system.m_startLifetime = value; } }
        }

        internal float m_duration = 5f, m_startLifetime = 5f;
        internal bool m_loop = true, m_playOnAwake = true;
        List<Particle> m_particles = new List<Particle>();
        float m_agedAt, m_playedAt;
        bool m_playing, m_paused;

        public MainModule main { get { return new MainModule(this); } }

        public float gravityModifier { get; set; }

        public bool isPlaying { get { return m_playing && !m_paused && (m_loop || Time.time - m_playedAt < m_duration); } }

        public bool isPaused { get { return m_paused; } }

        public bool isStopped { get { return !isPlaying && !m_paused; } }

        public int particleCount { get { return Aged().Count; } }

        internal override void OnEngineEnable() { if (m_playOnAwake) Play(false); }

        List<Particle> Aged()
        {
            float dt = Time.time - m_agedAt;
            m_agedAt = Time.time;
            if (dt > 0f && !m_paused)
                m_particles = m_particles.Select(p => { p.remainingLifetime -= dt; return p; }).Where(p => p.remainingLifetime > 0f).ToList();
            return m_particles;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.Aged();
                if (!ps.m_paused) ps.m_playedAt = Time.time;
                ps.m_playing = true;
                ps.m_paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) { ps.Aged(); ps.m_paused = ps.m_playing; } }

        /// <summary>Stops emitting; the particles live on.</summary>
        public void Stop() { Stop(true); }

        public void Stop(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) ps.m_playing = ps.m_paused = false; }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) ps.m_particles.Clear(); }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren) { return Family(withChildren).Any(ps => ps.isPlaying || ps.m_paused || ps.particleCount > 0); }

        /// <summary>
        /// Each particle here starts at the transform's position with no velocity and size 1, while
        /// Unity takes its speed, size and shape from the system's modules.
        /// </summary>
        public void Emit(int count)
        {
            Aged();
            for (int i = 0; i < count; i++)
                m_particles.Add(new Particle { position = transform.position, startLifetime = m_startLifetime, remainingLifetime = m_startLifetime, startSize = 1f });
        }

        public int GetParticles(Particle[] particles)
        {
            List<Particle> alive = Aged();
            int n = System.Math.Min(particles.Length, alive.Count);
            alive.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Aged();
            m_particles = particles.Take(size).Where(p => p.remainingLifetime > 0f).ToList();
        }
    }
}
