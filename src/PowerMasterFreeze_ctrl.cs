/*
 * Runs the freeze power. Init instantiates one ice projectile under this object, passes it the
 * speed, lifetime and effect prefabs, and optionally creates a launch effect. Launch plays the
 * effect, resets that projectile to this object's current pose and starts it, reusing the same
 * projectile every time. The tag and type default to Freeze and Ahead. VirtualCreate and
 * VirtualDestroy switch the active state and the alive flag, and Init must run before Launch.
 */
using UnityEngine;
using LorbeNix;
using RSP;

public class PowerMasterFreeze_ctrl : PowerMaster_ctrl
{
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField] [ReadOnly]     private PowerUpTag m_powerupTag = PowerUpTag.Freeze;
    [SerializeField] [ReadOnly]     private PowerUpType m_powerupType = PowerUpType.Ahead;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //Projectile configuration
    [Header("Projectile body")]
    [SerializeField]                private PowerMainBhvFreeze_ctrl m_prefabIceProjectile;
    /// <summary>
    /// Has no default in code, so it is 0 unless the serialized value sets it. It is passed to the
    /// projectile in Init.
    /// </summary>
    [SerializeField]                private float m_projectileLifetime;   
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXProjectileBody;

    //Car effect - Projectile
    [Header("Car effect")]
    [SerializeField]                private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStartCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXIdleCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXInhibit;

    /// <summary>
    /// The default of 90 km/h is passed to the projectile once, in Init.
    /// </summary>
    [SerializeField]                private float m_moveSpeedKmh = 90.0f;

    private PowerMainBhvFreeze_ctrl m_iceProjectile;
    private IVFXPlayable m_vfxProjLaunch;

    public override RSP.PowerUpTag powerupTag { 
        get { return m_powerupTag; } 
    }

    public override RSP.PowerUpType powerupType { 
        get { return m_powerupType; } 
    }

    public override RSP.PowerSharedStats_smodel powerStats { 
        get { return m_powerStats; }
        set { m_powerStats = value; }
    }

    public override bool isAlive {
        get { return m_isAlive; }
    }    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus) {
        // Projectile
        m_iceProjectile = GameObject.Instantiate(m_prefabIceProjectile, transform.position, transform.rotation, transform);
        // All configuration is handed over once here. Launch only repositions and starts the
        // projectile and passes none of these values again.
        m_iceProjectile.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_moveSpeedKmh,
                m_projectileLifetime,
                m_prefabVFXProjectileBody, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
        // Launch VFX
        if(m_prefabVFXLaunch) {
            // The launch effect is optional. With no prefab, m_vfxProjLaunch stays null and Launch
            // skips it.
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new LorbeNix.DVirtualTransform(transform));
        }
    }

    public override void Launch() {
        //Start VFX (ref PowerMotorSetupVFX_link)
        if(m_vfxProjLaunch != null) {
            m_vfxProjLaunch.PlayVFX();
            Debug.DrawRay(transform.position, transform.forward*5, Color.red, 10.0f);
        }
            //Start and activate motor bhv
            m_iceProjectile.VirtualCreateBhv(transform.position, transform.rotation);
            // The same projectile is used on every launch: VirtualCreateBhv moves it back to the
            // master's current pose just before this call starts it.
            m_iceProjectile.LaunchBhv();
    }
    public override void VirtualCreate(Vector3 position, Quaternion rotation) {
        // Reset the gameobject to the start
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        // Alive only between VirtualCreate and the next VirtualDestroy.
        m_isAlive = true;
    }

    public override void VirtualDestroy() {
        m_isAlive = false;
        gameObject.SetActive(false);
    }
}
