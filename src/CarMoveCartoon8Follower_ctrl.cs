/*
 * Moves a Rigidbody car toward a target position by applying velocity changes directly, while
 * WheelColliders supply ground contact, friction and brakes. Update reads input, either from the
 * registered callback or from test keys, and tracks how sharply the travel direction bends.
 * FixedUpdate then runs a fixed order of steps. It filters velocity, derives the ground plane,
 * signed speed, air state and stuck state from the wheels, and ramps a desired speed. It computes
 * a goal pose one step toward the target and pushes the body toward it with impulses and torques.
 * Last, it sets steer angles and wheel visuals. Rigidbody gravity is turned off while enabled and
 * applied by hand. Drive enable, kinematic mode and teleport decide which of these steps run, and
 * InitializeCarPhysics resets the shared filter and wheel state each time one of them changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorbeNix;

/// <summary>
/// Awake fetches this Rigidbody without a null check, so the attribute keeps the component present.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon8Follower_ctrl : CarMove3_ctrl, ICarPhysics, ICarStats, ICarInputFollower, ITeleportable
{
    #region SERIALIZED FIELDS

    /// <summary>
    /// Passed to SetDriveEnable in OnEnable. When false, OffCarSetup runs instead, so the car
    /// starts with zero input speed and zero torques.
    /// </summary>
    [Tooltip("If is true, the car will be started at OnEnable function ")]
    [SerializeField]
    private bool m_startCarOnEnableFunction = true;

    /// <summary>
    /// Changed only through SetDriveEnable. While false, FixedUpdate still runs the state
    /// calculations, but it applies hand brake forces and manual gravity instead of the drive
    /// impulses.
    /// </summary>
    [Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
    [SerializeField, ReadOnly]
    private bool m_isDriveEnable = false;

    [SerializeField, ReadOnly]
    private bool m_specialMove = false;

    /// <summary>
    /// Mirrors Rigidbody.isKinematic through SetAsKinematic and SetAsNonKinematic. While true,
    /// Update only places the wheel graphics, and FixedUpdate returns right after syncing the
    /// virtual transform.
    /// </summary>
    [Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
    [SerializeField, ReadOnly]
    private bool m_isKinematic = false;

    /// <summary>
    /// Reset to the car's own position by InitializeCarPhysics, so after enabling, going
    /// non-kinematic or a resetting teleport the car holds still until a new target is given.
    /// </summary>
    [Header("Move Inputs")]
    [Tooltip("Target position that car must follow. [Test input: Axis Vertical]")]
    [SerializeField]
    private Vector3 m_targetPos = Vector3.zero;

    /// <summary>
    /// Read in km/h and divided by 3.6 in UpdateDesiredSpeed. The desired speed ramps toward this
    /// value instead of jumping to it, and is then clamped by the forward and rear limits.
    /// </summary>
    [Tooltip("Move the car to target at speed. [Test input: Axis Vertical]")]
    [SerializeField]
    private float m_inputSpeedKmh;

    /// <summary>
    /// Multiplies the desired speed by (1 - amount), so a value of 1 forces it to zero. It also
    /// adds friction stiffness and brake torque on the wheels flagged as handbrake wheels.
    /// </summary>
    [Tooltip("Keep car stoped when drive is disable. [Test input: C]")]
    [SerializeField, Range(0, 1)]
    private float m_handbrakeAmount = 0;

    /// <summary>
    /// Mapped linearly onto a yaw offset between -maxDriftAngle and +maxDriftAngle. For example,
    /// 0.5 with a limit of 35 gives Lerp(-35, 35, 0.75) = 17.5 degrees.
    /// </summary>
    [Tooltip("Cause drift move. [Test input: C]")]
    [SerializeField, Range(-1f, 1f)]
    private float m_driftAmount = 0;

    /// <summary>
    /// OnCollisionEnter forwards a contact to onCarCollision only when this is true, a callback is
    /// set and the other collider's layer is in m_collisionableLayers.
    /// </summary>
    [Header("Collision Detection (External Only)")]
    [SerializeField]
    private bool m_collisionDetectionEnable = false;

    [SerializeField]
    private LayerMask m_collisionableLayers;

    /// <summary>
    /// Clamps both the steer angle shown on the wheels and the per-step yaw the car may take while
    /// airborne.
    /// </summary>
    [Header("Steer Setup")]
    [Range(0f, 50f), SerializeField]
    private float m_maxSteerAngle = 30;

    /// <summary>
    /// Degrees per second passed to RotateTowards when grounded. For example, 180 with a 0.02 s
    /// step allows at most 3.6 degrees of turn per step.
    /// </summary>
    [Range(0f, 1440f), SerializeField]
    private float m_steerSpeed = 180;
    /// <summary>
    /// Limit for the yaw offset produced from driftAmount.
    /// </summary>
    [Range(0f, 90f), SerializeField]
    private float m_maxDriftAngle = 35;

    /// <summary>
    /// Converted from degrees to radians in Awake for Rigidbody.maxAngularVelocity: 360 becomes
    /// about 6.28 rad/s. The same raw value is also passed as the limit to every angular
    /// CalculateVelocityChange call.
    /// </summary>
    [Range(0f, 1440f), SerializeField]
    private float m_maxAngularSpeed = 360;

    /// <summary>
    /// Copied into every wheel by InitializeCarPhysics. A wheel counts as grounded only when its
    /// contact collider is on one of these layers.
    /// </summary>
    [Header("Move Setup")]
    [SerializeField]
    private LayerMask m_groundLayers = ~0;

    /// <summary>
    /// Passed by ref to DriveUtil.UpdateDesiredSpeed together with RefHighSpeed (100 km/h) to ramp
    /// the desired speed up.
    /// </summary>
    [Tooltip("Minimum time in seconds for rice 100km/h")]
    [SerializeField]
    private float m_accelTime = 2;

    /// <summary>
    /// Passed by ref to DriveUtil.UpdateDesiredSpeed as the ramp-down time measured from 100 km/h.
    /// </summary>
    [Tooltip("Minimum time in seconds for stop the car from 100km/h when braking")]
    [SerializeField]
    private float m_brakeTime = 2;

    [Tooltip("Minimum time in seconds for stop the car from 100km/h when no braking or accelerating")]
    [SerializeField]
    private float m_freewheelBrakeTime = 20;

    /// <summary>
    /// Converted to m/s for the final clamp on the desired speed: 120 km/h gives 33.33 m/s.
    /// </summary>
    [SerializeField]
    private float m_maxForwardSpeedKmh = 120;

    /// <summary>
    /// Clamps negative desired speed: 20 km/h gives a floor of -5.56 m/s.
    /// </summary>
    [SerializeField]
    private float m_maxRearSpeedKmh = 20;

    /// <summary>
    /// Limit passed to CalculateVelocityChange for the linear move impulse in every step.
    /// </summary>
    [Range(0f, 200), SerializeField]
    private float m_maxWheelVelChange = 20;

    [Header("Air vs Ground")]
    [SerializeField]
    private float m_groundGravityScale = 1.5f;

    [Range(0f, 1), SerializeField]
    private float m_groundHandleAmount = 1f;

    [Space(10), SerializeField]
    private float m_airGravityScale = 4f;

    [Range(0f, 1), SerializeField]
    private float m_airHandleAmount = 0.2f;

    /// <summary>
    /// Seconds that a reduced wheel contact must last before the car counts as airborne. Both the
    /// public air timer and the internal timer in ApplyMoveForces2 compare against it.
    /// </summary>
    [SerializeField]
    private float m_timeForAirMode = 0.2f;

    [Header("Graphic Setup")]
    [Tooltip(@"Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.

-Vertical axis: RealAngularSpeed [0,Infi] 
-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
    [SerializeField]
    private AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(new Keyframe(0f, 0f, 1.080649f, 1.080649f), new Keyframe(20f, 15f, 0.6294742f, 0.6294742f), new Keyframe(55.2683f, 34.6055f, 0.3979239f, 0.3979239f), new Keyframe(80f, 40f, 0f, 0f));

    /// <summary>
    /// A value of 0 skips SmoothDamp, and the steer angle snaps to its target.
    /// </summary>
    [Range(0f, 1f), SerializeField]
    private float m_steerAngleSmoothTime = 0.2f;

    /// <summary>
    /// Each entry pairs a WheelCollider with its graphic. ApplyMoveForces2 treats four or more
    /// grounded wheels as fully grounded.
    /// </summary>
    [SerializeField]
    private WheelCartoon4_smodel[] wheels = new WheelCartoon4_smodel[4];

    /// <summary>
    /// When set, Awake moves the Rigidbody's center of mass to this transform's position, converted
    /// into local space.
    /// </summary>
    [Header("Components Setup")]
    public Transform centerOfMass;

    #endregion

    #region PROPERTIES

    public Vector3 targetPos
    {
        get { return m_targetPos; }
        set { m_targetPos = value; }
    }

    /// <summary>
    /// Reads and writes the same field as inputSpeedKmh, without clamping.
    /// </summary>
    public float speedAmount
    {
        get { return m_inputSpeedKmh; }
        set { m_inputSpeedKmh = value; }
    }

    public float inputSpeedKmh
    {
        get { return m_inputSpeedKmh; }
        set { m_inputSpeedKmh = value; }
    }

    public float handbrakeAmount
    {
        get { return m_handbrakeAmount; }
        // Clamped to 0..1, matching the inspector Range.
        set { m_handbrakeAmount = Mathf.Clamp(value, 0, 1); }
    }

    public float driftAmount
    {
        get { return m_driftAmount; }
        set { m_driftAmount = Mathf.Clamp(value, -1f, 1f); }
    }

    public float maxSteerAngle
    {
        get { return m_maxSteerAngle; }
        set { m_maxSteerAngle = Mathf.Clamp(value, 0f, 50f); }
    }

    public float maxDriftAngle
    {
        get { return m_maxDriftAngle; }
        set { m_maxDriftAngle = Mathf.Clamp(value, 0f, 90f); }
    }

    public float accelTime
    {
        get { return m_accelTime; }
        // The setters from here to maxRearSpeedKmh enforce the same lower bounds as OnValidate.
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

    public float maxForwardSpeedKmh
    {
        get { return m_maxForwardSpeedKmh; }
        set { m_maxForwardSpeedKmh = Mathf.Max(value, 2f); }
    }

    public float maxRearSpeedKmh
    {
        get { return m_maxRearSpeedKmh; }
        set { m_maxRearSpeedKmh = Mathf.Max(value, 2f); }
    }

    public float desiredSpeedKmh
    {
        // The desired speed is stored internally in m/s. Multiplying by 3.6 converts it to km/h.
        get { return m_desiredSpeed * 3.6f; }
    }

    public float desiredSpeedMs
    {
        get { return m_desiredSpeed; }
    }

    public float speedKmh
    {
        // Signed: UpdateCurrCarPositions makes it negative when the in-plane velocity points more
        // than 90 degrees away from the car's forward.
        get { return m_currCarSpeedFilter * 3.6f; }
    }

    public float speedMs
    {
        get { return m_currCarSpeedFilter; }
    }

    public float accelerationMs2
    {
        // Low-pass filtered finite difference of the signed speed between physics steps.
        get { return m_currCarAccelFilter; }
    }

    public float steerAngle
    {
        get { return m_steerAngle; }
    }

    public float driftAngleReal
    {
        // Angle between the car's forward and its filtered velocity, forced to 0 at or below
        // StopSpeed.
        get { return m_driftCurrAngle; }
    }

    public Rigidbody carRigidbody
    {
        get { return m_rigid; }
    }

    public Vector3 worldCenterOfMass
    {
        // Rigidbody.centerOfMass is in local space, so TransformPoint gives the world position.
        get { return this.transform.TransformPoint(m_rigid.centerOfMass); }
    }

    public Vector3 moveDirection
    {
        get
        {
            // speedMs is signed, so reversing at any speed also returns zero here, as does a car
            // moving forward at or below 0.2 m/s.
            if (speedMs > StopSpeed)
            {
                return m_rigVelocityFilter.normalized;
            }
            else
            {
                return Vector3.zero;
            }
        }
    }

    public Vector3 movePlaneNormal
    {
        // Average of the grounded wheels' contact normals, or world up when no wheel is grounded.
        get { return m_movePlaneNormal; }
    }

    public float moveCurveAngle
    {
        // Low-pass filtered signed angle between consecutive travel directions, measured in
        // Update.
        get { return m_moveCurveAngleFilter; }
    }

    public int groundedWheels
    {
        get { return m_groundedCount; }
    }

    /// <summary>
    /// Becomes true only after at most two wheels have been grounded for timeForAirMode seconds.
    /// </summary>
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
        // True while at least two wheels are grounded, the car is touching something, a speed
        // above 0.2 m/s is asked for and the actual speed is at most 0.4 m/s.
        get { return m_isStuck; }
    }

    public float stuckTime
    {
        get { return m_stuckTime; }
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
        get { return wheels.Length; }
    }

    public Action<Collision, Rigidbody> onCarCollision
    {
        get
        {
            return m_onCarCollision;
        }
        set
        {
            m_onCarCollision = value;
        }
    }

    /// <summary>
    /// When set, the callback runs at the start of every Update and replaces the test inputs. It is
    /// the place to write targetPos, inputSpeedKmh, handbrake and drift.
    /// </summary>
    public void SetMoveInputUpdate(Action inputUpdateMethod)
    {
        m_onInputUpdate = inputUpdateMethod;
    }

    #endregion

    #region INTERNAL VARIABLES

    private Rigidbody m_rigid;
    /// <summary>
    /// Hides Component.transform with a field cached in Awake.
    /// </summary>
    private new Transform transform;

    private float m_desiredSpeed = 0;
    private float m_steerAngle = 0;

    /// <summary>
    /// Serialized so it shows in the inspector; CalculateNextCarPositions recomputes it every drive
    /// step.
    /// </summary>
    [SerializeField]
    private float m_driftAngle = 0;

    /// <summary>
    /// RefHighSpeed is 100 km/h in m/s, about 27.78. MinSpeedForAirControl is about 2.78 m/s.
    /// StopDistance is compared with a squared distance, so cars stop within about 0.22 m of the
    /// target.
    /// </summary>
    private const float RefHighSpeed = 100 / 3.6f;
    private const float MinSpeedForAirControl = 10 / 3.6f;
    private const float StopSpeed = 0.2f;
    private const float StopDistance = 0.05f;
    private const float sideMinFricion = 0f;

    private float d_rigidRotAngle;
    private float d_nextRotAngle;
    private float d_currToNextRotAngle;

    /// <summary>
    /// Counts time with one to three wheels grounded while driving, and drops back to zero when
    /// none or at least four are grounded. It selects the gravity scale in ApplyMoveForces2.
    /// </summary>
    private float m_internalTimeInAir = 0f;
    private bool m_internalIsInAir = false;

    /// <summary>
    /// Saved in OnEnable and restored in OnDisable, because the Rigidbody's gravity is switched off
    /// while this component runs.
    /// </summary>
    private bool m_iniUseGravity = true;

    private int m_groundedCount = 0;
    private int m_oldGroundedCount = 0;

    private float m_driftCurrAngle;

    /// <summary>
    /// Raw and filtered Rigidbody velocity. The filtered vector feeds speed, drift angle and
    /// moveDirection.
    /// </summary>
    private Vector3 m_rigVelocity;
    private Vector3 m_rigVelocityFilter;
    private float m_rigSpeedFilterKmh;

    /// <summary>
    /// Signed in-plane speed, its previous value and the filtered acceleration computed from the
    /// two.
    /// </summary>
    private float m_currCarSpeedFilter;
    private float m_oldCarSpeedFilter;
    private float m_currCarAccelFilter;

    /// <summary>
    /// Stored by SetAsKinematic, so SetAsNonKinematic(false) can resume at the same desired speed.
    /// </summary>
    private float m_desiredSpeedBeforeKinematic = 0;
    private Vector3 m_oldMoveDirection;
    /// <summary>
    /// Last travel direction seen while any wheel was grounded; it sets the direction of the
    /// impulse recorded on leaving the ground.
    /// </summary>
    private Vector3 m_lastMoveDirectionGrounded;

    /// <summary>
    /// Velocity recorded on the first airborne step. Its magnitude decides whether air control
    /// impulses are applied.
    /// </summary>
    private Vector3 m_lastVelocityInpulse;

    /// <summary>
    /// m_transRigid snapshots the Rigidbody pose at the start of each FixedUpdate.
    /// m_nextCarTransform is the goal pose one step ahead, which ApplyMoveForces2 steers toward.
    /// </summary>
    private DVirtualTransform m_transRigid = new DVirtualTransform();
    private DVirtualTransform m_nextCarTransform = new DVirtualTransform();
    private Vector3 m_movePlaneNormal = Vector3.up;
    private Vector3 m_moveCarForward = Vector3.forward;

    /// <summary>
    /// Written by CalculateNextCarPositions but read by UpdateDesiredSpeed earlier in the next
    /// step, so the stop check uses the previous step's distance.
    /// </summary>
    private Vector3 m_distanceToTargetInMovePlane = Vector3.zero;
    private float m_moveCurveAngleFilter;

    /// <summary>
    /// Sample buffers with their write indices, passed by ref to the low-pass filters; their
    /// lengths set each filter's window.
    /// </summary>
    private float[] m_accelerationBuffer = new float[10];
    private float[] m_curveAngleBuffer = new float[10];
    private Vector3[] m_velocityBuffer = new Vector3[5];

    private int m_accelerationBufferIx = 0;
    private int m_curveAngleBufferIx = 0;
    private int m_velocityBufferIx = 0;
    private float m_steerAngleSmoothVel;

    private bool m_isInitialized = false;
    /// <summary>
    /// Set for the whole TeleportCoroutine. Update and most of FixedUpdate return early while it is
    /// true.
    /// </summary>
    private bool m_teleporting = false;

    private float m_timeInAir = 0;
    private bool m_isInAir = false;
    private bool m_oldIsInAir = false;

    private float m_stuckTime = 0;
    private bool m_isStuck = false;

    /// <summary>
    /// Set on every OnCollisionStay and cleared by any OnCollisionExit. With several contacts, an
    /// exit clears it until the next Stay callback.
    /// </summary>
    private bool m_isInCollision;

    /// <summary>
    /// Colors for debug rays only.
    /// </summary>
    private static readonly Color colorwheelNextPos = new Color(1, 0, 0, 0.7f);
    private static readonly Color colorwheelCurrPos = new Color(0, 0, 1, 0.7f);
    private static readonly Color colorMoveVector = new Color(1, 0, 1, 0.8f);

    private static readonly Color colorSomeWheelGrounded = new Color(1f, 0.5f, 0f);
    private static readonly Color colorNoWheelsGrounded = Color.black;

    private static readonly Color colorGroundAirChange = Color.black;
    private static readonly Color colorCarTurnAmount = Color.black;

    private static readonly Color colorKinematicChange = Color.cyan;
    private static readonly Color colorNonKinematicChange = Color.blue;

    private Action<Collision, Rigidbody> m_onCarCollision;

    public Action m_onInputUpdate;

    /// <summary>
    /// Kept so that a new teleport can stop an earlier coroutine by its handle.
    /// </summary>
    private IEnumerator m_execTeleportCoroutine;

    #endregion

    #region MONOBEHAVIOUR METHODS

    /// <summary>
    /// Keeps values typed in the inspector within the same lower bounds the property setters
    /// enforce. For example, a time of 0 becomes 0.1.
    /// </summary>
    private void OnValidate()
    {
        m_accelTime = Mathf.Max(m_accelTime, 0.1f);
        m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
        m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
        m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh, 2f);
        m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh, 2f);
        m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0f);
        m_airGravityScale = Mathf.Max(m_airGravityScale, 0f);
        m_timeForAirMode = Mathf.Max(m_timeForAirMode, 0.001f);
    }

    private void Awake()
    {
        // Caches the Transform and Rigidbody before OnEnable needs them. Awake runs before
        // OnEnable.
        transform = this.GetComponent<Transform>();
        m_rigid = this.GetComponent<Rigidbody>();
        m_transRigid = new DVirtualTransform(m_rigid.position, m_rigid.rotation);

        //prevent high spin gyroscopic effect
        m_rigid.maxAngularVelocity = m_maxAngularSpeed * Mathf.Deg2Rad;
        //prevent high speed collitions effect
        m_rigid.maxDepenetrationVelocity = 8;

        if (centerOfMass)
        {
            m_rigid.centerOfMass = transform.InverseTransformPoint(centerOfMass.position);
        }
    }

    private void OnEnable()
    {
        // Gravity is then applied manually in FixedUpdate or ApplyMoveForces2 with the ground or
        // air scale.
        this.m_iniUseGravity = m_rigid.useGravity;
        m_rigid.useGravity = false;
        SetDriveEnable(m_startCarOnEnableFunction);
    }

    /// <summary>
    /// Leaves the wheels with neutral friction and tiny torques, and gives gravity back to the
    /// Rigidbody.
    /// </summary>
    private void OnDisable()
    {
        DefaultWheelSetup();
        m_rigid.useGravity = m_iniUseGravity;
    }

    private void Start()
    {
        m_isInitialized = true;
    }

    #region INITIALIZE DATA METHODS

    /// <summary>
    /// Clears all filtered and derived state so that stale samples don't leak into a new run. The
    /// parameter lets SetAsNonKinematic resume with a nonzero desired speed. The target and the
    /// next pose are set to the current pose, and the ground plane to the car's own up, so the
    /// first step asks for no movement.
    /// </summary>
    private void InitializeCarPhysics(float desiredSpeed)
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


        m_internalTimeInAir = 0;
        m_internalIsInAir = false;

        m_timeInAir = 0f;
        m_isInAir = false;
        m_oldIsInAir = false;

        m_stuckTime = 0;
        m_isStuck = false;
        m_isInCollision = false;

        m_desiredSpeed = desiredSpeed;

        m_steerAngle = 0;
        m_driftAngle = 0;

        m_targetPos = transform.position;

        m_nextCarTransform.SetValues(transform);

        m_movePlaneNormal = transform.up;
        m_moveCarForward = transform.forward;
        m_groundedCount = 0;

        // InitWheel sets stiffness 2 and refreshes hit data, and each wheel gets the car's ground
        // layers for its grounded test.
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].InitWheel();
            wheels[i].m_groundLayers = m_groundLayers;
        }
    }

    /// <summary>
    /// Zeroes steering, input and desired speed, so that a later enable starts from rest. It also
    /// removes motor and brake torque and sets friction stiffness back to 1.
    /// </summary>
    private void OffCarSetup()
    {

        m_steerAngle = 0;
        m_inputSpeedKmh = 0f;

        m_desiredSpeed = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1, 1);
            wheels[i].m_wCollid.brakeTorque = 0;
            wheels[i].m_wCollid.motorTorque = 0;
        }
    }

    /// <summary>
    /// Used on disable: neutral stiffness plus small torques on every wheel.
    /// </summary>
    private void DefaultWheelSetup()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1, 1);
            wheels[i].m_wCollid.brakeTorque = 0.01f;
            wheels[i].m_wCollid.motorTorque = 0.01f;
        }
    }

    #endregion

    [SerializeField, Space(10)]
    private bool m_enableTestInputs = false;
    [SerializeField]
    private Transform m_testTransformTarget;

    /// <summary>
    /// Keyboard and axis inputs for testing, used only when no input callback is registered.
    /// </summary>
    private void TestInputs()
    {
        var moveHorizontalInput = Input.GetAxis("Horizontal");
        var moveVerticalInput = Input.GetAxis("Vertical");

        inputSpeedKmh = moveVerticalInput * maxForwardSpeedKmh;
        inputSpeedKmh = 80;

        if (Input.GetKey(KeyCode.C))
        {
            m_handbrakeAmount = 1;
        }
        else
        {
            m_handbrakeAmount = 0;
        }

        // Z toggles the drive. Enabling resets the car's physics state each time.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            SetDriveEnable(!isDriveEnable);
        }

        // X toggles kinematic mode. Leaving it resumes the desired speed stored when it was
        // entered.
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (isKinematicCar)
            {
                SetAsNonKinematic(false);
            }
            else
            {
                SetAsKinematic();
            }
        }

        if (m_testTransformTarget != null)
        {
            targetPos = m_testTransformTarget.position;
        }
    }

    private void Update()
    {
        // Input is not read during a teleport, so nothing changes the targets halfway through the
        // move.
        if (m_teleporting)
            return;

        // The registered callback takes priority, and the test inputs run only when none is set.
        if (m_onInputUpdate != null)
        {
            m_onInputUpdate();
        }
        else if (m_enableTestInputs)
        {
            TestInputs();
        }

        // A kinematic car has no physics-driven state, so only the wheel graphics follow the
        // colliders.
        if (m_isKinematic)
        {
            UpdateGraphicWheelTransform();
            return;
        }

        float moveCurveAngle = 0f;

        // moveDirection is either a unit vector or zero, so comparing the squared length with 0.2
        // only tells nonzero from zero. The angle is computed only when both the previous and the
        // current direction exist.
        if (m_oldMoveDirection.sqrMagnitude > StopSpeed)
        {
            if (moveDirection.sqrMagnitude > StopSpeed)
            {
                moveCurveAngle = DVector.SignedAngleOverSurface(m_oldMoveDirection, moveDirection, m_movePlaneNormal);
            }
        }

        m_moveCurveAngleFilter = DMathf.LowPassFilter(moveCurveAngle, ref m_curveAngleBuffer, ref m_curveAngleBufferIx);
        m_oldMoveDirection = moveDirection;
    }

    private void FixedUpdate()
    {
        //update virtual transform
        m_transRigid.position = m_rigid.position;
        // Synced even while teleporting or kinematic, so the snapshot is current when driving
        // resumes.
        m_transRigid.rotation = m_rigid.rotation;

        if (m_teleporting || m_isKinematic)
            return;

        #region CAR STATE CALCULATIONS

        m_rigVelocity = m_rigid.velocity;
        m_rigVelocityFilter = DVector.LowPassFilter(m_rigVelocity, ref m_velocityBuffer, ref m_velocityBufferIx);
        Debug.DrawRay(worldCenterOfMass + (centerOfMass ? centerOfMass.up : transform.up) * 1.5f, m_rigVelocityFilter);
        m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;


        if (m_isDriveEnable)
        {
            // The desired speed ramps only while driving; with the drive off, OffCarSetup leaves
            // it at zero.
            UpdateDesiredSpeed();
        }

        // Must run before CalculateWheelExtraData, because it refreshes each wheel's hit data and
        // the signed speed that the next call reads.
        UpdateCurrCarPositions(m_rigVelocityFilter);
        CalculateWheelExtraData();

        #endregion

        if (m_isDriveEnable)
        {
            //force move and steer targets and dynamic handling
            CalculateNextCarPositions();
            ApplyMoveForces2();
        }
        else
        {
            ApplyHandBrakeForces();
        }

        //update graphics
        UpdateWheelSteering();
        UpdateGraphicWheelTransform();

        // While driving, ApplyMoveForces2 has already applied gravity, so this extra gravity runs
        // only with the drive off.
        if (!m_isDriveEnable)
        {
            if (m_isInAir)
            {
                m_rigid.AddForce(Physics.gravity * m_airGravityScale, ForceMode.Acceleration);
            }
            else
            {
                m_rigid.AddForce(Physics.gravity * m_groundGravityScale, ForceMode.Acceleration);
            }
        }
    }

    private void OnCollisionEnter(Collision _colls)
    {
        if (m_collisionDetectionEnable && m_onCarCollision != null)
        {
            // Contacts on layers outside m_collisionableLayers are not forwarded.
            if (!_colls.collider.gameObject.layer.CheckMask(m_collisionableLayers.value))
            {
                return;
            }

            m_onCarCollision(_colls, m_rigid);
        }
    }

    private void OnCollisionStay(Collision _colls)
    {
        m_isInCollision = true;
    }

    private void OnCollisionExit(Collision _colls)
    {
        m_isInCollision = false;
    }

    #endregion

    #region MEHODS PHYSICS

    /// <summary>
    /// With the drive off, handbrake wheels get stiffness 1 + amount and brake torque amount ×
    /// (0.01 + v²). For example, amount 1 at 5 m/s gives 25.01. Other wheels release their brakes
    /// and keep their current stiffness. Every wheel gets a tiny motor torque.
    /// </summary>
    private void ApplyHandBrakeForces()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            float hbaAmount = Mathf.Clamp01(m_handbrakeAmount);
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(1 + hbaAmount, 1 + hbaAmount);
                wheels[i].m_wCollid.brakeTorque = (m_handbrakeAmount) * (0.01f + Mathf.Abs(speedMs * speedMs));
            }
            else
            {
                wheels[i].m_wCollid.brakeTorque = 0f;
            }

            wheels[i].m_wCollid.motorTorque = 0.0001f;

        }
    }

    /// <summary>
    /// The ramp from DriveUtil runs first. Then the stop check, the handbrake scale and the limits
    /// are applied in that order. For example, an input of 72 km/h targets 20 m/s. A handbrake of
    /// 0.5 then halves the ramped value, and the result is clamped to -5.56..33.33 m/s with the
    /// default limits.
    /// </summary>
    private void UpdateDesiredSpeed()
    {
        float targetSpeed = m_inputSpeedKmh / 3.6f;

        DriveUtil.UpdateDesiredSpeed(ref m_desiredSpeed, ref targetSpeed, ref m_accelTime, ref m_brakeTime, RefHighSpeed);

        // Squared distance: 0.05 means the car stops within about 0.22 m of the target in its move
        // plane.
        if (m_distanceToTargetInMovePlane.sqrMagnitude < StopDistance)
        {
            m_desiredSpeed = 0;
        }
        m_desiredSpeed = m_desiredSpeed * (1 - Mathf.Clamp01(m_handbrakeAmount));
        m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh / 3.6f, m_maxForwardSpeedKmh / 3.6f);
    }

    /// <summary>
    /// Derives the ground-relative state from the wheels: move plane, forward, signed speed and
    /// acceleration, air timer and stuck flag. Later steps read all of these.
    /// </summary>
    private void UpdateCurrCarPositions(Vector3 currCarVelocityF)
    {
        #region NORMAL, FORWARD AND GROUND/AIR STATE CALCULATION

        //move plane normal
        m_movePlaneNormal = Vector3.zero;
        m_oldGroundedCount = m_groundedCount;
        m_groundedCount = 0;

        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].isGrounded)
            {
                // m_wUp still holds the values from the previous SetHitData call, because this
                // step's refresh runs after the loop. The grounded test itself queries the
                // collider directly.
                m_movePlaneNormal += wheels[i].m_wUp;
                m_groundedCount += 1;
            }
        }

        //wheel grounded vertical collition normal
        if (m_groundedCount > 0)
        {
            m_movePlaneNormal = m_movePlaneNormal / (float)m_groundedCount;
        }
        else
        {
            m_movePlaneNormal = Vector3.up;
        }

        // The car's forward flattened onto the move plane; the signed-speed test below compares
        // against it.
        m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetHitData();
        }

        Vector3 animCarVelocityFInMovePlane = Vector3.ProjectOnPlane(currCarVelocityF, m_movePlaneNormal);
        float fbAngle = Vector3.Angle(m_moveCarForward, animCarVelocityFInMovePlane);
        float fbSign = 1;
        // Velocity more than 90 degrees from forward counts as reverse. For example, straight
        // backward at 3 m/s gives an angle of 180 and a speed of -3.
        if (fbAngle > 90)
            fbSign = -1;

        m_currCarSpeedFilter = fbSign * animCarVelocityFInMovePlane.magnitude;

        // In FixedUpdate, Time.deltaTime returns the fixed step, so this is a per-step speed
        // difference divided by the step length.
        float accel = (m_currCarSpeedFilter - m_oldCarSpeedFilter) / Time.deltaTime;
        m_oldCarSpeedFilter = m_currCarSpeedFilter;
        m_currCarAccelFilter = DMathf.LowPassFilter(accel, ref m_accelerationBuffer, ref m_accelerationBufferIx);

        if (m_groundedCount > 0)
        {
            m_lastMoveDirectionGrounded = moveDirection;
        }

        m_oldIsInAir = m_isInAir;

        // With four wheels, losing contact on two of them is enough to start the air timer. With a
        // timeForAirMode of 0.2 and 0.02 s steps, that takes 10 steps.
        if (m_groundedCount <= 2)
        {
            m_timeInAir += Time.deltaTime;

            if (m_timeInAir >= m_timeForAirMode)
            {
                m_isInAir = true;
            }
        }
        else
        {
            m_isInAir = false;
            m_timeInAir = 0; ;
        }

        if (!m_oldIsInAir && m_isInAir)
        {
            Debug.DrawRay(worldCenterOfMass, this.transform.up, colorGroundAirChange, 5);
        }

        // Stuck needs all four conditions in one step. Any step that misses one resets stuckTime
        // to zero.
        if (m_groundedCount >= 2 && Mathf.Abs(m_desiredSpeed) > StopSpeed && Mathf.Abs(speedMs) <= 0.4f && m_isInCollision)
        {
            m_isStuck = true;
            m_stuckTime += Time.deltaTime;
        }
        else
        {
            m_isStuck = false;
            m_stuckTime = 0;
        }


        #endregion
    }

    /// <summary>
    /// Builds the goal pose for this step. It moves |desiredSpeed| × dt toward the target inside
    /// the move plane, and it faces the travel direction, rotated by the drift yaw.
    /// </summary>
    private void CalculateNextCarPositions()
    {
        Vector3 distanceToTarget = targetPos - m_transRigid.position;
        // The absolute value means the step always points toward the target, even when the desired
        // speed is negative.
        float deltaMove = Mathf.Abs(m_desiredSpeed) * Time.deltaTime;

        m_distanceToTargetInMovePlane = Vector3.ProjectOnPlane(distanceToTarget, m_movePlaneNormal);
        Vector3 moveDir = m_distanceToTargetInMovePlane;
        // Normalized only beyond 1 m, so near the target the step shrinks in proportion. For
        // example, 0.5 m away at 10 m/s with dt 0.02 gives 0.2 × 0.5 = 0.1 m.
        if (moveDir.sqrMagnitude > 1)
            moveDir.Normalize();
        Vector3 moveVector = moveDir * deltaMove;
        Debug.DrawRay(m_transRigid.position, moveVector, colorMoveVector);

        m_driftAngle = Mathf.Lerp(-m_maxDriftAngle, m_maxDriftAngle, m_driftAmount / 2 + 0.5f);

        Quaternion driftRotQ = Quaternion.Euler(0, 0, 0);

        // The drift yaw applies only above StopSpeed, so a stopped car is never spun by drift
        // input.
        if (Mathf.Abs(m_desiredSpeed) > StopSpeed)
        {
            driftRotQ = Quaternion.Euler(0, m_driftAngle, 0);
        }

        Vector3 nextPos = m_transRigid.position + moveVector;

        Quaternion nextRot = m_transRigid.rotation;

        // At low speed, or with no direction to the target, the current rotation is kept and
        // LookRotation never gets a zero vector.
        if (Mathf.Abs(m_desiredSpeed) > StopSpeed && moveDir.sqrMagnitude > 0)
        {
            nextRot = driftRotQ * Quaternion.LookRotation(moveDir, m_movePlaneNormal);
        }

        m_nextCarTransform = new DVirtualTransform(nextPos, nextRot);
    }

    [SerializeField]
    private float d_MotorTorque;
    [SerializeField]
    private float d_BrakeTorque;


    /// <summary>
    /// Turns the goal pose into impulses. It applies gravity with a contact-dependent scale, a
    /// linear velocity change toward the next position, torque toward the goal rotation, and wheel
    /// friction and brakes for the current speed. When stuck, the linear push drops to a quarter.
    /// </summary>
    private void ApplyMoveForces2()
    {
        float stuckK = 1;
        if (m_isStuck)
        {
            stuckK = 0.25f;
        }

        #region GRAVITY APPLICATION
        float gravMod = 0;
        bool applyVelocity = false;

        // With no wheels grounded, the air scale applies. With four or more grounded, the ground
        // scale applies. With one to three, a reduced scale of 0.5 holds until the internal timer
        // reaches timeForAirMode, and then the air scale applies.
        if (m_groundedCount <= 0)
        {
            gravMod = m_airGravityScale;
            m_internalTimeInAir = 0;
        }
        else if (m_groundedCount >= 4)
        {
            gravMod = m_groundGravityScale;
            m_internalTimeInAir = 0;
        }
        else
        {
            //going to flip
            gravMod = 0.5f;
            m_internalTimeInAir += Time.deltaTime;

            if (m_internalTimeInAir >= m_timeForAirMode)
            {
                gravMod = m_airGravityScale;
            }
        }

        // Gravity × scale × dt as a velocity change equals an acceleration. For example, -9.81 ×
        // 1.5 × 0.02 gives -0.294 m/s per step.
        Vector3 extraGravityForce = Physics.gravity * gravMod * Time.deltaTime;

        m_rigid.AddForce(extraGravityForce, ForceMode.VelocityChange);
        #endregion

        #region MOVE APPLICATION

        // m_transRigid was synced from the Rigidbody this step, so this is the goal displacement
        // divided by dt, which is about the desired speed along the target direction.
        Vector3 targetVelocity = (m_nextCarTransform.position - m_rigid.position) / Time.deltaTime;
        Vector3 nextMoveVelocity = DPhysics.CalculateVelocityChange(m_rigid.velocity, targetVelocity, m_maxWheelVelChange);

        // Grounded cars get the full move impulse, scaled down when stuck.
        if (m_groundedCount > 0)
        {
            m_rigid.AddForce(nextMoveVelocity * stuckK, ForceMode.VelocityChange);
        }
        else
        {
            // On the first step with no wheel grounded, the launch velocity is recorded from the
            // last grounded direction and the signed speed, and the move impulse is applied.
            if (m_oldGroundedCount > 0)
            {
                m_lastVelocityInpulse = m_lastMoveDirectionGrounded * speedMs;

                Debug.DrawRay(m_transRigid.position, m_lastVelocityInpulse, Color.yellow, 10);

                Vector3 jumpVelocity = DPhysics.CalculateVelocityChange(m_rigid.velocity, m_lastVelocityInpulse, m_maxWheelVelChange);
                m_rigid.AddForce(nextMoveVelocity, ForceMode.VelocityChange);
            }

            // Air control continues only when the recorded launch speed is above about 2.78 m/s,
            // compared as squared lengths.
            if (m_lastVelocityInpulse.sqrMagnitude > MinSpeedForAirControl * MinSpeedForAirControl)
            {
                if (m_internalTimeInAir >= m_timeForAirMode / 2f)
                {
                    // Vector3.Scale with (1, 0, 1) keeps only the world X and Z parts of the
                    // impulse.
                    m_rigid.AddForce(Vector3.Scale(nextMoveVelocity, new Vector3(1, 0, 1)), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigid.AddForce(nextMoveVelocity * stuckK, ForceMode.VelocityChange);
                }

            }
        }

        #endregion

        #region STEER APPLICATION

        if (m_groundedCount > 0)
        {
            // RotateTowards limits the turn to steerSpeed × dt degrees toward the goal rotation,
            // and the inverse gives that turn in body space.
            Quaternion smoothRotation = Quaternion.RotateTowards(m_transRigid.rotation, m_nextCarTransform.rotation, m_steerSpeed * Time.deltaTime);
            Quaternion nextRotation = Quaternion.Inverse(m_transRigid.rotation) * smoothRotation;

            // Both quaternions describe a zero rotation, so the torque step is skipped when no
            // turn is needed.
            if (nextRotation != Quaternion.identity && nextRotation != new Quaternion(0, 0, 0, -1))
            {
                var angleSmooth = 0f;
                var axisVectorSmooth = Vector3.zero;
                nextRotation.ToAngleAxis(out angleSmooth, out axisVectorSmooth);

                d_currToNextRotAngle = angleSmooth;

                // ToAngleAxis can return angles up to 360. An angle of 270 about an axis becomes
                // 90 about the negated axis, so the shorter way is taken.
                if (angleSmooth > 180)
                {
                    axisVectorSmooth = -axisVectorSmooth;
                    angleSmooth = 360 - angleSmooth;
                }

                Vector3 angleVector = axisVectorSmooth * angleSmooth * Mathf.Deg2Rad;

                Debug.DrawRay(m_transRigid.position, axisVectorSmooth * angleSmooth, Color.cyan, 10);

                Vector3 targetAxisVectorSpeed = angleVector / Time.deltaTime;

                // The current world angular velocity is converted into body space so that it
                // matches the body-space target.
                Vector3 _currBodyAngularVelocity = Quaternion.Inverse(m_rigid.rotation) * m_rigid.angularVelocity;

                Vector3 nextBodyAngularVelocity = DPhysics.CalculateVelocityChange(_currBodyAngularVelocity, targetAxisVectorSpeed, m_maxAngularSpeed);

                // Only half of the computed velocity change is applied per step.
                m_rigid.AddRelativeTorque(nextBodyAngularVelocity * 0.5f, ForceMode.VelocityChange);
            }
        }
        else
        {
            // Airborne: only yaw around world up is corrected. The yaw error in degrees is clamped
            // to ±maxSteerAngle and spread over one step. For example, 50 degrees clamped to 30
            // becomes 0.524 rad / 0.02 = 26.2 rad/s.
            float fixedAngle = DVector.SignedAngleOverSurface(m_transRigid.forward, m_nextCarTransform.forward, Vector3.up);
            float velocityAngularStep = Mathf.Clamp(fixedAngle, -maxSteerAngle, maxSteerAngle) * Mathf.Deg2Rad / Time.deltaTime;
            Vector3 nextGlobalAngularVelocity = new Vector3(0, velocityAngularStep, 0);
            Vector3 nextBodyAngularVelocity = DPhysics.CalculateVelocityChange(m_rigid.angularVelocity, nextGlobalAngularVelocity, m_maxAngularSpeed);

            m_rigid.AddTorque(Vector3.Scale(nextBodyAngularVelocity, new Vector3(0, 1, 0)), ForceMode.VelocityChange);

            // Once the internal air time reaches timeForAirMode, body rotation is damped toward
            // zero with half of the computed change.
            if (m_internalTimeInAir >= m_timeForAirMode)
            {
                Vector3 flyAngularVelocityTarget = new Vector3(0, 0, 0);
                Vector3 localBodyAngularVelocity = Quaternion.Inverse(m_rigid.rotation) * m_rigid.angularVelocity;
                Vector3 nextFixBodyAngularVelocity = DPhysics.CalculateVelocityChange(localBodyAngularVelocity, flyAngularVelocityTarget, m_maxAngularSpeed);

                m_rigid.AddRelativeTorque(Vector3.Scale(nextFixBodyAngularVelocity, new Vector3(0.5f, 0.5f, 0.5f)), ForceMode.VelocityChange);
            }
        }
        #endregion

        #region WHEEL MOVE TYPE APPLICATION
        for (int i = 0; i < wheels.Length; i++)
        {
            float speedMsAbs = Mathf.Abs(m_desiredSpeed);
            float wheelMicroBrake = 0;

            // When moving, motor torque is touched only for a grounded wheel on a nearly still
            // body, as a small kick clamped to ±1. Below StopSpeed the motor is cut and a brake of
            // 0.01 + v² holds the wheel.
            if (speedMsAbs > StopSpeed)
            {
                if (wheels[i].isGrounded)
                {
                    if (m_rigid.velocity.sqrMagnitude <= (StopSpeed * StopSpeed))
                    {
                        wheels[i].m_wCollid.motorTorque = Mathf.Clamp(m_desiredSpeed * 4, -1, 1);
                        Debug.DrawRay(transform.position + transform.up, transform.forward * m_desiredSpeed, colorSomeWheelGrounded, 10);
                    }
                }
            }
            else
            {
                wheelMicroBrake = 0.01f + Mathf.Abs(speedMs * speedMs);
                wheels[i].m_wCollid.motorTorque = 0;
            }

            // Friction stiffness is 1 at rest and falls linearly to 0 at a desired speed of 0.3
            // m/s. For example, 0.15 gives 0.5. Above that, the wheels have no friction and the
            // impulses alone move the car.
            float speedStiffK = Mathf.Clamp01(1 - Mathf.Abs(m_desiredSpeed) / 0.3f);

            if (speedStiffK > 0)
            {
                Debug.DrawRay(transform.position + transform.up, transform.up * speedStiffK * 2, Color.black, 10);
            }

            float handbrakeK = m_handbrakeAmount * 0.5f;
            float handbrakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));

            // Handbrake wheels add half the handbrake amount to their stiffness, and amount ×
            // (0.01 + v²) to their brake torque.
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(speedStiffK + handbrakeK, speedStiffK + handbrakeK);
                wheels[i].m_wCollid.brakeTorque = wheelMicroBrake + handbrakeTorque;
            }
            else
            {
                wheels[i].SetStiffness(speedStiffK, speedStiffK);
                wheels[i].m_wCollid.brakeTorque = wheelMicroBrake;
            }

            // Debug copies; after the loop they show the last wheel's values.
            d_MotorTorque = wheels[i].m_wCollid.motorTorque;
            d_BrakeTorque = wheels[i].m_wCollid.brakeTorque;
        }
        #endregion
    }

    /// <summary>
    /// Fills each wheel's contact-point velocity, forward and side components, slip and angular
    /// speed. It uses hit data refreshed by UpdateCurrCarPositions earlier in the same step.
    /// </summary>
    private void CalculateWheelExtraData()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);

            // The point velocity is flattened onto the contact plane, then split into forward (y)
            // and sideways (x) components.
            Vector3 velocityPointWorld = Vector3.ProjectOnPlane(wheels[i].m_currRigVelocity, wheels[i].m_wUp);

            wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(velocityPointWorld, wheels[i].m_wForward);
            wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(velocityPointWorld, wheels[i].m_wRight);

            Vector2 onlyDesiredSpeed = new Vector2(0, m_desiredSpeed);

            // Slip is the distance between the measured local velocity and pure forward motion at
            // the desired speed.
            wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, onlyDesiredSpeed);

            if (m_isDriveEnable)
            {
                // The measured ground speed is used when the wheel is grounded and the desired and
                // actual speeds share a sign. Otherwise the wheel shows the commanded speed with
                // zero slip, so it spins while in the air or while reversing direction. For
                // example, 7 m/s with a 0.35 m radius gives 20 rad/s.
                if (wheels[i].isGrounded && DMathf.SameSign(m_desiredSpeed, speedMs) && m_desiredSpeed != 0)
                {
                    //calculate angular speed
                    wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
                }
                else
                {
                    //calculate angular speed
                    wheels[i].m_currAngularSpeed = m_desiredSpeed / wheels[i].m_wCollid.radius;
                    wheels[i].m_slip = 0;
                }
            }
            else
            {
                //calculate angular speed
                wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
                // With the drive off, slip holds the signed sideways velocity instead of a
                // distance.
                wheels[i].m_slip = wheels[i].m_currLocalRigVelocity.x;
            }
        }
    }
    #endregion

    #region METHODS GRAPHIC

    /// <summary>
    /// Derives the steer angle from how far the velocity points away from the car's forward, then
    /// writes it to the steering colliders.
    /// </summary>
    private void UpdateWheelSteering()
    {
        //drift
        m_driftCurrAngle = DVector.SignedAngleOverSurface(transform.forward, m_rigVelocityFilter, transform.up);
        if (Mathf.Abs(speedMs) <= StopSpeed)
        {
            m_driftCurrAngle = 0;
        }

        float driftAnlgeAbs = Mathf.Abs(m_driftCurrAngle);
        float steerTargetAngle = 0;
        float sign = 1;
        // The direction of the world yaw rate sets the side. A car yawing with positive Y steers
        // positive.
        if (m_rigid.angularVelocity.y >= 0)
        {
            sign = -1;
        }

        // Up to 90 degrees, the car counts as moving forward and steers by the drift angle. Beyond
        // that it moves backward and steers by the supplement with the opposite sign. For example,
        // 150 degrees with positive yaw gives -30.
        if (driftAnlgeAbs <= 90)
        {
            steerTargetAngle = -sign * driftAnlgeAbs;
        }
        else
        {
            steerTargetAngle = sign * (180 - driftAnlgeAbs);
        }

        steerTargetAngle = Mathf.Clamp(steerTargetAngle, -m_maxSteerAngle, m_maxSteerAngle);

        if (m_steerAngleSmoothTime > 0)
        {
            m_steerAngle = Mathf.SmoothDamp(m_steerAngle, steerTargetAngle, ref m_steerAngleSmoothVel, m_steerAngleSmoothTime);
        }
        else
        {
            m_steerAngle = steerTargetAngle;
        }

        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].isSteer)
            {
                float inverseSteerK = 1;
                if (wheels[i].isInverseSteer)
                {
                    inverseSteerK = -1;
                }

                // Collider steer angles follow only while driving; otherwise they stay at zero.
                if (m_isDriveEnable)
                {
                    wheels[i].m_wCollid.steerAngle = inverseSteerK * m_steerAngle;
                }
                else
                {
                    wheels[i].m_wCollid.steerAngle = 0;
                }

            }
            else
            {
                wheels[i].m_wCollid.steerAngle = 0;
            }
        }
    }

    /// <summary>
    /// Places each graphic wheel at its collider's world pose. It keeps the collider transform's
    /// own rotation, then adds a spin around X and the steer angle around Y.
    /// </summary>
    private void UpdateGraphicWheelTransform()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].m_graphicTransform != null)
            {
                Transform graphicWheel = wheels[i].m_graphicTransform;

                Quaternion wheelRot = Quaternion.identity;
                Vector3 wheelPos = Vector3.zero;

                wheels[i].m_wCollid.GetWorldPose(out wheelPos, out wheelRot);

                graphicWheel.position = wheelPos;

                if (wheels[i].isSteer)
                {
                    float inverseSteerK = 1;
                    if (wheels[i].isInverseSteer)
                    {
                        inverseSteerK = -1;
                    }

                    wheels[i].m_steerAngle = inverseSteerK * m_steerAngle;
                }
                else
                {
                    wheels[i].m_steerAngle = 0;
                }

                // The curve is evaluated on the magnitude only, and the sign is applied back
                // afterwards.
                float spinSign = Mathf.Sign(wheels[i].m_currAngularSpeed);
                float spinSpeed = Mathf.Abs(wheels[i].m_currAngularSpeed);

                float graphicSpinSpeed = spinSign * m_GraphicSpinVsRealSpin.Evaluate(spinSpeed);

                // The spin accumulates in radians and wraps with the C# remainder, which keeps the
                // sign of the dividend, so the angle stays within (-2π, 2π).
                wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + graphicSpinSpeed * Time.deltaTime) % (Mathf.PI * 2);

                graphicWheel.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler((Mathf.Rad2Deg) * wheels[i].m_currSpinAngle, wheels[i].m_steerAngle, 0);
            }
        }
    }

    #endregion

    #region EXTERNAL METHODS

    /// <summary>
    /// No bounds check: the index must lie in 0..wheelCount-1.
    /// </summary>
    public Wheel_smodel GetWheel(int wheelIndex)
    {
        return wheels[wheelIndex];
    }

    public void SetDriveEnable(bool enable)
    {
        bool different = m_isDriveEnable != enable;

        // Enabling always reinitializes with zero desired speed, even when the drive is already
        // on. Disabling zeroes the input and the torques.
        if (enable)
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

    /// <summary>
    /// Stores the desired speed, shuts the drive forces off and clears the velocities before
    /// freezing the body. m_isDriveEnable is left unchanged, so driving resumes after
    /// SetAsNonKinematic.
    /// </summary>
    public void SetAsKinematic()
    {
        m_isKinematic = true;

        Debug.DrawRay(transform.position, Vector3.up * 5, colorKinematicChange, 10);

        m_desiredSpeedBeforeKinematic = m_desiredSpeed;
        OffCarSetup();
        // Velocities are written only while the body is still dynamic.
        if (!m_rigid.isKinematic)
        {
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;
        }
        m_rigid.isKinematic = true;
        InitializeCarPhysics(0);
    }

    /// <summary>
    /// Resumes at the desired speed stored on entering kinematic mode, or from rest when
    /// resetVelocity is true.
    /// </summary>
    public void SetAsNonKinematic(bool resetVelocity)
    {
        float initialSpeed = m_desiredSpeedBeforeKinematic;
        if(resetVelocity)
        {
            initialSpeed = 0;
        }
        SetAsNonKinematic(initialSpeed);
    }

    /// <summary>
    /// startSpeed is in m/s and is applied along the car's forward. The reinitialization also moves
    /// the target to the current position.
    /// </summary>
    public void SetAsNonKinematic(float startSpeed)
    {
        Debug.DrawRay(transform.position, Vector3.up * 5, colorNonKinematicChange, 10);

        m_rigid.isKinematic = false;
        m_rigid.velocity = transform.forward * startSpeed;
        m_rigid.angularVelocity = Vector3.zero;
        InitializeCarPhysics(startSpeed);
        m_isKinematic = false;
    }

    public void Teleport(Vector3 position, Quaternion rotation, bool resetVelocity)
    {
        // A second call while one is running is ignored with a log message.
        if (m_teleporting)
        {
            Debug.Log("Teleport fails. The car is teleporting right now.");
            return;
        }

        // The handle can point to a finished run; stopping it first keeps only the new coroutine
        // alive.
        if (m_execTeleportCoroutine != null)
            StopCoroutine(m_execTeleportCoroutine);

        m_execTeleportCoroutine = TeleportCoroutine(position, rotation, resetVelocity);
        StartCoroutine(m_execTeleportCoroutine);
    }

    /// <summary>
    /// Teleport runs across frames: Update and FixedUpdate skip all work while m_teleporting is
    /// true, so no drive forces fight the move. With resetPhysics the body goes kinematic and the
    /// Transform is written directly; without it the rigidbody position and rotation are set and
    /// velocity is kept.
    /// </summary>
    private IEnumerator TeleportCoroutine(Vector3 position, Quaternion rotation, Boolean resetPhysics)
    {
        Debug.DrawRay(transform.position, Vector3.up * 3, Color.black, 10);
        m_teleporting = true;
        if (resetPhysics)
        {
            if (!m_rigid.isKinematic)
            {
                m_rigid.velocity = Vector3.zero;
                m_rigid.angularVelocity = Vector3.zero;
            }
            m_rigid.isKinematic = true;
            transform.position = position;
            transform.rotation = rotation;
        }
        else
        {
            m_rigid.position = position;
            m_rigid.rotation = rotation;
        }

        //force physics engine to update position
        bool isInPosition = false;
        int frameCount = 0;
        // Waits one frame per pass, for up to 6 frames, until the Transform is within 0.1 m of the
        // requested position.
        while (!isInPosition && frameCount < 6)
        {
            frameCount++;
            isInPosition = Vector3.Distance(position, transform.position) < 0.1f;
            yield return null;
        }

        //setup physics
        if (resetPhysics)
        {
            InitializeCarPhysics(0);
            m_rigid.isKinematic = false;
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;
        }
        else
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].InitWheel();
            }
        }

        m_teleporting = false;
        Debug.DrawRay(transform.position, Vector3.up * 3, Color.blue, 10);
    }

    #endregion

    #region INTERFACES METHODS

    public Type GetAttachedType()
    {
        return GetType();
    }

    public MonoBehaviour GetAttachedMonoBehaviour()
    {
        return this;
    }

    #endregion

    #region CLASSES

    /// <summary>
    /// Serializable per-wheel setup plus per-step data that the car writes and exposes through the
    /// Wheel_smodel overrides.
    /// </summary>
    [System.Serializable]
    public class WheelCartoon4_smodel : Wheel_smodel
    {
        public Transform m_graphicTransform;
        public WheelCollider m_wCollid;
        public bool m_handbrake = true;
        public SteeringMode m_steerMode;
        public bool m_isFront = false;

        [HideInInspector]
        public Vector3 m_currRigVelocity;
        [HideInInspector]
        public Vector2 m_currLocalRigVelocity;
        [HideInInspector]
        public Vector3 m_wUp;
        [HideInInspector]
        public Vector3 m_wForward;
        [HideInInspector]
        public Vector3 m_wRight;
        [HideInInspector]
        public Vector3 m_basePoint;
        [HideInInspector]
        public float m_steerAngle = 0;
        [HideInInspector]
        public float m_currAngularSpeed = 0;
        [HideInInspector]
        public float m_currSpinAngle = 0;
        [HideInInspector]
        public float m_slip = 0;
        [HideInInspector]
        public LayerMask m_groundLayers = ~0;

        #region PROPERTIES
        public override Transform graphicTransform { get { return m_graphicTransform; } }

        public override WheelCollider wCollid { get { return m_wCollid; } }

        public override SteeringMode steerMode { get { return m_steerMode; } }

        public override bool isSteer { get { return m_steerMode != SteeringMode.None; } }

        public override bool isInverseSteer { get { return m_steerMode == SteeringMode.InverseSteer; } }

        public override bool isDriftSteer { get { return m_steerMode == SteeringMode.DriftSteer; } }

        public override bool isFront { get { return m_isFront; } }

        public override bool isHandbrake { get { return m_handbrake; } }


        public override Vector3 currRigVelocity { get { return m_currRigVelocity; } }

        public override Vector2 currLocalRigVelocity { get { return m_currLocalRigVelocity; } }

        public override Vector3 wUp { get { return m_wUp; } }

        public override Vector3 wForward { get { return m_wForward; } }

        public override Vector3 wRight { get { return m_wRight; } }

        public override Vector3 basePoint { get { return m_basePoint; } }

        public override float steerAngle { get { return m_steerAngle; } }

        public override float currAngularSpeed { get { return m_currAngularSpeed; } }

        public override float slip { get { return m_slip; } }

        /// <summary>
        /// Needs both a collider contact and a hit collider whose layer is in m_groundLayers.
        /// </summary>
        public override bool isGrounded
        {
            get
            {
                bool grounded = false;
                WheelHit whInfo;
                if (m_wCollid.isGrounded && m_wCollid.GetGroundHit(out whInfo))
                {
                    grounded = whInfo.collider.gameObject.layer.CheckMask(m_groundLayers.value);
                }

                return grounded;
            }
        }
        #endregion

        /// <summary>
        /// Refreshes the contact frame, clears spin and slip, and starts the wheel with stiffness 2
        /// and an almost-zero motor torque.
        /// </summary>
        public void InitWheel()
        {
            SetHitData();
            Vector3 gravityCenter = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);
            m_currAngularSpeed = 0;
            m_slip = 0;
            SetStiffness(2, 2);
            m_wCollid.motorTorque = 0.00001f;
        }

        /// <summary>
        /// Uses the hit frame when the wheel touches something. Otherwise it uses the collider's
        /// axes and a base point below the wheel center: radius + suspensionDistance × (1 -
        /// targetPosition) - forceAppPointDistance. For example, 0.4 + 0.3 × 0.5 - 0 gives 0.55.
        /// </summary>
        public void SetHitData()
        {
            WheelHit hit;
            if (m_wCollid.GetGroundHit(out hit))
            {
                m_wForward = hit.forwardDir;
                m_wRight = hit.sidewaysDir;
                m_wUp = hit.normal;
                m_basePoint = hit.point;
            }
            else
            {
                m_wForward = m_wCollid.transform.forward;
                m_wRight = m_wCollid.transform.right;
                m_wUp = m_wCollid.transform.up;
                Vector3 floorPoint = m_wCollid.center - Vector3.up * (m_wCollid.radius + m_wCollid.suspensionDistance * (1 - m_wCollid.suspensionSpring.targetPosition) - m_wCollid.forceAppPointDistance);
                m_basePoint = m_wCollid.transform.TransformPoint(floorPoint);

            }
        }

        /// <summary>
        /// A positive stiffness builds a curve with that stiffness; zero or less assigns a default
        /// curve with stiffness 0, which removes friction on that axis.
        /// </summary>
        public void SetStiffness(float forwardStiffness, float sidewayStiffness)
        {
            WheelFrictionCurve emptyCurve;
            emptyCurve = new WheelFrictionCurve();
            emptyCurve.stiffness = 0;

            if (forwardStiffness > 0)
            {
                m_wCollid.forwardFriction = DPhysics.WheelFrictionCurve(0.4f, 1, 0.8f, 0.5f, forwardStiffness);
            }
            else
            {
                m_wCollid.forwardFriction = emptyCurve;
            }

            if (sidewayStiffness > 0)
            {
                m_wCollid.sidewaysFriction = DPhysics.WheelFrictionCurve(0.2f, 1, 0.5f, 0.75f, sidewayStiffness);
            }
            else
            {
                m_wCollid.sidewaysFriction = emptyCurve;
            }
        }
    }

    #endregion


}
