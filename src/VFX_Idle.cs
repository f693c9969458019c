/*
 * Plays a looping idle effect whose start and end can go through an Animator driven by an integer
 * state parameter: 1 when playing, 2 when asked to stop and 0 once deactivated. Without an
 * Animator, StopVFX hides the parent at once; with one, StopVFX only sets state 2 and the parent
 * stays active until DesactivateEffect runs. Audio, when a clip is available, plays through a
 * prefab-spawned source with the configured loop flag.
 */
using UnityEngine;

using BWGameUtilities;

public class VFX_Idle : MonoBehaviour, IVFXPlayable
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
        // Both the parent and the particle object start inactive; PlayVFX turns them back on.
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
        if(audioIdle.IsAvalible() && audioSource != null)
        {
            audioIdle.SetAudioSource(audioSource, isAudioLoop);
        }

        if(audioSource != null)
        {
            audioSource.Play();
        }
    
        // Rebind returns the Animator to its default state before state 1 is set, so every play
        // starts the idle animation from the beginning.
        if(animVFX != null)
        {
            parentIdleVFX.gameObject.SetActive(true);
            animVFX.Rebind();
            animVFX.SetInteger("state", 1);
        }

        else if (m_parentParticles != null)
        {
            // With no Animator the parent is still shown when particles exist; with neither
            // assigned, the parent stays hidden and only audio plays.
            parentIdleVFX.gameObject.SetActive(true);
        }

        if(m_parentParticles != null)
        {
            m_parentParticles.gameObject.SetActive(true);
        }
    }

    public void StopVFX()
    {
        if(audioSource != null)
        {
            audioSource.Stop();
        }

        if(animVFX != null)
        {
            animVFX.SetInteger("state", 2);
        }

        else
        {
            DesactivateEffect();
        }
    }

    public void DesactivateEffect()
    {
        parentIdleVFX.gameObject.SetActive(false);
        
        if(animVFX != null)
        {
            animVFX.SetInteger("state", 0);
        }
    }
}
