/*
 * Implements an area power with two paths, chosen by m_explodeChargeTime. With a positive time,
 * Charge plays the charge VFX and later fires ExplodeWave, a single sphere query that stuns and
 * affects each car inside once. With zero or less, StartDetection opens a lingering area: Detect
 * repeats every m_detectRate seconds and feeds CheckTargets, which tracks how long each car stays
 * inside and applies the car effect once that time reaches m_effectChargeTime. StopDetect ends the
 * area after m_areaLifetime and raises onFinishAreaDetecion. The detailed Init must run first to
 * supply stats, power master and VFX.
 */
using RSP;
using UnityEngine;
using System.Collections.Generic;
using System;

public class PowerBhvAreaSphereHoldDetect_ctrl : PowerBhvArea_ctrl 
{
    #region EXPOSED & SERIALIZABLE vars	
    [Header("Area behaviour")]    
    [SerializeField] private float m_explodeChargeTime = 1.0f;
    [SerializeField] private float m_areaRadius = 5.0f;
    [Tooltip("0 cause a intantaneous detection")]
    [SerializeField] private float m_areaLifetime = 1.0f;
    [SerializeField] private float m_effectChargeTime = 0.2f;
    [SerializeField] private float m_detectRate = 0.2f;
    [SerializeField] private LayerMask m_affectableLayer;
    [SerializeField] private GameObject m_prefabVFXCharge;
    [SerializeField] private GameObject m_prefabVFXAreaIdle;
    [SerializeField] private GameObject m_prefabVFXAreaEnd;

    [Header("Car effect")]    
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Current status")]
    [SerializeField, ReadOnly] private bool m_isBhvRunning;
    #endregion	

    #region CLASSES
    /// <summary>
    /// Tracking record for one car in the lingering area. insideTime accumulates detection
    /// intervals while the car stays inside. flagUpdated marks whether the current pass saw the
    /// car, which both removes cars that left and keeps several colliders of one car from adding
    /// time twice.
    /// </summary>
    [Serializable] private class CollidDetection
    {
        public CarMaster3_ctrl carTarget;
        public float insideTime;
        public bool flagUpdated;

        public CollidDetection(CarMaster3_ctrl carTarget, bool flagUpdated)
        {
            this.carTarget = carTarget;
            this.insideTime = 0;
            this.flagUpdated = flagUpdated;
        }
    }
    #endregion
    
    #region PRIVATE & PROTECTED vars
    private PowerSharedStats_smodel m_powerStats;
    private CarMaster3_ctrl m_carOwner;
    private PowerMaster_ctrl m_powerMaster;
    private IVFXPlayable m_vfxAreaCharge;
    private IVFXPlayable m_vfxAreaIdle;
    private IVFXPlayable m_vfxAreaEnd;
    private int detectedCount;
    /// <summary>
    /// Buffer shared by ExplodeWave and Detect; at most 50 colliders are reported per query.
    /// </summary>
    private Collider[] m_collsDetected = new Collider[50];
    private bool m_detecting;
    /// <summary>
    /// Created fresh in StartDetection, so CheckTargets relies on StartDetection having run before
    /// it.
    /// </summary>
    private List<CollidDetection> m_targetsDetected;
    #endregion
    /// <summary>
    /// Raised by StopDetect with this instance when the lingering area ends; ExplodeWave does not
    /// raise it.
    /// </summary>
    public Action<PowerBhvAreaSphereHoldDetect_ctrl> onFinishAreaDetecion;
    #region PROPERTIES. Encapsulation for EXPOSED & SERIALIZABLE vars.        
    public override bool isBhvRunning { get { return m_isBhvRunning; } }
    #endregion

