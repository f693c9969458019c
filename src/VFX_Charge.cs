/*
 * Plays a charge-up effect by activating a parent object, clearing its particles and optionally
 * looping audio on a source spawned from a prefab. After a play, a coroutine wakes every
 * m_effectDuration seconds and calls StopVFX when the particles, including children, are no longer
 * alive, or on its first check when m_forceOff is set. StopVFX deactivates the parent and stops
 * audio and can be called at any time.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using BWGameUtilities;

public class VFX_Charge : MonoBehaviour ,IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float               m_effectDuration;
    [SerializeField]
    private bool                m_forceOff;

    [Header("Components")]
    [SerializeField]
    private GameObject          m_parentLauchVFX;
    [SerializeField]
    private ParticleSystem      m_parentParticles;
    [SerializeField]
    private AudioSource         prefabAudioSourceVFX;

    [Header("Audio")]
    [SerializeField]
    private bool                isAudioLoop;
    public Audio_smodel         audioCharge;

    [SerializeField]
    private AudioSource         audioSource;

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
            // The effect starts hidden; only PlayVFX makes it visible.
            m_parentLauchVFX.gameObject.SetActive(false);

            // A source is spawned under this transform only when the clip model reports it
            // available; otherwise audioSource keeps whatever the inspector assigned, possibly
            // null.
            if(audioCharge.IsAvalible())
            {
                audioSource = Instantiate(prefabAudioSourceVFX, this.transform.position, this.transform.rotation, this.transform);
            }

            if(audioSource != null)
            {
                audioSource.Stop();
            }
        }
    #endregion

    #region PLAY FX MODEL TRANSFORMATION (ReconsideredCode)
        public void PlayVFX()
        {
            // Clearing drops particles left from an earlier play so the new charge does not show
            // them.
            m_parentParticles.Clear();
            m_parentLauchVFX.gameObject.SetActive(true);

            if(audioCharge.IsAvalible() && audioSource != null)
            {
                // Clip and loop flag are applied to the source on every play, before it starts.
                audioCharge.SetAudioSource(audioSource, isAudioLoop);
            }
              
            if(audioSource != null)
            {
                audioSource.Play();
            }

            // The watcher coroutine is restarted on every play. It checks every m_effectDuration
            // seconds.
            StopCoroutine("CheckIfAlive");
            StartCoroutine("CheckIfAlive");
        }
    #endregion

    #region STOP FX MODEL TRANSFORMATION (ReconsideredCode)
        public void StopVFX()
        {
            m_parentLauchVFX.gameObject.SetActive(false);

            if(audioSource != null)
            {
                audioSource.Stop();
            }
        }
    #endregion

    #region CHECK ANIMATION ALIVE (ReconsideredCode)
        IEnumerator CheckIfAlive ()
        {
            while(true)
            {
                // With a duration of 0, WaitForSeconds resumes on the next frame, so the check
                // then runs every frame.
                yield return new WaitForSeconds(m_effectDuration);

                if(!m_parentParticles.IsAlive(true))
                {
                    StopVFX();
                    break;
                }

                // Force-off is only checked after the first wait, so the effect shows for at least
                // m_effectDuration seconds.
                if(m_forceOff)
                {
                    StopVFX();
                    break;
                }
            }
        }
    #endregion
}
