/*
 * Steers a car along a multi-lane road by turning left and right lane requests into a smoothed
 * target point, a speed and a drift amount for a car input follower. Awake hands MoveInputUpdate
 * to the ICarInputFollower on the car. Each call runs any assist input callback, applies pending
 * lane requests, measures the road curve ahead, and writes speed, target position and drift back
 * to that follower. Curve triggers entered and left by this object open a window. In that window a
 * lane change toward the curve starts a curve drift and a speed bonus, while a change the other
 * way, or leaving with no drift started, gives a speed penalty.
 */
using UnityEngine;

public class CarMoveAssistLanes_ctrl : MonoBehaviour {
    #region Editor
    [SerializeField]
    float m_wantedSpeedKmh = 90f;

    /// <summary>
    /// Base speed. Curve bonuses and penalties are applied to its magnitude, so its sign is kept.
    /// </summary>
    public float wantedSpeedKmh {
        get { return m_wantedSpeedKmh; }
        set { m_wantedSpeedKmh = value; }
    }

    /// <summary>
    /// Added unchanged to the lane and curve drift terms in every update before smoothing.
    /// </summary>
    public float extraDriftAmount {
        get { return m_extraDriftAmount; }
        set { m_extraDriftAmount = value; }
    }

    // Road variables
    [SerializeField]
    int m_lanesCount = 3;
    /// <summary>
    /// Metres ahead of the driver's path distance where the guide point is placed.
    /// </summary>
    [SerializeField]
    float m_guideDist = 3.0f;

    /// <summary>
    /// Offset smoothing time used outside curves, restored when a curve end trigger is entered or
    /// left.
    /// </summary>
    [SerializeField]
    float m_offsetSmoothTimeNormal = 0.1f;

    /// <summary>
    /// Offset smoothing time used from entering a curve start trigger until a curve end trigger is
    /// reached.
    /// </summary>
    [SerializeField]
    float m_offsetSmoothTimeInCurve = 0.25f;

    // Speed
    [Header("Speed")]
    [SerializeField]
    float m_badCurveDeltaSpeedKmh = -10f;
    /// <summary>
    /// Both deltas are added to the absolute wanted speed. With 90 km/h a good curve gives 100 and
    /// a bad one 80; with -90 they give -100 and -80.
    /// </summary>
    [SerializeField]
    float m_goodCurveDeltaSpeedKmh = 10f;
    /// <summary>
    /// Seconds a bonus or penalty lasts, counted with Time.deltaTime from the moment it is set.
    /// </summary>
    [SerializeField]
    float m_curveSpeedDuration = 2f;

    [SerializeField]
    float m_draftDeltaSpeedKmh = 10f;
    [SerializeField]
    float m_draftSpeedDuration = 2f;


    // Curve Info
    [Header("Curve Info")]
    [SerializeField]
    float m_curveDetectionOffset = 10f;
    /// <summary>
    /// The curve angle is measured m_curveDetectionOffset metres ahead of the driver over this
    /// range, in MoveInputUpdate and CalculateCurrentCurve alike.
    /// </summary>
    [SerializeField]
    float m_curveMeasureRange = 1f;

    // Drift by curveAngle
    [Header("Drift by curve")]
    [SerializeField, Range(0f, 1f)]
    private float m_outsideLaneDriftAmount = 0.5f;
    /// <summary>
    /// Curve drift is blended between this inside-lane value and m_outsideLaneDriftAmount by how
    /// far toward the outside of the curve the current lane lies.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    private float m_insideLaneDriftAmount = 1.0f;

    // Drift by lanes
    [Header("Drift by lane change")]
    [SerializeField, Range(0f, 1f)]
    private float m_maxLaneDriftAmount = 0.2f;
    [SerializeField]
    float m_driftSmoothTime = 0.2f;

    // Input
    [SerializeField, ReadOnly]
    MonoBehaviour m_inputController;
    [Header("Input")]
    [SerializeField]
    bool m_goLeft;
    [SerializeField]
    bool m_goRight;
    [SerializeField]
    private float m_extraDriftAmount;

