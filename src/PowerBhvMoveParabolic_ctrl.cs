/*
 * Arcs a power-up along the road from its owner car toward the racer the race status reports one
 * place ahead, over m_timeToHit seconds. InitPowerBhv supplies the race status and owner.
 * StartPowerBhv places the power-up, records its sideways offset on the path and picks the target.
 * Each frame SetKinematicTransform reads the owner's and target's current path distances and
 * interpolates between them with m_timeVsDistance. It keeps the starting sideways offset and adds
 * height from m_timeVsHeight scaled by m_maxHeight. Without a target it aims a fixed 50 units
 * ahead of the owner, and once the time is used up the pose stops changing.
 */
using UnityEngine;
using BWRoadPath3;
using LorbeNix;

public class PowerBhvMoveParabolic_ctrl : PowerBhvMove_ctrl
{
    #region Editor Params
    [SerializeField]
    private Transform m_powerUpTransform;
    [SerializeField]
    private RoadPath_model m_roadPath;
    [Tooltip("Km/h")]
    [SerializeField]
    private float m_timeToHit;
    [SerializeField]
    private float m_maxHeight;
    [SerializeField]
    private AnimationCurve m_timeVsHeight;
    [SerializeField]
    private AnimationCurve m_timeVsDistance;
    [ReadOnly]
    [SerializeField]
    private RaceStatus_model m_raceStatus;
    [ReadOnly]
    [SerializeField]
    private CarMaster3_ctrl m_carOwner;
    [ReadOnly]
    [SerializeField]
    private PositionOverPath_model m_targetOverPath;
    [ReadOnly]
    [SerializeField]
    private bool m_powerBhv_On;
    #endregion

    #region Private Attributes
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    private float m_traveledDistance;
    #endregion

    #region Properties
    public override bool isBhvRunning { get { return m_powerBhv_On; } }
    public override RSP.PowerUpType powerUpType { get { return RSP.PowerUpType.Ahead; } }
    public override bool isChaser { get { return false; } }
    public override float offsetValue { get { return m_initOffset; } }
    public override float traveledDistance { get { return m_traveledDistance; } }
    public override CarMaster3_ctrl carTarget { get { return null; } }
    #endregion

    #region Public Methods
    void Awake()
    {
        if (!m_powerUpTransform)
        {
            m_powerUpTransform = transform;
        }

        if (!m_roadPath)
        {
            m_roadPath = FindObjectOfType<RoadPath_model>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!m_powerUpTransform) { return; }
        if (!m_roadPath) { return; }
        if (!m_raceStatus) { return; }
        if (m_powerBhv_On)
        {
            SetKinematicTransform();
        }
    }

    void OnDrawGizmos()
    {
    }

    public override void Init()
    {
        // Replaces any inspector or Awake-found path with the owner's road path; requires
        // InitPowerBhv to have set the owner first.
        m_roadPath = m_carOwner.carPos.roadPath;
    }

    public void InitPowerBhv(RaceStatus_model raceStatus, CarMaster3_ctrl carOwner)
    {
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
    }

    public void StartPowerBhv(Vector3 initPosition, Quaternion initRotation)
    {
        m_powerBhv_On = true;

        m_powerUpTransform.position = initPosition;
        m_powerUpTransform.rotation = initRotation;

        m_initDistance = m_carOwner.carPos.fromStartMeters;
        m_duration = 0f;

        DPointOverSpline3D locationPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
        // This sideways offset is kept unchanged for the whole arc.
        m_initOffset = locationPointOverPath.localOffset.x;

        PositionOverPath_model raceTarget = null;

        // Example: if the owner's reported position is 3, racer status 2 is looked up; a result of
        // 1 gives 0, which is not above 0, so no target is set.
        int raceTargetPosition = m_raceStatus.GetPositionInTheRaceOf(m_carOwner.carPos) - 1;

        if (raceTargetPosition > 0)
        {
            raceTarget = m_raceStatus.GetRacerStatus(raceTargetPosition).racerPositionOverPath;
        }
        else
        {
            raceTarget = null;
        }

        m_targetOverPath = raceTarget;
    }

    public void StopPowerBhv()
    {
        m_powerBhv_On = false;
    }
    #endregion

    #region interface iPowerBehaviour
    public override void StartMove(Vector3 iniPosition, Quaternion iniRotation)
    {
        StartPowerBhv(iniPosition, iniRotation);
    }

    public override void StopMove()
    {
        StopPowerBhv();
    }
    #endregion

    #region Private Methods
    private void SetKinematicTransform()
    {
        // After m_timeToHit seconds the method returns early, so the power-up holds its last pose.
        if (m_duration > m_timeToHit) { return; }

        m_duration += Time.deltaTime;

        m_traveledDistance = 0f;

        if (m_targetOverPath != null)
        {
            // Both endpoints are read live each frame, so the arc tracks the cars as they move.
            // Example: owner at 200, target at 260 and a curve value of 0.5 give 230.
            m_traveledDistance = Mathf.Lerp(m_carOwner.carPos.fromStartMeters, m_targetOverPath.fromStartMeters, m_timeVsDistance.Evaluate(m_duration / m_timeToHit));
        }
        else
        {
            // With no car to aim at, the end point is 50 units past the owner's current distance.
            m_traveledDistance = Mathf.Lerp(m_carOwner.carPos.fromStartMeters, m_carOwner.carPos.fromStartMeters + 50f, m_timeVsDistance.Evaluate(m_duration / m_timeToHit));
        }

        DVirtualTransform nextPointOverPath = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance(m_traveledDistance);

        // Offset and height use the sampled path frame, so the arc follows the road's banking and
        // slope.
        Vector3 offsetDir = m_initOffset * (nextPointOverPath.rotation * Vector3.right);
        Vector3 heightDir = m_maxHeight * m_timeVsHeight.Evaluate(m_duration / m_timeToHit) * (nextPointOverPath.rotation * Vector3.up);

        m_powerUpTransform.position = nextPointOverPath.position + offsetDir + heightDir;
        m_powerUpTransform.rotation = nextPointOverPath.rotation;
    }
    #endregion
}
