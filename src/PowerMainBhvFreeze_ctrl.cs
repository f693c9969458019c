using UnityEngine;

/// <summary>
/// Pooled ice projectile of the freeze power: it runs along the road after the cars ahead, and the
/// first rival it reaches gets the car effect (shut in an ice cube); then it goes back to the pool.
/// It has no hit effect of its own.
/// </summary>
public class PowerMainBhvFreeze_ctrl : PowerMainBhvRoadProjectile_ctrl
{
    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float moveSpeedKmh, float lifetime, GameObject prefabVFXProjectileBody, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        Init(carOwner, powerMaster, raceStatus, projectileParent, powerStats, moveSpeedKmh, lifetime, prefabVFXProjectileBody, null, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx, prefabVFXInhibit);
    }
}
