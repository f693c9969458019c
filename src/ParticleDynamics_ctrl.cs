using UnityEngine;

/// <summary>
/// Drives a particle effect from a value of the car (the wheel's slip for the tyre smoke): the
/// emission rate follows its moduler (0 none, 1 full); the size moduler is kept for the look.
/// </summary>
public class ParticleDynamics_ctrl : MonoBehaviour
{
    #region Members
    [SerializeField]
    private ParticleSystem m_particles;
    [SerializeField]
    private float m_maxEmissionRate = 30f;

    private float m_toEmit;
    #endregion

    #region Properties
    public float emissionRateModuler { get; set; }
    public float startSizeModuler { get; set; }
    #endregion

    #region Implementation
    private void Awake()
    {
        if (m_particles == null)
            m_particles = GetComponentInChildren<ParticleSystem>();
    }

    private void Update()
    {
        if (m_particles == null)
            return;

        m_toEmit += m_maxEmissionRate * Mathf.Clamp01(emissionRateModuler) * Time.deltaTime;
        int count = (int)m_toEmit;
        if (count > 0)
        {
            m_particles.Emit(count);
            m_toEmit -= count;
        }
    }
    #endregion
}
