/*
 * Creates a fixed number of oil-patch projectiles once in Init, each a child of this power and
 * given the same owner, stats, timing and VFX prefabs. Every Launch moves each one to the power's
 * current pose and sends it to a distance that grows with its index. Launch needs Init to have
 * run, since it iterates the list that Init fills. VirtualCreate and VirtualDestroy place,
 * activate and deactivate the power, with isAlive following the active state.
 */
using System.Collections.Generic;
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterOilPatch_ctrl : PowerMaster_ctrl
{
    [Header("Main Launch")]
    [SerializeField] private GameObject m_prefabVFXLaunch;

    [Header("Oil body")]
    [SerializeField] private PowerMainBhvOilPatch_ctrl m_prefabOilPatchBody;

    [SerializeField] private GameObject m_prefabVFXOilBody;
    [SerializeField] private GameObject m_prefabVFXOilPatch;
    [SerializeField] private GameObject m_prefabVFXOilPatchHit;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField] private GameObject m_prefabVFXInhibit;

    [SerializeField] private PowerUpType m_powerupType = PowerUpType.Ahead;
    /// <summary>
    /// Passed by value to each projectile in Init, so edits after Init do not affect projectiles
    /// that already exist.
    /// </summary>
    [SerializeField] private float m_timeToLocate = 0.5f;
    [SerializeField] private float m_oilPatchLifetime = 20f;

    /// <summary>
    /// Zero or a negative value makes the loop in Init skip, so Launch has nothing to fire beyond
    /// the launch VFX.
    /// </summary>
    [SerializeField] private int m_oilPatchsCount = 3;
    [SerializeField] private float m_locateDistanceFromCar = 10f;
    /// <summary>
    /// Spacing between patches: the defaults 10 and 4 give distances 10, 14 and 18 for indices 0, 1
    /// and 2.
    /// </summary>
    [SerializeField] private float m_locateDistanceStep = 4f;

    private List<PowerMainBhvOilPatch_ctrl> m_oilPatchProjectiles;
    private IVFXPlayable m_vfxProjLaunch;

    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly] private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField] private PowerUpTag m_powerupTag;
    [SerializeField] private PowerSharedStats_smodel m_powerStats;

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        m_oilPatchProjectiles = new List<PowerMainBhvOilPatch_ctrl>();
        for (int i=0;i< m_oilPatchsCount; ++i)
        {
            PowerMainBhvOilPatch_ctrl projectile = Instantiate(m_prefabOilPatchBody, transform.position, transform.rotation, transform);
            projectile.Init(carOwner, this, raceStatus, transform, m_powerStats, m_timeToLocate, m_oilPatchLifetime, m_prefabVFXOilBody, m_prefabVFXOilPatch, m_prefabVFXOilPatchHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_oilPatchProjectiles.Add(projectile);
        }

        if (m_prefabVFXLaunch)
        {
            // Built once here and reused on every launch; it stays null when the prefab is
            // unassigned, which Launch checks.
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new DVirtualTransform(transform));
        }
    }

    public override void Launch()
    {
        if (m_vfxProjLaunch != null)
        {
            m_vfxProjLaunch.PlayVFX();
            Debug.DrawRay(transform.position, transform.forward * 5, Color.red, 10f);
        }

        for (int i=0;i< m_oilPatchProjectiles.Count;++i)
        {
            m_oilPatchProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            // The first projectile gets the base distance and each later one gets one more step,
            // so the distance rises linearly with i.
            m_oilPatchProjectiles[i].LaunchBhv(m_locateDistanceFromCar + i*m_locateDistanceStep);
        }
    }

    public override void VirtualCreate(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    public override void VirtualDestroy()
    {
        m_isAlive = false;
        gameObject.SetActive(false);
    }
}
