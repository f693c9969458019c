/*
 * Declares an area behaviour that meets the shared Init, Explode and isBhvRunning contract, but
 * its Init overloads, Update and Explode contain no statements, so calling them leaves this object
 * as it is.
 */
using RSP;
using UnityEngine;

public class PowerBhvAreaSphericWave_ctrl : PowerBhvArea_ctrl 
{
    #region EXPOSED & SERIALIZABLE vars	
    [SerializeField, ReadOnly] private bool m_isBhvRunning;

    [SerializeField] private float m_reactorLifetime;
    [SerializeField] private GameObject m_prefabVFXIdle;
    private IVFXPlayable m_vfxIdleEffect;
    #endregion	
    
    #region PRIVATE & PROTECTED vars
    #endregion

    #region PROPERTIES. Encapsulation for EXPOSED & SERIALIZABLE vars.        
    /// <summary>
    /// Reports the serialized flag directly; no method here writes it, so it holds whatever value
    /// the prefab or Inspector set.
    /// </summary>
    public override bool isBhvRunning { get { return m_isBhvRunning; } }
    #endregion

    #region PUBLIC METHODS
    public override void Init(CarMaster3_ctrl carOwner)
    {
    }

    public void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus, PowerBhvCarEffect_ctrl carEffect)
    {        
    }    

    private void Update()
    {
    }

    public override void Explode()
    {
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
