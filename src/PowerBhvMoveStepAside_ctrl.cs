/*
 * Moves a power-up forward along the road at a set km/h from its owner's path distance, keeping
 * its sideways offset, and homes in on a car ahead. InitPowerBhv must run first: it allocates the
 * overlap buffer and sets the race status, owner, path and speed. StartPowerBhv resets the chase
 * state and records the starting sideways offset. Each frame without a target, an overlap sphere
 * looks for the nearest eligible car ahead. A target first found beyond the inner radius is
 * chased: it is steered at directly until inside the inner radius, then the sideways offset is
 * blended by three curves. A target first found inside the inner radius is steered at directly
 * every frame. Other frames follow the path with raycast height.
 */
using UnityEngine;
using LorbeNix;

public class PowerBhvMoveStepAside_ctrl : PowerBhvMove_ctrl
{
    #region Editor Params
    [SerializeField]
    private Transform m_powerUpTransform;
    [SerializeField]
    private BWRoadPath3.RoadPath_model m_roadPath;
    [SerializeField]
    private float m_chasingRadius = 15f;
    [SerializeField]
    private LayerMask m_detectableLayers;
    /// <summary>
    /// The three curves below are evaluated at 1 - distance / m_intSensorRadius, which is 0 at the
    /// inner radius and 1 when level with the target.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_distanceVsOffset;
    [SerializeField]
    private AnimationCurve m_distanceVsOffsetInit;
    [SerializeField]
    private AnimationCurve m_distanceVsOffsetTarget;
    [SerializeField]
    private float m_extSensorRadius;
    [SerializeField]
    private float m_intSensorRadius;
    [Tooltip("Km/h")][SerializeField]
    private float m_speed;
    [SerializeField]
    private float m_raycastHeight = 10f;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private LayerMask m_roadLayers;
    [ReadOnly]
    [SerializeField]
    private RaceStatus_model m_raceStatus;
    [ReadOnly]
    [SerializeField]
    private CarMaster3_ctrl m_carOwner;
    [ReadOnly]
    [SerializeField]
    private CarMaster3_ctrl m_carTarget;
    [ReadOnly]
    [SerializeField]
    private bool m_powerBhv_On;
    #endregion

    #region Private Attributes
    /// <summary>
    /// Six-slot buffer, so at most six colliders are examined per search.
    /// </summary>
    private Collider[] m_nearbyTargets;
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    /// <summary>
    /// Side of the sidestep, opposite to the target's offset; set only in the one-unit band outside
    /// the inner radius and not reset by StartPowerBhv.
    /// </summary>
    private float m_targetOffsetSign;
    private bool m_chasingTarget;
    private float m_offsetAmount;
    private float m_traveledDistance;
    #endregion

    #region Properties
    public override bool isBhvRunning { get { return m_powerBhv_On; } }
    public override RSP.PowerUpType powerUpType { get { return RSP.PowerUpType.Ahead; } }
    public override bool isChaser { get { return true; } }
    public override float offsetValue { get { return m_initOffset; } }
    public override float traveledDistance { get { return m_traveledDistance; } }
    public override CarMaster3_ctrl carTarget { get { return m_carTarget; } }
    /// <summary>
    /// Negated sideways gap between target and power-up, in units of half the road width.
    /// </summary>
    public float offsetAmount { get { return m_offsetAmount; } }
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
            m_roadPath = FindObjectOfType<BWRoadPath3.RoadPath_model>();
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

    void OnDrawGizmosSelected()
    {
    }

    public override void Init()
    {
        m_roadPath = m_carOwner.carPos.roadPath;
    }

    public void InitPowerBhv(RaceStatus_model raceStatus, CarMaster3_ctrl carOwner, float moveSpeedKmh)
    {
        m_nearbyTargets = new Collider[6];
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
        // Takes the path from the owner, overriding any inspector or Awake value.
        m_roadPath = carOwner.carPos.roadPath;
        m_speed = moveSpeedKmh;
    }

    public void StartPowerBhv(Vector3 initPosition, Quaternion initRotation)
    {
        m_powerBhv_On = true;

        m_powerUpTransform.position = initPosition;
        m_powerUpTransform.rotation = initRotation;

        m_initDistance = m_carOwner.carPos.fromStartMeters;
        m_duration = 0f;
        m_chasingTarget = false;
        m_offsetAmount = 0f;
        // Clearing the target makes the next frame search again.
        m_carTarget = null;

        DPointOverSpline3D locationPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
        m_initOffset = locationPointOverPath.localOffset.x;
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
        m_duration += Time.deltaTime;

        // 0.2777778 converts km/h to metres per second. Example: 72 km/h over 0.5 s adds 10 to the
        // start distance.
        m_traveledDistance = m_initDistance + m_speed * 0.2777778f * m_duration;
        DVirtualTransform nextPointOverPath = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance(m_traveledDistance);

        float roadWidth = m_roadPath.GetWidthAtDistance(m_traveledDistance);

        Vector3 offsetDir = m_initOffset * (nextPointOverPath.rotation * Vector3.right);
        // Starting at the outer radius means only cars whose path gap is smaller than that radius
        // can become the target.
        float nearestDistance = m_extSensorRadius;

        if (m_carTarget == null)
        {
            Vector3 previousForward2D = (m_powerUpTransform.position + m_powerUpTransform.forward * 0.5f);

            // Triggers are included, so trigger colliders on cars are found too.
            int hitColliders = Physics.OverlapSphereNonAlloc(m_powerUpTransform.position, m_extSensorRadius, m_nearbyTargets, m_detectableLayers, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hitColliders; i++)
            {
                MainObjectsAccess otherAccess = m_nearbyTargets[i].GetComponent<MainObjectsAccess>();
                if (otherAccess == null) { continue; }

                CarMaster3_ctrl otherCar = otherAccess.GetComponentOptim<CarMaster3_ctrl>();
                if (otherCar == null || otherCar == m_carOwner) { continue; }

                // Only cars strictly ahead of the power-up's path distance qualify.
                if (otherCar.carPos.fromStartMeters <= m_traveledDistance) { continue; }

                IPlayerStatus playerStatus = otherCar.GetComponent<IPlayerStatus>();
                if (playerStatus == null || playerStatus.isUnderSpecialMove) { continue; }

                // The gap is measured along the path, not in straight-line distance.
                float distance = otherCar.carPos.fromStartMeters - m_traveledDistance;

                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    m_carTarget = otherCar;
                    // A target found beyond the inner radius is chased; one found inside it is
                    // steered at directly by the branch below.
                    m_chasingTarget = !(nearestDistance <= m_intSensorRadius);
                }
            }
        }

