// Engine stand-in (not Unity's code): AudioClip, AudioSource and AudioListener as state: what plays, at
// what volume and pitch, and for how long on the clock; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float m_startedAt, m_pausedAt, m_oneShotUntil = -1f;
        bool m_playing, m_paused;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>Playing (not paused) within the clip's length, or looping; or a one-shot still sounding.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                bool main = m_playing && !m_paused && clip != null && (loop || Time.time - m_startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-4f));
                return main || Time.time < m_oneShotUntil;
            }
        }

        /// <summary>
        /// Elapsed clock time since Play, minus any pause; Unity gives the playback position within
        /// the clip instead, scaled by pitch and wrapping when looping.
        /// </summary>
        public float time { get { return m_playing ? (m_paused ? m_pausedAt : Time.time) - m_startedAt : 0f; } }

        internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }

        internal override void OnEngineDisable() { Stop(); }

        public void Play()
        {
            m_startedAt = Time.time;
            m_playing = clip != null;
            m_paused = false;
        }

        public void Stop()
        {
            m_playing = m_paused = false;
            m_oneShotUntil = -1f;
        }

        public void Pause()
        {
            if (!m_playing || m_paused) return;
            m_paused = true;
            m_pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_startedAt += Time.time - m_pausedAt;
            m_paused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // A one-shot counts as sounding for the clip's full length whatever the pitch, while
            // in Unity the source's pitch changes how long it plays.
            if (clip != null && isActiveAndEnabled) m_oneShotUntil = Mathf.Max(m_oneShotUntil, Time.time + clip.length);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
