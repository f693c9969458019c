/*
 * Moves a power-up forward along the road spline at a fixed speed, starting from the owner car's
 * track distance. InitPowerBhv must run first to store the owner, race status, speed and chaser
 * flag. StartPowerBhv, or StartMove, then places the object and records the starting distance and
 * lateral offset. While the behaviour is on, each Update advances the distance and places the
 * object on the spline with a blended lateral offset and a height that repeats along the road. A
 * chaser instead locks onto the nearest car ahead and flies straight at it once it is close.
 */
using UnityEngine;
using BWRoadPath3;
using LorbeNix;
using RSP;

public class PowerBhvMoveFollower_ctrl : PowerBhvMove_ctrl {
    [SerializeField]
    private Transform m_powerUpTransform;
    [SerializeField]
    private RoadPath_model m_roadPath;
    [SerializeField]
    private LayerMask m_detectableLayers;
    [SerializeField]
    private float m_sensorRadius;
    [SerializeField]
    private float m_chasingRadius = 12f;
    [SerializeField]
    private float m_frequency = 50;
    [SerializeField]
    private float m_raycastHeight = 10;
    [SerializeField][Tooltip("Km/h")]
    private float m_speed;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private AnimationCurve m_distanceVsHeight; 
    [SerializeField]
    private LayerMask m_roadLayers;
    [SerializeField]
    private float m_adaptingDistance;
    [SerializeField]
    private AnimationCurve m_distanceVsOffset;
       
    [SerializeField][ReadOnly]
    private RaceStatus_model m_raceStatus;
    [SerializeField][ReadOnly]
    private CarMaster3_ctrl m_carOwner;
    [SerializeField][ReadOnly]
    private CarMaster3_ctrl m_carTarget;
    [SerializeField][ReadOnly]
    private bool m_chaser;
    [SerializeField][ReadOnly]
    private bool m_powerBhv_On; 
    [SerializeField][ReadOnly]
    private bool m_applyXoffset;
    [SerializeField][ReadOnly]
    private float m_xOffset;

    /// <summary>
    /// Fixed buffer for the overlap query; it holds 6 colliders, and any further hits are dropped.
    /// </summary>
    private Collider[] m_nearbyTargets;
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    private float m_offsetValue;
    private float m_traveledDistance;


    public override RSP.PowerUpType powerUpType {
        get { return RSP.PowerUpType.Ahead; }
    }

    public override bool isBhvRunning {
        get { return m_powerBhv_On; }
    }

    public override bool isChaser {
        get { return m_chaser; }
    }

    public override float offsetValue {
        get { return m_offsetValue; }
    }

    public override float traveledDistance {
        get { return m_traveledDistance; }
    }

    public override CarMaster3_ctrl carTarget {
        get { return m_carTarget; }
    }


    /// <summary>
    /// Defaults to this object's own transform and to the first RoadPath_model in the scene.
    /// </summary>
    private void Awake() {
        if(!m_powerUpTransform) {
            m_powerUpTransform = transform;
        }
        if(!m_roadPath) {
            m_roadPath = FindObjectOfType<RoadPath_model>();
        }               
    }

    void Start () {
       
    }
	
	void Update () {
        if(!m_powerUpTransform) {
            return;
        }
        if(!m_roadPath) {
            return;
        }
        // The race status is only set by InitPowerBhv, so nothing moves before that call.
        if(!m_raceStatus) {
            return;
        }

        if(m_powerBhv_On) {
            SetKinematicTransform();
        }
    }

    private void OnDrawGizmos() {
    }

    private void OnDrawGizmosSelected() {
    }


    public override void Init() {}

    public void InitPowerBhv(RaceStatus_model raceStatus, CarMaster3_ctrl carOwner, float moveSpeedKmh, bool isChaser) {
        // Allocated here, so InitPowerBhv has to come before the first chaser update.
        m_nearbyTargets = new Collider[6];
        m_speed = moveSpeedKmh;
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
        m_chaser = isChaser;
    }


    public void StartPowerBhv(Vector3 initPosition, Quaternion initRotation, bool applyXoffset = false, float xOffset = 0f) {
        m_powerBhv_On = true;
        m_powerUpTransform.position = initPosition;
        m_powerUpTransform.rotation = initRotation;
        // The start distance is the owner car's track distance, not a distance measured from
        // initPosition.
        m_initDistance = m_carOwner.carPos.fromStartMeters;
        m_duration = 0;
        m_applyXoffset = applyXoffset;
        // The target offset is a fraction of half the road width, from -1 to 1, so ±1 means the
        // road edge.
        m_xOffset = Mathf.Clamp(xOffset, -1, 1);

        // Runs after the position is set, so the starting lateral offset is measured at
        // initPosition.
        DPointOverSpline3D splinePoint = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
        m_initOffset = splinePoint.localOffset.x;

        // Clears any target left from an earlier run.
        m_carTarget = null;
    }

    public void StopPowerBhv() {
        m_powerBhv_On = false;
    }
    
    public override void StartMove(Vector3 iniPosition, Quaternion iniRotation) {
        // Starts without a target offset, so the power-up keeps its starting lateral offset.
        StartPowerBhv(iniPosition, iniRotation);
    }

    public override void StopMove() {
        StopPowerBhv();
    }

