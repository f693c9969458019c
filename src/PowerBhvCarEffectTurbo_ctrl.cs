/*
 * Gives a target object a speed boost and can be reused. Init parents this object to the target,
 * finds its IPowerTurbo, spawns VFX children and hides the object, so Init must run before
 * StartCarEffect. StartCarEffect shows the object, plays the start and idle VFX, passes the speed
 * factor and duration to the target, and schedules StopCarEffect when the duration is positive.
 * StopCarEffect plays the stop VFX and only deactivates the object 3 seconds later, so the same
 * instance can be started again.
 */
using BWRoadPath3;
using RSP;
using UnityEngine;
using UnityEngine.UI;

public class PowerBhvCarEffectTurbo_ctrl : PowerBhvCarEffect_ctrl {

    [SerializeField][ReadOnly]
    private bool m_isBhvRunning;
    [SerializeField]
    private PowerSharedStats_smodel m_powerStats;
    [SerializeField]
    private GameObject m_prefabVFXStartCarfx;
    [SerializeField]
    private GameObject m_prefabVFXIdleCarfx;
    [SerializeField]
    private GameObject m_prefabVFXStopCarfx;

    [SerializeField]
    private float m_speedFactor = 1.15f;

    private GameObject m_objTarget;
    
    private IPowerTurbo m_iPowerTurboTarget;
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
        m_iPowerTurboTarget = m_objTarget.GetComponent<IPowerTurbo>();
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_powerStats = powerStats;
        // The speed factor always comes from the shared stats, so a factor of 1.3 there gives the
        // target 1.3.
        m_speedFactor = m_powerStats.effectIntensity;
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

        // Stays hidden until StartCarEffect.
        gameObject.SetActive(false);
    }


    public override void StartCarEffect() {
        gameObject.SetActive(true);

        if(m_vfxStartCarfx != null) {
            m_vfxStartCarfx.PlayVFX();
        }
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.PlayVFX();
        }

        if(m_iPowerTurboTarget != null) {
            m_iPowerTurboTarget.StartTurbo(m_speedFactor, m_powerStats.effectInCarDuration);
        }else {
            DDebug.Log("PowerBhvCarEffectTurbo_ctrl: This object dont have a IPowerTurbo");
        }

        if(m_powerStats.effectInCarDuration > 0) {
            // Removes any stop or hide still pending from an earlier run. With a duration of zero
            // or less, nothing is scheduled and the boost lasts until StopCarEffect is called.
            CancelInvoke();
            Invoke("StopCarEffect", m_powerStats.effectInCarDuration);
        }

    }

    public override void StopCarEffect() {
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.StopVFX();
        }
        if(m_vfxStopCarfx != null) {
            m_vfxStopCarfx.PlayVFX();
        }

        // Unlike the shield, this stop does not tell IPowerTurbo anything; only the VFX and the
        // delayed hide happen here.
        Invoke("VirtualDestroy", 3f);
    }

    private void VirtualDestroy() {
        gameObject.SetActive(false);
    }

}
