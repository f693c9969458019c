/*
 * Shows an animated launch by activating a parent object and resetting its Animator, and hides it
 * again on StopVFX. PlayVFX needs animVFX assigned, since it is called without a null check. The
 * duration is only exposed through vfxDuration.
 */
using UnityEngine;

using BWGameUtilities;

public class VFX_MalitoLaunch : MonoBehaviour, IVFXPlayable
{

    [Header("Parameters")]
    [SerializeField]
    private float           m_effectDuration;

    [Header("Components")]
    [SerializeField]
    private GameObject      parentIdleVFX;
    [SerializeField]
    private ParticleSystem  m_parentParticles;
    [SerializeField]
    private Animator        animVFX;
    [SerializeField]
    private AudioSource     prefabAudioSourceVFX;

    [Header("Audio")]
    [SerializeField]
    private bool            isAudioLoop;
    [SerializeField]
    private Audio_smodel    audioIdle;

    [SerializeField]
    private AudioSource     audioSource;

    public float vfxDuration
    {
        get 
        {
            return m_effectDuration;
        }
    }
    
    void Awake ()
    {
        parentIdleVFX.gameObject.SetActive(false);
        if (m_parentParticles != null)
        {
            m_parentParticles.gameObject.SetActive(false);
        }

        if(audioIdle.IsAvalible())
        {
            audioSource = Instantiate(prefabAudioSourceVFX, this.transform.position, this.transform.rotation, this.transform);
        }

        if(audioSource != null)
        {
            audioSource.Stop();
        }
    }

    public void PlayVFX()
    {
        parentIdleVFX.gameObject.SetActive(true);
        // Rebind returns the Animator to its default state so each play starts the animation from
        // the top.
        animVFX.Rebind();
    }

    public void StopVFX()
    {
        parentIdleVFX.gameObject.SetActive(false);
    }
}
