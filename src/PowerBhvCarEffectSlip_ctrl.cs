/*
 * Applies a single-use side-slip effect to a target object. Init parents this object to the
 * target, finds its IPowerSideSlip and spawns a VFX child for each non-null prefab. It must run
 * before StartCarEffect. StartCarEffect hands the intensity, the duration and this component to
 * the target, plays the start and idle VFX, and schedules StopCarEffect after the duration.
 * StopCarEffect swaps the idle VFX for the stop VFX and destroys the object 3 seconds later.
 */
using BWRoadPath3;
using RSP;
using UnityEngine;
using UnityEngine.UI;

public class PowerBhvCarEffectSlip_ctrl : PowerBhvCarEffect_ctrl {

    [SerializeField][ReadOnly]
    private bool m_isBhvRunning;
    [SerializeField]
    private PowerSharedStats_smodel m_powerStats;
    [SerializeField]
    private bool m_makeGhost;
    [SerializeField]
    private GameObject m_prefabVFXStartCarfx;
    [SerializeField]
    private GameObject m_prefabVFXIdleCarfx;
    [SerializeField]
    private GameObject m_prefabVFXStopCarfx;

    private GameObject m_objTarget;

    private IPowerSideSlip m_iPowerSlipTarget;
    private IVFXPlayable m_vfxStartCarfx;
    private IVFXPlayable m_vfxIdleCarfx;
    private IVFXPlayable m_vfxStopCarfx;


    public override bool isBhvRunning {
        get { return m_isBhvRunning; }
    }

	/// <summary>
	/// Falls back to the prefabs serialized on this component.
	/// </summary>
	public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats) {
        Init(objTarget, powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop) {
        m_objTarget = objTarget;        
        // May be null; StartCarEffect then only logs this and still plays the VFX and schedules
        // the stop.
        m_iPowerSlipTarget = m_objTarget.GetComponent<IPowerSideSlip>();
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_powerStats = powerStats;        
        m_prefabVFXStartCarfx = prefabVfxStart;
        m_prefabVFXIdleCarfx = prefabVfxIdle;
        m_prefabVFXStopCarfx = prefabVfxStop;

        if(m_prefabVFXStartCarfx != null) {
            // VFX instances are children of this transform, so they follow the target and are
            // destroyed along with this object.
            m_vfxStartCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStartCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXIdleCarfx != null) {
            m_vfxIdleCarfx = PowerUtil.InstantiateVFX(m_prefabVFXIdleCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXStopCarfx != null) {
            m_vfxStopCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStopCarfx, transform, transform.position, transform.rotation);
        }
    }


    public override void StartCarEffect() {
        if(m_iPowerSlipTarget != null) {
            m_iPowerSlipTarget.StartSideSlip(m_powerStats.effectIntensity, m_powerStats.effectInCarDuration, this);
        } else {
            DDebug.Log("PowerBhvCarEffectStun_ctrl: This object doesn't have a IPowerSideSlip");
        }
        if(m_vfxStartCarfx != null) {
            m_vfxStartCarfx.PlayVFX();
        }
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.PlayVFX();
        }

        // Drops a StopCarEffect still pending from an earlier start, so the new duration counts
        // from now.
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
        // Unlike the shield and turbo effects, the object is destroyed here, so a fresh instance
        // is needed for the next use.
        Destroy(gameObject, 3f);
    }
}
