using UnityEngine;

/// <summary>
/// Pooled projectile that runs along the road after the cars ahead; the first rival it reaches gets
/// the car effect and the hit effect, then it goes back to the pool (fireball, gum, freeze).
/// </summary>
public abstract class PowerMainBhvRoadProjectile_ctrl : PowerMainBhvPooled_ctrl
{
    #region Members
    [Header("Projectile behaviour")]
    [SerializeField] private float m_lifetime;
    [SerializeField] private PowerBhvMoveFollower_ctrl m_powerBhvMove;
    #endregion

    #region Implementation
    protected override PowerBhvMove_ctrl bhvMove { get { return m_powerBhvMove; } }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float moveSpeedKmh, float lifetime, GameObject prefabVFXProjectileBody, GameObject prefabVFXProjectileHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        m_lifetime = lifetime;

        m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, moveSpeedKmh, false);

        InitPooled(carOwner, powerMaster, projectileParent, powerStats, prefabVFXProjectileBody, prefabVFXProjectileHit, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx, prefabVFXInhibit);
    }

    protected override void Touched(CarMaster3_ctrl carTarget)
    {
        // Protected racers are passed by without using the projectile up.
        IPlayerStatus playerStatus = carTarget.GetComponent<IPlayerStatus>();
        if (playerStatus != null && (playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove))
            return;

        HitCar(carTarget);

        // One hit: the projectile stops, shows its hit and goes back to the pool.
        StopBhv();
        if (m_vfxProjHit != null)
            m_vfxProjHit.PlayVFX();
        Invoke("VirtualDestroyBhv", 2f);
    }

    public void LaunchBhv()
    {
        m_isBhvRunning = true;
        // Detached so it moves along the road in world space.
        transform.SetParent(null);

        m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, true, 0f);

        // The detector wakes a little later so the owner is not hit at launch.
        m_collDetector.WakeupTrigger(0.2f);
        m_collTarget.WakeupTrigger();

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjBody != null)
            m_vfxProjBody.PlayVFX();

        CancelInvoke();
        if (m_lifetime > 0f)
        {
            Invoke("StopBhv", m_lifetime);
            Invoke("VirtualDestroyBhv", m_lifetime + 0.2f);
        }
    }
    #endregion
}
