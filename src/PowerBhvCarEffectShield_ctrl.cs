/*
 * Attaches a shield to a target object and, while it is active, uses a trigger collider to block
 * powers that belong to other owners. Init parents this object to the target, finds the target's
 * IPowerShield, spawns one VFX child for each non-null prefab and hides the object. Init must run
 * before StartCarEffect, because StartCarEffect reads the target and stats that Init stores.
 * StopCarEffect undoes the start and hides the object after a delay so it can be started again.
 */
using BWRoadPath3;
using RSP;
using UnityEngine;
using UnityEngine.UI;


public class PowerBhvCarEffectShield_ctrl : PowerBhvCarEffect_ctrl {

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
    private GameObject m_prefabVFXShieldRepel;
    [SerializeField]
    private Collider m_colliderShield;

    private GameObject m_objTarget;
    private PowerMaster_ctrl m_powerMaster;

    private IPowerShield m_iPowerShieldTarget;
    private IVFXPlayable m_vfxStartCarfx;
    private IVFXPlayable m_vfxIdleCarfx;
    private IVFXPlayable m_vfxStopCarfx;
    private IVFXPlayable m_vfxShieldRepel;


    //********************PUBLIC/*********************/
    public override bool isBhvRunning {
        get { return m_isBhvRunning; }
    }

	/// <summary>
	/// Uses the prefabs serialized on this component, so an instance set up in the editor only
	/// needs the target and stats.
	/// </summary>
	public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats) {
        Init(objTarget, powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    /// <summary>
    /// Passes on whatever power master is already stored and the serialized repel prefab; only the
    /// seven-argument overload sets the power master.
    /// </summary>
    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop) {

        Init(objTarget, m_powerMaster, powerStats, prefabVfxStart, prefabVfxIdle, prefabVfxStop, m_prefabVFXShieldRepel);
    }

    public void Init(GameObject objTarget, PowerMaster_ctrl powerMaster, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop, GameObject prefabVfxShieldRepel) {
        
        m_objTarget = objTarget;
        m_powerMaster = powerMaster;
        // May be null; StartCarEffect then only logs this, but it still enables the collider and
        // plays the VFX.
        m_iPowerShieldTarget = m_objTarget.GetComponent<IPowerShield>();
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_powerStats = powerStats;
        m_prefabVFXStartCarfx = prefabVfxStart;
        m_prefabVFXIdleCarfx = prefabVfxIdle;
        m_prefabVFXStopCarfx = prefabVfxStop;
        m_prefabVFXShieldRepel = prefabVfxShieldRepel;

        if(m_prefabVFXStartCarfx != null) {
            // Each VFX instance is created under this transform at its current pose, so it follows
            // the target after the reparenting above.
            m_vfxStartCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStartCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXIdleCarfx != null) {
            m_vfxIdleCarfx = PowerUtil.InstantiateVFX(m_prefabVFXIdleCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXStopCarfx != null) {
            m_vfxStopCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStopCarfx, transform, transform.position, transform.rotation);
        }
        if(m_prefabVFXShieldRepel != null) {
            m_vfxShieldRepel = PowerUtil.InstantiateVFX(m_prefabVFXShieldRepel, transform, transform.position, transform.rotation);
        }

        // Starts hidden, so the shield collider only reacts after StartCarEffect activates the
        // object.
        gameObject.SetActive(false);
    }

	void Awake () {
        
    }
    void Start() {

    }


    private void OnTriggerEnter(Collider coll) {
        IPowerInhibitable iPowerInhibitableTarget = PowerUtil.GetComponentOptim<IPowerInhibitable>(coll);
        // Powers owned by the shielded object itself are ignored, so the shield never blocks its
        // own car's powers.
        if(iPowerInhibitableTarget != null && iPowerInhibitableTarget.GetObjOwner() != m_objTarget) {
            if(m_vfxShieldRepel != null) {
                m_vfxShieldRepel.PlayVFX();
            }
            iPowerInhibitableTarget.Inhibit();
            
            StunAttempt(iPowerInhibitableTarget.GetObjOwner(), m_objTarget);
        }
    }


    public override void StartCarEffect() {
        gameObject.SetActive(true);
        m_colliderShield.enabled = true;
        if(m_vfxStartCarfx != null) {
            m_vfxStartCarfx.PlayVFX();
        }
        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.PlayVFX();
        }

        if(m_iPowerShieldTarget != null) {
            m_iPowerShieldTarget.StartShield(m_powerStats.effectInCarDuration);
        }else {
            DDebug.Log("PowerBhvCarEffectShield_ctrl: This object dont have a IPowerShield");
        }

        if (m_powerStats.effectInCarDuration > 0) {
            // Clears any StopCarEffect or VirtualDestroy still pending from an earlier run, so a
            // restart inside the 3 second hide delay is not hidden by the old call. With a
            // duration of zero or less, no stop is scheduled and the shield stays up until
            // StopCarEffect is called.
            CancelInvoke();
            Invoke("StopCarEffect", m_powerStats.effectInCarDuration);
        }
    }

    public override void StopCarEffect() {
        // Disabling the collider first stops any more repels while the stop VFX plays.
        m_colliderShield.enabled = false;

        if(m_vfxIdleCarfx != null) {
            m_vfxIdleCarfx.StopVFX();
        }
        if(m_vfxStopCarfx != null) {
            m_vfxStopCarfx.PlayVFX();
        }
        if(m_iPowerShieldTarget != null) {
            m_iPowerShieldTarget.StopShield();
        }

        // The object is only deactivated, not destroyed, so it and its VFX children stay ready for
        // the next StartCarEffect.
        Invoke("VirtualDestroy", 3f);
    }

    private void StunAttempt(GameObject objOwner, GameObject objTarget) {
        // Both cars come from their CarMaster3_ctrl components, and no event is raised if either
        // object lacks one. The event gets the attacker's car first, then the shielded car.
        CarMaster3_ctrl carTarget = m_objTarget.GetComponent<CarMaster3_ctrl>();
        CarMaster3_ctrl carOwner = objOwner.GetComponent<CarMaster3_ctrl>();
        if(carTarget == null || carOwner == null) return;

        if(Gameplay_events.onStunRacer != null) Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
    }

    private void VirtualDestroy() {
        gameObject.SetActive(false);
    }

}