    #region PUBLIC METHODS
    public override void Init(CarMaster3_ctrl carOwner)
    {
        m_carOwner = carOwner;
    }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, PowerSharedStats_smodel powerStats, float explodeChargeTime, float areaRadius, 
        float areaLifetime, float effectChargeTime, GameObject prefabVFXCharge, GameObject prefabVFXAreaIdle, GameObject prefabVFXAreaEnd, PowerBhvCarEffect_ctrl prefabBhvCarEffect, 
        GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx)
    {
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_powerStats = powerStats;
        m_explodeChargeTime = explodeChargeTime;
        m_areaRadius = areaRadius;
        m_areaLifetime = areaLifetime;
        m_effectChargeTime = effectChargeTime;
        m_prefabVFXCharge = prefabVFXCharge;
        m_prefabVFXAreaIdle = prefabVFXAreaIdle;
        m_prefabVFXAreaEnd = prefabVFXAreaEnd;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;

        if (m_prefabVFXCharge != null)
            m_vfxAreaCharge = PowerUtil.InstantiateVFX(m_prefabVFXCharge, transform, transform.position, transform.rotation);
        if (m_prefabVFXAreaIdle != null)
            m_vfxAreaIdle = PowerUtil.InstantiateVFX(m_prefabVFXAreaIdle, transform, transform.position, transform.rotation);
        if (m_prefabVFXAreaEnd != null)
            m_vfxAreaEnd = PowerUtil.InstantiateVFX(m_prefabVFXAreaEnd, transform, transform.position, transform.rotation);
    }

    public override void Explode()
    {
        Charge();
    }
    #endregion	

    #region PRIVATE & PROTECTED METHODS
    private void Charge()
    {
        m_isBhvRunning = true;

        // Clears every pending Invoke before either branch, dropping a scheduled ExplodeWave,
        // Detect or StopDetect from an earlier activation so a re-trigger starts cleanly.
        CancelInvoke();
        if (m_explodeChargeTime > 0)
        {
            if (m_vfxAreaCharge != null)
                m_vfxAreaCharge.PlayVFX();

            Invoke("ExplodeWave", m_explodeChargeTime);
        }
        else
        {
            StartDetection();
        }
    }

    private void StartDetection()
    {
        if (m_vfxAreaCharge != null)
            m_vfxAreaCharge.StopVFX();

        if (m_vfxAreaIdle != null)
            m_vfxAreaIdle.PlayVFX();

        // A new empty list discards tracking from any earlier area.
        m_targetsDetected = new List<CollidDetection>(0);
        m_detecting = true;
        // Detect runs at once and then every m_detectRate seconds, while StopDetect fires once
        // after m_areaLifetime. For example, a lifetime of 1 and a rate of 0.2 give about five or
        // six passes before the stop cancels the repetition.
        InvokeRepeating("Detect", 0, m_detectRate);
        Invoke("StopDetect", m_areaLifetime);
    }

    private void ExplodeWave()
    {
        if (m_vfxAreaCharge != null)
            m_vfxAreaCharge.StopVFX();

        if (m_vfxAreaIdle != null)
            m_vfxAreaIdle.PlayVFX();

        // Unlike the lingering path, invulnerable cars are still stunned here and only skip the
        // car effect. The list keeps a car with several colliders from being hit twice.
        detectedCount = Physics.OverlapSphereNonAlloc(transform.position, m_areaRadius, m_collsDetected, m_affectableLayer.value, QueryTriggerInteraction.Ignore);

        if (detectedCount > 0)
        {
            List<CarMaster3_ctrl> tmpCarsHit = new List<CarMaster3_ctrl>();
            for (int i = 0; i < detectedCount; i++)
            {
                CarMaster3_ctrl tmpCar = PowerUtil.GetComponentOptim<CarMaster3_ctrl>(m_collsDetected[i]);

                IPlayerStatus tmpStatus = tmpCar != null ? tmpCar.GetComponent<IPlayerStatus>() : null;
                if (tmpCar != null && tmpCar != m_carOwner && !tmpStatus.isUnderSpecialMove && !tmpCarsHit.Contains(tmpCar))
                {
                    tmpCarsHit.Add(tmpCar);
                    StunRacerAttempt(m_carOwner, tmpCar);

                    if (!tmpStatus.isInvulnerable)
                        PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, tmpCar.gameObject, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
                }
            }
        }

        m_isBhvRunning = false;
    }

    private void StunRacerAttempt(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget)
    {
        if (Gameplay_events.onStunRacer != null)
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
    }

    private void Detect()
    {
        // Only a non-empty result reaches CheckTargets, so a pass with no colliders leaves the
        // tracked cars and their times untouched instead of dropping them.
        detectedCount = Physics.OverlapSphereNonAlloc(transform.position, m_areaRadius, m_collsDetected, m_affectableLayer.value, QueryTriggerInteraction.Ignore);

        if (detectedCount > 0)
        {
            // The repeat interval serves as the time step, so each pass that sees a car adds
            // m_detectRate seconds to its time.
            CheckTargets(detectedCount, m_detectRate);
        }
    }

    private void StopDetect()
    {
        // Stops the repeating Detect and any other pending Invoke, then swaps the idle VFX for the
        // end VFX.
        CancelInvoke();        

        if (m_vfxAreaEnd != null)
            m_vfxAreaEnd.PlayVFX();

        if (m_vfxAreaIdle != null)
            m_vfxAreaIdle.StopVFX();

        m_isBhvRunning = false;

        if (onFinishAreaDetecion != null)
            onFinishAreaDetecion(this);
    }

    private void CheckTargets(int detectedCount, float deltaTime)
    {
        // Clearing every flag first lets the pass below mark only the cars seen in this query.
        for (int i = 0; i < m_targetsDetected.Count; i++)    // clearing flags
        {
            m_targetsDetected[i].flagUpdated = false;
        }

        CollidDetection tmpTargetDetected; 

        for (int i = 0; i < detectedCount; i++)
        {
            CarMaster3_ctrl tmpCarTarget = PowerUtil.GetComponentOptim<CarMaster3_ctrl>(m_collsDetected[i]);

            IPlayerStatus tmpTargetStatus = tmpCarTarget != null ? tmpCarTarget.GetComponent<IPlayerStatus>() : null;
            // Invulnerable cars and cars under a special move are not tracked at all here. A
            // tracked car that becomes one of these is dropped below and restarts from zero if it
            // is seen again.
            if (tmpCarTarget != null && tmpCarTarget != m_carOwner && !tmpTargetStatus.isInvulnerable && !tmpTargetStatus.isUnderSpecialMove)
            {
                //existe en mi lista y por lo tanto incremento el tiempo
                tmpTargetDetected = m_targetsDetected.Find((f) => f.carTarget == tmpCarTarget);
                // A known car gains time only on its first collider this pass. A new car enters
                // with zero time, so it needs a further pass to count: with rate 0.2 and charge
                // 0.2, the effect applies on the second pass that sees it.
                if (tmpTargetDetected != null)
                {
                    if (!tmpTargetDetected.flagUpdated)
                        tmpTargetDetected.insideTime += deltaTime;
                    tmpTargetDetected.flagUpdated = true;                    
                }
                //no existe y lo agrego
                else
                {
                    m_targetsDetected.Add(new CollidDetection(tmpCarTarget, true));
                }
            }
        }
        // Cars missing from this pass are removed, losing their accumulated time.
        m_targetsDetected.RemoveAll((f) => f.flagUpdated == false);

        for (int i = 0; i < m_targetsDetected.Count; i++)   // checking targets available
        {
            if(m_targetsDetected[i].insideTime >= m_effectChargeTime)
            {
                // -2 puts the counter below the threshold, so the next pass does not apply the
                // effect again. It rises by m_detectRate each pass while the car stays inside;
                // with rate 0.2 and charge 0.2, that takes about 2.2 more seconds of continuous
                // presence.
                m_targetsDetected[i].insideTime = -2; //Con esto lo marco, asi no vuelve a entrar, se troducira en que esta marcado y me lo saltare
                ApplyEffect(m_targetsDetected[i].carTarget.gameObject);
            }
        }
    }
    
    /// <summary>
    /// This path raises no stun event; it only creates the car effect on the target.
    /// </summary>
    private void ApplyEffect(GameObject objTarget)
    {
        PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, objTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }
    #endregion
    /*********************************************************/
    #region COROUTINES
    #endregion
    /*********************************************************/
    #region EVENT HANDLERS
    #endregion
}