        // A target that enters a special move is dropped, and this frame falls through to plain
        // path following.
        if (m_carTarget != null && m_carTarget.GetComponent<IPlayerStatus>().isUnderSpecialMove)
        {
            m_carTarget = null;
        }

        if (m_carTarget != null && m_chasingTarget)
        {
            float distanceToTarget = m_carTarget.carPos.fromStartMeters - m_traveledDistance;

            // Beyond m_chasingRadius the power-up keeps following the path at its stored offset
            // until the gap closes.
            if (distanceToTarget <= m_chasingRadius)
            {
                if (distanceToTarget > m_intSensorRadius)
                {
                    // Inside this one-unit band the current sideways offset and the target's side
                    // are re-sampled on every frame. Example: target offset 2, own offset -1 and
                    // width 8 give a sidestep sign of -1 and an offset amount of -0.75.
                    if (distanceToTarget < m_intSensorRadius + 1f)
                    {
                        DPointOverSpline3D currPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
                        m_initOffset = currPointOverPath.localOffset.x;
                        offsetDir = m_initOffset * (nextPointOverPath.rotation * Vector3.right);

                        float targetLocalOffset = m_carTarget.carPos.pointOverPath.localOffset.x;
                        m_targetOffsetSign = -Mathf.Sign(targetLocalOffset);

                        m_offsetAmount = -(targetLocalOffset - m_initOffset) / (roadWidth / 2);
                    }

                    // Between the two radii, position comes from flying straight at the target
                    // rather than from the path.
                    m_powerUpTransform.LookAt(m_carTarget.transform);
                    m_powerUpTransform.Translate(m_powerUpTransform.forward * Time.deltaTime * m_speed * 0.2777778f, Space.World);
                    return;
                }

                // Example: an inner radius of 5 and a gap of 2 evaluate each curve at 0.6.
                float initOffset = m_initOffset * m_distanceVsOffsetInit.Evaluate(1f - (distanceToTarget / m_intSensorRadius));

                DPointOverSpline3D powerPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
                DPointOverSpline3D targetPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_carTarget.transform);
                m_offsetAmount = -(targetPointOverPath.localOffset.x - powerPointOverPath.localOffset.x) / (roadWidth / 2);
                float targetOffset = targetPointOverPath.localOffset.x * m_distanceVsOffsetTarget.Evaluate(1f - (distanceToTarget / m_intSensorRadius));
                // Curve value 1 puts the sidestep at a full half road width toward
                // m_targetOffsetSign.
                float sidestepOffset = m_targetOffsetSign * (roadWidth / 2f) * m_distanceVsOffset.Evaluate(1f - (distanceToTarget / m_intSensorRadius));
                offsetDir = (initOffset + targetOffset + sidestepOffset) * (nextPointOverPath.rotation * Vector3.right);
            }
        }
        else if (m_carTarget != null)
        {
            // Direct pursuit for a target first found inside the inner radius, with no path
            // sampling.
            m_powerUpTransform.LookAt(m_carTarget.transform);
            m_powerUpTransform.Translate(m_powerUpTransform.forward * Time.deltaTime * m_speed * 0.2777778f, Space.World);
            return;
        }

        Vector3 upVector = nextPointOverPath.rotation * Vector3.up;
        RaycastHit hit;
        if (Physics.Raycast(nextPointOverPath.position + offsetDir + (m_raycastHeight * upVector), -upVector, out hit, 100f, m_roadLayers, QueryTriggerInteraction.Ignore))
        {
            // Adds the road surface's height above the path point, m_raycastHeight - hit.distance,
            // to the fixed lift.
            upVector *= m_height + m_raycastHeight - hit.distance;
        }
        else
        {
            upVector *= m_height;
        }

        // Rotation always follows the path frame here, not the hit surface.
        m_powerUpTransform.rotation = nextPointOverPath.rotation;
        m_powerUpTransform.position = nextPointOverPath.position + upVector + offsetDir;
    }
    #endregion
}
