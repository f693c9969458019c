/*
 * Builds a fixed set of grenade projectiles once in Init, as children of this power's object, and
 * reuses them on each Launch. Each Launch places every projectile at the power's current pose and
 * sends it off at a distance that grows by a fixed step per index. Init must run before Launch,
 * because Launch walks the list that Init creates. VirtualCreate and VirtualDestroy move, show and
 * hide the power and keep isAlive in step with its active state.
 */
using System.Collections.Generic;
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterGrenada_ctrl : PowerMaster_ctrl
{
    [Header("Main Launch")]
    [SerializeField] private GameObject m_prefabVFXLaunch;

    [Header("Grenada body")]
    [SerializeField] private PowerMainBhvGrenada_ctrl m_prefabGrenadaBody;

    [Header("ExplosiveEgg Area Setup")]
    [SerializeField] private PowerBhvAreaSphereDetect_ctrl m_prefabAreaDetector;

    [SerializeField] private GameObject m_prefabVFXGrenadaBody;
    [SerializeField] private GameObject m_prefabVFXGrenadaExplosion;
    [SerializeField] private GameObject m_prefabVFXGrenadaHit;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField] private GameObject m_prefabVFXInhibit;

    [SerializeField] private PowerUpType m_powerupType = PowerUpType.Ahead;
    [SerializeField] private float m_timeToLocate = 0.5f;
    [SerializeField] private float m_grenadaLifetime = 20f;

    /// <summary>
    /// Number of projectiles made in Init; zero or a negative value leaves the list empty, so
    /// Launch then only plays the launch VFX.
    /// </summary>
    [SerializeField] private int m_grenadasCount = 3;
    [SerializeField] private float m_locateDistanceFromCar = 10f;
    /// <summary>
    /// Extra distance per projectile index: with the defaults 10 and 4 and three grenades, they are
    /// sent at 10, 14 and 18.
    /// </summary>
    [SerializeField] private float m_locateDistanceStep = 4f;
    [SerializeField] private float m_chargeTime = 1f;
    [SerializeField] private float m_areaRadius = 5f;

    private List<PowerMainBhvGrenada_ctrl> m_grenadaProjectiles;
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
        m_grenadaProjectiles = new List<PowerMainBhvGrenada_ctrl>();
        for (int i = 0; i < m_grenadasCount; ++i)
        {
            // Parenting to this transform keeps every projectile under the power's object from
            // creation on.
            PowerMainBhvGrenada_ctrl projectile = Instantiate(m_prefabGrenadaBody, transform.position, transform.rotation, transform);
            projectile.Init(carOwner, this, raceStatus, transform, m_powerStats, m_timeToLocate, m_grenadaLifetime, m_chargeTime, m_areaRadius, m_prefabVFXGrenadaBody, m_prefabVFXGrenadaExplosion, m_prefabVFXGrenadaHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_grenadaProjectiles.Add(projectile);
        }

        // Unity's bool test on the prefab is false when it is unassigned, which leaves the launch
        // VFX null so Launch skips it.
        if (m_prefabVFXLaunch)
        {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new DVirtualTransform(transform));
        }
    }

    public override void Launch()
    {
        if (m_vfxProjLaunch != null)
        {
            m_vfxProjLaunch.PlayVFX();
            // Draws a red 5-unit ray along forward for 10 seconds in the Scene view only; it does
            // not affect play.
            Debug.DrawRay(transform.position, transform.forward * 5, Color.red, 10f);
        }

        for (int i = 0; i < m_grenadaProjectiles.Count; ++i)
        {
            // The same instances built in Init are repositioned here on every launch rather than
            // new ones being created.
            m_grenadaProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            m_grenadaProjectiles[i].LaunchBhv(0, m_locateDistanceFromCar + i * m_locateDistanceStep);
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
