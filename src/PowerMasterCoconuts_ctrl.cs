/*
 * Runs the coconut power. Init builds a pool of coconut behaviours, passing each one the speed,
 * lifetime and effect prefabs, plus an optional launch effect. Each Launch reuses the pool,
 * resetting every coconut to this object's current pose and starting it after a delay set by its
 * index. LaunchBhv gets only a delay here, with no distance. VirtualCreate and VirtualDestroy
 * switch the active state and the flag behind isAlive, and Init must come before Launch because
 * the list Launch walks exists only after Init.
 */
using System.Collections.Generic;
using UnityEngine;
using RSP;
public class PowerMasterCoconuts_ctrl : PowerMaster_ctrl
{   
    [SerializeField] [ReadOnly]     private PowerUpTag m_powerupTag;
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //Twister configuration
    [Header("Twister body")]
    [SerializeField]                private PowerMainBhvCoconut_ctrl m_prefabCocoProjectile;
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
    [SerializeField] [ReadOnly]     private PowerUpType m_powerupType = PowerUpType.Ahead;
    /// <summary>
    /// Passed by value to every coconut in Init, so changing it later does not affect coconuts that
    /// already exist.
    /// </summary>
    [SerializeField]                private float m_moveSpeedKmh = 200.0f;
    [SerializeField]                private float m_coconutLifetime = 20.0f;
    [SerializeField]                private int m_coconutsCount = 3;

    private List<PowerMainBhvCoconut_ctrl> m_cocoProjectiles;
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
        m_cocoProjectiles = new List<PowerMainBhvCoconut_ctrl>();
        for(int i=0; i<m_coconutsCount; ++i) {
            // Each coconut is parented to this master and spawned at its pose. A count of zero or
            // less gives an empty pool, and Launch then starts nothing.
            PowerMainBhvCoconut_ctrl coconutBhv = GameObject.Instantiate(m_prefabCocoProjectile, transform.position, transform.rotation, transform);
            coconutBhv.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_moveSpeedKmh,
                m_coconutLifetime,
                m_prefabVFXCocoBody,
                m_prefabVFXCocoHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_cocoProjectiles.Add(coconutBhv);
        }
        // The launch effect is optional. With no prefab assigned, m_vfxProjLaunch stays null and
        // Launch skips it.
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

        //Start and activate motor bhv
        float totalDelay = 0.6f;
        // The loop runs over the pool built in Init, so its length is the m_coconutsCount value
        // that was in force when Init ran.
        for(int i=0; i<m_cocoProjectiles.Count; ++i) {
            // Puts each pooled coconut back at the master's pose at call time, so repeated
            // launches start from where the master is now.
            m_cocoProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            // The delay is i*0.6 - 0.6, so three coconuts get -0.6, 0 and 0.6, a fixed 0.6 gap
            // between neighbours.
            m_cocoProjectiles[i].LaunchBhv((((float)i*totalDelay)-totalDelay));
        }
    }


    public override void VirtualCreate(Vector3 position, Quaternion rotation) {
        // Reset the gameobject to the start
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    /// <summary>
    /// The flag is cleared before deactivating, so isAlive is false by the time the object goes
    /// inactive.
    /// </summary>
    public override void VirtualDestroy() {
        m_isAlive = false;
        gameObject.SetActive(false);
    }


}
