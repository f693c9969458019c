using UnityEngine;

namespace BWGameUtilities
{
    /// <summary>
    /// A sound set in the inspector: one of its clips is picked for each play.
    /// </summary>
    [System.Serializable]
    public class Audio_smodel
    {
        [SerializeField] private AudioClip[] m_clips = new AudioClip[0];

        /// <summary>
        /// True when at least one clip is set.
        /// </summary>
        public bool IsAvalible()
        {
            if (m_clips == null)
            {
                return false;
            }
            for (int i = 0; i < m_clips.Length; i++)
            {
                if (m_clips[i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One of the set clips at random; null when none is set.
        /// </summary>
        public AudioClip GetAudio()
        {
            if (!IsAvalible())
            {
                return null;
            }
            AudioClip clip = null;
            while (clip == null)
            {
                clip = m_clips[Random.Range(0, m_clips.Length)];
            }
            return clip;
        }

        public void PlayOneShot(AudioSource source)
        {
            if (source != null && IsAvalible())
            {
                source.PlayOneShot(GetAudio());
            }
        }

        /// <summary>
        /// Puts a clip on the source, looping or not, and plays it.
        /// </summary>
        public void SetAudioSource(AudioSource source, bool loop)
        {
            if (source == null || !IsAvalible())
            {
                return;
            }
            source.clip = GetAudio();
            source.loop = loop;
            source.Play();
        }
    }
}
