/*
 * Creates one pixel-wave projectile in Init as a child of this power, with its speed, lifetime,
 * stats, body VFX and car-effect prefabs. Each Launch plays the optional launch VFX, then moves
 * that projectile to the power's current pose and launches it. The projectile is built once and
 * reused, so Init must precede Launch. VirtualCreate and VirtualDestroy set the pose and active
 * state and keep isAlive matching.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterPixelWave_ctrl : PowerMaster_ctrl
{
    [Header("Main Launch")]
    [SerializeField] private GameObject m_prefabVFXLaunch;

    [Header("Twister body")]
    [SerializeField] private PowerMainBhvPixelWave_ctrl m_prefabPixelWaveProjectile;
    [SerializeField] private GameObject m_prefabVFXPixelWaveBody;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField] private GameObject m_prefabVFXInhibit;

    private PowerMainBhvPixelWave_ctrl m_pixelWaveProjectile;
    private IVFXPlayable m_vfxProjLaunch;

    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly] private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField][ReadOnly] private PowerUpTag m_powerupTag = PowerUpTag.Twister;
    [SerializeField][ReadOnly] private PowerUpType m_powerupType =  PowerUpType.Ahead;
    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    /// <summary>
    /// Copied into the projectile at Init, so changing it afterwards has no effect on the existing
    /// instance.
    /// </summary>
    [SerializeField] private float m_moveSpeedKmh = 200f;
    [SerializeField] private float m_pixelWaveLifetime = 10f;

    private void Start()
    {
    }

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        // Spawned at the power's current pose and parented to it; Launch later resets its pose
        // anyway.
        m_pixelWaveProjectile = Instantiate(m_prefabPixelWaveProjectile, transform.position, transform.rotation, transform);
        m_pixelWaveProjectile.Init(carOwner, this, raceStatus, transform, m_powerStats, m_moveSpeedKmh, m_pixelWaveLifetime, m_prefabVFXPixelWaveBody, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);

        if (m_prefabVFXLaunch)
        {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new DVirtualTransform(transform));
        }
    }

    public override void Launch()
    {
        // Null when no launch prefab was assigned at Init, in which case only the projectile is
        // fired.
        if (m_vfxProjLaunch != null)
        {
            m_vfxProjLaunch.PlayVFX();
        }

        m_pixelWaveProjectile.VirtualCreateBhv(transform.position, transform.rotation);
        m_pixelWaveProjectile.LaunchBhv();
    }

    /// <summary>
    /// Position and rotation are set before activation, so the object becomes active already at its
    /// new pose.
    /// </summary>
    public override void VirtualCreate(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    public override void VirtualDestroy()
    {
        m_isAlive = false;
        gameObject.SetActive(false);
    }
}
