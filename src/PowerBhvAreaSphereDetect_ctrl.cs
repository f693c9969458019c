/*
 * Implements a one-shot area power: after an optional charge delay, it finds cars inside a sphere
 * around this object and stuns and affects each one once. Explode starts Charge. With a positive
 * m_chargeTime, Charge plays the charge VFX and schedules ExplodeWave through Unity's Invoke; with
 * zero or less, it runs ExplodeWave at once. ExplodeWave swaps the charge VFX for the explosion
 * VFX, queries the physics sphere into a fixed collider buffer, and for each car raises the stun
 * event and spawns a car effect. The detailed Init must run before Explode, because it supplies
 * the power master, stats and VFX instances the wave uses.
 */
using RSP;
using System.Collections.Generic;
using UnityEngine;

public class PowerBhvAreaSphereDetect_ctrl : PowerBhvArea_ctrl 
{
    #region EXPOSED & SERIALIZABLE vars	
    [Header("Area behaviour")]    
    [SerializeField] private float m_chargeTime = 1.0f;
    [SerializeField] private float m_areaRadius = 5.0f;    
    [SerializeField] private LayerMask m_affectableLayer;
    [SerializeField] private GameObject m_prefabVFXCharge;
    [SerializeField] private GameObject m_prefabVFXExplosion;

    [Header("Car effect")]    
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Current status")]
    [SerializeField, ReadOnly] private bool m_isBhvRunning;
    #endregion	
    
    #region PRIVATE & PROTECTED vars
    private PowerSharedStats_smodel m_powerStats;
    private CarMaster3_ctrl m_carOwner;
    private PowerMaster_ctrl m_powerMaster;
    private IVFXPlayable m_vfxAreaCharge;
    private IVFXPlayable m_vfxAreaExplosion;
    private int detectedCount;
    /// <summary>
    /// Reused buffer for the non-allocating overlap query. With more than 50 colliders in range,
    /// only these 50 slots are filled and the rest are not reported.
    /// </summary>
    private Collider[] m_collsDetected = new Collider[50];
    #endregion

    #region PROPERTIES. Encapsulation for EXPOSED & SERIALIZABLE vars.        
    public override bool isBhvRunning { get { return m_isBhvRunning; } }
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// Stores only the owner. Power master, stats and VFX instances keep their defaults or
    /// Inspector values unless the longer overload is also called.
    /// </summary>
    public override void Init(CarMaster3_ctrl carOwner)
    {
        m_carOwner = carOwner;
    }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, PowerSharedStats_smodel powerStats, float chargeTime, float areaRadius, GameObject prefabVFXCharge, GameObject prefabVFXExplosion, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx)
    {
        m_carOwner = carOwner;
        m_powerMaster = powerMaster;
        m_powerStats = powerStats;
        m_chargeTime = chargeTime;
        m_areaRadius = areaRadius;
        m_prefabVFXCharge = prefabVFXCharge;
        m_prefabVFXExplosion = prefabVFXExplosion;
        m_prefabBhvCarEffect = prefabBhvCarEffect;
        m_prefabVFXStartCarfx = prefabVFXStartCarfx;
        m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
        m_prefabVFXStopCarfx = prefabVFXStopCarfx;

        // VFX are instantiated as children of this object at its current pose, so they follow it.
        // A null prefab leaves the matching VFX null, and its play and stop calls are skipped.
        if (m_prefabVFXCharge != null)
            m_vfxAreaCharge = PowerUtil.InstantiateVFX(m_prefabVFXCharge, transform, transform.position, transform.rotation);
        if (m_prefabVFXExplosion != null)
            m_vfxAreaExplosion = PowerUtil.InstantiateVFX(m_prefabVFXExplosion, transform, transform.position, transform.rotation);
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

        if (m_chargeTime > 0)
        {
            if (m_vfxAreaCharge != null)
                m_vfxAreaCharge.PlayVFX();

            // CancelInvoke clears a pending ExplodeWave, so calling Explode again during a charge
            // restarts the delay instead of queuing a second wave. The string must match the
            // method name, or Unity finds nothing to call.
            CancelInvoke();
            Invoke("ExplodeWave", m_chargeTime);
        }
        else
        {
            ExplodeWave();
        }
    }

    private void ExplodeWave()
    {
        if (m_vfxAreaCharge != null)
            m_vfxAreaCharge.StopVFX();

        if (m_vfxAreaExplosion != null)
            m_vfxAreaExplosion.PlayVFX();

        // Triggers are ignored and only the affectable layers are tested. The returned count, not
        // the buffer length, bounds the loop, because slots past it may still hold colliders from
        // earlier queries.
        detectedCount = Physics.OverlapSphereNonAlloc(transform.position, m_areaRadius, m_collsDetected, m_affectableLayer.value, QueryTriggerInteraction.Ignore);

        if (detectedCount > 0)
        {
            List<CarMaster3_ctrl> tmpCarsHit = new List<CarMaster3_ctrl>();
            for (int i = 0; i < detectedCount; i++)
            {
                CarMaster3_ctrl tmpCar = PowerUtil.GetComponentOptim<CarMaster3_ctrl>(m_collsDetected[i]);

                // The owner and cars under a special move are skipped. Invulnerable cars still
                // raise the stun event but receive no car effect.
                IPlayerStatus tmpStatus = tmpCar != null ? tmpCar.GetComponent<IPlayerStatus>() : null;
                // A car with several colliders inside the sphere is hit only once.
                if (tmpCar != null && tmpCar != m_carOwner && !tmpStatus.isUnderSpecialMove && !tmpCarsHit.Contains(tmpCar))
                {
                    tmpCarsHit.Add(tmpCar);
                    StunRacerAttempt(m_carOwner, tmpCar);

                    if(!tmpStatus.isInvulnerable)
                        PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, tmpCar.gameObject, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
                }
            }
        }
        
        // Cleared in the same call as the wave, so isBhvRunning is true only during the charge
        // delay.
        m_isBhvRunning = false;
    }

    /// <summary>
    /// Only raises the shared stun event with attacker, victim and power master. Nothing happens
    /// when no handler is registered.
    /// </summary>
    private void StunRacerAttempt(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget)
    {
        if (Gameplay_events.onStunRacer != null)
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
    }    
    #endregion
    /*********************************************************/
    #region COROUTINES
    #endregion
    /*********************************************************/
    #region EVENT HANDLERS
    #endregion
}
