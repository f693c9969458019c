/*
 * Drives one reusable coconut projectile fired from its owner's car, with the same life cycle as
 * the other projectile behaviours: Init, VirtualCreateBhv, LaunchBhv, then StopBhv and
 * VirtualDestroyBhv. Init builds up to three VFX (body, hit and inhibit) under this transform and
 * hides the object. LaunchBhv detaches it, starts the follower mover with a lateral offset, wakes
 * the triggers and schedules a timed end. A hit on an unprotected rival car raises the stun event,
 * creates the car effect through PowerUtil, stops the flight and plays the hit VFX.
 * VirtualDestroyBhv hides the object under its parent and raises onVirtualDestroy so the instance
 * can be reused.
 */
using System;
using UnityEngine;


public class PowerMainBhvCoconut_ctrl : MonoBehaviour, IPowerInhibitable
{

    [Header("Coco behaviour")]

    [SerializeField] private float m_cocoLifetime;
    /// <summary>
    /// Declared as the base mover. Init and LaunchBhv fetch the PowerBhvMoveFollower_ctrl on the
    /// same object, while StopBhv calls StopMove through this reference.
    /// </summary>
    [SerializeField] private PowerBhvMove_ctrl m_powerBhvMove;
    [SerializeField] private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] private RemoteTrigger_Ctrl m_collTarget;


    [SerializeField] private GameObject m_prefabVFXCocoBody;
    [SerializeField] private GameObject m_prefabVFXCocoHit;

    [Header("Car effect")]

    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;


    [Header("Inhibit")]

    [SerializeField] private GameObject m_prefabVFXInhibit;

    [Header("Current status")]
    [SerializeField, ReadOnly]private bool m_isAlive;
    [SerializeField, ReadOnly]private bool m_isBhvRunning;

    RSP.PowerSharedStats_smodel m_powerStats;
    CarMaster3_ctrl m_carOwner;
    PowerMaster_ctrl m_powerMaster;

    Transform m_projectileParent;

    IVFXPlayable m_vfxProjBody;
    IVFXPlayable m_vfxProjHit;
    IVFXPlayable m_vfxProjInhibit;


    /// <summary>
    /// Raised last in VirtualDestroyBhv, once the object is inactive and back under
    /// m_projectileParent.
    /// </summary>
    public System.Action<PowerMainBhvCoconut_ctrl> onVirtualDestroy;


    void Awake()
    {
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }


    public void Init(
        CarMaster3_ctrl carOwner,
        PowerMaster_ctrl powerMaster,
        RaceStatus_model raceStatus,
        Transform projectileParent,
        RSP.PowerSharedStats_smodel powerStats,
        float moveSpeedKmh,
        float cocoLifetime,
        GameObject prefabVFXProjectileBody,
        GameObject prefabVFXProjectileHit,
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

        m_cocoLifetime = cocoLifetime;
        m_prefabVFXCocoBody = prefabVFXProjectileBody;
        m_prefabVFXCocoHit = prefabVFXProjectileHit;

        m_prefabBhvCarEffect = prefabBhvCarEffect;

        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;

        m_prefabVFXInhibit = prefabVFXInhibit;

        m_powerBhvMove.GetComponent<PowerBhvMoveFollower_ctrl>().InitPowerBhv(raceStatus, carOwner, moveSpeedKmh, false);
        // Starts hidden; VirtualCreateBhv is what shows it.
        gameObject.SetActive(false);


        if (m_prefabVFXCocoBody)
        {
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXCocoBody, transform, new LorbeNix.DVirtualTransform(transform));
        }
        if (m_prefabVFXCocoHit)
        {
            m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXCocoHit, transform, new LorbeNix.DVirtualTransform(transform));
        }
        if (m_prefabVFXInhibit)
        {
            m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform(transform));
        }
    }


    void Update()
    {
    }

    /// <summary>
    /// Ignores colliders without MainObjectsAccess, without a car, or belonging to the owner. An
    /// invulnerable or special-moving car returns early and leaves the coconut flying, while a car
    /// without IPlayerStatus is hit.
    /// </summary>
    void OnTriggerEnterRemote(Collider coll)
    {
        MainObjectsAccess mainObj = coll.GetComponent<MainObjectsAccess>();
        if (mainObj != null)
        {

            CarMaster3_ctrl carRecv = mainObj.GetComponentOptim<CarMaster3_ctrl>();
            if (carRecv != null && carRecv != m_carOwner)
            {
                IPlayerStatus playerStatus = carRecv.GetComponent<IPlayerStatus>();
                if (playerStatus != null)
                {
                    if (playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove)
                    {
                        return;
                    }
                }

                StunRacerAccomplished(m_carOwner, carRecv);
                
                PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carRecv, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);

                StopBhv();


                // Played after StopBhv because StopBhv stops the hit VFX; in the reverse order the
                // hit VFX would be cut off at once.
                if(m_vfxProjHit != null)
                {
                    m_vfxProjHit.PlayVFX();
                }

                // Earlier lifetime timers remain queued, and the first VirtualDestroyBhv to run
                // cancels the rest.
                Invoke("VirtualDestroyBhv", 2f);
            }
        }
    }

    void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget)
    {
        if (Gameplay_events.onStunRacer != null)
        {
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
        }
    }


    public void LaunchBhv(float xOffset)
    {

        m_isBhvRunning = true;
        transform.SetParent(null);

        m_powerBhvMove.GetComponent<PowerBhvMoveFollower_ctrl>().StartPowerBhv(transform.position, transform.rotation, true, xOffset);

        m_collDetector.WakeupTrigger(0.5f);
        m_collTarget.WakeupTrigger();

        // Stops a hit VFX that may still be playing from this instance's previous use, since after
        // a hit VirtualDestroyBhv skips StopBhv and leaves it running.
        if(m_vfxProjHit != null)
        {
            m_vfxProjHit.StopVFX();
        }
        if (m_vfxProjBody != null)
        {
            m_vfxProjBody.PlayVFX();
        }

        // Removes timers from an earlier launch before scheduling new ones.
        CancelInvoke();
        // With a lifetime of 6, StopBhv runs at 6 s and VirtualDestroyBhv at 6.2 s. With zero or
        // less, only a hit or Inhibit ends the flight.
        if (m_cocoLifetime > 0f)
        {
            Invoke("StopBhv", m_cocoLifetime);
            Invoke("VirtualDestroyBhv", m_cocoLifetime + 0.2f);
        } 
    }

    public void StopBhv()
    {
        m_powerBhvMove.StopMove();

        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();

        m_isBhvRunning = false;

        if (m_vfxProjHit != null)
        {
            m_vfxProjHit.StopVFX();
        }
        if(m_vfxProjBody != null)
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
        // Cancels pending calls so that a queued second destroy never runs.
        CancelInvoke();

        // False after a hit or Inhibit, which have already called StopBhv.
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

    public void Inhibit()
    {
        if (m_vfxProjInhibit != null)
        {
            m_vfxProjInhibit.PlayVFX();
        }

        StopBhv();
        // Stops at once and hides 2 s later, leaving the inhibit VFX visible in the meantime.
        Invoke("VirtualDestroyBhv", 2f);
    }

    public GameObject GetObjOwner()
    {
        return m_carOwner.gameObject;
    }

    /// <summary>
    /// Explicit implementation that returns this component's gameObject to interface callers.
    /// </summary>
    GameObject IPowerInhibitable.gameObject { get { return this.gameObject; } }
}
