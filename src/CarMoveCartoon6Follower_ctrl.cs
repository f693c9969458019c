/*
 * Drives a Rigidbody car toward a target point at a requested speed, moving it with
 * velocity-change forces and torques rather than wheel motor torque. Each physics step the code
 * reads the body pose and filters its velocity. It then ramps a desired speed, finds the ground
 * plane from grounded wheels, and builds a pose one step closer to the target. Finally it pushes
 * the body toward that pose. The WheelColliders supply ground contact, friction and braking, and
 * their steer angle and graphic spin are derived from the resulting motion. With drive disabled
 * only handbrake and scaled gravity act. In kinematic mode physics is skipped and only the wheel
 * graphics follow the colliders. Input comes each frame from a callback set through
 * SetMoveInputUpdate, or from test keys when none is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LorbeNix;

/// <summary>
/// The required Rigidbody is fetched in Awake; every force, velocity and pose used for movement
/// goes through it, while WheelColliders only report contact and apply friction and brake torque.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
/// <summary>
/// This script calculate the cars next position in real time based on a target position and speed.
/// The object use world space coordenates in order to move car. So Child model can be set in different places
/// with diferent rotations. In the end, it calculate the velocity in order to get the car in the next position.
/// Inspired in the psydoCode algorithm: https://forum.unity.com/threads/ai-control-in-racing-games-chase-style-case.215255/
/// </summary>
public class CarMoveCartoon6Follower_ctrl : CarMove3_ctrl, ICarPhysics, ICarStats, ICarInputFollower
{
    //----------------------------------------------
    //--------------Editor Variables----------------
    //----------------------------------------------
    #region EditorVariables
    [SerializeField, Range(0, 50), Header("Steer Setup")]
    float m_maxSteerAngle = 30;

    /// <summary>
    /// Degrees per second the body may turn toward the next pose; at 180 and a 0.02 s step,
    /// RotateTowards allows 3.6° per step.
    /// </summary>
    [SerializeField, Range(0, 1440)]
    float m_steerSpeed = 180;

    [SerializeField, Range(0, 90)]
    float m_maxDriftAngle = 35;

    /// <summary>
    /// Converted to radians for Rigidbody.maxAngularVelocity in Awake (360 → about 6.28 rad/s) and
    /// passed again as the limit when computing the angular velocity change.
    /// </summary>
    [SerializeField, Range(0, 1440)]
    float m_maxAngularSpeed = 360;

    [SerializeField, Range(0, 1)]
    float m_steerHelpWhenStocked = 1;

    /// <summary>
    /// Copied into every wheel by InitializeCarPhysics; only contacts on these layers count as
    /// grounded.
    /// </summary>
    [SerializeField, Header("Move Setup")]
    LayerMask m_groundLayers = ~0;

    /// <summary>
    /// Passed by reference, with m_brakeTime and RefHighSpeed, to DriveUtil.UpdateDesiredSpeed; the
    /// property and OnValidate keep it at least 0.1 s.
    /// </summary>
    [SerializeField, Tooltip("Minimum time in seconds for rice 100km/h")]
    float m_accelTime = 2;
    [SerializeField, Tooltip("Minimum time in seconds for stop the car from 100km/h when braking")]
    float m_brakeTime = 2;
    [SerializeField, Tooltip("Minimum time in seconds for stop the car from 100km/h when no braking or accelerating")]
    float m_freewheelBrakeTime = 20;

    /// <summary>
    /// Both caps clamp m_desiredSpeed after conversion to m/s: 120 km/h gives 33.3 m/s forward and
    /// 20 km/h gives -5.56 m/s in reverse.
    /// </summary>
    [SerializeField]
    float m_maxForwardSpeedKmh = 120;

    [SerializeField]
    float m_maxRearSpeedKmh = 20;

    /// <summary>
    /// Passed as the limit when turning the gap between current velocity and the velocity needed to
    /// reach the next pose into a velocity change.
    /// </summary>
    [SerializeField, Range(0,200)]
    float m_maxWheelVelChange = 20;

    /// <summary>
    /// Gravity is applied by hand because OnEnable turns off Rigidbody.useGravity; this scale
    /// multiplies Physics.gravity while grounded, m_airGravityScale once m_isInAir is set.
    /// </summary>
    [SerializeField, Header("Air vs Ground")]
    float m_groundGravityScale = 1.5f;
    [SerializeField, Range(0, 1)]
    float m_groundHandleAmount = 1;

    [SerializeField, Space(10)]
    float m_airGravityScale = 4;
    /// <summary>
    /// Multiplies the move velocity change while airborne; at 0.2 the car gets a fifth of its usual
    /// correction, or 0.05 if it is also stuck.
    /// </summary>
    [SerializeField, Range(0, 1)]
    float m_airHandleAmount = 0.2f;

    /// <summary>
    /// Seconds with two or fewer grounded wheels before m_isInAir turns true, so short hops keep
    /// ground gravity and full handling.
    /// </summary>
    [SerializeField]
    float m_timeForAirMode = 0.2f;


    /// <summary>
    /// Evaluated with the absolute wheel angular speed in rad/s and the sign reapplied afterwards,
    /// so only the non-negative side of the curve matters.
    /// </summary>
    [SerializeField, Header("Graphic Setup"), Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n" +
        "-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
    AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(new Keyframe(0.000f, 0.000f, 1.080649f, 1.080649f), new Keyframe(20.000f, 15.000f, 0.6294742f, 0.6294742f), new Keyframe(55.2683f, 34.6055f, 0.3979239f, 0.3979239f), new Keyframe(80.000f, 40.000f, 0.000000f, 0.000000f));

    /// <summary>
    /// SmoothDamp time for the steer angle; zero makes the wheels take the computed angle at once.
    /// </summary>
    [SerializeField, Range(0, 1)]
    float m_steerAngleSmoothTime = 0.2f;

    /// <summary>
    /// The array length sets how many wheels every loop processes; the air test treats two or fewer
    /// grounded wheels as losing the ground.
    /// </summary>
    [SerializeField]
    WheelCartoon4_smodel[] wheels = new WheelCartoon4_smodel[4];

    #endregion

    //----------------------------------------------
    //--------------Private Variables---------------
    //----------------------------------------------

    #region PrivateVaribales
    //ComponentSetup
    private Rigidbody m_rigid;
    /// <summary>
    /// Cached in Awake and used instead of Component.transform everywhere in this class.
    /// </summary>
    private Transform transform;
    /// <summary>
    /// Copy of the Rigidbody pose refreshed at the start of every FixedUpdate, so movement math
    /// uses the physics pose rather than the rendered Transform.
    /// </summary>
    DVirtualTransform m_transRigid = new DVirtualTransform();

    //---
    float m_desiredSpeed;//Speed wanted by the car.
    /// <summary>
    /// Desired speed in m/s, signed: negative means reverse.
    /// </summary>
    float m_steerAngle;//Angle where the wheels are directed in order to steer
    [SerializeField]
    float m_driftAngle;//Extra angle in order to make a derift when the car is steering.

    /// <summary>
    /// Saved in OnEnable and restored in OnDisable, since gravity is applied manually while
    /// enabled.
    /// </summary>
    bool m_iniUseGravity;
    /// <summary>
    /// About 27.78 m/s, the reference speed for which accel and brake times are defined.
    /// </summary>
    const float RefHighSpeed = (100.0f / 3.6f);//Ref speed where the car can stop at m_brakeTime;
    /// <summary>
    /// 0.2 m/s threshold for "moving"; it is also the first value of the sideways friction curve
    /// and is compared with sqrMagnitude of unit-or-zero vectors in Update.
    /// </summary>
    const float StopSpeed = 0.2f;
    /// <summary>
    /// Compared with a squared distance, so the car stops when within about 0.22 m of the target in
    /// the move plane.
    /// </summary>
    const float StopDistance = 0.05f;

    int m_groundedCount;
    const float sideMinFricion = 0;


    /// <summary>
    /// Signed degrees between car forward and filtered velocity, forced to zero at or below
    /// StopSpeed.
    /// </summary>
    float m_driftCurrAngle;//Anuglar difference between car direction and velocity direction

    //MoveDirection
    Vector3 m_rigVelocity;
    /// <summary>
    /// Filtered through the five-entry m_velocityBuffer; speed, move direction and drift angle all
    /// come from it rather than the raw velocity.
    /// </summary>
    Vector3 m_rigVelocityFilter;
    float m_rigSpeedFilterKmh;

    /// <summary>
    /// Signed speed along the car's forward in the move plane; m_oldCarSpeedFilter keeps the
    /// previous step's value to derive acceleration.
    /// </summary>
    float m_currCarSpeedFilter;
    float m_oldCarSpeedFilter;
    float m_currCarAccelFilter;
    /// <summary>
    /// Stored by SetAsKinematic so SetAsNonKinematic(false) can restart at the same speed.
    /// </summary>
    float m_desiredSpeedBeforeKinematic;


    /// <summary>
    /// Written by CalculateNextCarPositions and read by UpdateDesiredSpeed in the following physics
    /// step, because UpdateDesiredSpeed runs first.
    /// </summary>
    Vector3 m_distanceToTargetInMovePlane = Vector3.zero;

    /// <summary>
    /// Previous frame's move direction, used in Update for the curve angle.
    /// </summary>
    Vector3 m_oldMoveDirection;
    float m_moveCurveAngleFilter;

    /// <summary>
    /// Ring buffers for the low-pass filters: ten acceleration samples, ten curve-angle samples and
    /// five velocities; InitializeCarPhysics only resets the velocity one.
    /// </summary>
    float[] m_accelerationBuffer = new float[10];
    int m_accelerationBufferIx;

    float[] m_curveAngleBuffer = new float[10];
    int m_curveAngleBufferIx;

    Vector3[] m_velocityBuffer = new Vector3[5];
    int m_velocityBufferIx;

    /// <summary>
    /// SmoothDamp velocity state; must persist between calls or the smoothing restarts each step.
    /// </summary>
    float m_steerAngleSmoothVel;

    //Internal State
    bool m_isInitialized;
    [SerializeField, ReadOnly]
    [Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
    bool m_isDriveEnable;
    /// <summary>
    /// While true, Update returns at once and FixedUpdate returns right after refreshing
    /// m_transRigid.
    /// </summary>
    bool m_teleporting;

    float m_timeInAir;
    /// <summary>
    /// m_oldIsInAir keeps the previous step's value so the ground-to-air transition can be
    /// detected.
    /// </summary>
    bool m_isInAir;
    bool m_oldIsInAir;

    float m_stuckTime;
    bool m_isStuck;
    /// <summary>
    /// One flag for all contacts: any OnCollisionExit clears it until the next OnCollisionStay sets
    /// it again.
    /// </summary>
    bool m_isInCollision;

    [SerializeField, ReadOnly]
    bool m_specialMove;

    [SerializeField, ReadOnly]
    [Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
    bool m_isKinematic;

    /// <summary>
    /// Pose one physics step ahead, built by CalculateNextCarPositions and consumed by
    /// ApplyMoveForces2 in the same step.
    /// </summary>
    DVirtualTransform m_nextCarTransform = new DVirtualTransform();

    //Ground Info Plane
    Vector3 m_movePlaneNormal = Vector3.up;
    Vector3 m_moveCarForward = Vector3.forward;

    //Debug rotation angles
    float d_rigidRotAngle;
    float d_nextRotAngle;
    float d_currToNextRotAngle;

    #endregion

    //----------------------------------------------
    //----------------PublicInterface---------------
    //----------------------------------------------

    #region PublicInterface

    #region Inputs
    [SerializeField, Header("Move Inputs")]
    [Tooltip("Target position that car must follow. [Test input: Axis Vertical]")]
    Vector3 m_targetPos;

    [SerializeField]
    [Tooltip("Move the car to target at speed. [Test input: Axis Vertical]")]
    float m_inputSpeedKmh;

    [SerializeField, Range(0, 1)]
    [Tooltip("Keep car stoped when drive is disable. [Test input: C]")]
    float m_handbrakeAmount;

    [SerializeField, Range(-1, 1)]
    [Tooltip("Cause drift move. [Test input: C]")]
    float m_driftAmount;

    #endregion

    #region ComponentsSetup
    [Header("Components Setup")]
    public Transform centerOfMass;
    #endregion

    #region ReadInputs

    public Vector3 targetPos
    {
        get { return m_targetPos; }
        set { m_targetPos = value; }
    }

    /// <summary>
    /// Alias of inputSpeedKmh; both read and write the same km/h field.
    /// </summary>
    public float speedAmount {
        get { return m_inputSpeedKmh; }
        set { m_inputSpeedKmh = value; }
    }

    public float inputSpeedKmh {
        get { return m_inputSpeedKmh; }
        set { m_inputSpeedKmh = value; }
    }

    /// <summary>
    /// The setter clamp matches the Inspector range; internal uses still Clamp01 because the field
    /// can be set from the Inspector.
    /// </summary>
    public float handbrakeAmount
    {
        get { return m_handbrakeAmount; }
        set { m_handbrakeAmount = Mathf.Clamp(value, 0, 1); }
    }

    public float driftAmount
    {
        get { return m_driftAmount; }
        set { m_driftAmount = Mathf.Clamp(value, -1, 1); }
    }
    #endregion

    #region ReadEditorSettings
    public float maxSteerAngle
    {
        get { return m_maxSteerAngle; }
        set { m_maxSteerAngle = Mathf.Clamp(value, 0, 50); }
    }

    public float maxDriftAngle
    {
        get { return m_maxDriftAngle; }
        set { m_maxDriftAngle = Mathf.Clamp(value, 0, 90); }
    }

    /// <summary>
    /// The 0.1 s minimum matches OnValidate and keeps the speed ramp times above zero.
    /// </summary>
    public float accelTime
    {
        get { return m_accelTime; }
        set { m_accelTime = Mathf.Max(value, 0.1f); }
    }

    public float brakeTime
    {
        get { return m_brakeTime; }
        set { m_brakeTime = Mathf.Max(value, 0.1f); }
    }

    public float freewheelBrakeTime
    {
        get { return m_freewheelBrakeTime; }
        set { m_freewheelBrakeTime = Mathf.Max(value, 0.1f); }
    }


    //---------

    public float maxForwardSpeedKmh
    {
        get { return m_maxForwardSpeedKmh; }
        set { m_maxForwardSpeedKmh = Mathf.Max(value, 2); }
    }

    public float maxRearSpeedKmh
    {
        get { return m_maxRearSpeedKmh; }
        set { m_maxRearSpeedKmh = Mathf.Max(value, 2); }
    }
    #endregion

    #region ReadCarState

    public float desiredSpeedKmh
    {
        // Stored in m/s, so ×3.6 gives km/h: 10 m/s is 36 km/h.
        get { return m_desiredSpeed * 3.6f; }
    }

    public float desiredSpeedMs
    {
        get { return m_desiredSpeed; }
    }

    public float speedKmh
    {
        // Signed: negative when the filtered velocity points more than 90° away from the car's
        // forward.
        get { return m_currCarSpeedFilter * 3.6f; }
    }

    public float speedMs
    {
        get { return m_currCarSpeedFilter; }
    }

    public float accelerationMs2
    {
        // Change of filtered speed per step divided by deltaTime, then averaged over ten samples.
        get { return m_currCarAccelFilter; }
    }

    public float steerAngle
    {
        // Smoothed angle derived from the motion in UpdateWheelSteering, not from any steering
        // input.
        get { return m_steerAngle; }
    }

    public float driftAngleReal
    {
        get { return m_driftCurrAngle; }
    }

    public Rigidbody carRigidbody
    {
        get { return m_rigid; }
    }

    public Vector3 worldCenterOfMass
    {
        get
        {
            // Rigidbody.centerOfMass is local to the body, so it is transformed into world space.
            return this.transform.TransformPoint(m_rigid.centerOfMass);
        }
    }

    public Vector3 moveDirection
    {
        get
        {
            // Unit vector of the filtered velocity, or zero at or below StopSpeed; Update relies
            // on the zero case to skip the curve angle.
            if(speedMs > StopSpeed)
                return m_rigVelocityFilter.normalized;
            else
                return Vector3.zero;
        }
    }

    public Vector3 movePlaneNormal
    {
        get { return m_movePlaneNormal; }
    }

    /// <summary>
    /// Positive in clocwise, negative in ccw, based in top to down view
    /// </summary>
    public float moveCurveAngle
    {
        // Filtered change of move direction per rendered frame, so its size depends on frame rate.
        get{ return m_moveCurveAngleFilter; }
    }

    public int groundedWheels
    {
        get { return m_groundedCount; }
    }

    public bool isInAir
    {
        get { return m_isInAir; }
    }

    public float timeInAir
    {
        get { return m_timeInAir; }
    }

    public bool isStuck
    {
        get { return m_isStuck; }
    }
    public float stuckTime
    {
        get{ return m_stuckTime;}
    }

    public bool isDriveEnable
    {
        get { return m_isDriveEnable; }
    }

    public bool isKinematicCar
    {
        get { return m_isKinematic; }
    }

    public int wheelCount
    {
        get { return this.wheels.Length; }
    }

    Action<Collision, Rigidbody> m_onCarCollision;

    public Action<Collision, Rigidbody> onCarCollision
    {
        get { return m_onCarCollision; }
        set { m_onCarCollision = value; }
    }

    #endregion

    #region FunctionalityExtensions

    /// <summary>
    /// Invoked at the start of every Update; when set, the test inputs are ignored.
    /// </summary>
    public Action m_onInputUpdate;

    /// <summary>
    /// Replaces any previous callback; passing null returns control to the test inputs if they are
    /// enabled.
    /// </summary>
    public void SetMoveInputUpdate(Action inputUpdateMethod)
    {
        m_onInputUpdate = inputUpdateMethod;
    }

    #endregion
    #endregion

    private static readonly Color colorwheelNextPos = new Color(1, 0, 0, 0.7f);
    private static readonly Color colorwheelCurrPos = new Color(0, 0, 1, 0.7f);
    private static readonly Color colorMoveVector = new Color(1, 0, 1, 0.8f);

    private static readonly Color colorSomeWheelGrounded = new Color(1, 0.5f, 0, 1);
    private static readonly Color colorNoWheelsGrounded = new Color(0, 0, 0, 1);

    private static readonly Color colorGroundAirChange = new Color(0, 0, 0, 1);

    private static readonly Color colorCarTurnAmount = new Color(0, 0, 0, 1);

    private static readonly Color colorKinematicChange = Color.cyan;
    private static readonly Color colorNonKinematicChange = Color.blue;

    [System.Serializable]
    public class WheelCartoon4_smodel : Wheel_smodel
    {
        public Transform m_graphicTransform;
        public WheelCollider m_wCollid;
        public SteeringMode m_steerMode;
        public bool m_isFront;
        public bool m_handbrake = true;
        [HideInInspector]
        public Vector3 m_currRigVelocity;
        /// <summary>
        /// x is sideways and y forward velocity in m/s at the wheel's base point.
        /// </summary>
        [HideInInspector]
        public Vector2 m_currLocalRigVelocity;
        [HideInInspector]
        public Vector3 m_wUp;
        [HideInInspector]
        public Vector3 m_wForward;
        [HideInInspector]
        public Vector3 m_wRight;
        /// <summary>
        /// Contact point when grounded, otherwise an estimated bottom point of the wheel; the point
        /// velocity is sampled here.
        /// </summary>
        [HideInInspector]
        public Vector3 m_basePoint;
        [HideInInspector]
        public float m_steerAngle;
        /// <summary>
        /// Radians per second; derived from motion, it is not applied to the collider.
        /// </summary>
        [HideInInspector]
        public float m_currAngularSpeed;
        /// <summary>
        /// Radians, kept within ±2π by the modulo in UpdateGraphicWheelTransform.
        /// </summary>
        [HideInInspector]
        public float m_currSpinAngle;
        /// <summary>
        /// With drive enabled this is the distance between local velocity and (0, desired speed),
        /// or zero when forced; with drive off it is the sideways velocity.
        /// </summary>
        [HideInInspector]
        public float m_slip;

        /// <summary>
        /// Overwritten from the car's m_groundLayers on each InitializeCarPhysics.
        /// </summary>
        [HideInInspector]
        public LayerMask m_groundLayers = ~0;

        public override Transform graphicTransform{ get { return m_graphicTransform; } }

        public override WheelCollider wCollid { get { return m_wCollid; } }

        public override SteeringMode steerMode{ get { return m_steerMode; } }

        public override bool isSteer{ get { return m_steerMode != SteeringMode.None; } }

        public override bool isInverseSteer{ get { return m_steerMode == SteeringMode.InverseSteer; } }

        public override bool isDriftSteer{ get { return m_steerMode == SteeringMode.DriftSteer; } }

        public override bool isFront { get { return m_isFront; } }

        public override bool isHandbrake{ get { return m_handbrake; } }

        public override Vector3 currRigVelocity{ get { return m_currRigVelocity; } }

        public override Vector2 currLocalRigVelocity{ get { return m_currLocalRigVelocity; } }

        public override Vector3 wUp { get { return m_wUp; } }

        public override Vector3 wForward { get { return m_wForward; } }

        public override Vector3 wRight { get { return m_wRight; } }

        public override Vector3 basePoint { get { return m_basePoint; } }

        public override float steerAngle{ get { return m_steerAngle; } }

        public override float currAngularSpeed{ get { return m_currAngularSpeed; } }

        public override float slip { get { return m_slip; } }

        /// <summary>
        /// Needs both collider contact and a hit whose layer is in m_groundLayers; a wheel resting
        /// on another layer counts as ungrounded for the air, normal and stuck tests.
        /// </summary>
        public override bool isGrounded
        {
            get
            {
                bool isGrounded = false;
                WheelHit grHit;
                if(m_wCollid.isGrounded && m_wCollid.GetGroundHit(out grHit))//Be carefull! There is a reported case: https://forum.unity.com/threads/wheelcollider-isgrounded-true-when-not-touching-terrain.960523/#post-6298155
                {
                    isGrounded = DMask.CheckMask(grHit.collider.gameObject.layer, m_groundLayers.value); ;
                }

                return isGrounded;
            }

        }

        /// <summary>
        /// Refreshes contact data, clears spin and slip, doubles grip and sets a tiny motor torque.
        /// </summary>
        public void InitWheel()
        {
            SetHitData();

            Vector3 cCenterOfMass = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);

            m_currAngularSpeed = 0;
            m_slip = 0;

            SetStiffness(2, 2);
            m_wCollid.motorTorque = 0.00001f;
        }

        public void SetHitData()
        {
            WheelHit grHit;

            // With a hit, the wheel frame comes from the contact; otherwise it falls back to the
            // collider's own axes.
            if(m_wCollid.GetGroundHit(out grHit))//Be carefull! There is a reported case: https://forum.unity.com/threads/wheelcollider-isgrounded-true-when-not-touching-terrain.960523/#post-6298155
            {

                m_wForward = grHit.forwardDir;
                m_wRight = grHit.sidewaysDir;
                m_wUp = grHit.normal;

                m_basePoint = grHit.point;
            }
            else
            {
                m_wForward = m_wCollid.transform.forward;
                m_wRight = m_wCollid.transform.right;
                m_wUp = m_wCollid.transform.up;

                // In collider space: down from the center by the radius plus the unsprung part of
                // the suspension, minus the force point offset; radius 0.35, suspensionDistance
                // 0.3, targetPosition 0.5 and offset 0 give 0.5 m below the center.
                Vector3 airBasePoint = (m_wCollid.center - Vector3.up * (m_wCollid.radius + m_wCollid.suspensionDistance * (1 - m_wCollid.suspensionSpring.targetPosition) - m_wCollid.forceAppPointDistance));
                m_basePoint = m_wCollid.transform.TransformPoint(airBasePoint);
            }
        }

        /// <summary>
        /// A positive stiffness builds a curve with it as the last argument; zero or less installs
        /// a curve with stiffness 0, which removes that direction's grip.
        /// </summary>
        public void SetStiffness(float forwardStiffness, float sidewayStiffness)
        {
            WheelFrictionCurve zeroCurve;
            zeroCurve = new WheelFrictionCurve();
            zeroCurve.stiffness = 0;

            if(forwardStiffness > 0)
            {
                m_wCollid.forwardFriction = DPhysics.WheelFrictionCurve(0.4f, 1, 0.8f, 0.5f, forwardStiffness);
            }
            else
            {
                m_wCollid.forwardFriction = zeroCurve;
            }

            if(sidewayStiffness > 0)
            {
                m_wCollid.sidewaysFriction = DPhysics.WheelFrictionCurve(StopSpeed, 1, 0.5f, 0.75f, sidewayStiffness);
            }
            else
            {
                m_wCollid.sidewaysFriction = zeroCurve;
            }
        }

    }//WheelCartoon4_smodel

    #region UnityFuntions
    /// <summary>
    /// Enforces the same lower bounds as the property setters when edited in the Inspector, plus
    /// non-negative gravity scales and an air delay of at least 0.001 s.
    /// </summary>
    void OnValidate()
    {
        m_accelTime = Mathf.Max(m_accelTime, 0.1f);
        m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
        m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
        m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh, 2);
        m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh, 2);
        m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0);
        m_airGravityScale = Mathf.Max(m_airGravityScale, 0);
        m_timeForAirMode = Mathf.Max(m_timeForAirMode, 0.001f);
    }

    void Awake()
    {
        transform = GetComponent<Transform>();

        m_rigid = GetComponent<Rigidbody>();
        // Seeds the pose copy before the first FixedUpdate refreshes it.
        m_transRigid = new DVirtualTransform(m_rigid.position, m_rigid.rotation);
        m_rigid.maxAngularVelocity = m_maxAngularSpeed * Mathf.Deg2Rad;
        
        m_rigid.maxDepenetrationVelocity = 8;//Velocity that the rigidbidy use to resolve collision. 
        
        if(centerOfMass)
        {
            // Converted to the Rigidbody's local space, because that is how Rigidbody.centerOfMass
            // is stored.
            m_rigid.centerOfMass = this.transform.InverseTransformPoint(centerOfMass.position);
        }
    }

    [SerializeField]
    [Tooltip("If is true, the car will be started at OnEnable function ")]
    bool m_startCarOnEnableFunction = true;

    /// <summary>
    /// Turns off built-in gravity because every physics step adds scaled gravity itself;
    /// SetDriveEnable either initializes the car or applies OffCarSetup.
    /// </summary>
    void OnEnable()
    {
        m_iniUseGravity = m_rigid.useGravity;
        m_rigid.useGravity = false;


        SetDriveEnable(m_startCarOnEnableFunction);
    }

    /// <summary>
    /// Puts the colliders back into a default grip and torque state and restores the original
    /// gravity flag.
    /// </summary>
    void OnDisable()
    {
        DefaultWheelSetup();
        m_rigid.useGravity = m_iniUseGravity;
    }

    void Start()
    {
        m_isInitialized = true;
    }

    /// <summary>
    /// Resets filters, air and stuck state, target and wheel data, and starts desired speed at the
    /// given m/s value; the acceleration and curve buffers keep their old samples.
    /// </summary>
    void InitializeCarPhysics(float desiredSpeed)
    {
        m_transRigid = new DVirtualTransform(m_rigid.position, m_rigid.rotation);

        m_velocityBuffer = new Vector3[5];
        m_velocityBufferIx = 0;

        m_driftCurrAngle = 0;

        m_rigVelocity = Vector3.zero;
        m_rigVelocityFilter = Vector3.zero;
        m_rigSpeedFilterKmh = 0;

        m_currCarSpeedFilter = 0;
        m_oldCarSpeedFilter = 0;
        m_currCarAccelFilter = 0;

        m_timeInAir = 0;
        m_isInAir = false;
        m_oldIsInAir = false;
        m_stuckTime = 0;
        m_isStuck = false;
        m_isInCollision = false;

        m_desiredSpeed = desiredSpeed;
        m_steerAngle = 0;
        m_driftAngle = 0;
        // Target becomes the current position, so UpdateDesiredSpeed holds speed at zero until a
        // target is set.
        m_targetPos = transform.position;
        m_nextCarTransform.SetValues(transform);
        
        m_movePlaneNormal = transform.up;
        m_moveCarForward = transform.forward;

        m_groundedCount = 0;

        for(int i = 0; i < wheels.Length; i++)
        {
            wheels[i].InitWheel();
            wheels[i].m_groundLayers = m_groundLayers;
        }
    }

    /// <summary>
    /// Clears steering, input and desired speed, and gives wheels normal grip with no torque so
    /// they roll freely.
    /// </summary>
    void OffCarSetup()
    {
        m_steerAngle = 0;
        m_inputSpeedKmh = 0;
        m_desiredSpeed = 0;

        for(int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1, 1);
            wheels[i].m_wCollid.brakeTorque = 0;
            wheels[i].m_wCollid.motorTorque = 0;
        }
    }

    /// <summary>
    /// Used by OnDisable to leave the colliders with normal grip and the small torques below.
    /// </summary>
    void DefaultWheelSetup()
    {
        for(int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1, 1);
            //In order to activate the physics in the wheels, it's necessary to set 0.01f in the brakeTorque.
            wheels[i].m_wCollid.brakeTorque = 0.01f;
            wheels[i].m_wCollid.motorTorque = 0.01f;
        }
    }

    /// <summary>
    /// Keyboard testing: C holds the handbrake, Z toggles drive, X toggles kinematic mode resuming
    /// at the stored speed, and an assigned test transform becomes the target.
    /// </summary>
    void TestInputs()
    {
        float horizontalAmount = Input.GetAxis("Horizontal");
        float verticalAmount = Input.GetAxis("Vertical");

        inputSpeedKmh = verticalAmount * maxForwardSpeedKmh;
        inputSpeedKmh = 80;

        if(Input.GetKey(KeyCode.C))
        {
            m_handbrakeAmount = 1;
        }
        else
        {
            m_handbrakeAmount = 0;
        }

        if(Input.GetKeyDown(KeyCode.Z))
        {
            this.SetDriveEnable(!this.isDriveEnable);
        }

        if(Input.GetKeyDown(KeyCode.X))
        {
            if(this.isKinematicCar)
            {
                SetAsNonKinematic(false);
            }
            else
            {
                SetAsKinematic();
            }
        }
        
        if(m_testTransformTarget != null)
        {
            this.targetPos = m_testTransformTarget.position;
        }

    }

    void Update()
    {
        // Input, curve angle and kinematic wheel graphics are per-frame work; physics runs in
        // FixedUpdate.
        if(m_teleporting) return;

        if(m_onInputUpdate != null)
        {
            m_onInputUpdate();
        }
        else if(m_enableTestInputs)
        {
            TestInputs();
        }

        // In kinematic mode only wheel graphics follow the colliders, and the curve angle keeps
        // its last value.
        if(m_isKinematic)
        {
            UpdateGraphicWheelTransform();
            return;
        }

        // Stays zero unless both this frame's and last frame's directions are non-zero.
        float angleDif = 0;
        //Calculate Curve Angle
        if(m_oldMoveDirection.sqrMagnitude > StopSpeed)
        {
            if(this.moveDirection.sqrMagnitude > StopSpeed)
            {
                angleDif = LorbeNix.DVector.SignedAngleOverSurface(m_oldMoveDirection, this.moveDirection, m_movePlaneNormal);
            }
        }

        // Averaged through the ten-entry curve buffer to steady the per-frame angle.
        m_moveCurveAngleFilter =  DMathf.LowPassFilter(angleDif,
                                                        ref m_curveAngleBuffer,
                                                        ref m_curveAngleBufferIx);
        m_oldMoveDirection = this.moveDirection;
    }

    void FixedUpdate()
    {
        // Refreshed before the early return so the pose is current when teleporting or kinematic
        // mode ends.
        m_transRigid.position = m_rigid.position;
        m_transRigid.rotation = m_rigid.rotation;

        if(m_teleporting || m_isKinematic) return;

        m_rigVelocity = m_rigid.velocity;
        m_rigVelocityFilter = DVector.LowPassFilter(m_rigVelocity,
                                                    ref m_velocityBuffer,
                                                    ref m_velocityBufferIx);

        if(centerOfMass)
            Debug.DrawRay(worldCenterOfMass + centerOfMass.up * 1.5f, m_rigVelocityFilter);
        m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;

        // Runs before the distance is recomputed, so the stop-near-target test uses the previous
        // step's distance.
        if(m_isDriveEnable)
            UpdateDesiredSpeed();

        // Wheel contact, ground plane, signed speed and air state must exist before wheel data and
        // the next pose are computed.
        UpdateCurrCarPositions(m_rigVelocityFilter);

        CalculateWheelExtraData();

        
        if(m_isDriveEnable)
        {
            CalculateNextCarPositions();
            ApplyMoveForces2();
        }

        // With drive off the car only brakes and falls; no target force or torque is applied.
        if(!m_isDriveEnable)
        {
            ApplyHandBrakeForces();
            // Gravity as a velocity change of g × scale × deltaTime, the same as an acceleration:
            // 9.81 × 1.5 × 0.02 ≈ 0.29 m/s per step on the ground.
            m_rigid.AddForce(Physics.gravity * (m_isInAir ? m_airGravityScale : m_groundGravityScale) * Time.deltaTime, ForceMode.VelocityChange);
        }
        
        // Runs in every mode so steer angles and graphics follow the actual motion even with drive
        // off.
        UpdateWheelSteering();
        UpdateGraphicWheelTransform();

    }

    void OnCollisionStay(Collision _colls)
    {
        m_isInCollision = true;
    }

    void OnCollisionExit(Collision _colls)
    {
        m_isInCollision = false;
    }
    #endregion

    #region PrivateFunctions

    void ApplyHandBrakeForces()
    {
        for(int i = 0; i < wheels.Length; i++)
        {
            // Clamped before use in stiffness, while the torque product uses the stored amount.
            float brakeAmount = Mathf.Clamp01(m_handbrakeAmount);

            if(wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(1 + brakeAmount, 1 + brakeAmount);
                // Torque grows with speed squared: amount 1 at 5 m/s gives 1 × (0.01 + 25) =
                // 25.01.
                wheels[i].m_wCollid.brakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));
            }
            else
            {
                wheels[i].m_wCollid.brakeTorque = 0;
            }

            wheels[i].m_wCollid.motorTorque = 0.0001f;
        }
    }

    void UpdateDesiredSpeed()//When we want to stop completly it's necessary to make wheels rotate back.
    {
        // km/h to m/s: 72 km/h gives 20 m/s.
        float inputSpeedMs = m_inputSpeedKmh * (1 / 3.6f);

        DriveUtil.UpdateDesiredSpeed(ref m_desiredSpeed,
                                     ref inputSpeedMs,
                                     ref m_accelTime,
                                     ref m_brakeTime,
                                     RefHighSpeed);

        // Distance from the previous step; near the target the desired speed drops to zero
        // immediately, without ramping.
        if(m_distanceToTargetInMovePlane.sqrMagnitude < StopDistance)
        {
            m_desiredSpeed = 0;
        }

        // Handbrake scales down the ramped speed: 20 m/s with amount 0.5 gives 10 m/s.
        m_desiredSpeed = m_desiredSpeed * (1 - Mathf.Clamp01(m_handbrakeAmount));

        m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh * (1 / 3.6f), m_maxForwardSpeedKmh * (1 / 3.6f));
    }

    /// <summary>
    /// Calculate if the car is in the air and update the velocity of the car and the ground normal
    /// </summary>
    void UpdateCurrCarPositions(Vector3 currCarVelocityF)
    {
        // Sums the up vectors of grounded wheels; the average is not renormalized.
        m_movePlaneNormal = Vector3.zero;
        m_groundedCount = 0;

        for(int w = 0; w < wheels.Length; w++)
        {
            if(wheels[w].isGrounded)
            {
                m_movePlaneNormal = m_movePlaneNormal + wheels[w].m_wUp;
                m_groundedCount++;
            }
        }

        // One grounded wheel is not trusted for the plane, so world up is used below two.
        if(m_groundedCount >= 2)
        {
            m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
        }
        else
        {
            m_movePlaneNormal = Vector3.up;
        }
        

        // Car forward flattened onto the ground plane; used as the reference for the speed sign.
        m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;

        for(int w = 0; w < wheels.Length; w++)
        {
            // Refreshed after the normals were summed, so the averaged normal uses each wheel's
            // previous contact data.
            wheels[w].SetHitData();
        }


        //Calculate car speed filter and car acceleration
        Vector3 carDirection = Vector3.ProjectOnPlane(currCarVelocityF, m_movePlaneNormal);
        float angleFromForward = Vector3.Angle(m_moveCarForward, carDirection);

        float toForwardAngleDirVal = 1;
        
        // Over 90° between forward and velocity means reversing: moving backward at 3 m/s gives
        // -3.
        if(angleFromForward > 90)
        {
            toForwardAngleDirVal = -1;
        }

        m_currCarSpeedFilter = toForwardAngleDirVal * carDirection.magnitude;

        // Difference of signed speeds per step, so switching from reverse to forward counts as
        // positive acceleration.
        float currentAccel = (m_currCarSpeedFilter - m_oldCarSpeedFilter) / Time.deltaTime;

        m_oldCarSpeedFilter = m_currCarSpeedFilter;

        m_currCarAccelFilter = DMathf.LowPassFilter(currentAccel,
                                       ref m_accelerationBuffer,
                                       ref m_accelerationBufferIx);

        m_oldIsInAir = m_isInAir;
        // freePositions must be  less than 3 because a car have always 4 wheels for ground
        if(m_groundedCount <= 2)
        {
            m_timeInAir += Time.deltaTime;

            if(m_timeInAir >= m_timeForAirMode)
                m_isInAir = true;
        }
        else
        {
            m_isInAir = false;
            m_timeInAir = 0;
        }

        if(!m_oldIsInAir && m_isInAir)
        {
            Debug.DrawRay(this.worldCenterOfMass, transform.up, colorGroundAirChange, 5);
        }

        //Calculate if car is stucked - new Idea, resolve jitters positions in collisions with front wall and groundHit.
        if(m_groundedCount >= 2 && Mathf.Abs(m_desiredSpeed) > StopSpeed && Mathf.Abs(speedMs) <= StopSpeed*2 && m_isInCollision)
        {
            // Set only with at least two wheels grounded, a desired speed above 0.2 m/s, actual
            // speed at most 0.4 m/s and an active collision; stuck time grows while all hold.
            m_isStuck = true;
            m_stuckTime += Time.deltaTime;
        }
        else
        {
            m_isStuck = false;
            m_stuckTime = 0;
        }

    }

    /// <summary>
    /// Builds the pose one step toward the target within the move plane; the step length is desired
    /// speed × deltaTime.
    /// </summary>
    void CalculateNextCarPositions()
    {
        Vector3 distanceToTarget = m_targetPos - m_transRigid.position;

        float distanceToTravel = Mathf.Abs(m_desiredSpeed) * Time.deltaTime;

        m_distanceToTargetInMovePlane = Vector3.ProjectOnPlane(distanceToTarget, m_movePlaneNormal);

        Vector3 moveVector = m_distanceToTargetInMovePlane;

        // Only vectors longer than 1 m are normalized, so the step shrinks near the target: 0.5 m
        // away at 10 m/s and 0.02 s gives 0.5 × 0.2 = 0.1 m instead of 0.2 m.
        if(moveVector.sqrMagnitude > 1)
            moveVector.Normalize();

        Vector3 carMoveVector = moveVector * distanceToTravel;
        Debug.DrawRay(m_transRigid.position, carMoveVector, colorMoveVector);

        Vector3 nextCarPos = m_transRigid.position + carMoveVector;

        // Maps driftAmount -1..1 to the 0..1 Lerp factor; 0.5 gives 0.75 and about 17.5° with
        // default limits.
        m_driftAngle = Mathf.Lerp(-m_maxDriftAngle, m_maxDriftAngle, m_driftAmount / 2 + 0.5f);

        Quaternion nextCarRotation = m_transRigid.rotation;

        // Rotation is kept when stopped or on the target, which also avoids LookRotation with a
        // zero vector.
        if(Mathf.Abs(m_desiredSpeed) > StopSpeed && moveVector.sqrMagnitude > 0)
        {
            // The drift yaw multiplies on the left, so it turns about world Y rather than the
            // ground normal.
            nextCarRotation = (Quaternion.Euler(0, m_driftAngle, 0) * Quaternion.LookRotation(moveVector, m_movePlaneNormal));
        }

        m_nextCarTransform = new DVirtualTransform(nextCarPos, nextCarRotation);
    }

    /// <summary>
    /// Applies the linear velocity change plus gravity, then a torque that turns the body toward
    /// the next rotation at up to m_steerSpeed.
    /// </summary>
    void ApplyMoveForces2()
    {
        float maximumHandle = 1;

        if(m_isStuck)
        {
            // Stuck cars get a quarter of the correction to reduce pushing against the obstacle.
            maximumHandle = 0.25f;
        }

        // Velocity needed to reach the next pose in one step: a 0.2 m step at 0.02 s needs 10 m/s.
        Vector3 nextPositionVelocity = (m_nextCarTransform.position - m_rigid.position) / Time.deltaTime;
        Vector3 forceToApply = DPhysics.CalculateVelocityChange(m_rigid.velocity, nextPositionVelocity, m_maxWheelVelChange);

        float gravityScale = m_groundGravityScale;

        if(m_isInAir)
        {
            gravityScale = m_airGravityScale;
        }

        Vector3 gravity = Physics.gravity * gravityScale * Time.deltaTime;

        if(m_isInAir)
        {
            maximumHandle *= m_airHandleAmount;
        }

        // Velocity change ignores mass, so the handling factor and gravity act equally on any car.
        m_rigid.AddForce(forceToApply * maximumHandle + gravity, ForceMode.VelocityChange);

        //Steer, apply rotation

        Quaternion toRot = Quaternion.RotateTowards(m_transRigid.rotation, m_nextCarTransform.rotation, m_steerSpeed * Time.deltaTime);
        // Rotation from current to target expressed in the body's local frame, which is why local
        // angular velocity and a relative torque are used.
        Quaternion desiredRotationDelta = Quaternion.Inverse(m_transRigid.rotation) * toRot;

        Vector3 rigidRotAxis;
        m_transRigid.rotation.ToAngleAxis(out d_rigidRotAngle, out rigidRotAxis);
        Debug.DrawRay(m_transRigid.position, rigidRotAxis * d_rigidRotAngle, Color.blue, 10);

        Vector3 nextRotAxis;
        toRot.ToAngleAxis(out d_nextRotAngle, out nextRotAxis);
        Debug.DrawRay(m_transRigid.position, nextRotAxis * d_nextRotAngle, Color.yellow, 10);
        Debug.Log("toRot: " + toRot);
        Debug.Log("desiredRotationDelta: " + desiredRotationDelta);
        
        
        // A quaternion and its negation are the same rotation, and Unity's equality compares a dot
        // product, so both forms of "no rotation" are excluded.
        if(desiredRotationDelta != Quaternion.identity && desiredRotationDelta != new Quaternion(0, 0, 0, -1))
        {
            Vector3 rotationAxis;
            float angleInDegrees;

            desiredRotationDelta.ToAngleAxis(out angleInDegrees, out rotationAxis);
            d_currToNextRotAngle = angleInDegrees;

            Debug.Log("NO FIXED rotationAxis: " + rotationAxis + "- angleInDegrees: " + angleInDegrees);

            // ToAngleAxis reports 0..360°, so 350° about an axis becomes 10° about the opposite
            // axis, the shorter turn.
            if (angleInDegrees > 180) {
                rotationAxis = -rotationAxis;
                angleInDegrees = 360 - angleInDegrees;
            }

            Vector3 angularDisplacement = rotationAxis * angleInDegrees * Mathf.Deg2Rad;

            Debug.DrawRay(m_transRigid.position, rotationAxis * angleInDegrees, Color.cyan, 10);

            // Angular speed that covers the remaining angle in one step: 3.6° is 0.0628 rad,
            // divided by 0.02 s gives about 3.14 rad/s.
            Vector3 angularVelocityTarget = angularDisplacement / Time.deltaTime;

            Vector3 rigidAngularVelocityLocal = Quaternion.Inverse(m_rigid.rotation) * m_rigid.angularVelocity;
            Vector3 angularVelocityChange = DPhysics.CalculateVelocityChange(rigidAngularVelocityLocal, angularVelocityTarget, this.m_maxAngularSpeed);


            Debug.Log("FIXED rotationAxis: " + rotationAxis + "- angleInDegrees: " + angleInDegrees);
            Debug.Log("angularDisplacement: " + angularDisplacement);
            Debug.Log("angularVelocityChange: " + angularVelocityChange);

            // Only half of the computed change is applied each step, softening rotation toward the
            // target.
            m_rigid.AddRelativeTorque(angularVelocityChange * 0.5f, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Samples the body velocity at each wheel's base point and splits it into wheel-frame
    /// components, then derives slip and spin speed for the wheel graphics and readers.
    /// </summary>
    void CalculateWheelExtraData()
    {
        for(int w = 0; w < wheels.Length; w++)
        {
            // Point velocity includes the body's rotation, so outer wheels in a turn read higher
            // speeds.
            wheels[w].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[w].m_basePoint);

            //Calculate local velocity of wheel

            Vector3 projRigiVelOnForwardPlane = Vector3.ProjectOnPlane(wheels[w].m_currRigVelocity, wheels[w].m_wUp);
            // Velocity is flattened onto the wheel's ground plane before being split into forward
            // (y) and sideways (x).
            wheels[w].m_currLocalRigVelocity.y = Vector3.Dot(projRigiVelOnForwardPlane, wheels[w].m_wForward);
            wheels[w].m_currLocalRigVelocity.x = Vector3.Dot(projRigiVelOnForwardPlane, wheels[w].m_wRight);

            //Calculate slip

            Vector2 desiredVelocity = new Vector2(0, m_desiredSpeed);
            wheels[w].m_slip = Vector2.Distance(wheels[w].m_currLocalRigVelocity, desiredVelocity);

            //Calculate Current angular velocity diferent from 0 only if grounded
            if(m_isDriveEnable)
            {
                // Spin follows ground speed: 10 m/s forward on a 0.35 m wheel gives about 28.6
                // rad/s.
                if(wheels[w].isGrounded && DMathf.SameSign(m_desiredSpeed, this.speedMs) && m_desiredSpeed != 0)//Rotate when the m_desiredSpeed and speedMs are in the same direction and desiredSpeed != 0
                {
                    wheels[w].m_currAngularSpeed = wheels[w].m_currLocalRigVelocity.y / wheels[w].m_wCollid.radius;
                }
                else
                {
                    // When airborne, stopped or pushing against the current motion, the wheel
                    // spins at the desired speed instead and reports no slip.
                    wheels[w].m_currAngularSpeed = m_desiredSpeed / wheels[w].m_wCollid.radius;//Forze to rotate when is not grounded or the desiredSpeed have a different direction of the velocity of the cars;
                    wheels[w].m_slip = 0;
                }
            }
            else
            {
                // With drive off the wheel rolls with ground speed and slip is the sideways
                // velocity.
                wheels[w].m_currAngularSpeed = wheels[w].m_currLocalRigVelocity.y / wheels[w].m_wCollid.radius;
                wheels[w].m_slip = wheels[w].m_currLocalRigVelocity.x;
            }

        }
    }

    /// <summary>
    /// Turns the angle between heading and filtered velocity into a countersteer angle, clamped and
    /// smoothed, and writes it to steering colliders.
    /// </summary>
    void UpdateWheelSteering()
    {
        m_driftCurrAngle = LorbeNix.DVector.SignedAngleOverSurface(transform.forward, m_rigVelocityFilter,transform.up);

        // Below StopSpeed velocity direction is unreliable, so no steering is derived.
        if(Mathf.Abs(speedMs) <= StopSpeed)
        {
            m_driftCurrAngle = 0;
        }

        
        float absAngle = Mathf.Abs(m_driftCurrAngle);
        float finalTurnAngle = 0;

        float direction = 1;
        // Unity's Y axis points up and positive yaw turns clockwise seen from above, which sets
        // the sign below.
        if(m_rigid.angularVelocity.y >= 0)
        {
            direction = -1;
        }

        // Under 90° the drift angle is used directly: 20° with yaw ≥ 0 gives +20°. Beyond 90° the
        // car is reversing, so 160° becomes 20° with the opposite sign.
        if(absAngle <= 90)
        {
            finalTurnAngle = -direction * absAngle;
        }
        else
        {
            finalTurnAngle = direction * (180 - absAngle);
        }

        // With a 30° limit, a 45° drift steers 30°.
        finalTurnAngle = Mathf.Clamp(finalTurnAngle, -m_maxSteerAngle, m_maxSteerAngle);

        if(m_steerAngleSmoothTime > 0)
        {
            m_steerAngle = Mathf.SmoothDamp(m_steerAngle, finalTurnAngle, ref m_steerAngleSmoothVel, m_steerAngleSmoothTime);
        }
        else
        {
            m_steerAngle = finalTurnAngle;
        }

        for(int w = 0; w < wheels.Length; w++)
        {
            if(wheels[w].isSteer)
            {
                float invDir = 1;
                if(wheels[w].isInverseSteer) invDir = -1;
                // With drive off steering colliders are held straight, while m_steerAngle still
                // reflects the motion.
                if(m_isDriveEnable)
                {
                    wheels[w].m_wCollid.steerAngle = invDir * m_steerAngle;
                }
                else
                {
                    wheels[w].m_wCollid.steerAngle = 0;
                }

            }
            else
            {
                wheels[w].m_wCollid.steerAngle = 0;
            }
        }
    }

    /// <summary>
    /// Places each graphic at its collider's pose, then rebuilds the rotation from steer angle and
    /// accumulated spin instead of using the collider's own rotation.
    /// </summary>
    void UpdateGraphicWheelTransform()
    {
        for(int i = 0; i < wheels.Length; i++)
        {
            if(wheels[i].m_graphicTransform != null)
            {
                Transform graphic = wheels[i].m_graphicTransform;

                Quaternion gRot = Quaternion.identity;
                Vector3 gPos = Vector3.zero;
                
                wheels[i].m_wCollid.GetWorldPose(out gPos, out gRot);
                

                graphic.position = gPos;
                
                if(wheels[i].isSteer)
                {
                    float invDir = 1;
                    if(wheels[i].isInverseSteer) invDir = -1;
                    wheels[i].m_steerAngle = invDir * m_steerAngle;
                }
                else
                {
                    wheels[i].m_steerAngle = 0;
                }

                //Apply speed limit for spin
                float speedDir = Mathf.Sign(wheels[i].m_currAngularSpeed);
                float absSpeed = Mathf.Abs(wheels[i].m_currAngularSpeed);

                // The curve maps the absolute speed and the sign is reapplied, so reverse spin is
                // reduced the same way as forward.
                float graphicSpinSpeed = speedDir * m_GraphicSpinVsRealSpin.Evaluate(absSpeed);
                // C# % keeps the sign, so reverse spin stays between -2π and 0.
                wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + graphicSpinSpeed * Time.deltaTime) % (2 * Mathf.PI);

                // Spin (radians converted to degrees) about the wheel's X axis, steer about its Y
                // axis, applied on top of the collider transform's rotation.
                graphic.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg,  wheels[i].m_steerAngle, 0);
            }
        }
    }

    public Wheel_smodel GetWheel(int wheelIndex)
    {
        // No bounds check: an index outside the array throws IndexOutOfRangeException.
        return wheels[wheelIndex];
    }

    [Space(10)]
    [SerializeField]
    bool m_enableTestInputs = false;
    [SerializeField]
    Transform m_testTransformTarget;

    [SerializeField]
    float d_MotorTorque;
    [SerializeField]
    float d_BrakeTorque;

    #endregion

    #region PublicFunctions




    /// <summary>
    /// Enabling always reinitializes with zero start speed, even when drive is already enabled;
    /// disabling zeroes speeds and lets the wheels roll freely.
    /// </summary>
    public void SetDriveEnable(bool enable)
    {
        bool apply = (m_isDriveEnable != enable);
        if(enable)
        {
            InitializeCarPhysics(0);
            m_isDriveEnable = true;
        }
        else
        {
            m_isDriveEnable = false;
            OffCarSetup();
        }
    }

    #region KinematicMethods - With these metehods we can switch between kinematic and non kinematic state in runtime whitout problems
    /// <summary>
    /// Stores the desired speed, releases wheels, stops motion and hands the Transform to external
    /// scripts until SetAsNonKinematic is called.
    /// </summary>
    public void SetAsKinematic()
    {
        m_isKinematic = true;
        
        Debug.DrawRay(this.transform.position, Vector3.up * 5, CarMoveCartoon6Follower_ctrl.colorKinematicChange, 10);
        m_desiredSpeedBeforeKinematic = m_desiredSpeed;
        OffCarSetup();//Turn off wheels and others

        // Velocities are only written while the body is still dynamic, since setting them on a
        // kinematic body is not supported.
        if(m_rigid.isKinematic == false)
        {
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;
        }

        m_rigid.isKinematic = true;
        InitializeCarPhysics(0);
    }

    /// <summary>
    /// false resumes at the speed stored by SetAsKinematic; true starts from rest.
    /// </summary>
    public void SetAsNonKinematic(bool resetVelocity)
    {
        float startSpeed = m_desiredSpeedBeforeKinematic;
        if(resetVelocity)
            startSpeed = 0;

        SetAsNonKinematic(startSpeed);
    }

    /// <summary>
    /// Restores physics with the body moving forward at startSpeed m/s, and desired speed starts at
    /// the same value so no ramp is needed.
    /// </summary>
    public void SetAsNonKinematic(float startSpeed)
    {
        Debug.DrawRay(this.transform.position, Vector3.up * 5, CarMoveCartoon6Follower_ctrl.colorNonKinematicChange, 10);

        m_rigid.isKinematic = false;
        
        m_rigid.velocity = transform.forward * (startSpeed);
        m_rigid.angularVelocity = Vector3.zero;
        InitializeCarPhysics(startSpeed);

        m_isKinematic = false;
    }

    #endregion

    #region Ability to spawn the car in a diferent positions at game runtime
    public void Spawn(Vector3 position, Quaternion rotation)
    {
        if(m_teleporting)
        {
            Debug.Log("Spawn fails. The car is teleporting right now.");
            return;
        }
    }

    public void Teleport(Vector3 position, Quaternion rotation)
    {
    }
    #endregion

    public Type GetAttachedType()
    {
        // Returns the runtime type, which is a derived type when this class is subclassed.
        return this.GetType();
    }

    public MonoBehaviour GetAttachedMonoBehaviour()
    {
        return this;
    }

    #endregion
}
