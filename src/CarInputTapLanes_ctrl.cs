/*
 * Turns player taps and arrow keys into lane choices, then steers a CarMove_ctrl toward the chosen
 * lane. SetEnableInput hooks UpdateInputs into the car's onInputUpdate delegate, so the car drives
 * when input is read. Each call moves the lane index and places a guide point ahead on the road
 * path at that lane's offset. It then steers by the signed angle between the car's heading and
 * that point, picks throttle or brake, and writes the results to the car. While m_p2pOn is still
 * false it also schedules a repeating ChangeSpeedKmh, which sets the car's top speed from its race
 * position.
 */
using UnityEngine;

public class CarInputTapLanes_ctrl : CarInput_ctrl, ICarController
{
    [ReadOnly, SerializeField] private bool m_enableInputs;

    [Tooltip("Debug for check the UpdateInputs() execution through delegate invocation"), ReadOnly, SerializeField] private int m_updateInputsExecution = 0;

    [SerializeField]
    private bool manualAccel;

    [Range(-1, 1), SerializeField] private float m_AxisVertical;
    [Range(-1, 1), SerializeField] private float m_AxisHorizontal;
    [Range(-1, 1), SerializeField] private float m_assistedAxisHorizontal;
    [Range(-1, 1), SerializeField] private float m_RealAxisHorizontal;

    /// <summary>
    /// Velocity state that Mathf.SmoothDamp reads and writes by ref; it has to persist between
    /// calls so steering eases instead of jumping.
    /// </summary>
    private float m_AxisHorizontalSmoothSpeed = 0.0f;
    private Vector3 m_mousePosition;
    private Vector3 m_mousePosNormalized;

    /// <summary>
    /// Seconds the right mouse button has been held; reset to zero as soon as it is released.
    /// </summary>
    private float m_holdTimeForBrake;
    private const float cAxisLerpTime = 0.1f;

    
    /// <summary>
    /// Unscaled seconds summed only while auto acceleration is at or below zero and no brake is
    /// held; drives the on/off throttle pulse.
    /// </summary>
    private float m_badAccelTime = 0;
    [ReadOnly, SerializeField] private float wrongDirAngle;
    [ReadOnly, SerializeField] private float m_assistInputScale;

    [SerializeField] private bool m_enableInputOnStart = true;
    [SerializeField] private bool showScreenGizmos = true;
    [SerializeField] private bool enableAssist = true;

    [SerializeField] private AnimationCurve steerByHorizontal = new AnimationCurve(new Keyframe(0, 0, 0.1971847f, 0.1971847f), new Keyframe(0.1588978f, 0.1333819f, 0.4280768f, 0.4280768f), new Keyframe(0.7367019f, 0.6672639f, 1.214743f, 1.214743f), new Keyframe(1, 0.8933718f, 0.1609337f, 0.1609337f));
    [SerializeField] private float m_AxisHorizontalSmoothTime = 0.2f;
    [SerializeField] private float m_AxisHorizontalSmoothMaxSpeed = 5f;

    private Vector3 m_refMousePos = new Vector3(0.5f, 0);

    [Header("Accel performance (Burnout)")]
    [SerializeField] private float m_autoAccelPerformance = 1f;
    [SerializeField] private float m_badAccelDelay = 1f;


    [Header("Assistence Steering")]

    [Tooltip("Scale the horizontalAxis value in order to limit wrong steer")]
    [SerializeField] private AnimationCurve assistScaleByWrongDir = new AnimationCurve();
    [Tooltip("Adjust the horizontalAxis in order to align the car with path dir when user release all buttons")]
    [SerializeField] private AnimationCurve assistAutoCorectByWrongDir = new AnimationCurve();

    [Header("Assistence P2P Velocity Change")]
    [SerializeField] private AnimationCurve m_opponentsVsSpeedP2P;
    [SerializeField] private float m_p2pTime = 10f;
    [SerializeField] [ReadOnly] private bool m_p2pOn;
    [SerializeField] [ReadOnly] private RaceStatus_model m_raceStatus;
    [SerializeField] private float m_standardSpeedKmh = 80;
    [SerializeField] private float m_minForwardSpeedKmh = 70;
    [SerializeField] private float m_maxForwardSpeedKmh = 90;
    [SerializeField] private float m_maxP2PAddSpeedKmh = 10f;
    [SerializeField] [ReadOnly] private float m_desiredSpeedKmh;

