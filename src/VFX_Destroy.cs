/*
 * Plays a one-shot destroy effect: it activates a parent object, clears its particles, plays a
 * clip once through an audio source and starts a watcher coroutine that hides the parent once the
 * particles and their children have died. The audio prefab is always instantiated under this
 * transform in Awake, so prefabAudioSourceVFX must be assigned.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using BWGameUtilities;

public class VFX_Destroy : MonoBehaviour, IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float           m_effectDuration;

    [Header("Components")]
    [SerializeField]
    private GameObject      parentDestroyVFX;
    [SerializeField]
    private ParticleSystem  parentParticles;
    [SerializeField]
    private AudioSource     prefabAudioSourceVFX;

    [Header("Audio")]
    public Audio_smodel     audioDestroy;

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
        parentDestroyVFX.gameObject.SetActive(false); 
        audioSource = Instantiate(prefabAudioSourceVFX, this.transform.position, this.transform.rotation, this.transform);
    }

    public void PlayVFX ()
    {
        // Hiding before reshowing lets a replay during a visible effect start again from the
        // hidden state.
        StopVFX();

        parentDestroyVFX.gameObject.SetActive(true);
       
        parentParticles.Clear();

        if(audioDestroy.IsAvalible())
        {
            PlaySound.PlayOneShot(audioSource, audioDestroy.GetAudio());
        }

        StartCoroutine("CheckIfAlive");
    }

    public void StopVFX ()
    {
        parentDestroyVFX.gameObject.SetActive(false);
    }

    IEnumerator CheckIfAlive ()
    {
        while (true)
        {
            // This watcher has no force-off check; it ends only once the particles are gone.
            yield return new WaitForSeconds(m_effectDuration);

            if (!parentParticles.IsAlive(true))
            {
                StopVFX();
                break;
            }
        }
    }
}
