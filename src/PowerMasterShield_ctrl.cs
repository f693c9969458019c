/*
 * Wraps a shield car effect: Init creates it on the owner car through PowerUtil.CreateCarEffect
 * and configures its shield component with stats and the start, idle, stop and repel VFX, and
 * Launch only starts that effect. Unlike the projectile powers, nothing is spawned at Launch, and
 * VirtualCreate and VirtualDestroy only place and toggle the power object itself.
 */
using UnityEngine;
using RSP;

public class PowerMasterShield_ctrl : PowerMaster_ctrl
{
    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly] private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    [SerializeField][ReadOnly] private PowerUpTag m_powerupTag = PowerUpTag.Shield;
    [SerializeField][ReadOnly] private PowerUpType m_powerupType = PowerUpType.Defensive;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;
    [SerializeField] private GameObject m_prefabVFXShieldRepel;

    private PowerBhvCarEffect_ctrl m_shieldEffect;

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        m_shieldEffect = PowerUtil.CreateCarEffect(m_prefabBhvCarEffect, carOwner);
        // GetComponent returns null if the effect prefab lacks PowerBhvCarEffectShield_ctrl, so
        // this Init call would then throw.
        m_shieldEffect.GetComponent<PowerBhvCarEffectShield_ctrl>().Init(carOwner.gameObject, this, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXShieldRepel);
    }

    public override void Launch()
    {
        // Needs Init to have run first, because m_shieldEffect is null until then.
        m_shieldEffect.StartCarEffect();
    }

    /// <summary>
    /// Only moves and activates the power's own object; the car effect made in Init is left as it
    /// is.
    /// </summary>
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
