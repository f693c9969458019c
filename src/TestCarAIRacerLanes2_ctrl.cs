/*
 * Steers a car along a road spline by feeding a follower input component each frame: a target
 * point ahead in the chosen lane, a speed and, optionally, a drift amount. Awake registers
 * InputUpdate as the follower's move-input callback, so all the logic runs whenever that component
 * calls it. Lane changes come from the arrow or A/D keys or from clicks on the lower screen band.
 * Curve drift and a speed boost start only when the player changes lane toward an upcoming bend
 * within a short window after the bend is detected.
 */
using UnityEngine;

public class TestCarAIRacerLanes2_ctrl : MonoBehaviour
{
    // EXPOSED INSPECTOR ============================================================================

    [Header("Guide Lanes")]
    [SerializeField] private int m_currLaneIx = 0;

    [Header("Base Drift")]
    [SerializeField] private Gradient m_curveGrad;

    [Header("Drift by curve")]
    [SerializeField] private bool m_simulDrift  = false;

    [Header("Components")]
    [SerializeField] private MonoBehaviour m_carMoveCtrl;
    [SerializeField] private PositionOverPath_model m_posOverPath;

    // CONFIGURATION ================================================================================
    [SerializeField] private int m_lanesCount = 3;

    [SerializeField] private float m_guideDist = 3f;
    [SerializeField] private float m_offsetSmoothTime = 0.2f;

    [Header("Speed")]
    [SerializeField] private float m_standarSpeedKmh = 90f;
    [SerializeField] private float m_badCurveDeltaSpeedKmh = -10f;
    [SerializeField] private float m_goodCurveDeltaSpeedKmh = 10f;
    [SerializeField] private float m_curveSpeedDuration  = 2f;

    [SerializeField] private float m_draftDeltaSpeedKmh = 10f;

    [SerializeField] private float m_curveAngleMin = 1f;
    [SerializeField] private float m_curveAngleMax = 13f;

    [SerializeField][Range(0f, 1f)] private float m_maxBaseDriftAmount = 0.3f;

    [SerializeField] private float m_curveDetectionOffset = 10f;
    [SerializeField] private float m_curveMeasureRange = 1f;
    [SerializeField] private float m_curveAngleForStartDrift = 1f;
    [SerializeField] private float m_curveAngleForEndDrift = 1f;


    [SerializeField] private float m_driftDetectDuration = 1f;


    [Header("Drift by lane change")]
    [SerializeField][Range(0f, 1f)] private float m_maxLaneDriftAmount = 0.2f;
    [SerializeField] private float m_driftSmoothTime = 0.2f;

    // VARIABLES ====================================================================================
    // Path

    private LorbeNix.DSpline3D m_mainPath;

    // Lane 

    private LorbeNix.DVirtualTransform m_currGuidePoint;
    private float m_oldLaneIx;
    private float m_currlaneWidth;
    private float m_currWantedOffset;

    private float m_currRealOffset;
    private float m_offsetSmoothVel;

    private float m_currInputSpeedKmh = 90f;
    private bool m_isCurveSpeed;
    private float m_curveSpeedTime;

    // Drifts ---

    private float m_currCurve;

  // Drift by lane change

    private bool m_driftingLane;
    private float m_driftSignLane;
    private float m_currChangeDriftLaneAmount;


 // Drift by corner


    private bool m_driftCurveDetecting;
    private float m_driftCurveDetectTime;

    private bool m_driftingCurve;
    private float m_driftCurveSign;
    private float m_currDriftCurveAmount;
    
    // Final drift
    private bool m_drifting;
    private float m_wantedDriftAmount;
    private float m_currDriftAmount;
    private float m_driftSmoothVel;

    // INPUT ----
    private ICarInputFollower m_carMoveInputFollower;

    private Vector3 m_mousePosition;
    private Vector3 m_mousePosNormalized;


    /// <summary>
    /// m_carMoveCtrl must have an ICarInputFollower on its GameObject and m_posOverPath must
    /// already hold its road path, or Awake fails.
    /// </summary>
    private void Awake() {
        m_carMoveInputFollower = 
            m_carMoveCtrl.GetComponent<ICarInputFollower>();

        m_carMoveInputFollower.SetMoveInputUpdate(InputUpdate);

        m_mainPath = m_posOverPath.roadPath.mainPath;
    }

    // TEsting
    void OnRemoteTriggerEnter() {

    }

