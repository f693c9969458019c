/*
 * Plays a one-shot hit effect: PlayVFX resets the parent, clears particles, plays the hit clip
 * once and restarts a watcher coroutine that calls StopVFX when the particles are dead or, with
 * m_forceOff set, after its first wait. StopVFX also stops the particle system in addition to
 * deactivating its parent. The audio prefab is instantiated in Awake with no condition, so it must
 * be assigned.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine; 

using BWGameUtilities;

public class VFX_Hit : MonoBehaviour, IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float           m_effectDuration;
    [SerializeField]
    private bool            m_forceOff;

    [Header("Components")]
    [SerializeField]
    private GameObject      parentHitVFX;
    [SerializeField]
    private ParticleSystem  parentParticles;
    [SerializeField]
    private AudioSource     prefabAudioSourceVFX;

    [Header("Audio")]
    public Audio_smodel     audioHit;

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
        parentHitVFX.gameObject.SetActive(false);
        audioSource = Instantiate(prefabAudioSourceVFX, this.transform.position, this.transform.rotation, this.transform);
    }

    public void PlayVFX()
    {  
        StopVFX();

        parentHitVFX.gameObject.SetActive(true);
       
        parentParticles.Clear();

        if(audioHit.IsAvalible())
        {
            PlaySound.PlayOneShot(audioSource, audioHit.GetAudio());
        }

        // Stopping the named coroutine first keeps one watcher per component, so an older watcher
        // cannot switch off a newer play at its own timing.
        StopCoroutine("CheckIfAlive");
        StartCoroutine("CheckIfAlive");
    }

    public void StopVFX()
    {
        parentHitVFX.gameObject.SetActive(false);

        parentParticles.Stop();
    }

    IEnumerator CheckIfAlive ()
    {
        while(true)
        {
            yield return new WaitForSeconds(m_effectDuration);

            if(!parentParticles.IsAlive(true))
            {
                StopVFX();
                break;
            }

            if(m_forceOff)
            {
                StopVFX();
                break;
            }
        }
    }
}
