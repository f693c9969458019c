/*
 * Drives a car along a road path by choosing one of several lanes and feeding a moving target
 * point to whichever car input interfaces the linked controller has. Each Update reads mouse taps
 * and arrow or A/D keys to change the lane index, turns that index into a lateral offset, smooths
 * it, and samples the path a fixed distance ahead of the car's current path distance at that
 * offset. When drift simulation is on, it also measures the curve angle further ahead and smooths
 * it into a signed drift amount. The lane and drift results reach the car only through the
 * interface properties written at the end of Update.
 */
using LorbeNix;
using UnityEngine;

public class TestCarAIRacerLanes_ctrl : MonoBehaviour {
    
    /// <summary>
    /// Awake looks up both input interfaces on this component's GameObject; either may be absent,
    /// and Update writes only to the ones found.
    /// </summary>
    [SerializeField] MonoBehaviour m_carMoveCtrl;
    private ICarInputLanes m_carMoveInput;
    private ICarInputFollower m_carMoveInputFollower;

    [SerializeField] private PositionOverPath_model m_posOverPath;

    [Header("Guide Lanes")]
    [SerializeField] private int m_lanesCount = 3;
    /// <summary>
    /// Lane 0 maps to the most negative lateral offset; the clamps in Update keep this within 0 to
    /// m_lanesCount - 1.
    /// </summary>
    [SerializeField] private int m_currLaneIx;
    /// <summary>
    /// Meters ahead of the car's current path distance where the guide point is sampled.
    /// </summary>
    [SerializeField] private float m_guideDist = 3f;
    [SerializeField] private float m_offsetSmoothTime = 0.2f;
    [SerializeField] private float m_offsetSmoothMaxSpeed = 10f;
    /// <summary>
    /// Target lateral offset set by UpdateLaneGuide; m_currRealOffset is smoothed toward it so lane
    /// changes slide instead of jumping.
    /// </summary>
    private float m_currWantedOffset;
    private float m_offsetSmoothVel;
    private float m_currRealOffset;
    private DVirtualTransform m_currGuidePoint;

    [Header("Speed")]
    [SerializeField] private float m_inputSpeedKmh = 90f;
    private Vector3 m_mousePosition;
    private Vector3 m_mousePosNormalized;

    [Header("Drift")]
    [SerializeField] private bool m_simulDrift;
    [SerializeField] private float curveMin = 10f;
    [SerializeField] private float curveMax = 20f;
    [SerializeField] private float curveDistRange = 2f;
    [SerializeField] private float m_curveOffsetDistance = 10f;
    [SerializeField] private Gradient m_driftGrad;
    [SerializeField] private float m_driftDuration = 1f;
    [SerializeField] private float m_driftSmoothTime = 0.2f;
    [SerializeField] private float m_driftSmoothMaxSpeed = 10f;
    private bool m_drifting;
    private float m_driftTime;
    private float m_wantedDrift;
    private float m_currCurve;
    private float m_driftSmoothVel;
    private float m_drift;

    private void Awake() {
        m_carMoveInput = m_carMoveCtrl.GetComponent<ICarInputLanes>();
        m_carMoveInputFollower = m_carMoveCtrl.GetComponent<ICarInputFollower>();
    }

