/*
 * Plays a one-shot launch effect: PlayVFX hides and reshows the parent, clears its particles,
 * plays the launch clip once through an audio source spawned in Awake and restarts a watcher
 * coroutine. The watcher sleeps m_effectDuration seconds between checks and hides the parent when
 * the particle system and its children are no longer alive, or after the first sleep when
 * m_forceOff is set. StopVFX only hides the parent and leaves particles and audio alone, so a
 * one-shot clip keeps playing.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using BWGameUtilities;

public class VFX_Launch : MonoBehaviour, IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float           m_effectDuration;
    [SerializeField]
    private bool            m_forceOff;

    [Header("Components")]
    [SerializeField]
    private GameObject      m_parentLauchVFX;
    [SerializeField]
    private ParticleSystem  m_parentParticles;
    [SerializeField]
    private AudioSource     prefabAudioSourceVFX;

    [Header("Audio")]
    public Audio_smodel     audioLaunch;

    [SerializeField]
    private AudioSource     audioSource;

    public float vfxDuration
    {
        get 
        {
            return m_effectDuration;
        }
    }

    #region INICIALITZACIÓ
        void Awake () 
        {
            m_parentLauchVFX.gameObject.SetActive(false);
            audioSource = Instantiate(prefabAudioSourceVFX, this.transform.position, this.transform.rotation, this.transform);
        }
    #endregion

    #region PLAY FX MODEL TRANSFORMATION (ReconsideredCode)
        public void PlayVFX()
        {
            StopVFX();

            m_parentLauchVFX.gameObject.SetActive(true);

            // Clear runs right after activation so particles from the previous launch are gone
            // before the new one shows.
            m_parentParticles.Clear();

            if(audioLaunch.IsAvalible())
            {
                PlaySound.PlayOneShot(audioSource, audioLaunch.GetAudio());
            }

            // Restarting by name keeps a single watcher, so an older one cannot end the new launch
            // early.
            StopCoroutine("CheckIfAlive");
            StartCoroutine("CheckIfAlive");
        }
    #endregion

    #region STOP FX MODEL TRANSFORMATION (ReconsideredCode)
        public void StopVFX()
        {
            m_parentLauchVFX.gameObject.SetActive(false);
        }
    #endregion

    #region CHECK ANIMATION ALIVE (ReconsideredCode)
        IEnumerator CheckIfAlive ()
        {
            while(true)
            {

                // Example: with m_effectDuration 0.5 and particles lasting 1.2 seconds, checks run
                // at 0.5, 1.0 and 1.5 seconds, and the effect is hidden at the third.
                yield return new WaitForSeconds(m_effectDuration);

                if(!m_parentParticles.IsAlive(true))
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
    #endregion
}
