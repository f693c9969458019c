using UnityEngine;

/// <summary>
/// Pooled projectile that runs along the road after the cars ahead; the first rival it reaches gets
/// the car effect and the hit effect, then it goes back to the pool (fireball, gum, freeze).
/// </summary>
public abstract class PowerMainBhvRoadProjectile_ctrl : MonoBehaviour, IPowerInhibitable
{
    #region Members
    [Header("Projectile behaviour")]
    [SerializeField] private float m_lifetime;
    [SerializeField] private PowerBhvMoveFollower_ctrl m_powerBhvMove;
    [SerializeField] private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] private RemoteTrigger_Ctrl m_collTarget;
    [SerializeField] private GameObject m_prefabVFXBody;
    [SerializeField] private GameObject m_prefabVFXHit;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField] private GameObject m_prefabVFXInhibit;

    [Header("Current status")]
    [SerializeField, ReadOnly] private bool m_isAlive;
    [SerializeField, ReadOnly] private bool m_isBhvRunning;

    private RSP.PowerSharedStats_smodel m_powerStats;
    private CarMaster3_ctrl m_carOwner;
    private PowerMaster_ctrl m_powerMaster;
    private Transform m_projectileParent;

    private IVFXPlayable m_vfxProjBody;
    private IVFXPlayable m_vfxProjHit;
    private IVFXPlayable m_vfxProjInhibit;
    #endregion

    #region Implementation
    private void Awake()
    {
        // Subscribed once; pool reuse does not run Awake again.
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float moveSpeedKmh, float lifetime, GameObject prefabVFXProjectileBody, GameObject prefabVFXProjectileHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        m_powerStats = powerStats;
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_projectileParent = projectileParent;
        m_lifetime = lifetime;

        m_prefabVFXBody = prefabVFXProjectileBody;
        m_prefabVFXHit = prefabVFXProjectileHit;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;
        m_prefabVFXInhibit = prefabVFXInhibit;

        m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, moveSpeedKmh, false);

        // Starts hidden; only VirtualCreateBhv shows it.
        gameObject.SetActive(false);

        if (m_prefabVFXBody != null)
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXBody, transform, new LorbeNix.DVirtualTransform(transform));
        if (m_prefabVFXHit != null)
            m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXHit, transform, new LorbeNix.DVirtualTransform(transform));
        if (m_prefabVFXInhibit != null)
            m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform(transform));
    }

    private void OnTriggerEnterRemote(Collider coll)
    {
        MainObjectsAccess objAccess = coll.GetComponent<MainObjectsAccess>();
        if (objAccess == null)
            return;

        CarMaster3_ctrl carTarget = objAccess.GetComponentOptim<CarMaster3_ctrl>();
        if (carTarget == null || carTarget == m_carOwner)
            return;

        // Protected racers are passed by without using the projectile up.
        IPlayerStatus playerStatus = carTarget.GetComponent<IPlayerStatus>();
        if (playerStatus != null && (playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove))
            return;

        StunRacerAccomplished(m_carOwner, carTarget);
        PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);

        // One hit: the projectile stops, shows its hit and goes back to the pool.
        StopBhv();
        if (m_vfxProjHit != null)
            m_vfxProjHit.PlayVFX();
        Invoke("VirtualDestroyBhv", 2f);
    }

    private void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget)
    {
        if (Gameplay_events.onStunRacer != null)
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
    }

    public void LaunchBhv()
    {
        m_isBhvRunning = true;
        // Detached so it moves along the road in world space.
        transform.SetParent(null);

        m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, true, 0f);

        // The detector wakes a little later so the owner is not hit at launch.
        m_collDetector.WakeupTrigger(0.2f);
        m_collTarget.WakeupTrigger();

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjBody != null)
            m_vfxProjBody.PlayVFX();

        CancelInvoke();
        if (m_lifetime > 0f)
        {
            Invoke("StopBhv", m_lifetime);
            Invoke("VirtualDestroyBhv", m_lifetime + 0.2f);
        }
    }

    public void StopBhv()
    {
        m_powerBhvMove.StopMove();
        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();

        m_isBhvRunning = false;

        if (m_vfxProjBody != null)
            m_vfxProjBody.StopVFX();
    }

    public void VirtualCreateBhv(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);

        m_isAlive = true;
    }

    public void VirtualDestroyBhv()
    {
        CancelInvoke();
        if (m_isBhvRunning)
            StopBhv();

        m_isAlive = false;

        // Back under the pool parent, ready for the next launch.
        transform.SetParent(m_projectileParent);
        gameObject.SetActive(false);
    }

    public void Inhibit()
    {
        if (m_vfxProjInhibit != null)
            m_vfxProjInhibit.PlayVFX();

        StopBhv();
        Invoke("VirtualDestroyBhv", 2f);
    }
    #endregion

    #region IPowerInhibitable
    public GameObject GetObjOwner()
    {
        return m_carOwner.gameObject;
    }

    GameObject IPowerInhibitable.gameObject { get { return gameObject; } }
    #endregion
}