    private void SetKinematicTransform() {
        m_duration += Time.deltaTime;
        // 0.2777778 converts km/h to m/s; for example, at 90 km/h (25 m/s) the distance is 50 m
        // past the start after 2 seconds.
        m_traveledDistance = m_initDistance + m_speed * 0.2777778f * m_duration;

        DVirtualTransform newTransform = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance(m_traveledDistance);

        if(m_applyXoffset) {
            // Progress is (distance past start) divided by m_adaptingDistance, clamped to 0..1.
            // The starting offset is weighted by the curve at 1 minus progress and the target
            // offset by the curve at progress. With an adapting distance of 20, 10 m in, and a
            // linear curve, the result is half of each.
            float initOffsetFactor = m_initOffset * m_distanceVsOffset.Evaluate(Mathf.Clamp01(1f - (m_traveledDistance - m_initDistance) / m_adaptingDistance));
            
            float targetOffsetFactor = m_xOffset * (m_roadPath.GetWidthAtDistance(m_traveledDistance) / 2f) * (m_distanceVsOffset.Evaluate(Mathf.Clamp01((m_traveledDistance - m_initDistance) / m_adaptingDistance)));
            m_offsetValue = initOffsetFactor + targetOffsetFactor;
        } else {
            m_offsetValue = m_initOffset;
        }

        Vector3 offsetVector = m_offsetValue * (newTransform.rotation * Vector3.right);

        // Wraps to 0..1 every m_frequency meters, so the height curve repeats; with a frequency of
        // 50, 75 m past the start gives 0.5.
        float relativeDistance = Mathf.Repeat((m_traveledDistance - m_initDistance) / m_frequency, 1f);
        Vector3 localHeightVect = newTransform.rotation * Vector3.up;
        
        RaycastHit hitInfoRoad;
        // Casts down from m_raycastHeight above the offset spline point, up to 100 m, against road
        // layers only and ignoring triggers.
        if(Physics.Raycast(newTransform.position + offsetVector + m_raycastHeight * localHeightVect, -localHeightVect, out hitInfoRoad, 100f, m_roadLayers, QueryTriggerInteraction.Ignore)) {
            // m_raycastHeight minus the hit distance is the road surface's height above the spline
            // point. With 10 and a hit at 9.5, another 0.5 is added so the power-up follows the
            // real road surface.
            localHeightVect *= m_height * m_distanceVsHeight.Evaluate(relativeDistance) + m_raycastHeight - hitInfoRoad.distance;
        }else {
            localHeightVect *= m_height * m_distanceVsHeight.Evaluate(relativeDistance);
        }


        if(m_chaser) {
            // Starts the search limit at the sensor radius, so only cars within that many track
            // meters ahead can be chosen.
            float dist = m_sensorRadius;
           
            // Searches again when there is no target or when the current one is under a special
            // move.
            if(m_carTarget == null || m_carTarget.GetComponent<IPlayerStatus>().isUnderSpecialMove) {
                m_carTarget = null;

                int qtyTargets = Physics.OverlapSphereNonAlloc(m_powerUpTransform.position, m_sensorRadius, m_nearbyTargets, m_detectableLayers, QueryTriggerInteraction.Collide);
                for(int k = 0; k < qtyTargets; k++) {
                    MainObjectsAccess mainObj = m_nearbyTargets[k].GetComponent<MainObjectsAccess>();
                    if(mainObj == null) continue;

                    CarMaster3_ctrl candidateTargetCar = mainObj.GetComponentOptim<CarMaster3_ctrl>();
                    if(candidateTargetCar == null) continue;
                    if(candidateTargetCar == m_carOwner) continue;

                    // Only cars strictly ahead of the power-up along the track are candidates.
                    if(candidateTargetCar.carPos.fromStartMeters <= m_traveledDistance) continue;
                    
                    IPlayerStatus iPlayerStatus = candidateTargetCar.GetComponent<IPlayerStatus>();
                    if(iPlayerStatus == null || iPlayerStatus.isUnderSpecialMove) continue;

                    // Picks the candidate that is nearest in track distance, not in straight-line
                    // distance.
                    float dist_tmp = candidateTargetCar.carPos.fromStartMeters - m_traveledDistance;
                    if(dist_tmp < dist) {
                        dist = dist_tmp;
                        m_carTarget = candidateTargetCar;
                    }
                }
            }

            if(m_carTarget != null) {
                // If the target has fallen behind, this distance is negative and still passes the
                // chase test.
                dist = m_carTarget.carPos.fromStartMeters - m_traveledDistance;
                if(dist < m_chasingRadius) {
                    // While chasing, the object leaves the spline and moves straight at the target
                    // at the same speed. The return skips the spline placement below, although
                    // m_traveledDistance keeps advancing.
                    m_powerUpTransform.LookAt(m_carTarget.transform);
                    m_powerUpTransform.Translate(m_powerUpTransform.forward * Time.deltaTime * m_speed * 0.2777778f, Space.World);
                    return;
                }
            }
        }

        // Without a chase, the object sits on the spline point, lifted by the height and shifted
        // sideways by the offset.
        m_powerUpTransform.rotation = newTransform.rotation;
        m_powerUpTransform.position = newTransform.position + localHeightVect + offsetVector;
    }
}
