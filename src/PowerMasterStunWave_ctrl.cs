/*
 * Sets up one sphere area detector at Init, positioned at the owner car and parented to this
 * power, and passes it the charge time, radius, charge and explosion VFX and car-effect prefabs.
 * Each Launch snaps the detector to the car's current position and rotation and calls Explode. The
 * owner car is stored at Init because Launch reads its transform. VirtualCreate and VirtualDestroy
 * place and toggle the power, with isAlive tracking activation.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterStunWave_ctrl : PowerMaster_ctrl
{
    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly] private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField][ReadOnly] private PowerUpTag m_powerupTag =    PowerUpTag.Wave;
    [SerializeField][ReadOnly] private PowerUpType m_powerupType = PowerUpType.Area;
    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    [Header("Area setup")]
    [SerializeField] private PowerBhvAreaSphereDetect_ctrl m_prefabAreaDetector;
    [SerializeField] private float m_chargeTime = 1f;
    [SerializeField] private float m_areaRadius = 5f;

    [SerializeField] private GameObject m_prefabVFXCharge;
    [SerializeField] private GameObject m_prefabVFXExplosion;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    /// <summary>
    /// Kept from Init so Launch can follow the car; it is null until Init runs.
    /// </summary>
    private CarMaster3_ctrl m_carOwner;
    private PowerBhvAreaSphereDetect_ctrl m_areaBhv;
    private PowerBhvCarEffect_ctrl m_stunEffect;

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        m_carOwner = carOwner;

        m_areaBhv = Instantiate(m_prefabAreaDetector, carOwner.transform.position, carOwner.transform.rotation, transform);
        // The powerStats property returns m_powerStats, so the detector receives the serialized
        // stats.
        m_areaBhv.Init(carOwner, this, powerStats, m_chargeTime, m_areaRadius, m_prefabVFXCharge, m_prefabVFXExplosion, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    public override void Launch()
    {
        // The detector was placed at Init time and the car may have moved since, so its pose is
        // refreshed before every explosion.
        m_areaBhv.transform.position = m_carOwner.transform.position;
        m_areaBhv.transform.rotation = m_carOwner.transform.rotation;
        m_areaBhv.Explode();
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
