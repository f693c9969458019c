/*
 * Wraps a kinematic-speed car effect: Init creates it on the owner car via
 * PowerUtil.CreateCarEffect and configures its PowerBhvCarEffectKinematicSpeed_ctrl component with
 * stats, three VFX prefabs, the ground offset and the repeat and ghost flags. Launch just starts
 * that effect. VirtualCreate and VirtualDestroy place and toggle the power object, with isAlive
 * following.
 */
using UnityEngine;
using RSP;

public class PowerMasterSuperP_ctrl : PowerMaster_ctrl
{
    [SerializeField][ReadOnly] private PowerUpTag m_powerupTag;
    [SerializeField][ReadOnly] private PowerUpType m_powerupType = PowerUpType.Speedy;

    ////////////////////////////////////////////////////////////////////////////////////
    public override PowerUpTag powerupTag { get { return m_powerupTag; } }
    public override PowerUpType powerupType { get { return m_powerupType; } }
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set { m_powerStats = value; } }

    [SerializeField][ReadOnly] private bool m_isAlive;
    public override bool isAlive { get { return m_isAlive; } }

    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    /// <summary>
    /// Forwarded by value at Init together with the repeat and makeGhost flags, so later inspector
    /// edits do not reach the existing effect.
    /// </summary>
    [SerializeField] private float m_groundOffset = 5f;

    [SerializeField] private bool m_repeat;
    [SerializeField] private bool m_makeGhost = true;

    [Header("Car effect")]
    [SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;

    private PowerBhvCarEffect_ctrl m_superPEffect;

    private void Start()
    {
    }

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        m_superPEffect = PowerUtil.CreateCarEffect(m_prefabBhvCarEffect, carOwner);
        // If the effect prefab lacks PowerBhvCarEffectKinematicSpeed_ctrl, GetComponent returns
        // null and this call throws.
        m_superPEffect.GetComponent<PowerBhvCarEffectKinematicSpeed_ctrl>().Init(carOwner.gameObject, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_groundOffset, m_repeat, m_makeGhost);
    }

    public override void Launch()
    {
        // m_superPEffect is set only in Init, so Launch must come after it.
        m_superPEffect.StartCarEffect();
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
