using UnityEngine;

/// <summary>
/// Pooled oil patch: thrown ahead of the owner car onto the road, where it lies as a patch until its
/// lifetime ends; every rival that drives over it gets the car effect (a side slip) and the hit
/// effect. What a rival's touch does is its own (Touched), the rest is shared with the bodies laid
/// on the road the same way (PowerMainBhvExplosiveEggContact_ctrl).
/// </summary>
public class PowerMainBhvOilPatch_ctrl : PowerMainBhvPooled_ctrl
{
    #region Members
    [Header("Oil behaviour")]
    [SerializeField] private float m_lifetime;
    [SerializeField] private float m_timeToLocate = 0.5f;
    [SerializeField] private PowerBhvMoveLocate_ctrl m_powerBhvMove;
    [SerializeField] private GameObject m_prefabVFXOnGround;

    private IVFXPlayable m_vfxProjPatch;
    #endregion

    #region Implementation
    protected override PowerBhvMove_ctrl bhvMove { get { return m_powerBhvMove; } }

    public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float timeToLocate, float lifetime, GameObject prefabVFXBody, GameObject prefabVFXOnGround, GameObject prefabVFXHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit)
    {
        m_timeToLocate = timeToLocate;
        m_lifetime = lifetime;
        m_prefabVFXOnGround = prefabVFXOnGround;

        m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, m_timeToLocate);

        InitPooled(carOwner, powerMaster, projectileParent, powerStats, prefabVFXBody, prefabVFXHit, prefabBhvCarEffect, prefabVFXStartCarfx, prefabVFXIdleCarfx, prefabVFXStopCarfx, prefabVFXInhibit);
        if (m_prefabVFXOnGround != null)
            m_vfxProjPatch = PowerUtil.InstantiateVFX(m_prefabVFXOnGround, transform, new LorbeNix.DVirtualTransform(transform));
    }

    /// <summary>A rival drove over the patch.</summary>
    protected override void Touched(CarMaster3_ctrl carTarget)
    {
        IPlayerStatus playerStatus = carTarget.GetComponent<IPlayerStatus>();
        if (playerStatus != null && (playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove))
            return;

        HitCar(carTarget);

        // The patch stays on the road for the cars behind.
        if (m_vfxProjHit != null)
            m_vfxProjHit.PlayVFX();
    }

    public void LaunchBhv(float distance)
    {
        LaunchBhv(0f, distance);
    }

    /// <summary>Thrown the distance given ahead of the owner, to the road's side given (-1 to 1).</summary>
    public void LaunchBhv(float xOffset, float distance)
    {
        m_isBhvRunning = true;
        transform.SetParent(null);

        // Thrown from the owner's speed, so the patch lands the distance given ahead of a moving
        // car; OnCompleteLocation runs once it lies on the road.
        float ownerSpeedMs = 0f;
        ICarPhysics carPhysics = m_carOwner.GetComponent<ICarPhysics>();
        if (carPhysics != null)
            ownerSpeedMs = carPhysics.speedMs;
        m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, ownerSpeedMs, distance, xOffset, OnCompleteLocation);

        // Asleep while it flies, so no car slips before it lands.
        m_collDetector.SleepTrigger();

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjPatch != null)
            m_vfxProjPatch.StopVFX();
        if (m_vfxProjBody != null)
            m_vfxProjBody.PlayVFX();

        // The lifetime counts from launch, the flight included.
        CancelInvoke();
        if (m_lifetime > 0f)
        {
            Invoke("StopBhv", m_lifetime);
            Invoke("VirtualDestroyBhv", m_lifetime + 0.2f);
        }
    }

    private void OnCompleteLocation()
    {
        if (m_vfxProjBody != null)
            m_vfxProjBody.StopVFX();
        if (m_vfxProjPatch != null)
            m_vfxProjPatch.PlayVFX();

        m_collDetector.WakeupTrigger(0.05f);
        m_collTarget.WakeupTrigger();
    }

    public override void StopBhv()
    {
        base.StopBhv();

        if (m_vfxProjHit != null)
            m_vfxProjHit.StopVFX();
        if (m_vfxProjPatch != null)
            m_vfxProjPatch.StopVFX();
    }
    #endregion
}
