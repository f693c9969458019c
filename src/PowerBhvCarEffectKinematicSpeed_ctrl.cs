/*
 * Applies a kinematic speed effect to a target car through its IPowerKinematicSpeed component, as
 * a reusable child object that is switched on and off rather than destroyed. Init parents this
 * object to the target, spawns the VFX as children and deactivates it. StartCarEffect reactivates
 * it, plays the VFX, passes duration, intensity, ground offset, repeat and ghost options to the
 * car, and schedules StopCarEffect when the duration is positive. StopCarEffect swaps the idle VFX
 * for the stop VFX and deactivates the object three seconds later, so StartCarEffect can run on it
 * again.
 */
using UnityEngine;
using RSP;

public class PowerBhvCarEffectKinematicSpeed_ctrl : PowerBhvCarEffect_ctrl {
    #region EXPOSED & SERIALIZABLE vars	
    [SerializeField, ReadOnly] private bool m_isBhvRunning;

    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    [SerializeField] private float m_groundOffset = 5.0f;
    [SerializeField] private bool m_repeat = true;
    [SerializeField] private bool m_makeGhost = true;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;
    #endregion	
    
    #region PRIVATE & PROTECTED vars	
    private GameObject m_objTarget;
    private IPowerKinematicSpeed m_iPowerKinematicTarget;
    private IVFXPlayable m_vfxStartCarfx;
    private IVFXPlayable m_vfxIdleCarfx;
    private IVFXPlayable m_vfxStopCarfx;
    private IVFXPlayable m_vfxShieldRepel;
    #endregion

    #region PROPERTIES. Encapsulation for EXPOSED & SERIALIZABLE vars.        
    public override bool isBhvRunning { get { return m_isBhvRunning; } }
    #endregion

    #region PUBLIC METHODS
    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats) 
    {
        Init(objTarget, powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }    

    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop)
    {
        // Passes ground offset 0, repeat false and ghost true, replacing the Inspector values of
        // these three, so the serialized 5 and true do not apply on this path.
        Init(objTarget, powerStats, prefabVfxStart, prefabVfxIdle, prefabVfxStop, 0, false, true);
    }

    public void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop, float groundOffset, bool repeat, bool makeGhost)
    {
        m_objTarget = objTarget;
        m_iPowerKinematicTarget = m_objTarget.GetComponent<IPowerKinematicSpeed>();
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_powerStats = powerStats;

        m_prefabVFXStartCarfx = prefabVfxStart;
        m_prefabVFXIdleCarfx = prefabVfxIdle;
        m_prefabVFXStopCarfx = prefabVfxStop;
        m_groundOffset = groundOffset;
        m_repeat = repeat;
        m_makeGhost = makeGhost;

        if (m_prefabVFXStartCarfx != null)
            m_vfxStartCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStartCarfx, transform, transform.position, transform.rotation);

        if (m_prefabVFXIdleCarfx != null)
            m_vfxIdleCarfx = PowerUtil.InstantiateVFX(m_prefabVFXIdleCarfx, transform, transform.position, transform.rotation);

        if (m_prefabVFXStopCarfx != null)
            m_vfxStopCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStopCarfx, transform, transform.position, transform.rotation);

        // Starts inactive; only StartCarEffect switches it on.
        gameObject.SetActive(false);
    }

    void Awake()
    {
    }

    void Start()
    {
    }    

    public override void StartCarEffect()
    {
        gameObject.SetActive(true);
        if (m_vfxStartCarfx != null)
            m_vfxStartCarfx.PlayVFX();

        if (m_vfxIdleCarfx != null)
            m_vfxIdleCarfx.PlayVFX();     

        if (m_iPowerKinematicTarget != null)
            m_iPowerKinematicTarget.StartKinematicSpeed(m_powerStats.effectInCarDuration, m_powerStats.effectIntensity, m_groundOffset, m_repeat, m_makeGhost, this);
        else
            DDebug.Log("PowerBhvCarEffectKinematicSpeed_ctrl: This object dont have a IPowerKinematicSpeed");

        // A duration of zero or less schedules no stop, so StopCarEffect must then be called from
        // outside. CancelInvoke also drops a pending StopCarEffect or VirtualDestroy from an
        // earlier run, so a restart within three seconds of a stop is not switched off.
        if (m_powerStats.effectInCarDuration > 0)
        {
            CancelInvoke();
            Invoke("StopCarEffect", m_powerStats.effectInCarDuration);
        }
    }

    public override void StopCarEffect()
    {
        if (m_vfxIdleCarfx != null)
            m_vfxIdleCarfx.StopVFX();

        if (m_vfxStopCarfx != null)   
            m_vfxStopCarfx.PlayVFX();

        // Deactivates rather than destroys, after giving the stop VFX three seconds to play. The
        // string must match the method name.
        Invoke("VirtualDestroy", 3);
    }

    private void VirtualDestroy()
    {
        gameObject.SetActive(false);
    }
    #endregion	

}
