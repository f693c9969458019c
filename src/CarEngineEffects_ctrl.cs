/*
 * Plays a car's looping engine sound. StartupEngine starts it at the lowest pitch, Update raises
 * the pitch with the speed of the ICarPhysics on the car, and StopEngine stops it.
 */
using UnityEngine;

/// <summary>
/// The engine's sound of a car: started when the car starts driving, stopped at the finish; its
/// pitch rises with the car's speed.
/// </summary>
public class CarEngineEffects_ctrl : MonoBehaviour
{
    #region Editor
    [SerializeField]
    private AudioSource m_engineSource;

    [SerializeField]
    private float m_minPitch = 0.8f;

    [SerializeField]
    private float m_maxPitch = 1.6f;

    [Tooltip("Speed at which the pitch reaches its top.")]
    [SerializeField]
    private float m_maxPitchSpeedKmh = 120f;
    #endregion

    #region Variables
    private ICarPhysics m_carPhysics;
    private bool m_isEngineOn;
    #endregion

    #region Unity API
    private void Awake()
    {
        m_carPhysics = GetComponentInParent<ICarPhysics>();
    }

    private void Update()
    {
        if (!m_isEngineOn || m_engineSource == null || m_carPhysics == null)
            return;
        // The pitch follows the absolute speed, so reversing counts too. With the defaults, 60
        // km/h gives 60/120 = 0.5 and a pitch of 1.2, and any speed from 120 km/h up stays at 1.6.
        m_engineSource.pitch = Mathf.Lerp(m_minPitch, m_maxPitch, Mathf.Clamp01(Mathf.Abs(m_carPhysics.speedKmh) / m_maxPitchSpeedKmh));
    }
    #endregion

    public void StartupEngine()
    {
        m_isEngineOn = true;
        if (m_engineSource != null)
        {
            m_engineSource.pitch = m_minPitch;
            m_engineSource.Play();
        }
    }

    public void StopEngine()
    {
        m_isEngineOn = false;
        if (m_engineSource != null)
            m_engineSource.Stop();
    }
}
