/*
 * Drives a Rigidbody car toward a target pose at a desired speed by applying a velocity change at
 * each wheel, rather than relying on wheel motor torque. Each FixedUpdate reads the body pose and
 * filtered velocity, turns the inputs into a desired speed, measures ground contact, air and stuck
 * states, builds the car pose one step toward m_desiredTransform, and pushes each wheel toward its
 * place in that pose. The wheel colliders supply contact data, friction and brake torque. The
 * graphic wheels are posed from the colliders plus a remapped spin. Update reads input and a
 * smoothed curve angle, while SetDriveEnable, SetAsKinematic and SetAsNonKinematic switch modes
 * and reset all state through InitializeCarPhysics.
 */
using UnityEngine;
using System;
using LorbeNix;

/// <summary>
/// Car forces and movement over a world.
/// Use this script calls in order to simulate vehicle movement and driving.
/// Also support vehicle state control like drive enable/disable and kinematic on/off.
/// It is optimized for go forward, and drive on ground behaviours.
/// 
/// The script works using a logic estimation for the "desired" speed and the desired transform as target.
/// 
/// LorbeNix library used.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon4Lanes_ctrl : MonoBehaviour, ICarPhysics, ICarStats, ICarInputLanes
{
    /// <summary>
    /// Read in OnEnable: true calls SetDriveEnable(true) on every enable, and false calls
    /// SetDriveEnable(false).
    /// </summary>
    [Tooltip("If is true, the car will be started at OnEnable function ")]
    [SerializeField] private bool m_startCarOnEnableFunction = true;
    /// <summary>
    /// Only SetDriveEnable writes this; while false, FixedUpdate skips desired speed, next pose and
    /// move forces, and runs ApplyHandBrakeForces instead.
    /// </summary>
    [Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
    [SerializeField] [ReadOnly] private bool m_isDriveEnable = false; 
    [SerializeField] [ReadOnly] private bool m_specialMove = false;
    /// <summary>
    /// Written by SetAsKinematic and SetAsNonKinematic; while true, FixedUpdate returns right after
    /// recording the pose and Update only poses the graphic wheels.
    /// </summary>
    [Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
    [SerializeField] [ReadOnly] private bool m_isKinematic = false;

    [Header("Move Inputs")]
    [Tooltip("Accelerate the car. [Test input: Axis Vertical]")]
    [Range(-1f,1f)] [SerializeField] private float m_accelAmount = 0f;
    [Tooltip("Brake the car. [Test input: Space]")]
    [Range(0f, 1f)] [SerializeField] private float m_brakeAmount = 0f;
    [Tooltip("Keep car stoped when drive is disable. [Test input: C]")]
    [Range(0f,1f)] [SerializeField] private float m_handbrakeAmount = 0f;

    [Header("Steer Setup")]
    [Range(0f,50f)] [SerializeField] private float m_maxSteerAngle = 30f;
    /// <summary>
    /// Caps how many degrees the target heading turns per second in CalculateNextCarPositions; at
    /// 30 and a 0.02 s step that is 0.6 degrees per step.
    /// </summary>
    [Range(0f,1440f)] [SerializeField] private float m_maxSteerAngleSpeed = 30f; //graus /segundo
    [Range(0f, 1f)] [SerializeField] private float m_SteerHelpWhenStocked = 1f;
    
    [Header("Move Setup")]
    //protected ground layers
    [SerializeField] private LayerMask m_groundLayers = ~0;
    [Tooltip("Minimum time in seconds for rice 100km/h")]
    [SerializeField] private float m_accelTime = 2f; //time in seconds to get 100km/h for this car. Depends the coefficient friction
    [Tooltip("Minimum time in seconds for stop the car from 100km/h when braking")]
    [SerializeField] private float m_brakeTime = 2f;
    [Tooltip("Minimum time in seconds for stop the car from 100km/h when no braking or accelerating")]
    [SerializeField] private float m_freewheelBrakeTime = 20f;
    /// <summary>
    /// Forward cap in km/h; UpdateDesiredSpeed converts it with 1/3.6, so 120 km/h allows 33.3 m/s.
    /// </summary>
    [SerializeField] private float m_maxForwardSpeedKmh = 120f;
    /// <summary>
    /// Reverse cap in km/h; 20 km/h becomes a lower limit of -5.56 m/s on the desired speed.
    /// </summary>
    [SerializeField] private float m_maxRearSpeedKmh = 20f;
    /// <summary>
    /// Passed to DPhysics.CalculateVelocityChange for every wheel, together with its gap and its
    /// current per-step displacement.
    /// </summary>
    [Range(0, 200)] [SerializeField] private float m_maxWheelVelChange = 20f;
    
    [Header("Air vs Ground")]
    [SerializeField] private float m_groundGravityScale = 1.5f;
    [Range(0, 1)] [SerializeField] private float m_groundHandleAmount = 1f;
    [Space(10)]
    [SerializeField] private float m_airGravityScale = 4f;
    /// <summary>
    /// Fraction of its velocity change that a wheel applies while it is not grounded.
    /// </summary>
    [Range(0, 1)] [SerializeField] private float m_airHandleAmount = 0.2f;
    /// <summary>
    /// Seconds with two or fewer grounded wheels before m_isInAir turns true; at a 0.02 s step the
    /// default 0.2 s is ten steps.
    /// </summary>
    [SerializeField] private float m_timeForAirMode = 0.2f;

    /// <summary>
    /// The curve is evaluated with absolute wheel angular speed in rad/s; with these keys 20 rad/s
    /// displays as 15 and 80 as 40, and the real sign is kept.
    /// </summary>
    [Header("Graphic Setup")]
    [Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
    [SerializeField] private AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(new Keyframe[] {
            new Keyframe(0,0,1.080649f,1.080649f),
            new Keyframe(20,15,0.6294742f,0.6294742f),
            new Keyframe(55.2683f,34.6055f,0.3979239f,0.3979239f),
            new Keyframe(80,40,0,0)});
    /// <summary>
    /// SmoothDamp time for m_steerAngle; zero or less sets the angle straight to its target.
    /// </summary>
    [Range(0, 1)] [SerializeField] private float m_steerAngleSmoothTime = 0.2f;
    
    //Car components
    [SerializeField] private WheelCartoon4_smodel[] wheels = new WheelCartoon4_smodel[4];
    /// <summary>
    /// Four wheel slots by default; SetCenterOfMass divides by 4 and every loop walks the whole
    /// array, so each slot needs its WheelCollider assigned.
    /// </summary>
    [Header("Components Setup")]
    public Transform centerOfMass;

    private Rigidbody m_rigid;
    private Transform transform;
    /// <summary>
    /// Pose copied from the Rigidbody at the start of every FixedUpdate; the move math reads this
    /// instead of the Transform.
    /// </summary>
    private DVirtualTransform m_transRigid = new DVirtualTransform();

    /// <summary>
    /// Target signed speed in m/s, negative for reverse; it is zeroed near the target and scaled
    /// down by the handbrake.
    /// </summary>
    private float m_desiredSpeed = 0f;

    /// <summary>
    /// Target pose set from outside through desiredTransform; only its position is read, as the
    /// point the car drives toward.
    /// </summary>
    private DVirtualTransform m_desiredTransform = new DVirtualTransform();
    /// <summary>
    /// Pose one fixed step ahead, rebuilt by CalculateNextCarPositions and used to place each
    /// wheel's next position.
    /// </summary>
    private DVirtualTransform m_nextCarTransform = new DVirtualTransform();

    /// <summary>
    /// Smoothed steer angle in degrees, written by UpdateWheelSteering and shared with the wheel
    /// colliders and graphics.
    /// </summary>
    private float m_steerAngle = 0f;
    /// <summary>
    /// Yaw offset in degrees added to the target heading; the property clamps it to ±90 and
    /// InitializeCarPhysics resets it to 0.
    /// </summary>
    [SerializeField] private float m_driftAngle = 0f;

    /// <summary>
    /// Rigidbody.useGravity as it was before OnEnable turned it off; OnDisable restores it.
    /// </summary>
    private bool m_iniUseGravity;
    
    //Hit attributes
    private int m_groundedCount;
    
    //Extra Physic Attributes
    private float m_driftCurrAngle; 
    //----------------------------UTILS FOR THE VEHICLE------------------------------------
    private Vector3 m_rigVelocity;
    /// <summary>
    /// Result of DVector.LowPassFilter over the five-entry m_velocityBuffer; the speed, direction
    /// and drift values are all read from this instead of the raw velocity.
    /// </summary>
    private Vector3 m_rigVelocityFilter;
    private float m_rigSpeedFilterKmh;
    /// <summary>
    /// Signed in-plane speed in m/s from UpdateCurrCarPositions: negative when velocity points more
    /// than 90 degrees away from the car forward.
    /// </summary>
    private float m_currCarSpeedFilter;
    private float m_oldCarSpeedFilter;
    /// <summary>
    /// Per-step change of m_currCarSpeedFilter over Time.deltaTime, passed through
    /// DMathf.LowPassFilter with the ten-entry buffer.
    /// </summary>
    private float m_currCarAccelFilter;
    /// <summary>
    /// Saved by SetAsKinematic so that SetAsNonKinematic(false) can restart at the same speed,
    /// because InitializeCarPhysics zeroes m_desiredSpeed in between.
    /// </summary>
    private float m_desiredSpeedBeforeKinematic;
    private Vector3 m_oldMoveDirection;
    /// <summary>
    /// Per-frame signed turn of the move direction in degrees, written in Update.
    /// </summary>
    private float m_moveCurveAngleFilter;
    private int m_accelerationBufferIx, m_curveAngleBufferIx, m_velocityBufferIx;
    private float m_steerAngleSmoothVel = 0f;
    /// <summary>
    /// 100 km/h in m/s, the reference speed handed to DriveUtil for the accel and brake times.
    /// </summary>
    private const float RefHighSpeed = 27.777779f; //100km/h
    /// <summary>
    /// Speed in m/s below which the car counts as halted; also the first argument of the sideways
    /// friction curve in SetStiffness.
    /// </summary>
    private const float StopSpeed = 0.2f;
    /// <summary>
    /// Compared with a squared distance, so the car stops pushing within sqrt(0.05), about 0.22 m,
    /// of the target.
    /// </summary>
    private const float StopDistance = 0.05f;
    private const float sideMinFricion = 0f;
    /// <summary>
    /// Mean of the grounded wheels' contact normals, or Vector3.up when fewer than two wheels are
    /// grounded.
    /// </summary>
    private Vector3 m_movePlaneNormal = Vector3.up;
    /// <summary>
    /// Car forward projected onto the move plane; UpdateCurrCarPositions compares the velocity
    /// against it to sign the speed.
    /// </summary>
    private Vector3 m_moveCarForward = Vector3.forward;
    /// <summary>
    /// Target offset projected onto the move plane; written in CalculateNextCarPositions and read
    /// by the next step's UpdateDesiredSpeed.
    /// </summary>
    private Vector3 m_distanceToTargetInMovePlane = Vector3.zero;
    private bool m_isInitialized = false; //flag
    private float[] m_accelerationBuffer = new float[10];
    private float[] m_curveAngleBuffer = new float[10];
    private Vector3[] m_velocityBuffer= new Vector3[5];   // buffer of frame velocities in order to calculate delayed delta velocitys and get smoothed results in the movement
    /// <summary>
    /// While true, Update and FixedUpdate return early and Spawn refuses.
    /// </summary>
    private bool m_teleporting = false; //flag
    private float m_timeInAir = 0f;
    private bool m_isInAir, m_oldIsInAir; //flags
    /// <summary>
    /// Accumulates while the stuck conditions in UpdateCurrCarPositions hold; reset to zero as soon
    /// as any of them fails.
    /// </summary>
    private float m_stuckTime;
    private bool m_isStuck, m_isInCollision; //flags

    /// <summary>
    /// Debug ray colors: red for next wheel positions, blue for current ones, magenta for move
    /// vectors.
    /// </summary>
    private static readonly Color colorwheelNextPos = new Color(1f, 0f, 0f, 0.7f);
    private static readonly Color colorwheelCurrPos = new Color(0f, 0f, 1f, 0.7f);
    private static readonly Color colorMoveVector = new Color(1f, 0f, 1f, 0.8f);
    private static readonly Color colorSomeWheelGrounded = new Color(1f, 0.5f, 0f, 1f);
    private static readonly Color colorNoWheelsGrounded = Color.black;
    private static readonly Color colorGroundAirChange = Color.black;
    private static readonly Color colorCarTurnAmount = Color.black;
    private static readonly Color colorKinematicChange = Color.cyan;
    private static readonly Color colorNonKinematicChange = Color.blue;
    //------------------------------------------------------------------------

    public float accelAmount
    {
        get { return m_accelAmount; }
        // Clamps to [-1,1]; TestInputs writes the raw vertical axis through it.
        set { m_accelAmount = Mathf.Clamp(value, -1, 1); }
    }

    public float brakeAmount
    {
        get { return m_brakeAmount; }
        // The clamp to [0,1] lets TestInputs ramp the brake up and down without its own bounds
        // checks.
        set { m_brakeAmount = Mathf.Clamp(value, 0, 1); }
    }

    public float handbrakeAmount
    {
        get { return m_handbrakeAmount; }
        set { m_handbrakeAmount = Mathf.Clamp(value, 0, 1); }
    }

    public float driftAngle
    {
        get { return m_driftAngle; }
        set { m_driftAngle = Mathf.Clamp(value, -90, 90); }
    }

    /// <summary>
    /// Returns the held instance; InitializeCarPhysics calls SetValues on it, so an object assigned
    /// here is overwritten with the car pose on every drive enable or kinematic switch.
    /// </summary>
    public DVirtualTransform desiredTransform
    {
        get { return m_desiredTransform; }
        set { m_desiredTransform = value; }
    }
    
    public float maxSteerAngle
    {
        get { return m_maxSteerAngle; }
        set { m_maxSteerAngle = Mathf.Clamp(value, 0, 50f); }
    }

    /// <summary>
    /// Always reports 0 and discards writes.
    /// </summary>
    public float maxDriftAngle
    {
        get { return 0; }
        set { }
    }


    public float accelTime
    {
        get { return m_accelTime; }
        // Floors at 0.1 s, matching OnValidate.
        set { m_accelTime = Mathf.Max(value, 0.1f); }
    }

    public float brakeTime
    {
        get { return m_brakeTime; }
        set { m_brakeTime = Mathf.Max(value, 0.1f); }
    }

    public float freewheelBrakeTime
    {
        get
        {
            return m_freewheelBrakeTime;
        }

        set
        {
            m_freewheelBrakeTime = Mathf.Max(value, 0.1f);
        }
    }

    public float maxForwardSpeedKmh
    {
        get { return m_maxForwardSpeedKmh; }
        set { m_maxForwardSpeedKmh= Mathf.Max(value, 2f); }
    }

    public float maxRearSpeedKmh
    {
        get { return m_maxRearSpeedKmh; }
        set { m_maxRearSpeedKmh = Mathf.Max(value, 2f); }
    }

    public float desiredSpeedKmh
    {
        get
        {
            // m_desiredSpeed is in m/s; multiplying by 3.6 gives km/h, so 10 m/s reads 36.
            return m_desiredSpeed * 3.6f;
        }
    }

    public float desiredSpeedMs
    {
        get
        {
            return m_desiredSpeed;
        }
    }

    public float speedKmh
    {
        get
        {
            // Signed, so reversing gives a negative km/h value.
            return m_currCarSpeedFilter * 3.6f;
        }
    }

    public float speedMs
    {
        get { return m_currCarSpeedFilter; }
    }

    public float accelerationMs2
    {
        get { return m_currCarAccelFilter; }
    }

    public float steerAngle
    {
        get
        {
            return m_steerAngle;
        }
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
        // Converts the Rigidbody's local center of mass, set by SetCenterOfMass, to world space
        // through the Transform.
        get { return this.transform.TransformPoint(m_rigid.centerOfMass);}
    }

    public Vector3 moveDirection
    {
        get
        {
            // speedMs is signed, so reversing or moving slower than 0.2 m/s returns Vector3.zero;
            // otherwise this returns the unit vector of the filtered velocity.
            if (speedMs > StopSpeed)
            {
                return m_rigVelocityFilter.normalized;
            }
            return Vector3.zero;
        }
    }

    public Vector3 movePlaneNormal
    {
        get { return m_movePlaneNormal; }
    }

    public float moveCurveAngle
    {
        get
        {
            return m_moveCurveAngleFilter;
        }
    }
    public int groundedWheels
    {
        get { return m_groundedCount; }
    }
    public bool isInAir
    {
        get { return this.m_isInAir;}
    }
    public float timeInAir
    {
        get { return this.m_timeInAir;}
    }
    public bool isStuck
    {
        get { return this.m_isStuck;}
    }
    public float stuckTime
    {
        get { return this.m_stuckTime; }
    }

    public bool isDriveEnable
    {
        get { return this.m_isDriveEnable;}
    }
    public bool isKinematicCar
    {
        get {return this.m_isKinematic;}
    }
    public int wheelCount
    { 
        // Length of the serialized wheel array.
        get {return this.wheels.Length;}
    }

    private Action<Collision, Rigidbody> m_onCarCollision;
    public Action<Collision, Rigidbody> onCarCollision
    {
        get { return m_onCarCollision; }
        set { m_onCarCollision = value; }
    }
	
    /// <summary>
    /// Inspector edits get the same floors as the property setters: at least 0.1 s for the times, 2
    /// km/h for the speed caps, non-negative gravity scales, and 1 ms for the air delay.
    /// </summary>
    void OnValidate()
    {
	    //Restrictions
	    m_accelTime = Mathf.Max(m_accelTime, 0.1f);
	    m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
        m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
	    m_maxForwardSpeedKmh= Mathf.Max(m_maxForwardSpeedKmh, 2f);
	    m_maxRearSpeedKmh= Mathf.Max(m_maxRearSpeedKmh, 2f);
        m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0f);
	    m_airGravityScale= Mathf.Max(m_airGravityScale, 0f);
	    m_timeForAirMode= Mathf.Max(m_timeForAirMode, 0.001f);
    }

    /// <summary>
    /// Caches components and the start pose, limits spin to 6 rad/s and depenetration to 8 m/s,
    /// then derives the center of mass from the wheels; OnEnable relies on m_rigid being set here.
    /// </summary>
    void Awake()
    {
        //References
        transform = GetComponent<Transform>();
        m_rigid = GetComponent<Rigidbody>();
        m_transRigid = new DVirtualTransform(m_rigid.position, m_rigid.rotation);
        m_rigid.maxAngularVelocity = 6f;
        m_rigid.maxDepenetrationVelocity = 8f;
        SetCenterOfMass();
	}

    /// <summary>
    /// Sums the wheel collider positions in car-local space, divides by 4 and makes the result the
    /// Rigidbody center of mass; wheels at x ±0.8, y -0.3, z ±1.3 give (0, -0.3, 0).
    /// </summary>
    public void SetCenterOfMass()
    {
        Vector3 comSum = Vector3.zero;
        for (int i = 0; i < wheels.Length; i++)
        {
            comSum += transform.InverseTransformPoint(wheels[i].m_wCollid.transform.position);
        }

        //set round collider center of mass considering the position of the colliders
        m_rigid.centerOfMass = comSum / 4f;

        Debug.Log("CarMove_ctrl: Set CoM done");
    }

    /// <summary>
    /// Turns off built-in gravity because FixedUpdate adds its own scaled gravity each step, then
    /// starts or stops the car according to m_startCarOnEnableFunction.
    /// </summary>
    void OnEnable()
    {
        //Setup the start in order to have alway the speedy
        m_iniUseGravity = m_rigid.useGravity;
        m_rigid.useGravity = false; //Disabled using new gravity forces
        
        SetDriveEnable(m_startCarOnEnableFunction);
    }

    /// <summary>
    /// DefaultWheelSetup leaves every wheel with stiffness 1 and small brake and motor torque
    /// before built-in gravity is restored.
    /// </summary>
    void OnDisable()
    {
        //turn off the wheel colliders forces
        DefaultWheelSetup();

        m_rigid.useGravity = m_iniUseGravity;
    }

	void Start ()
    {
        m_isInitialized = true;
    }

    /// <summary>
    /// Resets filters, timers and flags, sets the desired speed, snaps the desired and next poses
    /// to the current Transform, and reinitializes each wheel. Only the velocity buffer is
    /// reallocated; the acceleration and curve buffers keep their samples. It is called on drive
    /// enable and on both kinematic switches.
    /// </summary>
    private void InitializeCarPhysics(float desiredSpeed)
    {
        //Restart variables
        m_velocityBuffer= new Vector3[5];
        m_velocityBufferIx = 0;

        m_driftCurrAngle = 0f;
        m_rigVelocity = Vector3.zero;
        m_rigVelocityFilter = Vector3.zero;
        m_rigSpeedFilterKmh = 0f;
        m_currCarSpeedFilter = 0f;
        m_oldCarSpeedFilter = 0f;
        m_currCarAccelFilter = 0f;
        m_timeInAir = 0f;
        m_isInAir = false;
        m_oldIsInAir = false;
        m_stuckTime = 0f;
        m_isStuck = false;
        m_isInCollision = false;

        // Given in m/s; SetAsNonKinematic passes its start speed so the drive keeps that speed
        // instead of starting from zero.
        m_desiredSpeed = desiredSpeed;
        m_steerAngle = 0f;
        m_driftAngle = 0f;
        // With the target on the car, the next CalculateNextCarPositions measures nearly no
        // offset, and UpdateDesiredSpeed then holds speed at zero until desiredTransform is moved.
        m_desiredTransform.SetValues(transform);
        m_nextCarTransform.SetValues(transform);
        m_movePlaneNormal = transform.up;
        m_moveCarForward = transform.forward;

        //Init wheels physic values 
        m_groundedCount = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].InitWheel();
            wheels[i].m_groundLayers = m_groundLayers;
        }

    }

    /// <summary>
    /// Runs when drive is switched off or the body goes kinematic: clears the inputs and desired
    /// speed, and leaves each wheel with stiffness 1 and no torque, so the car rolls on collider
    /// friction alone.
    /// </summary>
    private void OffCarSetup()
    {
        m_steerAngle = 0f;
        m_accelAmount = 0f;
        m_brakeAmount = 0f;
        m_desiredSpeed = 0f;

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1f, 1f);
            wheels[i].m_wCollid.brakeTorque = 0f;
            wheels[i].m_wCollid.motorTorque = 0f;
        }
    }

    /// <summary>
    /// Differs from OffCarSetup only in the small 0.01 brake and motor torque, and in leaving the
    /// inputs untouched.
    /// </summary>
    private void DefaultWheelSetup()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1f, 1f);
            wheels[i].m_wCollid.brakeTorque = 0.01f;
            wheels[i].m_wCollid.motorTorque = 0.01f;
        }
    }

    /// <summary>
    /// Keyboard test controls, used only when m_enableTestInputs is set and no onInputUpdate
    /// handler is attached.
    /// </summary>
    private void TestInputs()
    {
// INPUT
        float horiz = Input.GetAxis("Horizontal");
        float vertic = Input.GetAxis("Vertical");
        accelAmount = vertic; //SPEED
        if (Input.GetButton("Jump"))
        {
            // Ramps at 2 per second, so holding Jump takes the brake from 0 to 1 in 0.5 s; the
            // property clamp stops it at the ends.
            brakeAmount += Time.deltaTime / 0.5f;
        }
        else
        {
            brakeAmount -= Time.deltaTime / 0.5f;
        }
        if (Input.GetKey(KeyCode.C))
        {
            // Written to the field directly, but only ever as 0 or 1.
            m_handbrakeAmount = 1;
        }
        else
        {
            m_handbrakeAmount = 0;
        }

// META INPUT
        if (Input.GetKeyDown(KeyCode.Z))
        {
            SetDriveEnable(!isDriveEnable);
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (isKinematicCar)
            {
                // Passing false restores the speed saved when the car went kinematic.
                SetAsNonKinematic(false);
            }
            else
            {
                SetAsKinematic();
            }
        }

        //Combinations test
        if (m_testTransformTarget != null)
        {
            // Copies the test target every frame, so the car keeps chasing it as it moves.
            m_desiredTransform.SetValues(m_testTransformTarget);
        }
    }

    /// <summary>
    /// When set, it runs each frame instead of TestInputs and is expected to write the input
    /// properties.
    /// </summary>
    public Action onInputUpdate;
    /// <summary>
    /// Runs input once per rendered frame; FixedUpdate reads the resulting values at its own rate.
    /// </summary>
    void Update()
    {
        if (m_teleporting)
        {
            return;
        }

        //Inputs
        if (onInputUpdate != null)
        {
            onInputUpdate();
        }
        else if(m_enableTestInputs)
        {
            TestInputs();
        }

        //KINEMATIC STATE
        if (m_isKinematic)
        {
            // Kinematic cars still pose their graphic wheels from the colliders, but skip the
            // move-curve measure.
            UpdateGraphicWheelTransform();
            return;
        }

// CALCULATION: Attributes that changes according the current moves
        //Curves in the move:
        float angle = 0f;
        // moveDirection is a unit vector or zero, so comparing squared lengths with 0.2 only
        // checks that the car was moving in both frames.
        if (m_oldMoveDirection.sqrMagnitude > StopSpeed)
        {
            if (moveDirection.sqrMagnitude > StopSpeed)
            {
                // Signed angle around the move-plane normal from last frame's direction to this
                // frame's; a car swinging 2 degrees per frame gives about 2.
                angle = DVector.SignedAngleOverSurface(m_oldMoveDirection, moveDirection, m_movePlaneNormal);
            }
        }
        // Filtered through the ten-entry curve buffer with its own index, and read through
        // moveCurveAngle.
        m_moveCurveAngleFilter = DMathf.LowPassFilter(angle, ref m_curveAngleBuffer, ref m_curveAngleBufferIx);
        m_oldMoveDirection = moveDirection;
    }

    /// <summary>
    /// One physics step in a fixed order. First it measures: velocity filter, desired speed,
    /// current positions, wheel data. Then it acts: next pose and move forces when driving,
    /// handbrake otherwise. Last come steering, graphic wheels and gravity. Later steps read state
    /// that earlier ones wrote in the same step.
    /// </summary>
    void FixedUpdate()
    {
        //Save the rigid movement on the transform holder class
        m_transRigid.position = m_rigid.position;
        m_transRigid.rotation = m_rigid.rotation;

        if (m_teleporting || m_isKinematic) { return; }

        m_rigVelocity = m_rigid.velocity;
        // Five-entry ring buffer with its own index; InitializeCarPhysics reallocates it.
        m_rigVelocityFilter = DVector.LowPassFilter(m_rigVelocity, ref m_velocityBuffer, ref m_velocityBufferIx);

        Debug.DrawRay(this.worldCenterOfMass + (centerOfMass ? centerOfMass.up : transform.up) * 1.5f, m_rigVelocityFilter);
        m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f; //from ms to km/h


        if (m_isDriveEnable)
        {
            // Runs before UpdateCurrCarPositions so the stuck test there sees this step's desired
            // speed; it reads m_distanceToTargetInMovePlane from the previous step.
            UpdateDesiredSpeed(); //Calculate the car speed ratio
        }

        UpdateCurrCarPositions(m_rigVelocityFilter); //Update the physic transform from the rigidbody (current Wheel position change according to the forces and included the velocity change handled by the rigidbody)

        // Needs the contact frames and per-step wheel displacements that UpdateCurrCarPositions
        // has just refreshed.
        CalculateWheelExtraData();
        if (m_isDriveEnable)
        {
            // Must run before ApplyMoveForces, which reads each wheel's m_nextWPosition.
            CalculateNextCarPositions(); //Updates the next car transform and the next wheel positions
            ApplyMoveForces(); //Apply the forces and directions to be achieved for the wheels and car
        }
        if (!m_isDriveEnable)
        {
            // With drive off only the handbrake acts; friction and torque then come from
            // ApplyHandBrakeForces.
            ApplyHandBrakeForces();
        }

        // Runs in both drive states; with drive off it still measures drift but holds the collider
        // steer at 0.
        UpdateWheelSteering(); //Car side move
        UpdateGraphicWheelTransform(); //Graphic result of adjusting physic position and desired result to the next movement
		
        //Gravity
        if (m_isInAir)
        {
            m_rigid.AddForce(Physics.gravity * m_airGravityScale, ForceMode.Acceleration);
        }
        else
        {
            m_rigid.AddForce(Physics.gravity * m_groundGravityScale, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Any ongoing contact marks the car as colliding for the stuck test.
    /// </summary>
    void OnCollisionStay(Collision _colls)
    {
        m_isInCollision = true;
    }

    /// <summary>
    /// Leaving any collider clears the flag; the next OnCollisionStay sets it again if other
    /// contacts remain.
    /// </summary>
    void OnCollisionExit(Collision _colls)
    {
        m_isInCollision = false;
    }

    /// <summary>
    /// Used while drive is off. Handbrake wheels get friction stiffness from 1 to 2 and brake
    /// torque that grows with the square of speed; amount 1 at 3 m/s gives 9.01. Other wheels get
    /// no brake.
    /// </summary>
    void ApplyHandBrakeForces()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            // Clamped here because TestInputs and the inspector write the field without going
            // through the property.
            float ammount = Mathf.Clamp01(m_handbrakeAmount);
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(1f + ammount, 1f + ammount);
                wheels[i].m_wCollid.brakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));
            }
            else
            {
                wheels[i].m_wCollid.brakeTorque = 0f;
            }
            wheels[i].m_wCollid.motorTorque = 0.0001f;
        }
    }

    void UpdateDesiredSpeed()
    {
        // Rates come from the accel, brake and freewheel times measured against 100 km/h; every
        // argument is passed by ref.
        DriveUtil.UpdateDesiredSpeed(ref m_desiredSpeed, ref m_accelAmount, ref m_brakeAmount, ref m_accelTime, ref m_brakeTime, ref m_freewheelBrakeTime, RefHighSpeed);

        //Disable desired speed when the car is near the target according to move plane
        if (m_distanceToTargetInMovePlane.sqrMagnitude < StopDistance)
        {
            m_desiredSpeed = 0;
        }

        //Handbrakes
        m_desiredSpeed = m_desiredSpeed * (1f - Mathf.Clamp01(m_handbrakeAmount));

        //Limits
        m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh * 0.27777777778f, m_maxForwardSpeedKmh * 0.27777777778f);
    }

    /// <summary>
    /// Measures the car from the filtered velocity: signed in-plane speed and filtered
    /// acceleration, the ground plane from the grounded wheels, air and stuck states, the car
    /// forward in that plane, and each wheel's current position and per-step displacement.
    /// </summary>
    void UpdateCurrCarPositions(Vector3 currCarVelocity)
    {
        //Speed
        //1:Same up and Normal up of the plane where the car moves
        Vector3 projectVelocityPlane = Vector3.ProjectOnPlane(currCarVelocity, m_movePlaneNormal);    //For speed

        //2:Use the angle in order to discover in what sense the car moves
        float angleOfNormals = Vector3.Angle(m_moveCarForward, projectVelocityPlane);
        float drSgn = 1f;
        // A car facing +z on flat ground with velocity (0,0,-3) gives an angle of 180, so the
        // speed is -3 m/s.
        if (angleOfNormals > 90f)
        {
            drSgn = -1f;
        }

        //3:Set current speed to the real speed in the given car plane
        m_currCarSpeedFilter = drSgn * projectVelocityPlane.magnitude;

        //Current acceleration
        float accelRaw = (this.m_currCarSpeedFilter - this.m_oldCarSpeedFilter) / Time.deltaTime;
        // Stored after use, so the next step's difference spans exactly one fixed step.
        m_oldCarSpeedFilter = this.m_currCarSpeedFilter;
        this.m_currCarAccelFilter = DMathf.LowPassFilter(accelRaw, ref this.m_accelerationBuffer, ref this.m_accelerationBufferIx);
        
//END Speed cases
        //Move plane:
        m_movePlaneNormal = Vector3.zero;
        m_groundedCount = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].isGrounded)
            {
                m_movePlaneNormal += wheels[i].m_wUp;
                ++m_groundedCount;
            }
        }
        // Two or more contacts give the mean of their normals, so a flat normal and one tilted 10
        // degrees give roughly 5 degrees, at slightly under unit length. With one contact or none,
        // the plane falls back to world up.
        if (m_groundedCount >= 2)
        {
            m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
        }
        else
        {
            m_movePlaneNormal = Vector3.up;
        }

        // Kept so that ApplyMoveForces and the debug ray can detect the step on which the car
        // leaves the ground.
        this.m_oldIsInAir = this.m_isInAir;

        //Wheel Count and time control to detect when the car is in air.
        if (m_groundedCount <= 2)
        {
            // Two grounded wheels still add to air time, so a car on two wheels enters air mode
            // after m_timeForAirMode even though the plane normal uses those two wheels.
            this.m_timeInAir += Time.deltaTime;
            if (this.m_timeInAir >= this.m_timeForAirMode) //Condition for, avoid having flickering grounded state by having only two wheels on surface for some frames.
            {
                this.m_isInAir = true;
            }
        }
        else
        {
            // Three or four grounded wheels end air mode at once, with no delay.
            this.m_isInAir = false;
            this.m_timeInAir = 0f;
        }

        //Debug "Change over air"
        if ((!this.m_oldIsInAir) && this.m_isInAir)
        {
            Debug.DrawRay(this.worldCenterOfMass, transform.up, colorGroundAirChange, 5f);
        }
 
        // Stuck means: two or more wheels grounded, asked to move faster than 0.2 m/s, moving at
        // most 0.4 m/s, and touching something. ApplyMoveForces then cuts the wheel pushes to a
        // quarter.
        if (m_groundedCount >= 2 && Mathf.Abs(m_desiredSpeed) > CarMoveCartoon4Lanes_ctrl.StopSpeed && Mathf.Abs(speedMs) <= 0.4f && m_isInCollision)
        {
            this.m_isStuck = true;
            this.m_stuckTime += Time.deltaTime;
        }
        else
        {
            this.m_isStuck = false;
            this.m_stuckTime = 0f;
        }

        //Move orientation: Project the car forward in the move plane normal. 
        if (currCarVelocity.magnitude > StopSpeed)
        {
            m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;
        }
        else
        {
            m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;
        }
        
        //Wheel: Current position
        for (int i = 0; i < wheels.Length; i++)
        {
            // Refreshes the contact point and frame before the base point is used below.
            wheels[i].SetHitData();
            wheels[i].m_currWPosition = DVector.ProjectPointOverPlane(wheels[i].m_basePoint, this.worldCenterOfMass, m_transRigid.up); //Project the Wheel position in the plane to get the real wheel position. So changes in the plane slope have effect on wheel position.

            // Displacement over one step in metres, not a velocity; CalculateWheelExtraData
            // divides it by Time.deltaTime.
            wheels[i].m_currVelocity = wheels[i].m_currWPosition - wheels[i].m_oldWPosition;
            wheels[i].m_oldWPosition = wheels[i].m_currWPosition;
        }
    }

    /// <summary>
    /// Builds the pose one step ahead. The position advances |m_desiredSpeed|·Δt along the in-plane
    /// direction to the target. The heading turns toward that direction plus the drift angle, at
    /// most m_maxSteerAngleSpeed degrees per second. Each wheel's next position keeps its offset in
    /// the new pose.
    /// </summary>
    void CalculateNextCarPositions()
    {
        //Possible move vectors
        Vector3 distVirTarget = m_desiredTransform.position - m_transRigid.position; //Distance in foward
        // At 10 m/s and a 0.02 s step the step is 0.2 m; the sign is dropped, so the step always
        // points at the target.
        float dVspeed = Mathf.Abs(m_desiredSpeed) * Time.deltaTime;                       //Distance according to the speed
        
        //Move sense forward and backwards
        m_distanceToTargetInMovePlane = Vector3.ProjectOnPlane(distVirTarget, m_movePlaneNormal);
        Vector3 vTarHorizForw = m_distanceToTargetInMovePlane;
        // Offsets longer than 1 m become unit length and shorter ones stay as they are, so within
        // the last metre the step shrinks in proportion; 0.5 m away gives half the step.
        if (vTarHorizForw.sqrMagnitude > 1f)
        {
            vTarHorizForw.Normalize();
        }
        Vector3 projTarHorizForw = vTarHorizForw * dVspeed;//Extend the movement direction until the speed ratio

        Debug.DrawRay(m_transRigid.position, projTarHorizForw, colorMoveVector);

        // From wheel positions, calculate next transform
        Vector3 tarCarForward = Quaternion.LookRotation(vTarHorizForw, m_movePlaneNormal) * Quaternion.Euler(0f, m_driftAngle, 0f) * Vector3.forward; //with drift            

        // With the target heading 45 degrees off, 30 degrees per second and a 0.02 s step, the
        // clamp gives 0.6 and the ratio is 0.6/45 ≈ 0.013, so Slerp turns 0.6 degrees this step.
        float moveAngle = Vector3.Angle(m_transRigid.forward, tarCarForward);
        float ratioOk = 0f;
        // Guards the division when the headings already match; the ratio stays 0 and the heading
        // is kept.
        if (moveAngle > 0f)
        {
            ratioOk = Mathf.Clamp(moveAngle, 0f, m_maxSteerAngleSpeed * Time.deltaTime) / moveAngle;
        }

        Vector3 nextVecForward = m_transRigid.forward;
        if (tarCarForward.sqrMagnitude > 0f)
        {
            nextVecForward = Vector3.Slerp(m_transRigid.forward, tarCarForward, ratioOk);
        }

        Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.forward, colorwheelCurrPos);
        Debug.DrawRay(m_transRigid.position + m_transRigid.up, nextVecForward, colorwheelNextPos);
        Vector3 target = m_transRigid.position + projTarHorizForw;

        // At or below stop speed the pose keeps the current rotation, so a halted car does not
        // spin toward the target.
        Quaternion rotNextCarTrans = m_transRigid.rotation; //halt - lock to the initial rotation
        if (Mathf.Abs(m_desiredSpeed) > StopSpeed)
        {
            rotNextCarTrans = Quaternion.LookRotation(nextVecForward, m_movePlaneNormal);           //move - update transform
        }

        // A new instance each step; the wheels read it immediately in SetNextWPosition.
        m_nextCarTransform = new DVirtualTransform(target, rotNextCarTrans);

        //Wheel positions
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetNextWPosition(m_nextCarTransform, m_transRigid);
        }
    }
    
    /// <summary>
    /// Pushes the body so each wheel moves from its current position to its next one, sets brake
    /// torque and friction per wheel, then damps spin around air changes. Friction stiffness falls
    /// to zero once |m_desiredSpeed| reaches 0.3 m/s, so while driving the pushes, not collider
    /// grip, set the motion.
    /// </summary>
    void ApplyMoveForces()
    {
        float mulForAirState = 1f;
        if (m_isStuck)
        {
            mulForAirState = 0.25f;
        }
        Vector3 acum = Vector3.zero;
        for (int i = 0; i < wheels.Length; i++)
        {
            //moving RIGIDBODY
            float mSpeed = Mathf.Abs(m_desiredSpeed);
            float mBrake = 0f;
            // Above 0.2 m/s the wheel is pushed. Below that it is braked with 0.01 plus speed
            // squared, so 1 m/s gives 1.01, and its motor torque is zeroed.
            if (mSpeed > StopSpeed)
            {
                Vector3 gap = wheels[i].m_nextWPosition - wheels[i].m_currWPosition; //acceleration
                Vector3 speed = wheels[i].m_currVelocity; //speed over the surface
                // The gap runs from where the wheel is to where it should be next step, and speed
                // is its last-step displacement; the result is applied as an instant velocity
                // change at the wheel.
                Vector3 delVel = DPhysics.CalculateVelocityChange(speed, gap, m_maxWheelVelChange);

                // Airborne wheels push at m_airHandleAmount of full strength, 0.2 by default; a
                // stuck car pushes at a quarter of either value.
                float multiCurrMode = mulForAirState * m_airHandleAmount;
                if (wheels[i].isGrounded)
                {
                    multiCurrMode = mulForAirState;
                }
                m_rigid.AddForceAtPosition(delVel * multiCurrMode, wheels[i].m_currWPosition, ForceMode.VelocityChange); //Error propagated through the spring and wheel position...

                if (wheels[i].isGrounded)
                {
                    // 0.04 is 0.2 squared, so this holds when the body is slower than StopSpeed.
                    // Grounded wheels then get motor torque of 4 × desired speed clamped to ±1, so
                    // 0.1 m/s gives 0.4. Otherwise the motor torque keeps its last value.
                    if (m_rigid.velocity.sqrMagnitude <= 0.040000003f)
                    {
                        wheels[i].m_wCollid.motorTorque = Mathf.Clamp(m_desiredSpeed * 4, -1f, 1f);
                        Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.forward * m_desiredSpeed, colorSomeWheelGrounded, 10f);
                    }
                    
                }
            }
            else
            {
                mBrake = 0.01f + Mathf.Abs(speedMs * speedMs);
                wheels[i].m_wCollid.motorTorque = 0f;
            }

            //Man handbrake [Normal sqrSpeed config for the frictions]
            float man = Mathf.Clamp01(1f - Mathf.Abs(m_desiredSpeed) / 0.3f);
            // man is 1 at desired speed 0, 0.5 at 0.15 m/s and 0 from 0.3 m/s, so friction
            // stiffness is full when the car should stand and zero while it drives.
            if (man > 0f)
            {
                Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.up * man * 2f, Color.black, 10f);
            }

            // The handbrake adds up to 0.5 stiffness, plus brake torque of amount × (0.01 +
            // speed²), on handbrake wheels only.
            float handbrakeExtraComand = (m_handbrakeAmount) * 0.5f;
            float handbrakeTotal = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(man + handbrakeExtraComand, man + handbrakeExtraComand);
                wheels[i].m_wCollid.brakeTorque = mBrake + handbrakeTotal;
            }
            else
            {
                wheels[i].SetStiffness(man, man);
                wheels[i].m_wCollid.brakeTorque = mBrake;
            }

            // Inspector debug fields; after the loop they hold the last wheel's values.
            d_MotorTorque = wheels[i].m_wCollid.motorTorque;
            d_BrakeTorque = wheels[i].m_wCollid.brakeTorque;
        }
        
        //When changing to air state we reset the angular velocity
        if ((!m_oldIsInAir) && m_isInAir)
        {
            // On the step that air mode begins, all spin is cleared.
            m_rigid.angularVelocity = Vector3.zero;
        }
        // With two or fewer wheels down only yaw spin survives, so pitch and roll do not build up
        // while tipping or airborne.
        if (m_groundedCount <= 2)
        {
            m_rigid.angularVelocity = new Vector3(0f,m_rigid.angularVelocity.y, 0f);
        }
    }

    /// <summary>
    /// Fills per-wheel data for steering, spin and graphics. The body velocity at the contact is
    /// split into forward (y) and sideways (x) parts of the wheel frame, and so is the rate of the
    /// wheel's own displacement. It also sets a slip value and an angular speed.
    /// </summary>
    void CalculateWheelExtraData()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            // Body velocity at the contact point, including the part caused by rotation.
            wheels[i].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);
            Vector3 rigVorbitalComp = Vector3.ProjectOnPlane(wheels[i].m_currRigVelocity, wheels[i].m_wUp); //Current velocity in the current plane wheel position: Project the current velocity over the surface in each wheel

            wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(rigVorbitalComp, wheels[i].m_wForward);
            wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(rigVorbitalComp, wheels[i].m_wRight);

            Vector3 wheelOrbitalVelInst = Vector3.ProjectOnPlane(wheels[i].m_currVelocity / Time.deltaTime, wheels[i].m_wUp);
            wheels[i].m_currLocalVelocity.y = Vector3.Dot(wheelOrbitalVelInst, wheels[i].m_wForward);
            wheels[i].m_currLocalVelocity.x = Vector3.Dot(wheelOrbitalVelInst, wheels[i].m_wRight);

            Vector2 desiredLocalSpeed = new Vector2(0, m_desiredSpeed); //Car local desired move
            
            // Distance from (0, desired) in the wheel's (side, forward) plane; 1 m/s sideways with
            // matching forward speed gives 1.
            wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, desiredLocalSpeed);

            //Drive natural physic force: wheel ground radius and normal neto force applied to the wheels.
            if (m_isDriveEnable)
            {
                // Measured rolling is used only when the wheel is grounded and moving the way the
                // drive asks. Otherwise the wheel spins at desired/radius with no slip, so 10 m/s
                // on radius 0.5 gives 20 rad/s.
                if (wheels[i].isGrounded && DMathf.SameSign(m_desiredSpeed, speedMs) && m_desiredSpeed != 0)
                {
                    wheels[i].m_currAngularSpeed = (wheels[i].m_currLocalRigVelocity.y) / wheels[i].m_wCollid.radius;
                }
                else
                {
                    wheels[i].m_currAngularSpeed = m_desiredSpeed / wheels[i].m_wCollid.radius;
                    wheels[i].m_slip = 0f;
                }
            }
            else
            {
                // With drive off, the wheel rolls at the measured forward speed, and slip is the
                // signed sideways speed.
                wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
                wheels[i].m_slip = wheels[i].m_currLocalRigVelocity.x;
            }            
        }
    }

    /// <summary>
    /// Steers the wheels to match how far the velocity is turned from the car forward. The size
    /// comes from the drift angle and the sign from the yaw rate. Past 90 degrees, when moving
    /// backwards, the supplement is used with the opposite sign.
    /// </summary>
    private void UpdateWheelSteering()
    {
        // It should be 0 if the angle is not reaching a minimum treshold: stopSpeedDist
        m_driftCurrAngle = DVector.SignedAngleOverSurface(transform.forward, m_rigVelocityFilter, transform.up);
        if (Mathf.Abs(speedMs) <= StopSpeed)
        {
            // At 0.2 m/s or less either way there is no drift, so the wheels straighten.
            m_driftCurrAngle = 0f;
        }

        float angAbs = Mathf.Abs(m_driftCurrAngle);

        float sterAngleTar = 0;
        float turnSign = 1;
        // Zero or positive yaw gives turnSign -1: a 20 degree drift then targets +20, and a 160
        // degree drift targets -20.
        if (m_rigid.angularVelocity.y >= 0)
        {
            turnSign = -1;
        }
        if (angAbs <= 90f)
        {
            sterAngleTar = -turnSign * angAbs;
        }
        else
        {
            sterAngleTar = turnSign * (180 - angAbs);
        }
        // Clamped to ±m_maxSteerAngle before smoothing, so 45 becomes 30 with the default.
        sterAngleTar = Mathf.Clamp(sterAngleTar, -m_maxSteerAngle, m_maxSteerAngle);
        if (m_steerAngleSmoothTime > 0f)
        {
            // Called from FixedUpdate, so SmoothDamp advances by the fixed step.
            m_steerAngle = Mathf.SmoothDamp(m_steerAngle, sterAngleTar, ref m_steerAngleSmoothVel, m_steerAngleSmoothTime);
        }
        else
        {
            m_steerAngle = sterAngleTar;
        }
        
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].isSteer)
            {
                float steerSign = 1f;
                if (wheels[i].isInverseSteer){
                    steerSign = -1f;
                }

                // With drive off, m_steerAngle is still computed but the colliders are held
                // straight; the graphic wheels still use m_steerAngle.
                if (m_isDriveEnable)
                {
                    wheels[i].m_wCollid.steerAngle = steerSign * m_steerAngle;
                }
                else
                {
                    wheels[i].m_wCollid.steerAngle = 0f;
                }
            }
            else
            {
                wheels[i].m_wCollid.steerAngle = 0f;
            }
            
        }
    }

    /// <summary>
    /// Graphic function. Just only alignment and animation of the graphic wheels. No collider retationship anymore.
    /// </summary> 
    private void UpdateGraphicWheelTransform()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].m_graphicTransform != null)
            {
                Transform graphicTrans = wheels[i].m_graphicTransform;

                Quaternion q;
                Vector3 p;
                // Only the position is taken from the collider pose; the rotation is rebuilt below
                // from the collider Transform, the steer angle and the spin.
                wheels[i].m_wCollid.GetWorldPose(out p, out q);
                graphicTrans.position = p;

                //Steer animation
                if (wheels[i].isSteer)
                {
                    float steerSign = 1f;
                    if (wheels[i].isInverseSteer)
                    {
                        steerSign = -1f;
                    }
                    wheels[i].m_steerAngle = steerSign * m_steerAngle;
                }
                else
                {
                    wheels[i].m_steerAngle = 0f;
                }

                //Current angular speed control adapt to multiples of the pi to avoid the stroboscopic effect. On this point, the only real radius change is the spring.
                float sigSpin = Mathf.Sign(wheels[i].m_currAngularSpeed);
                float currAngSpeedAbs = Mathf.Abs(wheels[i].m_currAngularSpeed);
                // -20 rad/s reads the curve at 20, which gives 15, and keeps the minus sign,
                // giving -15.
                float graphicAngSpinSign = sigSpin * m_GraphicSpinVsRealSpin.Evaluate(currAngSpeedAbs);
                // Accumulated in radians and wrapped with %; C# keeps the sign, so backward spin
                // stays within (-2π, 0].
                wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + graphicAngSpinSign * Time.deltaTime) % (2f * Mathf.PI);

                graphicTrans.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg, wheels[i].m_steerAngle, 0f); //Using the wheel collider transform rotation and adding our own angular vel and steer angle in the rotation
            }
        }
    }

    /// <summary>
    /// No range check; an index outside the array throws.
    /// </summary>
    public Wheel_smodel GetWheel(int wheelIndex)
    {
        return wheels[wheelIndex];
    }

    /// <summary>
    /// Set the member force flag. If is false all filters and drive clamps are off. Else The car accepts inputs. The function do reset the car so stop and over steer are removed... Practical for scene controlers.
    /// Watch out: Do not use violent changes in input conditions if not only a reset all with isKinematic casuality problems.
    /// </summary>
    public void SetDriveEnable(bool enable)
    {
        bool change = m_isDriveEnable != enable;

        // Enabling always reinitializes with zero desired speed, even if the car was already
        // enabled; disabling keeps the filters running but clears the inputs.
        if (enable)
        {
            InitializeCarPhysics(0f);
            m_isDriveEnable = true;
        }
        else
        {
            m_isDriveEnable = false;
            OffCarSetup();
        }
    }

    public void SetAsKinematic()
    {
        m_isKinematic = true; //On the fixed update all the function are stoped and do not proccess...
        Debug.DrawRay(transform.position, Vector3.up * 5f, colorKinematicChange, 10f);   
        
        // Saved before OffCarSetup zeroes it, for SetAsNonKinematic(false).
        m_desiredSpeedBeforeKinematic = m_desiredSpeed;
        OffCarSetup();
        // Velocities are cleared only while the body is still dynamic, before isKinematic is set.
        if (!m_rigid.isKinematic)
        {
            //Physic restarts
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;
        }
        m_rigid.isKinematic = true;

        //Others
        InitializeCarPhysics(0f);
    }

    /// <summary>
    /// false resumes at the speed saved by SetAsKinematic; true starts from rest.
    /// </summary>
    public void SetAsNonKinematic(bool resetVelocity)
    {
        float startSpeed = m_desiredSpeedBeforeKinematic;  
        if (resetVelocity)
        {
            startSpeed = 0f;
        }
        SetAsNonKinematic(startSpeed);

    }

    /// <summary>
    /// startSpeed is in m/s along the car forward; 5 launches at 5 m/s and sets desired speed to 5
    /// so the drive keeps that speed. The kinematic flag clears last, after reinitialization.
    /// </summary>
    public void SetAsNonKinematic(float startSpeed)
    {
        Debug.DrawRay(transform.position, Vector3.up * 5f, colorNonKinematicChange, 10f);
        m_rigid.isKinematic = false;
        m_rigid.velocity = transform.forward * startSpeed;
        m_rigid.angularVelocity = Vector3.zero;

        InitializeCarPhysics(startSpeed);
        m_isKinematic = false;
    }

    public void Spawn(Vector3 position, Quaternion rotation)
    {
        if (m_teleporting)
        {
            Debug.Log("Spawn fails. The car is teleporting right now.");
            return;
        }
    }

    public void Teleport(Vector3 position, Quaternion rotation)
    {
        
    }

    public System.Type GetAttachedType()
    {
        return GetType();
    }

    public MonoBehaviour GetAttachedMonoBehaviour()
    {
        return this;
    }

    /// <summary>
    /// Per-wheel data: inspector setup (collider, graphic, steering mode, handbrake) plus state the
    /// car writes each fixed step, exposed read-only through the Wheel_smodel overrides.
    /// </summary>
    [Serializable]
    public class WheelCartoon4_smodel : Wheel_smodel
    {
        /// <summary>
        /// Marks the wheel for handbrake torque and stiffness.
        /// </summary>
        public bool m_handbrake = true;
        /// <summary>
        /// InitializeCarPhysics overwrites it with the car's ground layers.
        /// </summary>
        [HideInInspector] public LayerMask m_groundLayers = ~0;
        public Transform m_graphicTransform;
        public WheelCollider m_wCollid;
        public SteeringMode m_steerMode;
        public bool m_isFront;

        /// <summary>
        /// Per-step displacement in metres, written in UpdateCurrCarPositions.
        /// </summary>
        [HideInInspector] public Vector3 m_currVelocity;
        /// <summary>
        /// x is sideways and y forward, in m/s along the contact frame.
        /// </summary>
        [HideInInspector] public Vector2 m_currLocalVelocity;
        [HideInInspector] public Vector3 m_oldWPosition;
        [HideInInspector] public Vector3 m_currWPosition;
        /// <summary>
        /// Where the wheel should be next step, set by SetNextWPosition.
        /// </summary>
        [HideInInspector] public Vector3 m_nextWPosition;
        [HideInInspector] public Vector3 m_currRigVelocity;
        [HideInInspector] public Vector2 m_currLocalRigVelocity;  
        /// <summary>
        /// Contact frame and point from SetHitData; without ground they fall back to the collider's
        /// own axes and a point below it.
        /// </summary>
        [HideInInspector] public Vector3 m_wUp;
        [HideInInspector] public Vector3 m_wForward;
        [HideInInspector] public Vector3 m_wRight;
        [HideInInspector] public Vector3 m_basePoint;
        [HideInInspector] public float m_steerAngle;
        [HideInInspector] public float m_currAngularSpeed;
        /// <summary>
        /// Graphic spin angle in radians.
        /// </summary>
        [HideInInspector] public float m_currSpinAngle;
        [HideInInspector] public float m_slip;


        public override Transform graphicTransform
        {
            get { return m_graphicTransform; }
        }

        public override WheelCollider wCollid
        {
            get { return m_wCollid; }
        }

        public override SteeringMode steerMode
        {
            get { return m_steerMode; }
        }

        public override bool isSteer
        {
            // Any mode other than None steers; InverseSteer flips the sign in UpdateWheelSteering
            // and in the graphics.
            get { return m_steerMode != SteeringMode.None; }
        }

        public override bool isInverseSteer
        {
            get { return m_steerMode == SteeringMode.InverseSteer; }
        }
        public override bool isDriftSteer
        {
            get { return m_steerMode == SteeringMode.DriftSteer; }
        }

        public override bool isFront { get { return m_isFront; } }

        public override bool isHandbrake
        {
            get { return m_handbrake; }
        }
        public override Vector3 currRigVelocity
        {
            get { return m_currRigVelocity; }
        }

        public override Vector2 currLocalRigVelocity
        {
            get { return m_currLocalRigVelocity; }
        }

        public override Vector3 wUp
        {
            get { return m_wUp; }
        }

        public override Vector3 wForward
        {
            get { return m_wForward; }
        }

        public override Vector3 wRight
        {
            get { return m_wRight; }
        }

        public override Vector3 basePoint
        {
            get { return m_basePoint; }
        }

        public override float steerAngle
        {
            get { return m_steerAngle; }
        }
        public override float currAngularSpeed
        {
            get { return m_currAngularSpeed; }
        }

        public override float slip
        {
            get { return m_slip; }
        }

        /// <summary>
        /// Requires the collider to report ground and a hit whose layer DMask.CheckMask accepts
        /// against m_groundLayers; every read queries the collider again.
        /// </summary>
        public override bool isGrounded
        {
            get
            {
                bool groundAnswer = false;
                WheelHit wHit;
                if (m_wCollid.isGrounded && m_wCollid.GetGroundHit(out wHit))
                {
                    groundAnswer = DMask.CheckMask(wHit.collider.gameObject.layer, m_groundLayers.value);
                }

                return groundAnswer;
            }
        }

        /// <summary>
        /// Needs an attached Rigidbody. Sets the contact data and places the old, current and next
        /// positions at the base point projected onto the plane through the center of mass. It then
        /// clears motion state and starts with stiffness 2 and a tiny motor torque.
        /// </summary>
        public void InitWheel()
        {
            SetHitData();
            Vector3 gpos = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass); //not work for warpping around the x axis.
            m_oldWPosition = DVector.ProjectPointOverPlane(m_basePoint, gpos, m_wCollid.attachedRigidbody.transform.up);
            m_currWPosition = m_oldWPosition;
            m_nextWPosition = m_oldWPosition;

            m_currVelocity = Vector3.zero;
            m_currLocalVelocity = Vector2.zero;

            m_currAngularSpeed = 0f;
            m_slip = 0f;

            SetStiffness(2f, 2f);
            m_wCollid.motorTorque = 1e-05f;
        }

        public void SetNextWPosition(DVirtualTransform nextCarTransform, DVirtualTransform currTransform)
        {
            // Expresses the current wheel point in the current car frame and rebuilds it in the
            // next frame, so the wheel keeps its offset from the body; a wheel 1.3 m ahead stays
            // 1.3 m ahead of the next position.
            Vector3 answerPos = nextCarTransform.TransformPoint(currTransform.InverseTransformPoint(m_currWPosition)); //Legal operation
            Debug.DrawRay(m_currWPosition, Vector3.up * 0.3f, colorwheelCurrPos);
            Debug.DrawRay(answerPos, Vector3.up * 0.2f, colorwheelNextPos);
            Debug.DrawRay(m_currWPosition, answerPos - m_currWPosition, colorMoveVector);

            m_nextWPosition = answerPos;
        }

        /// <summary>
        /// Uses the ground hit when there is one; the fallback gives the collider's axes and the
        /// lowest point of the wheel at the spring's target position.
        /// </summary>
        public void SetHitData()
        {
            WheelHit wHit;
            if (m_wCollid.GetGroundHit(out wHit))
            {
                m_wForward = wHit.forwardDir;
                m_wRight = wHit.sidewaysDir; //Normalized
                m_wUp = wHit.normal; //Normalized
                m_basePoint = wHit.point;
            }
            else
            {
			    //Do not use transform function over the wheelcollider. Wheel collider do not work properly...
			    //http://issuetracker.unity3d.com/issues/wheelcollider-dot-radius-changes-not-reflected-in-ongui-calls
			    //Use scripted methods instead, 
			    //http://feedback.unity3d.com/suggestions/transformpoint-of-wheelcollider-should-work-without-reparenting
                m_wForward = m_wCollid.transform.forward;
                m_wRight = m_wCollid.transform.right;
                m_wUp = m_wCollid.transform.up;
                // Radius 0.4, suspension distance 0.3, target position 0.5 and no force offset put
                // the base point 0.55 m below the collider center.
                Vector3 dirCol = m_wCollid.center - Vector3.up * (m_wCollid.radius + m_wCollid.suspensionDistance * (1f - m_wCollid.suspensionSpring.targetPosition) - m_wCollid.forceAppPointDistance);                    
                m_basePoint = m_wCollid.transform.TransformPoint(dirCol);
            }
        }

        /// <summary>
        /// Positive stiffness installs a curve from DPhysics.WheelFrictionCurve; zero or less
        /// installs a fresh curve with stiffness 0, which gives no friction in that direction.
        /// </summary>
        public void SetStiffness(float forwardStiffness, float sidewayStiffness)
        {
            WheelFrictionCurve frictCurveForw;
            frictCurveForw = new WheelFrictionCurve();
            frictCurveForw.stiffness = 0f;

            if (forwardStiffness > 0f)
            {
                m_wCollid.forwardFriction = DPhysics.WheelFrictionCurve(0.4f, 1f, 0.8f, 0.5f, forwardStiffness);
            }
            else
            {
                m_wCollid.forwardFriction = frictCurveForw;
            }
            if (sidewayStiffness > 0f)
            {
                m_wCollid.sidewaysFriction = DPhysics.WheelFrictionCurve(CarMoveCartoon4Lanes_ctrl.StopSpeed, 1f, 0.5f, 0.75f, sidewayStiffness);
            }
            else
            {
                m_wCollid.sidewaysFriction = frictCurveForw;
            }
        }
    }


    /// <summary>
    /// Test controls: m_enableTestInputs turns on TestInputs when no onInputUpdate handler is set,
    /// and m_testTransformTarget, when assigned, drives desiredTransform each frame.
    /// </summary>
    [Space(10)]
    [SerializeField] private bool m_enableTestInputs;
    [SerializeField] private Transform m_testTransformTarget;
    /// <summary>
    /// Last wheel's motor and brake torque from ApplyMoveForces, shown in the inspector.
    /// </summary>
    [SerializeField] private float d_MotorTorque;
    [SerializeField] private float d_BrakeTorque;
} //endClass