    // Guide Lanes
    [Header("Guide Lanes")]
    [SerializeField]
    private int m_currLaneIx;

    // Components
    #region Components
    [Header("Components")]
    [SerializeField]
    private CarMove3_ctrl m_carMoveCtrl;
    [SerializeField]
    private PositionOverPath_model m_posOverPath;
    #endregion
    #endregion

    #region Variables
    LorbeNix.DSpline3D m_mainPath;

    LorbeNix.DVirtualTransform m_currGuidePoint;

    /// <summary>
    /// Clamped lane of the previous update; a difference from it is how a new lane request is
    /// detected.
    /// </summary>
    int m_oldLaneIx; 
    float m_currlaneWidth; // in meters
    float m_currWantedOffset; // in meters
    /// <summary>
    /// Lateral offset actually used for the guide point, eased toward m_currWantedOffset.
    /// </summary>
    float m_currRealOffset;

    float m_offsetSmoothVel;
    float m_currOffsetSmoothTime;


    // Speed Vars
    int m_isCurveSpeed;
    /// <summary>
    /// m_isCurveSpeed is 1 for a bonus, -1 for a penalty and 0 for none; this counts how long the
    /// current one has run.
    /// </summary>
    float m_curveSpeedTime;

    // Curvature Vars
    float m_currCurve;


    // Drift lane vars
    bool m_isDriftingLane;
    float m_driftSignLane;
    float m_currDriftChangeLaneAmount;

    // Curve trigger
    RoadCurveTrigger_model m_currCurveTrigger;

    // Drift curve vars
    bool m_isDetectingDriftCurve;
    bool m_isDriftingCurve;
    float m_currDriftCurveSign;
    float m_currDriftCurveAmount;

    // Overall Drift vars
    float m_wantedDriftAmount;
    float m_currDriftAmount;
    float m_driftSmoothVel;

    // Output
    ICarInputFollower m_carMoveInputFollower;

    Vector3 m_mousePosition;
    Vector3 m_mousePosNormalized;

    /// <summary>
    /// Run at the start of each MoveInputUpdate, so lane requests it makes are applied in the same
    /// update.
    /// </summary>
    System.Action m_onAssistInputUpdate;

    /// <summary>
    /// Receives the curve angle ahead when a curve start trigger is entered; onDriftZoneExit fires
    /// when it is left.
    /// </summary>
    public System.Action<float> onDriftZoneEnter;
    public System.Action onDriftZoneExit;

    #region Speed
    float m_currInputSpeedKmh = 90f;
    #endregion
    #endregion
    #region Properties
    public int currLaneIx {
        get { return m_currLaneIx; }
        set { m_currLaneIx = value; }
    }
    #endregion

    #region Unity API
    void Awake() {
        // m_carMoveCtrl must be assigned before Awake; the follower found on it will call
        // MoveInputUpdate back.
        m_carMoveInputFollower = m_carMoveCtrl.GetComponent<ICarInputFollower>();
        m_carMoveInputFollower.SetMoveInputUpdate(MoveInputUpdate);
        m_currOffsetSmoothTime = m_offsetSmoothTimeNormal;
    }

    void OnTriggerEnter(Collider coll) {
        var currTrigger = coll.GetComponent<RoadCurveTrigger_model>();
        // Only one trigger is tracked at a time. Colliders other than the adopted one are ignored
        // until it is left, and a collider without RoadCurveTrigger_model adopts null and changes
        // nothing.
        if (m_currCurveTrigger == null) {
            m_currCurveTrigger = currTrigger;
        }


        if (m_currCurveTrigger != null
            && m_currCurveTrigger == currTrigger) {
            
            // Entering a curve start opens the window in which lane changes are judged against the
            // curve direction.
            if (m_currCurveTrigger.triggerType == RoadCurveTrigger_model.CurveTriggerType.CurveStart) {
                m_isDetectingDriftCurve = true;

                Debug.DrawRay(transform.position, Vector3.up * 10f, Color.yellow, 10f);

                m_currOffsetSmoothTime = m_offsetSmoothTimeInCurve;

                if (onDriftZoneEnter != null) {
                    onDriftZoneEnter(CalculateCurrentCurve());
                }
            }
            else if (m_currCurveTrigger.triggerType == RoadCurveTrigger_model.CurveTriggerType.CurveEnd) {
                // Ending the curve drift here makes its drift term zero on the next update.
                if (m_isDriftingCurve) {
                    m_isDriftingCurve = false;
                }

                m_currOffsetSmoothTime = m_offsetSmoothTimeNormal;
            }
        }
    }

