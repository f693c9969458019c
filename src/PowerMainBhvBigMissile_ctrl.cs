/*
 * Runs a pooled missile projectile that follows the road and stuns the first other car its
 * detector touches. Init stores the configuration, prepares the follower movement and visual
 * effects, and leaves the object inactive. VirtualCreateBhv places and activates it, and LaunchBhv
 * detaches it, starts movement and sensing, and schedules a timed end. A hit, inhibit or lifetime
 * timeout stops the behaviour and later calls VirtualDestroyBhv, which returns the object to its
 * pool parent and raises onVirtualDestroy.
 */
using UnityEngine;
using LorbeNix;

public class PowerMainBhvBigMissile_ctrl : MonoBehaviour, IPowerInhibitable
{
    #region Private Fields
    [Header( "Projectile behaviour" )]
    [SerializeField]
    private float m_projectileLifetime;
    [SerializeField]
    private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField]
    private RemoteTrigger_Ctrl m_collTarget;
    [SerializeField]
    private PowerBhvMove_ctrl m_powerBhvMove;
    [SerializeField]
    private GameObject m_prefabVFXProjectileBody;

    [Header( "Car effect" )]
    [SerializeField]
    private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]
    private GameObject m_prefabVFXStartCarfx;
    [SerializeField]
    private GameObject m_prefabVFXIdleCarfx;
    [SerializeField]
    private GameObject m_prefabVFXStopCarfx;

    [Header( "Inhibit" )]
    [SerializeField]
    private GameObject m_prefabVFXInhibit;

    [Header( "Current status" )]
    [SerializeField]
    [ReadOnly]
    private bool m_isAlive;
    [SerializeField]
    [ReadOnly]
    private bool m_isBhvRunning;
    #endregion

    #region Private not Inspector set fields
    private RSP.PowerSharedStats_smodel m_powerStats;
    private CarMaster3_ctrl m_carOwner;
    private PowerMaster_ctrl m_powerMaster;
    private Transform m_bulletParent;
    private IVFXPlayable m_vfxProjBody;
    private IVFXPlayable m_vfxProjInhibit;
    #endregion

    #region Public Fields
    /// <summary>
    /// Raised with this missile at the end of VirtualDestroyBhv, after the object is deactivated.
    /// </summary>
    public System.Action<PowerMainBhvBigMissile_ctrl> onVirtualDestroy;
    #endregion

    #region MonoBehaviour Callbacks
    private void Awake()
    {
        // Subscribed once in Awake, so m_collDetector must be assigned in the inspector.
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }
    #endregion

    #region Public Methods
    public void Init( CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform bulletParent,
                      RSP.PowerSharedStats_smodel powerStats, float moveSpeedKmh, float projectileLifetime,
                      GameObject prefabVFXProjectileBody, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit )
    {
        m_powerStats = powerStats;
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_bulletParent = bulletParent;
        m_projectileLifetime = projectileLifetime;
        m_prefabVFXProjectileBody = prefabVFXProjectileBody;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;
        m_prefabVFXInhibit = prefabVFXInhibit;

        // The follower component is looked up on the move object's GameObject, so both must live
        // together.
        m_powerBhvMove.GetComponent< PowerBhvMoveFollower_ctrl >().InitPowerBhv( raceStatus, carOwner, moveSpeedKmh, false );
        // The object stays inactive until VirtualCreateBhv activates it.
        gameObject.SetActive( false );

        if( m_prefabVFXProjectileBody ) {
            // The effects are created as children of this object, so they travel with it and are
            // pooled with it.
            m_vfxProjBody = PowerUtil.InstantiateVFX( m_prefabVFXProjectileBody, transform, new LorbeNix.DVirtualTransform( transform ) );
        }

        if( m_prefabVFXInhibit ) {
            m_vfxProjInhibit = PowerUtil.InstantiateVFX( m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform( transform ) );
        }
    }
    #endregion

    // Update is called once per frame
    void Update () {
		
	}

    #region Private Methods
    private void OnTriggerEnterRemote( Collider coll )
    {
        MainObjectsAccess targetAccess = coll.GetComponent< MainObjectsAccess >();
        if( targetAccess != null ) {
            CarMaster3_ctrl carCtrl = targetAccess.GetComponentOptim< CarMaster3_ctrl >();
            if( carCtrl != null && carCtrl != m_carOwner ) {
                IPlayerStatus carStatus = carCtrl.GetComponent< IPlayerStatus >();
                // A car without a status component is still stunned.
                if( carStatus != null ) {
                    if( carStatus.isInvulnerable || carStatus.isUnderSpecialMove ) {
                        return;
                    }
                } 
                // The stun event fires first, then the car effect is spawned on the target; the
                // missile is returned two seconds later.
                StunRacerAccomplished( m_carOwner, carCtrl );
                PowerUtil.CreateCarEffect( true, m_prefabBhvCarEffect, carCtrl.gameObject, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx );
                StopBhv();
                Invoke( "VirtualDestroyBhv", 2f );
            }
        }
    }

    private void StunRacerAccomplished( CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget )
    {
        if( Gameplay_events.onStunRacer != null ) {
            Gameplay_events.onStunRacer( carOwner, carTarget, this.m_powerMaster );
        }
    }
    #endregion

    #region IPowerProjectile implementation
    public void LaunchBhv()
    {
        m_isBhvRunning = true;
        transform.SetParent( null );
        m_powerBhvMove.GetComponent< PowerBhvMoveFollower_ctrl >().StartPowerBhv( transform.position, transform.rotation, false );
        m_collDetector.WakeupTrigger();
        m_collTarget.WakeupTrigger();

        if ( m_vfxProjBody != null )
            m_vfxProjBody.PlayVFX();

        // Clears timers left over from a previous use of this pooled object.
        CancelInvoke();
        // With a lifetime of zero or less, only a hit, an inhibit or an external call ends the
        // flight.
        if( m_projectileLifetime > 0f ) {
            Invoke( "StopBhv", m_projectileLifetime );
            // Invoke finds methods by name, so renaming StopBhv or VirtualDestroyBhv silently
            // cancels these timers.
            Invoke( "VirtualDestroyBhv", m_projectileLifetime + 0.2f );
        }
    }

    public void StopBhv()
    {
        m_powerBhvMove.StopMove();
        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();
        m_isBhvRunning = false;

        if ( m_vfxProjBody != null ) 
            m_vfxProjBody.StopVFX();
    }

    public void VirtualCreateBhv( Vector3 position, Quaternion rotation )
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive( true );
        m_isAlive = true;
    }

    public void VirtualDestroyBhv()
    {
        // Cancels pending lifetime or hit timers, so only the first scheduled return takes effect.
        CancelInvoke();
        // StopBhv is skipped when the missile has already stopped.
        if( m_isBhvRunning ) {
            StopBhv();
        }
        m_isAlive = false;
        // Reparented before deactivation so the pooled object sits under its bullet parent.
        transform.SetParent( m_bulletParent );
        gameObject.SetActive( false );
        if( onVirtualDestroy != null ) {
            onVirtualDestroy( this );
        }
    }
    #endregion

    #region IPowerInhibitable implementation

    public void Inhibit()
    {
        if ( m_vfxProjInhibit != null )
            m_vfxProjInhibit.PlayVFX();

        StopBhv();
        Invoke( "VirtualDestroyBhv", 2f );
    }

    /// <summary>
    /// Explicit interface member that exposes this component's GameObject.
    /// </summary>
    GameObject IPowerInhibitable.gameObject
    {
        get
        {
            return gameObject;
        }
    }

    public GameObject GetObjOwner()
    {
        // Depends on Init having set the owner.
        return m_carOwner.gameObject;
    }
    #endregion
}
