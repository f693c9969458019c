using UnityEngine;

/// <summary>
/// Pooled explosive egg of the contact form: thrown ahead of the owner car onto the road, where it
/// lies until its lifetime ends; the first rival that touches it starts its countdown, and then its
/// blast gives the car effect to every rival in its radius (the timed egg,
/// PowerMainBhvExplosiveEgg_ctrl, goes off on landing instead). It lies on the road as the oil
/// patch does; only a rival's touch differs.
/// </summary>
public class PowerMainBhvExplosiveEggContact_ctrl : PowerMainBhvOilPatch_ctrl
{
    #region Members
    [Header("ExplosiveEgg behaviour")]
    [SerializeField] private float m_chargeTime = 1f;
    [SerializeField] private float m_areaRadius = 5f;
    /// <summary>
    /// The blast: a child area, initialized with the charge time and radius, and set off when a
    /// rival touches the egg.
    /// </summary>
    [SerializeField] private PowerBhvAreaSphereDetect_ctrl m_areaEffect;
    #endregion

    #region Implementation
    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float timeToLocate, float lifetime, float chargeTime, float areaRadius, GameObject prefabVFXCountdown, GameObject prefabVFXBody, GameObject prefabVFXOnGround, GameObject prefabVFXHit, GameObject prefabVFXExplosion, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        Init(carOwner, powerMaster, raceStatus, projectileParent, powerStats, timeToLocate, lifetime, prefabVFXBody, prefabVFXOnGround, prefabVFXHit, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx, prefabVFXInhibit);
        m_chargeTime = chargeTime;
        m_areaRadius = areaRadius;

        // The area counts the charge down and blasts the cars in its radius.
        m_areaEffect.Init(carOwner, m_powerMaster, powerStats, m_chargeTime, m_areaRadius, prefabVFXCountdown, prefabVFXExplosion, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx);
    }

    protected override void Touched(CarMaster3_ctrl carTarget)
    {
        // Touched: the egg goes off once; the area hits every car in its radius when the
        // charge is over, then the egg goes back to the pool.
        m_collDetector.SleepTrigger();
        m_collTarget.SleepTrigger();
        if (m_vfxProjHit != null)
            m_vfxProjHit.PlayVFX();
        m_areaEffect.Explode();

        CancelInvoke();
        Invoke("StopBhv", m_chargeTime);
        Invoke("VirtualDestroyBhv", m_chargeTime + 1.5f);
    }
    #endregion
}