    void OnTriggerExit(Collider coll) {
        var currTrigger = coll.GetComponent<RoadCurveTrigger_model>();
        if (m_currCurveTrigger != null
            && m_currCurveTrigger == currTrigger) {
            if (m_currCurveTrigger.triggerType == RoadCurveTrigger_model.CurveTriggerType.CurveStart) {
                Debug.DrawRay(transform.position, Vector3.up * 10f, Color.red, 10f);

               

                if (onDriftZoneExit != null) {
                    onDriftZoneExit();
                }
                // Leaving the start trigger closes the window. If no curve drift began within it,
                // the penalty speed is applied.
                m_isDetectingDriftCurve = false;

                if (!m_isDriftingCurve) {
                    m_isCurveSpeed = -1;
                    m_curveSpeedTime = 0f;
                }
            }
            else if (m_currCurveTrigger.triggerType == RoadCurveTrigger_model.CurveTriggerType.CurveEnd) {
                if (m_isDriftingCurve) {
                    m_isDriftingCurve = false;
                }

                m_currOffsetSmoothTime = m_offsetSmoothTimeNormal;
            }

            // Clearing lets the next trigger entered be adopted.
            m_currCurveTrigger = null;
        }
    }
    #endregion

    #region Methods

    #region Move Input Update    
    void MoveInputUpdate() {
        if (m_mainPath == null) {
            m_mainPath = m_posOverPath.roadPath.mainPath;
        }

        // Call other input update
        if (m_onAssistInputUpdate != null) {
            m_onAssistInputUpdate();
        }

        // A request is consumed once, so several GoRight calls between updates move only one lane.
        if (m_goRight || m_goLeft) {
            if (m_goRight) {
                m_currLaneIx++;
            }
            else if (m_goLeft) {
                m_currLaneIx--;
            }

            m_goRight = false;
            m_goLeft = false;
        }

        // Get driver distance
        float driverDistFromStart = m_posOverPath.fromStartMeters;

        // Lane Change, Drift Amount
        m_currCurve = m_mainPath.GetCurveAngleOverSurfaceByDistance(driverDistFromStart + m_curveDetectionOffset, m_curveMeasureRange, new Vector2(0f, 1f));

        DGrapher.Log(m_currCurve, "m_currCurve " + m_curveMeasureRange);

        // Lane-change drift starts only outside the curve window; inside it the change is judged
        // against the curve instead.
        if (!m_isDriftingCurve && !m_isDetectingDriftCurve && m_currLaneIx != m_oldLaneIx) {
            Debug.DrawRay(transform.position + transform.up, transform.right * (m_currLaneIx - m_oldLaneIx), Color.white, 15f);

            if (m_currLaneIx < m_oldLaneIx) {
                m_driftSignLane = -1f;
                m_isDriftingLane = true;
            }
            else if (m_currLaneIx > m_oldLaneIx) {
                m_driftSignLane = +1f;
                m_isDriftingLane = true;
            }
        }

        if (m_isDriftingLane) {
            m_currDriftChangeLaneAmount = m_driftSignLane * m_maxLaneDriftAmount;

            // The lane drift ends once no new step was made and the smoothed offset is within a
            // tenth of a lane of the target, e.g. 0.3 m for 3 m lanes. The target is the one
            // computed in the previous update.
            if (m_currLaneIx == m_oldLaneIx && Mathf.Abs(m_currWantedOffset - m_currRealOffset)/m_currlaneWidth < 0.1f) {
                m_isDriftingLane = false;
            }
        }
        else {
            m_currDriftChangeLaneAmount = 0f;
        }

        // Drift Curve
        float outsideDriftCurveAmount =1f;
        if (m_isDetectingDriftCurve && m_currLaneIx != m_oldLaneIx) {
            Debug.DrawRay(transform.position + transform.up, transform.right * (m_currLaneIx - m_oldLaneIx), Color.black, 15f);

            // A step with the same sign as the curve angle starts a curve drift with a bonus.
            // Other steps give a penalty but leave the window open, so a later correct step can
            // still start the drift.
            if (LorbeNix.DMathf.SameSign(m_currCurve, m_currLaneIx - m_oldLaneIx)) {

                m_isCurveSpeed = 1;
                m_curveSpeedTime = 0f;

                            
                m_currDriftCurveSign = Mathf.Sign(m_currCurve);

                m_isDriftingCurve = true;
                m_isDetectingDriftCurve = false;
            }
            else {
                m_isCurveSpeed = -1;
                m_curveSpeedTime = 0f;
            }
        }

        // The old index is stored after clamping. A press past the edge of the road still counts
        // as a lane change on that frame, so it can start a drift or earn a curve bonus or
        // penalty, but the clamp stops it from moving the target lane.
        m_currLaneIx = Mathf.Clamp(m_currLaneIx, 0, m_lanesCount - 1);
        m_oldLaneIx = m_currLaneIx;

        if (m_isDriftingCurve) {
            // With 3 lanes and sign +1, lane 0 gives amount 1 and drift 0.5 with the defaults;
            // lane 2 gives 0 and drift 1.0.
            outsideDriftCurveAmount = CalcCurveOutsideAmount(m_currLaneIx, m_lanesCount, m_currDriftCurveSign);
            m_currDriftCurveAmount = m_currDriftCurveSign * Mathf.Lerp(m_insideLaneDriftAmount, m_outsideLaneDriftAmount, outsideDriftCurveAmount);
        }
        else {
            m_currDriftCurveAmount = 0f;
        }
        

        // Guide Point
        UpdateLaneGuide();

        m_currRealOffset = Mathf.SmoothDamp(m_currRealOffset, m_currWantedOffset, ref m_offsetSmoothVel, m_currOffsetSmoothTime);

        // Uses the smoothed offset, so the target slides across lanes rather than jumping.
        m_currGuidePoint = m_posOverPath.roadPath.mainPath.GetPosAndRotByDistance(driverDistFromStart + m_guideDist, new Vector2(m_currRealOffset, 0f));

        Debug.DrawRay(m_currGuidePoint.position, Vector3.up, Color.red);

        // Speed
        if (m_isCurveSpeed != 0) {
            if (m_isCurveSpeed > 0) {
                m_currInputSpeedKmh = Mathf.Sign(this.wantedSpeedKmh) * (Mathf.Abs(this.wantedSpeedKmh) + m_goodCurveDeltaSpeedKmh);
            }
            if (m_isCurveSpeed < 0) {
                m_currInputSpeedKmh = Mathf.Sign(this.wantedSpeedKmh) * (Mathf.Abs(this.wantedSpeedKmh) + m_badCurveDeltaSpeedKmh);
            }
            m_curveSpeedTime += Time.deltaTime;

            // After the duration expires, the next update falls back to wantedSpeedKmh.
            if (m_curveSpeedTime >= m_curveSpeedDuration) {
                m_isCurveSpeed = 0;
            }
        }
        else {
            m_currInputSpeedKmh = this.wantedSpeedKmh;
        }


        // Set drift amount
        m_wantedDriftAmount = m_currDriftChangeLaneAmount + m_currDriftCurveAmount + m_extraDriftAmount;
        // E.g. lane drift +0.2 and curve drift -1.0 sum to -0.8 before smoothing.
        m_currDriftAmount = Mathf.SmoothDamp(m_currDriftAmount, m_wantedDriftAmount, ref m_driftSmoothVel, m_driftSmoothTime);

        DGrapher.Log(m_wantedDriftAmount, "wantDrift");
        DGrapher.Log(m_currDriftAmount, "currDrift");

        if (m_carMoveInputFollower != null) {
            m_carMoveInputFollower.inputSpeedKmh = m_currInputSpeedKmh;
            m_carMoveInputFollower.targetPos = m_currGuidePoint.position;
            m_carMoveInputFollower.driftAmount = m_currDriftAmount;
        }
    }

