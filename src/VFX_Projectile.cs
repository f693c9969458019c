/*
 * Shows a travelling projectile effect: PlayVFX activates the parent, restarts the particles from
 * empty and starts audio, and StopVFX hides the parent, stops audio and clears the trail. Audio is
 * spawned from a prefab only when the clip model reports a clip available, and is given the loop
 * flag on every play. The particle system and trail are optional and skipped when unassigned.
 * There is no watcher, so the effect runs until StopVFX is called.
 */
using UnityEngine;

using BWGameUtilities;

public class VFX_Projectile : MonoBehaviour, IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float               m_effectDuration;

    [Header("Components")]
    [SerializeField]
    private GameObject          parentVFX;
    [SerializeField]
    private ParticleSystem      m_parentParticles;
    [SerializeField]
    private TrailRenderer       m_trailProjectile;
    [SerializeField]
    private AudioSource         prefabAudioSourceVFX;

    [Header("Audio")]
    [SerializeField]
    private bool                isAudioLoop;
    [SerializeField]
    private Audio_smodel        audioProjectile;

    [SerializeField]
    private AudioSource         audioSource;

    public float vfxDuration
    {
        get 
        {
            return m_effectDuration;
        }
    }
    
    void Awake ()
    {
        parentVFX.gameObject.SetActive(false);

        if(audioProjectile.IsAvalible())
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
        parentVFX.gameObject.SetActive(true);
            
        if(m_parentParticles != null)
        {
            // Clear then Play restarts emission from an empty system, so a replay keeps no
            // particles from an earlier flight.
            m_parentParticles.Clear();
            m_parentParticles.Play();
        }

        if(audioProjectile.IsAvalible() && audioSource != null)
        {
            audioProjectile.SetAudioSource(audioSource, isAudioLoop);     
        }

        if(audioSource != null)
        {
            audioSource.Play();
        }
    }

    public void StopVFX()
    {
        parentVFX.gameObject.SetActive(false);

        if(audioSource != null)
        {
            audioSource.Stop();
        }

        if(m_trailProjectile != null)
        {
            // Clearing the trail drops its stored points, so the next activation does not draw a
            // streak back to where the last flight ended.
            m_trailProjectile.Clear();
        }

        if(audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
