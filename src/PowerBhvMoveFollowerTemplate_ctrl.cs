/*
 * A move behaviour that does nothing: it reports no power-up type, is never a chaser, has zero
 * offset and distance and no target, and ignores every Init, start and stop call.
 */
using UnityEngine;

public class PowerBhvMoveFollowerTemplate_ctrl : PowerBhvMove_ctrl {
    [SerializeField][ReadOnly]
    private bool m_isBhvRunning;    
    [SerializeField]
    private float m_reactorLifetime;
    [SerializeField]
    private GameObject m_prefabVFXIdle;

    private IVFXPlayable m_vfxIdleEffect;
    

    public override bool isBhvRunning {
        get { return m_isBhvRunning; }
    }
    /// <summary>
    /// The None type marks this behaviour as carrying no specific power-up.
    /// </summary>
    public override RSP.PowerUpType powerUpType {
        get { return RSP.PowerUpType.None; }
    }
    public override bool isChaser {
        get { return false; }
    }
    public override float offsetValue {
        get { return 0f; }
    }
    public override float traveledDistance {
        get { return 0f; }
    }
    /// <summary>
    /// Always null, so callers that read the chase target must handle having none.
    /// </summary>
    public override CarMaster3_ctrl carTarget {
        get { return null; }
    }


    public override void Init() {}

    /// <summary>
    /// Accepts the owner and race status for the same calling pattern as the other move behaviours,
    /// but keeps neither.
    /// </summary>
    public void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus) {        
    }

    private void Update() {
        
    }

    public override void StartMove(Vector3 iniPosition, Quaternion iniRotation) {        
    }

    public override void StopMove() {
    }

}
