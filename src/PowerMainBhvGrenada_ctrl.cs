using UnityEngine;

/// <summary>
/// Pooled grenade: thrown ahead of the owner car onto the road, where it waits until its lifetime
/// ends; the first rival that touches it sets it off, and after the charge time its blast gives
/// the car effect to every rival in its radius. It is the contact egg without the egg's countdown
/// and its look on the ground.
/// </summary>
public class PowerMainBhvGrenada_ctrl : PowerMainBhvExplosiveEggContact_ctrl
{
    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float timeToLocate, float lifetime, float chargeTime, float areaRadius, GameObject prefabVFXBody, GameObject prefabVFXExplosion, GameObject prefabVFXHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        Init(carOwner, powerMaster, raceStatus, projectileParent, powerStats, timeToLocate, lifetime, chargeTime, areaRadius, null, prefabVFXBody, null, prefabVFXHit, prefabVFXExplosion, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx, prefabVFXInhibit);
    }
}
