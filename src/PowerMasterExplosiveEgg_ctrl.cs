/*
 * Runs the explosive-egg power. Init builds a pool of egg behaviours, passing each one the
 * placement timing, lifetime, charge time, area radius and effect prefabs, plus an optional launch
 * effect. Each Launch resets every pooled egg to this object's current pose and starts it. Delays
 * are spread evenly over one second centred on zero, and distances grow with the egg's index.
 * VirtualCreate and VirtualDestroy only switch the active state and the flag behind isAlive, and
 * Init has to run before Launch, which reads the pool Init creates.
 */
using System.Collections.Generic;
using UnityEngine;
using RSP;

public class PowerMasterExplosiveEgg_ctrl : PowerMaster_ctrl
{
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField]                private RSP.PowerUpTag m_powerupTag;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //ExplosiveEgg configuration
    [Header("ExplosiveEgg body")]
    [SerializeField]                private PowerMainBhvExplosiveEgg_ctrl m_prefabExplosiveEggBody;
    [Header("ExplosiveEgg Area Setup")]
    [SerializeField]                private PowerBhvAreaSphereDetect_ctrl m_prefabAreaDetector;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXCountdown;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosion;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggBody;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggOnGround;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggHit;

    //Car effect - ExplosiveEgg
    [Header("Car effect")]
    [SerializeField]                private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStartCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXIdleCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXInhibit;

    private PowerBhvAreaSphereDetect_ctrl m_areaBhv;

    //ExplosiveEgg configuration
    [SerializeField]                private PowerUpType m_powerupType = PowerUpType.Ahead;
    [SerializeField]                private float m_timeToLocate = 0.5f;
    [SerializeField]                private float m_explosiveEggLifetime = 20.0f;
    /// <summary>
    /// Sets the pool size in Init. Launch divides its one-second delay window by this count minus
    /// one.
    /// </summary>
    [SerializeField]                private int m_explosiveEggCount = 3;
    [SerializeField]                private float m_locateDistanceFromCar = 10f;
    /// <summary>
    /// Egg i is placed m_locateDistanceFromCar + i*m_locateDistanceStep away, so the defaults give
    /// 10, 14 and 18.
    /// </summary>
    [SerializeField]                private float m_locateDistanceStep = 4f;
    [SerializeField]                private float m_chargeTime = 1f;
    [SerializeField]                private float m_areaRadius = 5f;

    private List<PowerMainBhvExplosiveEgg_ctrl> m_explosiveEggProjectiles;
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


    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus) {
        m_explosiveEggProjectiles = new List<PowerMainBhvExplosiveEgg_ctrl>();
        for(int i=0; i<m_explosiveEggCount; ++i) {
            // Each egg is parented to this master at its pose. All configuration is passed in once
            // here, and Launch does not pass it again.
            PowerMainBhvExplosiveEgg_ctrl explosiveEggBhv = GameObject.Instantiate(m_prefabExplosiveEggBody, transform.position, transform.rotation, transform);
            explosiveEggBhv.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_timeToLocate,
                m_explosiveEggLifetime,
                m_chargeTime,
                m_areaRadius,
                m_prefabVFXCountdown,
                m_prefabVFXExplosiveEggBody,
                m_prefabVFXExplosiveEggOnGround,
                m_prefabVFXExplosiveEggHit,
                m_prefabVFXExplosion, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_explosiveEggProjectiles.Add(explosiveEggBhv);
        }
        // The launch effect is optional. With no prefab assigned, the field stays null and Launch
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

        //Start and activate motor bhv
        float spawningDelayMax = 1f;
        // Splits the one-second window into count-1 equal gaps so the first and last eggs sit at
        // its two ends. With three eggs the increment is 1/2 = 0.5.
        float delayIncrement = spawningDelayMax / (m_explosiveEggProjectiles.Count-1);
        for(int i=0; i<m_explosiveEggProjectiles.Count; ++i) {
            m_explosiveEggProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            // The delay is i*increment - 0.5, so the first egg always gets -0.5 and the last gets
            // 0.5. Three eggs get -0.5, 0 and 0.5, and with the defaults their distances are 10,
            // 14 and 18.
            m_explosiveEggProjectiles[i].LaunchBhv((((float)i*delayIncrement)-spawningDelayMax/2f), (m_locateDistanceFromCar + m_locateDistanceStep*(float)i));
        }
    }


    /// <summary>
    /// Places and activates the master. Launch later reads this transform to spawn the eggs.
    /// </summary>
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
