/*
 * Drives one reusable explosive egg thrown from its owner's car to a located spot. Init stores the
 * timings, builds the body, ground-patch and hit VFX, hands the charge time, radius and explosion
 * and car-effect prefabs to the area detector, and hides the object. LaunchBhv reads the owner's
 * current speed and starts the locate mover with a distance and lateral offset. When the mover
 * reports arrival, OnCompleteLocation plays the patch VFX, calls Explode on the area detector and
 * schedules the stop and the hide. VirtualDestroyBhv returns the object to its parent inactive and
 * raises onVirtualDestroy for reuse.
 */
using System;
using UnityEngine;


public class PowerMainBhvExplosiveEgg_ctrl : MonoBehaviour, IPowerInhibitable
{

    [Header("ExplosiveEgg Behaviour")]

    [SerializeField] private float m_eggLifetime;
    [SerializeField] private PowerBhvMoveLocate_ctrl m_powerBhvMoveLocate;
    [SerializeField] private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] private RemoteTrigger_Ctrl m_collTarget;
    /// <summary>
    /// Despite its prefab prefix, this reference is initialised and exploded directly and is never
    /// instantiated in this class.
    /// </summary>
    [SerializeField] private PowerBhvAreaSphereDetect_ctrl m_prefabAreaEffect;

    [SerializeField] private GameObject m_prefabVFXCountdown;
    [SerializeField] private GameObject m_prefabVFXExplosiveEggBody;
    [SerializeField] private GameObject m_prefabVFXExplosiveEggOnGround;
    [SerializeField] private GameObject m_prefabVFXExplosiveEggHit;
    [SerializeField] private GameObject m_prefabVFXExplosion;

    [Header("Car effect")]

    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Current status")]
    [SerializeField, ReadOnly] private bool m_isAlive;
    [SerializeField, ReadOnly] private bool m_isBhvRunning;

    PowerBhvAreaSphereDetect_ctrl m_areaBhv;

    RSP.PowerSharedStats_smodel m_powerStats;
    CarMaster3_ctrl m_carOwner;
    PowerMaster_ctrl m_powerMaster;

    Transform m_projectileParent;

    IVFXPlayable m_vfxProCountdown;
    IVFXPlayable m_vfxExplosion;
    IVFXPlayable m_vfxProjPatch;
    IVFXPlayable m_vfxProjBody;
    IVFXPlayable m_vfxProjHit;
    IVFXPlayable m_vfxProjInhibit;


    /// <summary>
    /// Raised at the end of VirtualDestroyBhv, with the egg already inactive under
    /// m_projectileParent.
    /// </summary>
    public System.Action<PowerMainBhvExplosiveEgg_ctrl> onVirtualDestroy;


    /// <summary>
    /// Inspector defaults that Init overwrites with the values it receives.
    /// </summary>
    [SerializeField] private float m_timeToLocate = .5f;
    [SerializeField] private float m_chargeTime = 3f;
    [SerializeField] private float m_areaRadius = 5f;


    void Awake()
    {
        
    }


    public void Init(
        CarMaster3_ctrl carOwner,
        PowerMaster_ctrl powerMaster,
        RaceStatus_model raceStatus,
        Transform projectileParent,
        RSP.PowerSharedStats_smodel powerStats,
        float timeToLocate,
        float eggLifetime,
        float chargeTime,
        float areaRadius,
        GameObject prefabVFXCountdown, 
        GameObject prefabVFXProjectileBody,
        GameObject prefabVFXProjectilePatch,
        GameObject prefabVFXProjectileHit, 
        GameObject prefabVFXExplosion,
        PowerBhvCarEffect_ctrl prefabBhvCarEffect,
        GameObject prefabVFXStartCarfx,
        GameObject prefabVFXIdleCarfx,
        GameObject prefabVFXStopCarfx,
        GameObject prefabVFXInhibit
        )
    {
        m_powerStats = powerStats;
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;

        m_projectileParent = projectileParent;

        m_timeToLocate = timeToLocate;
        m_eggLifetime = eggLifetime;
        m_chargeTime = chargeTime;
        m_areaRadius = areaRadius;

        m_prefabVFXCountdown = prefabVFXCountdown;

        m_prefabVFXExplosiveEggOnGround = prefabVFXProjectilePatch;
        m_prefabVFXExplosiveEggBody = prefabVFXProjectileBody;
        m_prefabVFXExplosiveEggHit = prefabVFXProjectileHit;
        m_prefabVFXExplosion = prefabVFXExplosion;

        m_prefabBhvCarEffect = prefabBhvCarEffect;

        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;

        // The locate mover is given the time to reach its spot, not a speed.
        m_powerBhvMoveLocate.InitPowerBhv(raceStatus, carOwner, m_timeToLocate);
        // Kept hidden until VirtualCreateBhv shows it.
        gameObject.SetActive(false);

        m_prefabAreaEffect.Init(carOwner, m_powerMaster, powerStats, m_chargeTime, m_areaRadius, m_prefabVFXCountdown, m_prefabVFXExplosion, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);


        if (m_prefabVFXExplosiveEggBody)
        {
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXExplosiveEggBody, transform, new LorbeNix.DVirtualTransform(transform));
        }
        if (m_prefabVFXExplosiveEggOnGround)
        {
            m_vfxProjPatch = PowerUtil.InstantiateVFX(m_prefabVFXExplosiveEggOnGround, transform, new LorbeNix.DVirtualTransform(transform));
        }
        if (m_prefabVFXExplosiveEggHit)
        {
            m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXExplosiveEggHit, transform, new LorbeNix.DVirtualTransform(transform));
        }
    }



    public void LaunchBhv(float xOffset, float distance)
    {

        m_isBhvRunning = true;
        transform.SetParent(null);

        // Falls back to 0 m/s when the owner has no ICarPhysics.
        float carOwnerSpeedMS = 0f;
        ICarPhysics carPhysics = m_carOwner.GetComponent<ICarPhysics>();
        if (carPhysics != null)
        {
            carOwnerSpeedMS = carPhysics.speedMs;
        }

        // The mover calls OnCompleteLocation back when the egg reaches its spot; the explosion
        // starts only from there.
        m_powerBhvMoveLocate.StartPowerBhv(transform.position, transform.rotation, carOwnerSpeedMS, distance, xOffset, OnCompleteLocation);

        // The detector stays asleep here and in StopBhv.
        m_collDetector.SleepTrigger();

        // Clears VFX that may still be playing from the egg's previous use before the body VFX
        // starts.
        if (m_vfxProjHit != null)
        {
            m_vfxProjHit.StopVFX();
        }
        if (m_vfxExplosion != null)
        {
            m_vfxExplosion.StopVFX();
        }
        if (m_vfxProjPatch != null)
        {
            m_vfxProjPatch.StopVFX();
        }
        if (m_vfxProjBody != null)
        {
            m_vfxProjBody.PlayVFX();
        }

        // Only cancels old timers. The timed end is scheduled after landing, so flight time does
        // not count toward it.
        CancelInvoke();
    }

    void OnCompleteLocation()
    {
        if (m_vfxProjPatch != null)
        {
            m_vfxProjPatch.PlayVFX();
        }

        if(m_vfxProCountdown != null)
        {
            m_vfxProCountdown.PlayVFX();
        }

        // Explode is called at landing, and the stop timer below uses the same m_chargeTime the
        // detector received in Init.
        m_prefabAreaEffect.Explode();

        // m_eggLifetime only decides whether the timers are set; their delays come from
        // m_chargeTime. With a charge time of 3, StopBhv runs 3 s after landing and
        // VirtualDestroyBhv at 4.5 s. With a lifetime of zero or less, the egg stays until Inhibit
        // or another caller destroys it.
        if (m_eggLifetime > 0f)
        {
            Invoke("StopBhv", m_chargeTime);
            Invoke("VirtualDestroyBhv", m_chargeTime + 1.5f);
        }
    }


    public void StopBhv()
    {
        m_powerBhvMoveLocate.StopMove();

        m_collDetector.SleepTrigger();

        m_isBhvRunning = false;

        if (m_vfxProjHit != null)
        {
            m_vfxProjHit.StopVFX();
        }
        if (m_vfxProjPatch != null)
        {
            m_vfxProjPatch.StopVFX();
        }
        if (m_vfxProjBody != null)
        {
            m_vfxProjBody.StopVFX();
        }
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
        // Cancels remaining timers so that a second destroy is not queued behind this one.
        CancelInvoke();

        // Skips StopBhv when it has already run through its timer or through Inhibit.
        if (m_isBhvRunning)
        {
            StopBhv();
        }

        m_isAlive = false;

        transform.SetParent(m_projectileParent);
        gameObject.SetActive(false);

        if (onVirtualDestroy != null)
        {
            onVirtualDestroy(this);
        }
    }

    /// <summary>
    /// Stops at once and hides 2 s later. Landing timers that are still pending stay queued, and
    /// the first VirtualDestroyBhv cancels the rest.
    /// </summary>
    public void Inhibit()
    {

        if (m_vfxProjInhibit != null)
        {
            m_vfxProjInhibit.PlayVFX();
        }

        StopBhv();
        Invoke("VirtualDestroyBhv", 2f);
    }

    public GameObject GetObjOwner()
    {
        return m_carOwner.gameObject;
    }

    /// <summary>
    /// Explicit implementation that gives interface callers this component's gameObject.
    /// </summary>
    GameObject IPowerInhibitable.gameObject { get { return this.gameObject; } }
}
