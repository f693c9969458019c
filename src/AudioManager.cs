using UnityEngine;

/// <summary>
/// The menus' music and sounds: menu music, the versus screen's music, the envelope opening's
/// music and the carousel's slide sound, each on its own source set in the scene.
/// </summary>
public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioSource m_menuMusic;
    [SerializeField] private AudioSource m_vsMusic;
    [SerializeField] private AudioSource m_envelopeMusic;
    [SerializeField] private AudioSource m_slideSfx;

    #region Music
    public void playMenuMusic()
    {
        Play(m_menuMusic);
    }

    public void stopMenuMusic()
    {
        Stop(m_menuMusic);
    }

    public void playVsMusic()
    {
        Play(m_vsMusic);
    }

    public void stopVsMusic()
    {
        Stop(m_vsMusic);
    }

    /// <summary>
    /// The envelope's music plays over the menu music, which pauses until StopEnvelopeMusic.
    /// </summary>
    public void PlayEnvelopeMusic()
    {
        Stop(m_menuMusic);
        Play(m_envelopeMusic);
    }

    public void StopEnvelopeMusic()
    {
        Stop(m_envelopeMusic);
        Play(m_menuMusic);
    }
    #endregion

    #region Sounds
    public void playSlideSfx()
    {
        if (m_slideSfx != null)
        {
            m_slideSfx.PlayOneShot(m_slideSfx.clip);
        }
    }
    #endregion

    /// <summary>
    /// A music already playing goes on, not from the start.
    /// </summary>
    private static void Play(AudioSource source)
    {
        if (source != null && !source.isPlaying)
        {
            source.Play();
        }
    }

    private static void Stop(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }
}
