/*
 * Applies a single-use stun to a target object. Init parents this object to the target, finds its
 * IPowerStunnable and spawns a VFX child for each non-null prefab, so it must run before
 * StartCarEffect. StartCarEffect plays the start and idle VFX and asks the target to stun with the
 * serialized stun type, somersault settings and ghost flag. It also schedules StopCarEffect after
 * the effect duration. StopCarEffect plays the stop VFX and destroys the object 3 seconds later.
 */
using BWRoadPath3;
using RSP;
using UnityEngine;
using UnityEngine.UI;

public class PowerBhvCarEffectStun_ctrl : PowerBhvCarEffect_ctrl {

    [SerializeField][ReadOnly]
    private bool m_isBhvRunning;
    [SerializeField]
    private PowerSharedStats_smodel m_powerStats;
    [SerializeField]
    private StunType m_stunType;
    [SerializeField]
    private bool m_makeGhost;
    [SerializeField]
    private GameObject m_prefabVFXStartCarfx;
    [SerializeField]
    private GameObject m_prefabVFXIdleCarfx;
    [SerializeField]
    private GameObject m_prefabVFXStopCarfx;

    [SerializeField]
    private float m_turnsPerSecond = 1f;
    [SerializeField]
    private float m_somersaultHeight = 2f;
    
    private GameObject m_objTarget;

    private IPowerStunnable m_iPowerStunTarget;
    private IVFXPlayable m_vfxStartCarfx;
    private IVFXPlayable m_vfxIdleCarfx;
    private IVFXPlayable m_vfxStopCarfx;


    public override bool isBhvRunning {
        get { return m_isBhvRunning; }
    }

	public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats) {
        Init(objTarget, powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop) {
        m_objTarget = objTarget;        
        // May be null; StartCarEffect then only logs this and still plays the VFX and schedules
        // the stop.
        m_iPowerStunTarget = m_objTarget.GetComponent<IPowerStunnable>();
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_powerStats = powerStats;        
        m_prefabVFXStartCarfx = prefabVfxStart;
        m_prefabVFXIdleCarfx = prefabVfxIdle;
        m_prefabVFXStopCarfx = prefabVfxStop;

        if(m_prefabVFXStartCarfx != null) {
            m_vfxStartCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStartCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXIdleCarfx != null) {
            m_vfxIdleCarfx = PowerUtil.InstantiateVFX(m_prefabVFXIdleCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXStopCarfx != null) {
            m_vfxStopCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStopCarfx, transform, transform.position, transform.rotation);
        }
    }

    private void OnValidate() {
		// Keeps the rate at or above 0.1 when it is edited in the inspector, so a stun with a
		// positive duration asks for at least one somersault.
		m_turnsPerSecond = Mathf.Max(0.1f, m_turnsPerSecond);
    }


    public override void StartCarEffect() {
        if(m_vfxStartCarfx != null) {
            m_vfxStartCarfx.PlayVFX();
        }
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.PlayVFX();
        }

        // Rounded up so the somersaults cover the whole duration; for example, 1.5 turns per
        // second over 2.5 seconds gives 3.75, which becomes 4.
        float qtySomersaults = Mathf.Ceil(m_turnsPerSecond * m_powerStats.effectInCarDuration);

        if(m_iPowerStunTarget != null) {
            // This component is passed along as well, so the target knows which effect started the
            // stun.
            m_iPowerStunTarget.StartStun(m_stunType, m_powerStats.effectInCarDuration, qtySomersaults, m_powerStats.effectIntensity, m_somersaultHeight, m_makeGhost, this);
        } else {
            DDebug.Log("PowerBhvCarEffectStun_ctrl: This object dont have a IPowerStunnable");
        }

        // Cancels a stop still pending from an earlier start before scheduling the new one.
        CancelInvoke();
        Invoke("StopCarEffect", m_powerStats.effectInCarDuration);
    }

    public override void StopCarEffect() {
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.StopVFX();
        }
        if(m_vfxStopCarfx != null) {
            m_vfxStopCarfx.PlayVFX();
        }
        Destroy(gameObject, 3f);
    }
}