    void UpdateLaneGuide() {
        // With one lane or fewer the wanted offset stays as last set, initially 0.
        if (m_lanesCount <= 1) {
            return;
        }

        // For a 9 m road with 3 lanes, lanes 0, 1 and 2 get offsets -3, 0 and 3.
        float realRoadWidth = m_posOverPath.currRoadWidth;
        
        // Calc lane width
        m_currlaneWidth = realRoadWidth / m_lanesCount;

        // Calc wanted offset
        m_currWantedOffset = (m_currlaneWidth / 2f) + (m_currLaneIx * m_currlaneWidth) - (realRoadWidth / 2f);
    }

    /// <summary>
    /// Returns 1 for the lane farthest outside the curve and 0 for the innermost. For a positive
    /// sign with 3 lanes, lane 0 gives 1 and lane 2 gives 0; for a negative sign the order
    /// reverses. A zero sign gives 1.
    /// </summary>
    float CalcCurveOutsideAmount(int currLaneIx, int lanesCount, float currCurveAngleSign) {
        if (currCurveAngleSign != 0) {
            if (currCurveAngleSign > 0) {
                currLaneIx = (lanesCount - 1) - currLaneIx;
            }
            return (float)currLaneIx / (float)(lanesCount - 1);
        }
        return 1f;

    }
    /// <summary>
    /// Repeats the sample taken in MoveInputUpdate. It fetches the path itself because a trigger
    /// can fire before the first update.
    /// </summary>
    float CalculateCurrentCurve() {
        if (m_mainPath == null) {
            m_mainPath = m_posOverPath.roadPath.mainPath;
        }

        // Get driver distance
        float driverDistFromStart = m_posOverPath.fromStartMeters;


        return m_mainPath.GetCurveAngleOverSurfaceByDistance(driverDistFromStart + m_curveDetectionOffset, m_curveMeasureRange, new Vector2(0f, 1f));
    }        
    #endregion


