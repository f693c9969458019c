using UnityEngine;

/// <summary>
/// A pooled power body's part that the bodies on the road share (PowerMainBhvOilPatch_ctrl, laid on
/// it, and PowerMainBhvRoadProjectile_ctrl, running along it): the rival that its detector finds,
/// the car effect that it gives, its stop, its show at the launch point, its way back to the pool,
/// and its inhibition by a shield.
/// </summary>
public abstract class PowerMainBhvPooled_ctrl : MonoBehaviour, IPowerInhibitable
{
    #region Members
    [SerializeField] protected RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] protected RemoteTrigger_Ctrl m_collTarget;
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
    [SerializeField, ReadOnly] protected bool m_isBhvRunning;

    private RSP.PowerSharedStats_smodel m_powerStats;
    protected CarMaster3_ctrl m_carOwner;
    protected PowerMaster_ctrl m_powerMaster;
    protected Transform m_projectileParent;

    protected IVFXPlayable m_vfxProjBody;
    protected IVFXPlayable m_vfxProjHit;
    protected IVFXPlayable m_vfxProjInhibit;
    #endregion

    #region Implementation
    /// <summary>The body's move along the road.</summary>
    protected abstract PowerBhvMove_ctrl bhvMove { get; }

    /// <summary>The owner, the pool, the car effect and the effects that the body shows; the body
    /// starts hidden.</summary>
    protected void InitPooled(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, GameObject prefabVFXBody, GameObject prefabVFXHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        m_powerStats = powerStats;
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_projectileParent = projectileParent;

        m_prefabVFXBody = prefabVFXBody;
        m_prefabVFXHit = prefabVFXHit;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;
        m_prefabVFXInhibit = prefabVFXInhibit;

        // Starts hidden; only VirtualCreateBhv shows it.
        gameObject.SetActive(false);

        if (m_prefabVFXBody != null)
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXBody, transform, new LorbeNix.DVirtualTransform(transform));
        if (m_prefabVFXHit != null)
            m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXHit, transform, new LorbeNix.DVirtualTransform(transform));
        if (m_prefabVFXInhibit != null)
            m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform(transform));
    }

    private void Awake()
    {
        // Subscribed once; pool reuse does not run Awake again.
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }

    private void OnTriggerEnterRemote(Collider coll)
    {
        MainObjectsAccess objAccess = coll.GetComponent<MainObjectsAccess>();
        if (objAccess == null)
            return;

        CarMaster3_ctrl carTarget = objAccess.GetComponentOptim<CarMaster3_ctrl>();
        if (carTarget == null || carTarget == m_carOwner)
            return;

        Touched(carTarget);
    }

    /// <summary>A rival reached the body.</summary>
    protected abstract void Touched(CarMaster3_ctrl carTarget);

    /// <summary>The rival gets the car effect, and the hit is told.</summary>
    protected void HitCar(CarMaster3_ctrl carTarget)
    {
        StunRacerAccomplished(m_carOwner, carTarget);
        PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    private void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget)
    {
        if (Gameplay_events.onStunRacer != null)
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
    }

    public virtual void StopBhv()
    {
        bhvMove.StopMove();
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