    private void InputUpdate() {
        bool l_laneChange_left = false;
        bool l_laneChange_right = false;

        m_mousePosition = Input.mousePosition;
        m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
        m_mousePosNormalized.y = m_mousePosition.y / Screen.height;

        // Simulate lane change input
	    if (Input.GetMouseButtonDown(0) && m_mousePosNormalized.y < 0.3f) {
            // Maps the click's screen x from 0..1 to -1..1. Clicks within 0.1 of the centre are
            // ignored, and clicks to the right of it move right.
            float l_inputPosX = m_mousePosNormalized.x * 2f - 1f;

            if (l_inputPosX > 0.1f) {
		        l_laneChange_left = false;
		        l_laneChange_right = true;
            }else if (l_inputPosX < -0.1f) {
		        l_laneChange_left = true;
		        l_laneChange_right = false;
            }
        }

        // Keys are checked after the mouse and override a click in the same frame.
        if (Input.GetKeyDown(KeyCode.RightArrow)|| Input.GetKeyDown(KeyCode.D))
	    {
		    l_laneChange_left = false;
		    l_laneChange_right = true;
	    }
        else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
	    {
		    l_laneChange_left = true;
		    l_laneChange_right = false;
	    }

        if (l_laneChange_right || l_laneChange_left)
        {
            if (l_laneChange_right) {
                // The lane index is clamped, so with 3 lanes a right press in lane 2 leaves it at
                // 2 and no lane drift starts.
                m_currLaneIx = Mathf.Clamp(m_currLaneIx + 1, 0, (m_lanesCount - 1));
                l_laneChange_right = false;

            } else if(l_laneChange_left) {

                m_currLaneIx = Mathf.Clamp(m_currLaneIx - 1, 0, (m_lanesCount - 1));
                l_laneChange_left = false;
            }
        }
    
        // Lane offset (depends of the lanesCount)
    
        UpdateLaneGuide();

        // The real offset eases toward the lane centre over roughly m_offsetSmoothTime seconds, so
        // the guide point slides across instead of jumping.
        m_currRealOffset =
        Mathf.SmoothDamp(m_currRealOffset, m_currWantedOffset,
                            ref m_offsetSmoothVel, m_offsetSmoothTime);    
        

        // Get guide point 
        float l_currPathMeters =  m_posOverPath.fromStartMeters;
        // The target lies m_guideDist metres further along the spline, shifted sideways by the
        // smoothed offset.
        m_currGuidePoint = 
            m_posOverPath.roadPath.mainPath.GetPosAndRotByDistance(l_currPathMeters + m_guideDist,
                                                                   new Vector2(m_currRealOffset,0f));

        Debug.DrawRay(m_currGuidePoint.position,Vector3.up, Color.red);

        // Drift by curve ---------------------

        // Detect curve
        m_currCurve =
            m_mainPath.GetCurveAngleOverSurfaceByDistance(
                        l_currPathMeters + m_curveDetectionOffset,
                        m_curveMeasureRange, new Vector2(0f, 1f));
                                                    
        // Normalises the bend angle for the debug colour only. With limits 1 and 13, a 7-degree
        // bend gives 0.5.
        float l_currCurveAmount =
            Mathf.InverseLerp(  m_curveAngleMin, m_curveAngleMax, Mathf.Abs(m_currCurve));
        DGrapher.Log(m_currCurve, "m_currCurve " + m_curveMeasureRange);

        Debug.DrawRay(m_posOverPath.roadPath.mainPath.GetPositionByDistance(l_currPathMeters + m_curveDetectionOffset) + Vector3.up, 
                    Vector3.up * m_currCurve, m_curveGrad.Evaluate(l_currCurveAmount) , 15f);
    
        // Drift by lane change
        if(!m_driftingCurve && !m_driftCurveDetecting && m_currLaneIx != m_oldLaneIx) {
            if (m_currLaneIx < m_oldLaneIx) {
                m_driftSignLane = -1f;
	            m_driftingLane = true;
            } else if (m_currLaneIx > m_oldLaneIx) {
                m_driftSignLane = 1f;
                m_driftingLane = true;
            }
        
            
        }

        // DRIFT BY CHANGING LANE ---
        if(m_driftingLane) {
            m_currChangeDriftLaneAmount = m_driftSignLane * m_maxLaneDriftAmount;

            // Lane drift ends once the remaining offset is under 10% of a lane. With 3 m lanes,
            // that means within 0.3 m of the target.
            if(Mathf.Abs(m_currWantedOffset - m_currRealOffset)/m_currlaneWidth < 0.1f) 
                m_driftingLane = false;
        } else {
            m_currChangeDriftLaneAmount = 0f;
        }

        // DRIFT CURVE

        // Start Drift CORNER
        if( !m_driftingCurve && !m_driftCurveDetecting  && Mathf.Abs(m_currCurve) >= m_curveAngleForStartDrift) {
            m_driftCurveDetecting = true;            
            m_driftCurveDetectTime = 0f;
        }

        // Detecting CORNER
        if(m_driftCurveDetecting) {      

          // TAKING THE ACTION USER TO ALIGN DIRIFT CORNER    
          if (m_currLaneIx != m_oldLaneIx)
            {
                Debug.DrawRay(transform.position + transform.up, 
                              transform.right * (m_currLaneIx - m_oldLaneIx), Color.black, 15f);

                // check same direction between curve and lane change
                if(LorbeNix.DMathf.SameSign(m_currCurve, (m_currLaneIx - m_oldLaneIx))) {
                    // NOTE: rotation + desired change direction
                    m_isCurveSpeed = true;
                    m_driftingCurve = true;
                }


            } 

            m_driftCurveDetectTime += Time.deltaTime;
            if(m_driftCurveDetectTime >= m_driftDetectDuration) {
                m_driftCurveDetecting = false;
            }
        }

       // Simulate drifiting effect --------------------
        if(m_driftingCurve) {
            m_currDriftCurveAmount = 1f;
            // Curve drift holds at full amount until the measured bend falls to
            // m_curveAngleForEndDrift or below.
            if(Mathf.Abs(m_currCurve) <=  m_curveAngleForEndDrift){
                m_driftCurveDetecting = false;
                m_driftingCurve = false;
            }

        } else {
            m_currDriftCurveAmount = 0f;
        }

        
        // Saved only after both the lane-drift and curve checks have compared against it, so both
        // see each lane change in the same frame.
        m_oldLaneIx = m_currLaneIx;


        // Speed
        if(m_isCurveSpeed) {
            // For example, 90 + 10 gives 100 km/h for 2 s, then the timer resets and speed returns
            // to 90.
            m_currInputSpeedKmh = m_standarSpeedKmh + m_goodCurveDeltaSpeedKmh;
            m_curveSpeedTime += Time.deltaTime;

            if(m_curveSpeedTime >= m_curveSpeedDuration) {
                m_isCurveSpeed = false;
                m_curveSpeedTime = 0f;                
            }
        } else {
            m_currInputSpeedKmh = m_standarSpeedKmh;    
        }

        // Smooth drift changes ----------------------
        
        // DRIFT SUM (progressive)
        m_wantedDriftAmount = 
            m_currChangeDriftLaneAmount + m_currDriftCurveAmount;
        
        // The target sums both drifts, so a lane drift of 0.2 still running when curve drift
        // starts gives 1.2. SmoothDamp then eases toward it.
        m_currDriftAmount =
            Mathf.SmoothDamp(m_currDriftAmount, m_wantedDriftAmount,
                             ref m_driftSmoothVel, m_driftSmoothTime);

        DGrapher.Log(m_wantedDriftAmount, "wantDrift");
        DGrapher.Log(m_currDriftAmount, "currDrift");

        // Send data to car (speed, position, drift)
        if(m_carMoveInputFollower != null) {
        m_carMoveInputFollower.inputSpeedKmh = m_currInputSpeedKmh;
        m_carMoveInputFollower.targetPos = m_currGuidePoint.position;

        // Drift is sent only when m_simulDrift is set, while speed and target position are sent on
        // every call.
        if(m_simulDrift)
            m_carMoveInputFollower.driftAmount = m_currDriftAmount;
        }
    }

    private void UpdateLaneGuide() {
        // With one lane or fewer, the previous lane width and offset are kept.
        if (m_lanesCount <= 1) return;

        float l_currRoadWidth= m_posOverPath.currRoadWidth;
        m_currlaneWidth = l_currRoadWidth / m_lanesCount;
        // Centres the car in lane m_currLaneIx, counted from the negative side. A 9 m road with 3
        // lanes gives 3 m lanes and offsets -3, 0 and +3 for lanes 0, 1 and 2.
        m_currWantedOffset = m_currlaneWidth / 2f + m_currLaneIx * m_currlaneWidth - l_currRoadWidth / 2f;
    }


}
