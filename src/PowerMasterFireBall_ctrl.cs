/*
 * Runs the single-fireball power. Init instantiates one fireball behaviour under this object,
 * passes it the speed, lifetime and effect prefabs, and optionally creates a launch effect. Launch
 * plays that effect, resets the same fireball to this object's current pose and starts it, so one
 * fireball is reused for every launch. VirtualCreate and VirtualDestroy only change the active
 * state and the flag behind isAlive. Init must come before Launch, since the fireball reference is
 * set only there.
 */
using UnityEngine;
using RSP;

public class PowerMasterFireBall_ctrl : PowerMaster_ctrl
{   
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField]                private RSP.PowerUpTag m_powerupTag;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //Twister configuration
    [Header("Twister body")]
    [SerializeField]                private PowerMainBhvFireBall_ctrl m_prefabFireballProjectile;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXCocoBody;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXCocoHit;

    //Car effect - Twister
    [Header("Car effect")]
    [SerializeField]                private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStartCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXIdleCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStopCarfx;
    
    [Header("Inhibit")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXInhibit;

    //Twister configuration
    [SerializeField]                private PowerUpType m_powerupType = PowerUpType.Ahead;
    /// <summary>
    /// Passed by value to the fireball in Init, so editing it later does not change a fireball that
    /// already exists.
    /// </summary>
    [SerializeField]                private float m_moveSpeedKmh = 200.0f;
    [SerializeField]                private float m_fireballLifetime = 20.0f;

    private PowerMainBhvFireBall_ctrl m_fireballProjectile;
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
        // Created once and parented to this master at its pose. Launch reuses this instance
        // instead of creating a new one.
        m_fireballProjectile = GameObject.Instantiate(m_prefabFireballProjectile, transform.position, transform.rotation, transform);
            m_fireballProjectile.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_moveSpeedKmh,
                m_fireballLifetime,
                m_prefabVFXCocoBody,
                m_prefabVFXCocoHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
        // The launch effect is optional. Without a prefab, m_vfxProjLaunch stays null and Launch
        // skips it.
        if(m_prefabVFXLaunch) {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new LorbeNix.DVirtualTransform(transform));
        }
    }

    public override void Launch() {
        //Start VFX (ref PowerMotorSetupVFX_link)
        if(m_vfxProjLaunch != null) {
            m_vfxProjLaunch.PlayVFX();
            Debug.DrawRay(transform.position, transform.forward*5, Color.red, 10.0f);
        }

            // Resetting to the master's current pose before LaunchBhv means each launch of the
            // reused fireball starts from where the master is at that moment.
            m_fireballProjectile.VirtualCreateBhv(transform.position, transform.rotation);
            m_fireballProjectile.LaunchBhv();
    }

    public override void VirtualCreate(Vector3 position, Quaternion rotation) {
        // Reset the gameobject to the start
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    public override void VirtualDestroy() {
        m_isAlive = false;
        gameObject.SetActive(false);
    }
}
