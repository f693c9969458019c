using UnityEngine;

namespace BWGameUtilities
{
    /// <summary>
    /// Plays one-shot sounds: on a given source, or on one shared source kept across scenes.
    /// </summary>
    public static class PlaySound
    {
        private static AudioSource m_sharedSource;

        public static void PlayOneShot(AudioClip clip)
        {
            if (m_sharedSource == null)
            {
                GameObject sourceObj = new GameObject("[PlaySound]");
                Object.DontDestroyOnLoad(sourceObj);
                m_sharedSource = sourceObj.AddComponent<AudioSource>();
            }
            PlayOneShot(m_sharedSource, clip);
        }

        public static void PlayOneShot(AudioSource source, AudioClip clip)
        {
            if (source != null && clip != null)
            {
                source.PlayOneShot(clip);
            }
        }
    }
}