    private void Update() {
        bool moveLeft = false, moveRight = false;
        m_mousePosition = Input.mousePosition;
        m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
        m_mousePosNormalized.y = m_mousePosition.y / Screen.height;
        // Only a tap in the lowest 30% of the screen counts as a lane change.
        if(Input.GetMouseButtonDown(0) && m_mousePosNormalized.y < 0.3f) {
            // Maps the horizontal tap position from 0..1 to -1..1, so a tap within 0.1 of screen
            // centre changes nothing.
            float tapPosXNormalized = m_mousePosNormalized.x * 2f - 1f;
            if(tapPosXNormalized > 0.1f) {
                moveRight = true;
            } else if(tapPosXNormalized < -0.1f) {
                moveLeft = true;
            }
        }

        // A key press overrides any tap from the same frame.
        if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) {
            moveLeft = false;
            moveRight = true;
        } else if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) {
            moveLeft = true;
            moveRight = false;
        }

        if(moveRight || moveLeft) {
            if(moveRight) {
                // Clamping makes a move past the edge lane a no-op; with 3 lanes, pressing right
                // in lane 2 leaves it at 2.
                m_currLaneIx = Mathf.Clamp(m_currLaneIx + 1, 0, m_lanesCount - 1);
                moveRight = false;
            } else if(moveLeft) {
                m_currLaneIx = Mathf.Clamp(m_currLaneIx - 1, 0, m_lanesCount - 1);
                moveLeft = false;
            }
        }

        // The wanted offset must be refreshed before smoothing so the new lane applies in the same
        // frame.
        UpdateLaneGuide();

        m_currRealOffset = Mathf.SmoothDamp(m_currRealOffset, m_currWantedOffset, ref m_offsetSmoothVel, m_offsetSmoothTime, m_offsetSmoothMaxSpeed);

        float currPathDist = m_posOverPath.fromStartMeters;

        // The guide point sits m_guideDist meters further along the main path, shifted sideways by
        // the smoothed offset.
        m_currGuidePoint = m_posOverPath.roadPath.mainPath.GetPosAndRotByDistance(currPathDist + m_guideDist, new Vector2(m_currRealOffset, 0f));
        Debug.DrawRay(m_currGuidePoint.position, Vector3.up, Color.red);

        #region Drift para curvas /////////////////////////////////////////////////////////////////
        if(m_simulDrift) {
            m_currCurve = m_posOverPath.roadPath.mainPath.GetCurveAngleOverSurfaceByDistance(currPathDist + m_curveOffsetDistance, curveDistRange, new Vector2(0f, 1f));
            DGrapher.Log(m_currCurve, "m_currCurve " + curveDistRange);
            // Maps the unsigned curve angle into 0..1 between curveMin and curveMax; with 10 and
            // 20, an angle of 15 gives 0.5 and anything at or above 20 gives 1.
            float curveAmount = Mathf.InverseLerp(curveMin, curveMax, Mathf.Abs(m_currCurve));
            Debug.DrawRay(m_posOverPath.roadPath.mainPath.GetPositionByDistance(currPathDist + m_curveOffsetDistance) + Vector3.up, Vector3.up * m_currCurve, m_driftGrad.Evaluate(curveAmount), 15f);

            // A drift starts only when curveAmount exceeds 0.5 and no drift is running; the timer
            // below ends it after m_driftDuration seconds.
            if(!m_drifting && curveAmount > 0.5f) {
                m_drifting = true;
                m_driftTime = 0f;
                m_wantedDrift = Mathf.Sign(m_currCurve) * 0.5f;
            }
            if(m_drifting) {
                m_driftTime += Time.deltaTime;
                if(m_driftTime >= m_driftDuration) {
                    m_drifting = false;
                    m_wantedDrift = 0f;
                }
            }

            // Smooths toward the curve amount signed by the bend direction; a curve of -18 with
            // the defaults gives a target of -0.8.
            m_drift = Mathf.SmoothDamp(m_drift, Mathf.Sign(m_currCurve) * curveAmount, ref m_driftSmoothVel, m_driftSmoothTime, m_driftSmoothMaxSpeed);
        }
        #endregion
        // Both interfaces receive the same guide point, one as a full transform and the other as a
        // position.
        if(m_carMoveInput != null) {
            m_carMoveInput.accelAmount = 1f;
            m_carMoveInput.desiredTransform = m_currGuidePoint;
        }
        if(m_carMoveInputFollower != null) {
            m_carMoveInputFollower.inputSpeedKmh = m_inputSpeedKmh;
            m_carMoveInputFollower.targetPos = m_currGuidePoint.position;
            if(m_simulDrift) {
                m_carMoveInputFollower.driftAmount = m_drift;
            }
        }


    }

    /// <summary>
    /// Centres the car in its lane: with a road 9 m wide and 3 lanes, each lane is 3 m, so lanes 0,
    /// 1 and 2 get offsets -3, 0 and 3.
    /// </summary>
    private void UpdateLaneGuide() {
        // With one lane or fewer the method returns early and leaves the previous wanted offset in
        // place, which is 0 (road centre) unless set earlier.
        if(m_lanesCount <= 1) {
            return;
        }

        float roadWidth = m_posOverPath.currRoadWidth;
        float laneWidth = roadWidth / m_lanesCount;
        m_currWantedOffset = (laneWidth / 2f) + (m_currLaneIx * laneWidth) - (roadWidth / 2f);
    }
}
