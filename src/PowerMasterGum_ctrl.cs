/*
 * Creates one gum projectile in Init as a child of this power and hands it the speed, lifetime,
 * stats and every VFX and car-effect prefab. Each Launch fires that same instance from the power's
 * current position and rotation. An optional launch VFX is built once in Init and played first
 * when present. VirtualCreate and VirtualDestroy place, show and hide the power, keeping isAlive
 * equal to its active state.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterGum_ctrl : PowerMaster_ctrl
{
    [Header("Main Launch")]
    [SerializeField] private GameObject m_prefabVFXLaunch;

    [Header("Twister body")]
    [SerializeField] private PowerMainBhvGum_ctrl m_prefabGumProjectile;
    [SerializeField] private GameObject m_prefabVFXGumBody;
    [SerializeField] private GameObject m_prefabVFXGumHit;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField] private GameObject m_prefabVFXInhibit;

    private PowerMainBhvGum_ctrl m_gumProjectile;
    private IVFXPlayable m_vfxProjLaunch;

    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly]private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField] private PowerUpTag m_powerupTag;
    [SerializeField] private PowerUpType m_powerupType = PowerUpType.Ahead;
    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    /// <summary>
    /// Floats are passed by value to the projectile in Init, so a change after Init does not reach
    /// it.
    /// </summary>
    [SerializeField] private float m_moveSpeedKmh = 200f;
    [SerializeField] private float m_gumLifetime = 20f;

    private void Start()
    {
    }

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        m_gumProjectile = Instantiate(m_prefabGumProjectile, transform.position, transform.rotation, transform);
        m_gumProjectile.Init(carOwner, this, raceStatus, transform, m_powerStats, m_moveSpeedKmh, m_gumLifetime, m_prefabVFXGumBody, m_prefabVFXGumHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);

        // When no launch prefab is set, m_vfxProjLaunch stays null and Launch plays no effect.
        if (m_prefabVFXLaunch)
        {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new DVirtualTransform(transform));
        }
    }

    public override void Launch()
    {
        if (m_vfxProjLaunch != null)
        {
            m_vfxProjLaunch.PlayVFX();
            Debug.DrawRay(transform.position, transform.forward * 5, Color.red, 10f);
        }

        // Requires Init first, as the projectile field is only assigned there; the projectile is
        // moved to the power's current pose before LaunchBhv.
        m_gumProjectile.VirtualCreateBhv(transform.position, transform.rotation);
        m_gumProjectile.LaunchBhv();
    }

    public override void VirtualCreate(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    /// <summary>
    /// Clears isAlive before deactivating, so the flag and the object's active state agree after
    /// the call.
    /// </summary>
    public override void VirtualDestroy()
    {
        m_isAlive = false;
        gameObject.SetActive(false);
    }
}