    [Header("Assistence Lanes")]
    [SerializeField] private bool m_lanesEnable = true;
    [SerializeField] private int m_lanesCount = 3;
    [SerializeField] private float m_changeLaneTime = 0.5f;
    [SerializeField] [ReadOnly] private int m_currLaneIx = 1;
    [SerializeField] private float m_guidePointDistance = 3f;
    [SerializeField] [ReadOnly] private float m_currWantedOffset;
    [SerializeField] [ReadOnly] private float m_currRoadWidth;
    [SerializeField] [ReadOnly] private Vector3 m_guidePoint;

    [Header("Components")]
    [SerializeField] private CarMove_ctrl m_carMove;
    [SerializeField] private PositionOverPath_model m_carPosition;


    public override InputType inputType { get { return InputType.Player; } }



    public override float autoAccelPerformance
    {
        get
        {
            return m_autoAccelPerformance;
        }

        set
        {
            m_autoAccelPerformance = value;
        }
    }

    #region Unity events

    /// <summary>
    /// Keeps at least one lane so the lane clamp and the middle-lane index stay in a valid range.
    /// </summary>
    private void OnValidate()
    {
        m_lanesCount = Mathf.Max(1, m_lanesCount);
    }

    private void Awake()
    {
        // Manual throttle survives only in the editor; builds always use automatic acceleration.
        if (!Application.isEditor)
            manualAccel = false;
    }

    void Start()
    {
        if (m_enableInputOnStart)
            SetEnableInput(true);

        m_refMousePos = new Vector3(0.5f, 0);
    }
    #endregion //Unity events

    #region a secundary update
    /// <summary>
    /// Runs as the car's onInputUpdate callback rather than a Unity event, and uses unscaled time
    /// so Time.timeScale does not slow its timers.
    /// </summary>
    private void UpdateInputs()
    {
        m_updateInputsExecution++;

        float dTime = Time.unscaledDeltaTime;

        bool laneLeft = false;
        bool laneRight = false;
        //------------------------------------------
        //               handle taps
        //------------------------------------------
        m_mousePosition = Input.mousePosition;
        m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
        m_mousePosNormalized.y = m_mousePosition.y / Screen.height;

        if (Input.GetMouseButtonDown(0))
        {
            // Only taps in the bottom 30% of the screen count; x is mapped from 0..1 to -1..1 and
            // taps within 0.1 of the center are ignored. Example: on a 1000 px wide screen a tap
            // at x=600 gives 0.2, a right lane change.
            if (m_mousePosNormalized.y < 0.3f)
            {
                float horAxis = m_mousePosNormalized.x * 2 - 1;

                if (horAxis > 0.1f)
                {
                    laneLeft = false;
                    laneRight = true;
                }
                else if (horAxis < -0.1f)
                {
                    laneLeft = true;
                    laneRight = false;
                }
            }
        }
        // Keys are read after the tap, so a key press in the same frame overrides the tap's
        // direction.
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            laneLeft = false;
            laneRight = true;
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            laneLeft = true;
            laneRight = false;
        }

        if (laneRight || laneLeft)
        {

            if (laneRight)
            {

                // One lane per press, clamped to 0..m_lanesCount-1, so pressing past an outer lane
                // does nothing.
                m_currLaneIx = Mathf.Clamp(m_currLaneIx + 1, 0, m_lanesCount - 1);
                laneRight = false;
            }
            else
    if (laneLeft)
            {

                m_currLaneIx = Mathf.Clamp(m_currLaneIx - 1, 0, m_lanesCount - 1);
                laneLeft = false;
            }
        }

        // Has to run before the angle below, which aims at the guide point this produces.
        UpdateLaneGuide();



