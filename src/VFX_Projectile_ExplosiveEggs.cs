/*
 * A projectile effect that also reveals one of three egg objects per play, cycling through indices
 * 0, 1 and 2. PlayVFX activates the next egg, then the parent, restarts the particles and starts
 * audio; StopVFX hides the parent, stops audio and clears the trail but leaves activated eggs on.
 * The egg array must hold at least three entries, since Awake and the cycle use slots 0 to 2
 * directly.
 */
using UnityEngine;

using BWGameUtilities;

public class VFX_Projectile_ExplosiveEggs : MonoBehaviour, IVFXPlayable
{
    [Header("Parameters")]
    [SerializeField]
    private float               m_effectDuration;
    /// <summary>
    /// Being static, the counter is shared by every instance and is not serialized by Unity, so
    /// plays on different instances advance the same cycle.
    /// </summary>
    [SerializeField]
    private static int          indexExplosiveEgg;

    [Header("Components")]
    [SerializeField]
    private GameObject          parentVFX;
    [SerializeField]
    private ParticleSystem      m_parentParticles;
    [SerializeField]
    private TrailRenderer       m_trailProjectile;
    [SerializeField]
    private AudioSource         prefabAudioSourceVFX;
    [SerializeField]
    private GameObject[]        m_parentExplosiveEgg;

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

        m_parentExplosiveEgg[0].SetActive(false);
        m_parentExplosiveEgg[1].SetActive(false);
        m_parentExplosiveEgg[2].SetActive(false);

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

        m_parentExplosiveEgg[indexExplosiveEgg].SetActive(true);
        // Example: with the index at 2, egg 2 is activated, the index becomes 3 and the check
        // below wraps it back to 0.
        indexExplosiveEgg ++;

        if(indexExplosiveEgg > 2)
        {
            indexExplosiveEgg = 0;
        }

        parentVFX.gameObject.SetActive(true);
            
        if(m_parentParticles != null)
        {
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
            m_trailProjectile.Clear();
        }

        if(audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
