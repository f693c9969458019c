using UnityEngine;

/// <summary>
/// Pooled explosive egg of the contact form: thrown ahead of the owner car onto the road, where it
/// lies until its lifetime ends; the first rival that touches it starts its countdown, and then its
/// blast gives the car effect to every rival in its radius (the timed egg,
/// PowerMainBhvExplosiveEgg_ctrl, goes off on landing instead).
/// </summary>
public class PowerMainBhvExplosiveEggContact_ctrl : MonoBehaviour, IPowerInhibitable
{
    #region Members
    [Header("ExplosiveEgg behaviour")]
    [SerializeField] private float m_lifetime;
    [SerializeField] private float m_timeToLocate = 0.5f;
    [SerializeField] private float m_chargeTime = 1f;
    [SerializeField] private float m_areaRadius = 5f;
    [SerializeField] private PowerBhvMoveLocate_ctrl m_powerBhvMove;
    [SerializeField] private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] private RemoteTrigger_Ctrl m_collTarget;
    /// <summary>
    /// The blast: a child area, initialized with the charge time and radius, and set off when a
    /// rival touches the egg.
    /// </summary>
    [SerializeField] private PowerBhvAreaSphereDetect_ctrl m_areaEffect;
    [SerializeField] private GameObject m_prefabVFXCountdown;
    [SerializeField] private GameObject m_prefabVFXBody;
    [SerializeField] private GameObject m_prefabVFXOnGround;
    [SerializeField] private GameObject m_prefabVFXHit;
    [SerializeField] private GameObject m_prefabVFXExplosion;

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

    private CarMaster3_ctrl m_carOwner;
    private PowerMaster_ctrl m_powerMaster;
    private Transform m_projectileParent;

    private IVFXPlayable m_vfxProjBody;
    private IVFXPlayable m_vfxProjOnGround;
    private IVFXPlayable m_vfxProjHit;
    private IVFXPlayable m_vfxProjInhibit;
    #endregion

    #region Implementation
    private void Awake()
    {
        // Subscribed once; pool reuse does not run Awake again.
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float timeToLocate, float lifetime, float chargeTime, float areaRadius, GameObject prefabVFXCountdown, GameObject prefabVFXBody, GameObject prefabVFXOnGround, GameObject prefabVFXHit, GameObject prefabVFXExplosion, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_projectileParent = projectileParent;
        m_timeToLocate = timeToLocate;
        m_lifetime = lifetime;
        m_chargeTime = chargeTime;
        m_areaRadius = areaRadius;

        m_prefabVFXCountdown = prefabVFXCountdown;
        m_prefabVFXBody = prefabVFXBody;
        m_prefabVFXOnGround = prefabVFXOnGround;
        m_prefabVFXHit = prefabVFXHit;
        m_prefabVFXExplosion = prefabVFXExplosion;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;
        m_prefabVFXInhibit = prefabVFXInhibit;

        m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, m_timeToLocate);

        // Starts hidden; only VirtualCreateBhv shows it.
        gameObject.SetActive(false);

        // The area counts the charge down and blasts the cars in its radius.
        m_areaEffect.Init(carOwner, m_powerMaster, powerStats, m_chargeTime, m_areaRadius, m_prefabVFXCountdown, m_prefabVFXExplosion, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);

        if (m_prefabVFXBody != null)
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXBody, transform, new LorbeNix.DVirtualTransform(transform));
        if (m_prefabVFXOnGround != null)
            m_vfxProjOnGround = PowerUtil.InstantiateVFX(m_prefabVFXOnGround, transform, new LorbeNix.DVirtualTransform(transform));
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

        // Touched: the egg goes off once; the area hits every car in its radius when the
        // charge is over, then the egg goes back to the pool.
        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();
        if (m_vfxProjHit != null)
            m_vfxProjHit.PlayVFX();
        m_areaEffect.Explode();

        CancelInvoke();
        Invoke("StopBhv", m_chargeTime);
        Invoke("VirtualDestroyBhv", m_chargeTime + 1.5f);
    }

    public void LaunchBhv(float xOffset, float distance)
    {
        m_isBhvRunning = true;
        transform.SetParent(null);

        // Thrown from the owner's speed, so it lands the distance given ahead of a moving car;
        // OnCompleteLocation runs once it lies on the road.
        float ownerSpeedMs = 0f;
        ICarPhysics carPhysics = m_carOwner.GetComponent<ICarPhysics>();
        if (carPhysics != null)
            ownerSpeedMs = carPhysics.speedMs;
        m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, ownerSpeedMs, distance, xOffset, OnCompleteLocation);

        // Asleep while it flies, so no car sets it off before it lands.
        m_collDetector.SleepTrigger();

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjOnGround != null)
            m_vfxProjOnGround.StopVFX();
        if (m_vfxProjBody != null)
            m_vfxProjBody.PlayVFX();

        // The lifetime counts from launch, the flight included.
        CancelInvoke();
        if (m_lifetime > 0f)
        {
            Invoke("StopBhv", m_lifetime);
            Invoke("VirtualDestroyBhv", m_lifetime + 0.2f);
        }
    }

    private void OnCompleteLocation()
    {
        if (m_vfxProjBody != null)
            m_vfxProjBody.StopVFX();
        if (m_vfxProjOnGround != null)
            m_vfxProjOnGround.PlayVFX();

        m_collDetector.WakeupTrigger(0.05f);
        m_collTarget.WakeupTrigger();
    }

    public void StopBhv()
    {
        m_powerBhvMove.StopMove();
        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();

        m_isBhvRunning = false;

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjOnGround != null)
            m_vfxProjOnGround.StopVFX();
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