        if (m_carPosition != null)
        {
            ///calculate angle of dif.
            Vector3 dif = m_guidePoint - m_carPosition.transform.position;
            // Signed angle, measured around the path's up axis, between the move direction and the
            // line to the guide point; it keeps its previous value when m_carPosition is null.
            wrongDirAngle = LorbeNix.DVector.SignedAngleOverSurface(dif, m_carMove.moveDirection, m_carPosition.pointOverPath.vTransform.up);
            Debug.DrawRay(transform.position + Vector3.up, m_carMove.moveDirection * 4f, Color.red);
            Debug.DrawRay(transform.position + Vector3.up, dif * 5f, Color.blue);

        }

        // Fixed at 1 here, so the smoothing target equals the assisted axis.
        m_assistInputScale = 1;
        if (enableAssist)
        {

            // assist in relation to direction of move
            m_assistedAxisHorizontal = Mathf.Sign(-wrongDirAngle) * Mathf.Clamp01(assistAutoCorectByWrongDir.Evaluate(Mathf.Abs(wrongDirAngle)));


            // The target has the opposite sign of wrongDirAngle and a strength taken from the
            // curve on its magnitude, clamped to 0..1; SmoothDamp then eases toward it within the
            // smooth time and max speed. With assist off the steering value stays as it was.
            m_RealAxisHorizontal = Mathf.SmoothDamp(m_RealAxisHorizontal, m_assistedAxisHorizontal * m_assistInputScale, ref m_AxisHorizontalSmoothSpeed, m_AxisHorizontalSmoothTime, m_AxisHorizontalSmoothMaxSpeed, Time.unscaledDeltaTime);
        }


        //------------------
        // Acelerador
        //-----------------
        if (Input.GetMouseButton(1))
        {
            // Brakes only after half a second of holding, and zeroes steering then; shorter holds
            // leave the vertical axis at its last value.
            m_holdTimeForBrake += Time.unscaledDeltaTime;
            if (m_holdTimeForBrake > 0.5f)
            {
                m_AxisVertical = -1;
                m_RealAxisHorizontal = 0;
            }
        }
        else
        {
            m_holdTimeForBrake = 0;

            if (manualAccel == true)
            {
                if (Input.GetButton("Jump"))
                    m_AxisVertical = 1;
                else
                    m_AxisVertical = 0;
            }
            else
            {
                // Positive performance gives a steady throttle capped at 1.
                if (m_autoAccelPerformance > 0)
                    m_AxisVertical = Mathf.Clamp01(m_autoAccelPerformance);
                else
                {
                    m_badAccelTime += dTime;
                    // Performance at or below zero pulses the throttle: it is on in the second
                    // half of each m_badAccelDelay period. Example with a delay of 1: at 0.3 s the
                    // phase is 0.3, so off; at 1.7 s it is 0.7, so on.
                    if (Mathf.Repeat(m_badAccelTime / m_badAccelDelay, 1f) > 0.5f)
                        m_AxisVertical = 1;
                    else
                        m_AxisVertical = 0;
                }
            }
        }
        //-----------------



        if (m_carMove && m_enableInputs)
        {
            m_carMove.steerAmount = m_RealAxisHorizontal;
            m_carMove.accelAmount = m_AxisVertical;
            // Full brake when the wanted direction opposes the sign of the car's desired speed,
            // and also when the throttle is zero.
            if ((m_carMove.desiredSpeedMs > 0 && m_AxisVertical < 0) || (m_carMove.desiredSpeedMs < 0 && m_AxisVertical > 0))
                m_carMove.brakeAmount = 1;
            else
            {
                m_carMove.brakeAmount = 0;
                if (m_AxisVertical == 0)
                    m_carMove.brakeAmount = 1; //decelerate 
            }

        }
        // Looked up lazily and kept for ChangeSpeedKmh.
        if (m_raceStatus == null)
            m_raceStatus = FindObjectOfType<RaceStatus_model>();