    #region HUD Input
    /// <summary>
    /// Also records the delegate's target for the inspector when that target is a MonoBehaviour.
    /// </summary>
    public void SetAssistInputUpdate(System.Action inputUpdateMethod) {
        m_onAssistInputUpdate = inputUpdateMethod;
        if (inputUpdateMethod != null) {
            m_inputController = inputUpdateMethod.Target as MonoBehaviour;
        }
        else {
            m_inputController = null;
        }
    }
    /// <summary>
    /// Only sets a flag; the next MoveInputUpdate applies it.
    /// </summary>
    public void GoLeft() {
        m_goLeft = true;
        m_goRight = false;
    }

    public void GoRight() {
        m_goLeft = false;
        m_goRight = true;
    }

    /// <summary>
    /// Inverts the UpdateLaneGuide formula. On a 9 m road with 3 lanes, offset 1.6 gives
    /// round(1.53) = 2. The index is not clamped here, and if it differs from the previous lane the
    /// next update starts a lane drift.
    /// </summary>
    public void SetLaneAsClosets() {
        if (m_lanesCount <= 1) {
            return;
        }

        float realRoadWidth = m_posOverPath.currRoadWidth;

        // Calc lane width
        m_currlaneWidth = realRoadWidth / m_lanesCount;
        float playerOffset = m_posOverPath.pointOverPath.localOffset.x;
        m_currLaneIx = Mathf.RoundToInt((playerOffset + (realRoadWidth/2) - (m_currlaneWidth/2)) / m_currlaneWidth);
    }
    #endregion


    #endregion
}
