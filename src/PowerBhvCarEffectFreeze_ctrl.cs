/*
 * Freezes a target car for the power's effect duration by attaching itself to the car and driving
 * the car's IPowerIce component. Init parents this object to the target at zero local offset,
 * caches the IPowerIce, and spawns start, idle and stop VFX as children. StartCarEffect plays the
 * first two VFX, starts the ice cube and schedules StopCarEffect after effectInCarDuration;
 * StopCarEffect stops the ice and destroys this object three seconds later. Init must come before
 * StartCarEffect, and SetImpactOffset must be called before StartCarEffect to affect the side
 * chosen.
 */
using RSP;
using UnityEngine;

public class PowerBhvCarEffectFreeze_ctrl : PowerBhvCarEffect_ctrl
{
    #region EXPOSED & SERIALIZABLE vars		
    [SerializeField, ReadOnly] private bool m_isBhvRunning;

    [SerializeField] private PowerSharedStats_smodel m_powerStats;
    [SerializeField] private bool m_makeGhost;
    [SerializeField] private GameObject m_prefabVFXStartCarfx;
    [SerializeField] private GameObject m_prefabVFXIdleCarfx;
    [SerializeField] private GameObject m_prefabVFXStopCarfx;
    #endregion
    
    #region PRIVATE & PROTECTED vars	
    private GameObject m_objTarget;
    private IPowerIce m_iPowerIceTarget;
    private IVFXPlayable m_vfxStartCarfx;
    private IVFXPlayable m_vfxIdleCarfx;
    private IVFXPlayable m_vfxStopCarfx;
    private float m_impactOffset;
    #endregion

    #region PROPERTIES. Encapsulation for EXPOSED & SERIALIZABLE vars.        
    public override bool isBhvRunning { get { return m_isBhvRunning; } }
    #endregion

    #region PUBLIC METHODS
    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats)
    {
        // The short overload reuses the prefabs assigned in the Inspector.
        Init(objTarget, powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
    }

    public override void Init(GameObject objTarget, PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop)
    {
        m_objTarget = objTarget;
		m_iPowerIceTarget = m_objTarget.GetComponent<IPowerIce> ();
        // Parenting makes the effect and its VFX follow the car, and Unity destroys them along
        // with it.
        transform.SetParent(objTarget.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        
        m_powerStats = powerStats;

        m_prefabVFXStartCarfx = prefabVfxStart;
        m_prefabVFXIdleCarfx = prefabVfxIdle;
        m_prefabVFXStopCarfx = prefabVfxStop;

        if (m_prefabVFXStartCarfx != null)
            m_vfxStartCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStartCarfx, transform, transform.position, transform.rotation);

        if (m_prefabVFXIdleCarfx != null)
            m_vfxIdleCarfx = PowerUtil.InstantiateVFX(m_prefabVFXIdleCarfx, transform, transform.position, transform.rotation);

        if (m_prefabVFXStopCarfx != null)
            m_vfxStopCarfx = PowerUtil.InstantiateVFX(m_prefabVFXStopCarfx, transform, transform.position, transform.rotation);
    }

    public void SetImpactOffset(float impactOffset)
    {
        m_impactOffset = impactOffset;
    }

    private void Update()
    {       
    }

    public override void StartCarEffect()
    {
        if (m_vfxStartCarfx != null)
            m_vfxStartCarfx.PlayVFX();

        if (m_vfxIdleCarfx != null)
            m_vfxIdleCarfx.PlayVFX();

        // Only the sign of the impact offset matters: 0.5 mirrors the x component to give (-1, 0,
        // -1), while 0 or a negative value keeps (1, 0, -1).
        Vector3 vectorOffset = new Vector3(1, 0, -1);
        if (m_impactOffset > 0)
            vectorOffset = new Vector3(-1, 0, -1);

        if (m_iPowerIceTarget != null)
            m_iPowerIceTarget.StartIceCube(m_powerStats.effectInCarDuration, vectorOffset, m_makeGhost, this);        
        else
            DDebug.Log("PowerBhvCarEffectFreeze_ctrl: This object dont have a IPowerIce");	

        // CancelInvoke drops a stop still pending from an earlier start, so restarting gives the
        // freeze a full duration from now.
        CancelInvoke();
        Invoke("StopCarEffect", m_powerStats.effectInCarDuration);
    }

    public override void StopCarEffect()
    {
        if (m_vfxIdleCarfx != null)
            m_vfxIdleCarfx.StopVFX();            

        if (m_vfxStopCarfx != null)
            m_vfxStopCarfx.PlayVFX();            

        if (m_iPowerIceTarget != null)
			m_iPowerIceTarget.StopIceCube ();        

        // The three-second delay lets the stop VFX, a child of this object, play before it is
        // destroyed along with this object.
        Destroy(gameObject, 3);
    }
    #endregion	

    #region PRIVATE & PROTECTED METHODS    
    #endregion
    /*********************************************************/
    #region COROUTINES
    #endregion
    /*********************************************************/
    #region EVENT HANDLERS
    #endregion
}
