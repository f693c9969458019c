/*
 * Drives one reusable projectile fired from its owner's car. Init stores the owner, stats and
 * prefabs, builds the body and inhibit VFX under this transform, and hides the object.
 * VirtualCreateBhv then places and shows it, and LaunchBhv detaches it, starts the follower mover,
 * wakes both triggers and schedules a timed end. When it touches another car that is neither
 * invulnerable nor under a special move, it raises the stun event, applies a kinematic-speed car
 * effect and ends its flight. Every end path leads to VirtualDestroyBhv, which hides the object
 * under its parent rather than destroying it, so the same instance can be launched again.
 */
using System;
using UnityEngine;


public class PowerMainBhvBubble_ctrl : MonoBehaviour, IPowerInhibitable
{

    [Header("Projectile behaviour")]

    [SerializeField] private float m_projectileLifetime;
    [SerializeField] private RemoteTrigger_Ctrl m_collDetector;
    [SerializeField] private RemoteTrigger_Ctrl m_collTarget;
    [SerializeField] private PowerBhvMoveFollower_ctrl m_powerBhvMove;
    [SerializeField] private GameObject m_prefabVFXProjectileBody;

    [Header("Car effect")]

    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;


    [Header("Inhibit")]

    [SerializeField] private GameObject m_prefabVFXInhibit;


    [Header("Current status")]
    [SerializeField, ReadOnly] private bool m_isAlive;
    [SerializeField, ReadOnly]private bool m_isBhvRunning;

    RSP.PowerSharedStats_smodel m_powerStats;
    CarMaster3_ctrl m_carOwner;
    PowerMaster_ctrl m_powerMaster;

    Transform m_bulletParent;

    IVFXPlayable m_vfxProjBody;
    IVFXPlayable m_vfxProjInhibit;


    /// <summary>
    /// Raised at the end of VirtualDestroyBhv, after the object is inactive and back under
    /// m_bulletParent.
    /// </summary>
    public System.Action<PowerMainBhvBubble_ctrl> onVirtualDestroy;


    void Awake()
    {
        // Subscribed once per instance here rather than in Init, so repeated Init or launch calls
        // never add a second handler.
        m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
    }


    public void Init(
        CarMaster3_ctrl carOwner,
        PowerMaster_ctrl powerMaster,
        RaceStatus_model raceStatus,
        Transform bulletParent,
        RSP.PowerSharedStats_smodel powerStats,
        float moveSpeedKmh,
        float projectileLifetime,
        GameObject prefabVFXProjectileBody,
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

        m_bulletParent = bulletParent;

        m_projectileLifetime = projectileLifetime;
        m_prefabVFXProjectileBody = prefabVFXProjectileBody;

        m_prefabBhvCarEffect = prefabBhvCarEffect;

        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;

        m_prefabVFXInhibit = prefabVFXInhibit;

        m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, moveSpeedKmh,false);
        // Starts hidden; it only becomes visible through VirtualCreateBhv.
        gameObject.SetActive(false);

        // VFX instances exist only for assigned prefabs, which is why every later use checks them
        // for null.
        if (m_prefabVFXProjectileBody)
        {
            m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXProjectileBody, transform, new LorbeNix.DVirtualTransform(transform));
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
    /// Runs on the detector's trigger. Colliders without MainObjectsAccess, without a car, or
    /// belonging to the owner are ignored. A protected target makes it return early and the
    /// projectile keeps flying, while a car with no IPlayerStatus is hit.
    /// </summary>
    void OnTriggerEnterRemote(Collider coll)
    {
        MainObjectsAccess mainObj = coll.GetComponent<MainObjectsAccess>();
        if(mainObj != null)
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

                PowerBhvCarEffect_ctrl bhvCarEffect = PowerUtil.CreateCarEffect(m_prefabBhvCarEffect, carRecv);

                bhvCarEffect.GetComponent<PowerBhvCarEffectKinematicSpeed_ctrl>().Init(carRecv.gameObject, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, 5f, false, true);

                bhvCarEffect.StartCarEffect();

                // Stops movement, triggers and body VFX now, but the object stays shown for 2 s
                // before VirtualDestroyBhv hides it. Timers from LaunchBhv are not cancelled here,
                // so whichever VirtualDestroyBhv fires first cancels the rest.
                StopBhv();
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


    public void LaunchBhv()
    {

        m_isBhvRunning = true;
        // Detaches from the parent so the projectile moves in world space, independent of the car.
        transform.SetParent(null);

        m_powerBhvMove.GetComponent<PowerBhvMoveFollower_ctrl>().StartPowerBhv(transform.position, transform.rotation, false, 0f);

        m_collDetector.WakeupTrigger();
        m_collTarget.WakeupTrigger();

        if (m_vfxProjBody != null)
        {
            m_vfxProjBody.PlayVFX();
        }

        // Clears timers left over from a previous launch of this instance before scheduling new
        // ones.
        CancelInvoke();
        // With a lifetime of 4, StopBhv runs at 4 s and VirtualDestroyBhv at 4.2 s. At zero or
        // below nothing is scheduled, so only a hit or Inhibit ends the flight.
        if (m_projectileLifetime > 0f)
        {
            Invoke("StopBhv", m_projectileLifetime);
            Invoke("VirtualDestroyBhv", m_projectileLifetime + 0.2f);
        } 
    }

    public void StopBhv()
    {
        m_powerBhvMove.StopMove();

        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();

        m_isBhvRunning = false;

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
        // Cancels all pending calls so that a later timer does not repeat a destroy that has
        // already happened.
        CancelInvoke();

        // Skips StopBhv when a hit or Inhibit has already stopped the behaviour.
        if (m_isBhvRunning)
        {
            StopBhv();
        }

        m_isAlive = false;

        transform.SetParent(m_bulletParent);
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
        Invoke("VirtualDestroyBhv", 2f);
    }

    public GameObject GetObjOwner()
    {
        return m_carOwner.gameObject;
    }

    /// <summary>
    /// Explicit implementation that exposes this component's gameObject through the interface.
    /// </summary>
    GameObject IPowerInhibitable.gameObject { get { return this.gameObject; } }
}