        if (!m_p2pOn)
        {
            // m_p2pOn keeps this to a single schedule; the first call comes after 1 s, then one
            // every m_p2pTime seconds.
            InvokeRepeating("ChangeSpeedKmh", 1f, m_p2pTime);
            m_p2pOn = true;
        }
    }



    #endregion //a secundary update
    private void ChangeSpeedKmh()
    {
        // Position is cast to float before dividing by the racer count, so the curve gets a
        // fraction. Example: 2nd of 4 gives 0.5; if the curve returns 0.6, the default values give
        // 80 + 10 × 0.6 = 86 km/h, inside the 70..90 clamp.
        var factor = m_opponentsVsSpeedP2P.Evaluate((float)m_raceStatus.GetPositionInTheRaceOf(m_carPosition) / m_raceStatus.racersCount);
        m_desiredSpeedKmh = m_standardSpeedKmh + m_maxP2PAddSpeedKmh * factor;

        m_carMove.maxForwardSpeedKmh = Mathf.Clamp(m_desiredSpeedKmh, m_minForwardSpeedKmh, m_maxForwardSpeedKmh);
    }
    private void UpdateLaneGuide()
    {
        // With a single lane the guide point is not moved and keeps its last value.
        if (m_lanesCount <= 1)
        {
            return;
        }

        m_currRoadWidth = m_carPosition.currRoadWidth;
        var lanesWidth = m_currRoadWidth / m_lanesCount; //each lane width

        // Offset in meters from the road center to the middle of the current lane; the guide point
        // is then taken m_guidePointDistance further along the main path at that side offset.
        // Example: a 9 m road with 3 lanes has 3 m lanes, giving -3, 0 and 3 for lanes 0, 1 and 2.
        m_currWantedOffset = ((lanesWidth / 2 + m_currLaneIx * lanesWidth) - m_currRoadWidth / 2);//variavle Offset

        ///calc new guide point 
        m_guidePoint = m_carPosition.roadPath.mainPath.GetPositionByDistance(m_carPosition.fromStartMeters + m_guidePointDistance
             , new Vector2(m_currWantedOffset, 0));
    }

    /// <summary>
    /// Yields the same guide point as UpdateLaneGuide, but leaves m_currWantedOffset normalized to
    /// -1..1 instead of meters and does not refresh m_currRoadWidth.
    /// </summary>
    public void ResetLaneGuide()
    {
        if (m_lanesCount <= 1)
        {
            return;
        }

        var currRoadWidth = m_carPosition.currRoadWidth;
        var lanesWidth = currRoadWidth / m_lanesCount; //each lane width

        // Example: 9 m road, 3 lanes, lane 2: (1.5 + 6) / 9 - 0.5 = 0.333, times 2 gives 0.667;
        // the call below multiplies by 4.5 to get back to 3 m.
        m_currWantedOffset = ((lanesWidth / 2 + m_currLaneIx * lanesWidth) / currRoadWidth - 0.5f) * 2; //normalized -1,1

        //calc new guide point 
        m_guidePoint = m_carPosition.roadPath.mainPath.GetPositionByDistance(m_carPosition.fromStartMeters + m_guidePointDistance
          , new Vector2(m_currWantedOffset * currRoadWidth / 2, 0));
    }



    /// <summary>
    /// Enabling assigns with =, replacing any other handler on onInputUpdate; disabling removes
    /// only this one.
    /// </summary>
    public override void SetEnableInput(bool enable)
    {
        if (m_carMove)
        {
            if (enable)
                m_carMove.onInputUpdate = UpdateInputs;
            else
                m_carMove.onInputUpdate -= UpdateInputs;

            m_badAccelTime = 0f;
        }

        m_enableInputs = enable;
        m_updateInputsExecution = 0;

        // Integer division picks the starting lane: 3 lanes give index 1, 4 lanes give index 2.
        m_currLaneIx = m_lanesCount / 2;

        // This is a world position ahead of the car. It stays until the next
        // lane guide update.
        m_guidePoint = m_carPosition.transform.position + m_carPosition.transform.forward * m_guidePointDistance;
    }

    /// <summary>
    /// Returns the runtime type, so a subclass reports itself.
    /// </summary>
    System.Type ICarController.GetAttachedType()
    {
        return GetType();
    }

    MonoBehaviour ICarController.GetAttachedMonoBehaviour()
    {
        return this;
    }
}
