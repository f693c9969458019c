/*
 * Drives a Rigidbody car in an arcade style. Each fixed step it turns accelerate, brake and
 * handbrake inputs into a desired speed, predicts the pose the body should reach next, and applies
 * a velocity change at each wheel point to pull the wheel toward that pose. FixedUpdate keeps a
 * fixed order: filter the body velocity, update the desired speed, measure wheel contacts and
 * positions, then either compute the next pose and apply move forces (drive on) or apply handbrake
 * forces (drive off), and finally set collider steering, wheel graphics and scaled gravity. While
 * driving, the wheel colliders supply ground contacts and lose their friction except near
 * standstill. Update gathers input and, unless the car is kinematic, filters the turning angle of
 * the path. Spawn and Teleport run a coroutine whose flag pauses both update loops until the car
 * is placed and its state is reset.
 */
using UnityEngine;
using System.Collections;
using LorbeNix;

[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon2_ctrl : CarMove_ctrl
{
    //Input variables=============================================================================
    [SerializeField]
    DDebugField d_debug;

    /// <summary>
    /// Drive state, changed only through SetDriveEnable, which also resets physics state when
    /// enabling; FixedUpdate reads it to choose between move forces and handbrake forces.
    /// </summary>
    [Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
    [ReadOnly]
    [SerializeField]
    bool m_isDriveEnable = false;
    /// <summary>
    /// Set by SetAsKinematic and cleared by SetAsNonKinematic; while true FixedUpdate does nothing
    /// and Update only places the wheel graphics.
    /// </summary>
    [Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
    [ReadOnly]
    [SerializeField]
    bool m_isKinematic = false;

    //Move setup variables========================================================================
    [Header("Move Inputs")]
    [Tooltip("Accelerate the car. [Test input: Axis Vertical]")]
    [Range(-1, 1)]
    [SerializeField]
    float m_accelAmount = 0.0f;
    /// <summary>
    /// Any positive brake value takes priority over acceleration in UpdateDesiredSpeed and pulls
    /// the desired speed toward zero from either direction.
    /// </summary>
    [Tooltip("Brake the car. [Test input: Space]")]
    [Range(0, 1)]
    [SerializeField]
    float m_brakeAmount = 0.0f;
    [Tooltip("Steer the enabled wheels. [Test input: Axis Horizontal]")]
    [Range(-1, 1)]
    [SerializeField]
    float m_steerAmount = 0.0f;
    /// <summary>
    /// Scales a sideways push perpendicular to the move direction in CalculateNextCarPositions; the
    /// push is dropped when the car is nearly still or the desired speed is below the stop speed.
    /// </summary>
    [Tooltip("Prevent drift.")]
    [Range(-1, 1)]
    [SerializeField]
    float m_sidewayHelpAmount = 0.0f;
    /// <summary>
    /// While driving, the desired speed is multiplied by (1 - this value) every fixed step; with
    /// drive off it scales friction and brake torque of handbrake wheels.
    /// </summary>
    [Tooltip("Keep car stoped when drive is disable. [Test input: C]")]
    [Range(0, 1)]
    [SerializeField]
    float m_handbrakeAmount = 0.0f;

    //Private variables=============================================================================
    float m_desiredSpeed;
    /// <summary>
    /// Effective steer and drift angles for the current step, scaled by the air or ground handling
    /// amount in CalculateNextCarPositions and reused by collider steering and the stuck torque.
    /// </summary>
    float m_steerAngle = 0;
    float m_driftAngle;
    /// <summary>
    /// Speed threshold in m/s below which the car is treated as stopped; Update also compares
    /// squared magnitudes against it, and wheels reuse it as the sideways friction extremum slip.
    /// </summary>
    const float m_stopSpeed = 0.2f;
    /// <summary>
    /// Number of wheels touching a ground layer, recounted every fixed step in
    /// UpdateCurrCarPositions.
    /// </summary>
    int m_groundedCount;
    /// <summary>
    /// True while TeleportCoroutine runs; Update and FixedUpdate both return early while it is set.
    /// </summary>
    bool m_teleporting;
    /// <summary>
    /// m_timeInAir grows while two or fewer wheels are grounded, and m_isInAir turns on once it
    /// reaches m_timeForAirMode; m_oldIsInAir keeps the previous step's value so the take-off step
    /// can be detected.
    /// </summary>
    float m_timeInAir;
    bool m_isInAir;
    bool m_oldIsInAir;
    /// <summary>
    /// Stuck state, updated in UpdateCurrCarPositions; being stuck cuts move forces to a quarter
    /// and allows a steering torque.
    /// </summary>
    float m_stuckTime;
    bool m_isStuck;
    /// <summary>
    /// Set by OnCollisionStay and cleared by OnCollisionExit; one of the conditions for being
    /// stuck.
    /// </summary>
    bool m_isInCollision;
    /// <summary>
    /// Optional marker whose position is converted into the Rigidbody's local center of mass in
    /// Awake.
    /// </summary>
    public Transform centerOfMass;
    Rigidbody m_rigid;
    /// <summary>
    /// Cached in Awake; this field hides the inherited transform property for the rest of the
    /// class.
    /// </summary>
    Transform transform;
    [Space(10)]
    [SerializeField]
    bool showDebugGUI;
    [SerializeField]
    bool enableTestInputs;
    /// <summary>
    /// Set in Start and exposed through IsInitialized.
    /// </summary>
    bool m_isInitialized;
    [Tooltip("If is true, the car will be started at OnEnable function ")]
    [SerializeField]
    bool m_startCarOnEnableFunction = true;

    //Steer setup variables==========================================================================
    [Header("Steer Setup")]
    [Tooltip("Use in order to regulate the steering according to car speed. \n-Vertical axis: SteerSpeed [0,1] \n-Horizontal axis: SpeedKmh [-Infi,Infi]")]
    [SerializeField]
    AnimationCurve m_steerAngleSpeedByCarSpeed = new AnimationCurve(new Keyframe(-40f, 1.00f, -0.0005892909f, -0.0005892909f), new Keyframe(0f, 0.15f, -0.03967234f, 0f), new Keyframe(29.75f, 0.4912271f, 0.02371502f, 0.02371502f), new Keyframe(51f, 0.8339623f, 0.01057506f, 0.01057506f), new Keyframe(85f, 1f, 0f, 0f));
    /// <summary>
    /// The speed curve above is evaluated with the signed speed in km/h, so reversing reads its
    /// left part; with the default keys its factor is 0.15 at standstill and rises to 1 at 85 km/h.
    /// That factor and this maximum scale how many degrees per second the car turns.
    /// </summary>
    [Range(0f, 35f)]
    [SerializeField]
    float m_maxSteerAngleSpeed = 10f;
    [Range(0f, 45f)]
    [SerializeField]
    float m_maxSteerAngle = 30f;
    /// <summary>
    /// Drift angle reached when the drift curve returns 1; it is added to the rotation of forward
    /// moves only.
    /// </summary>
    [Range(0f, 90f)]
    [SerializeField]
    float m_maxDriftAngle = 35f;
    /// <summary>
    /// Scales the yaw velocity change applied while stuck and steering.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    float m_SteerHelpWhenStocked = 1f;
    /// <summary>
    /// Evaluated with the absolute steer input in driftAngleBySteer; this field has no initializer,
    /// so its keys come from the inspector.
    /// </summary>
    [Tooltip("Use in order to regulate the drift according to steer. \n-Vertical axis: DriftAmount [0,1] \n-Horizontal axis: SteerAmount [0,1]")]
    [SerializeField]
    AnimationCurve m_driftBySteer;

    /// <summary>
    /// Current move forward in car-local space, recomputed on every CalculateNextCarPositions call.
    /// </summary>
    Vector3 m_localCarForward;

    //Move setup variables========================================================================
    [Header("Move Setup")]
    [SerializeField]
    LayerMask m_groundLayers = -1;
    /// <summary>
    /// The three times below turn the top forward speed into rates. At 120 km/h (33.33 m/s) a 2 s
    /// time changes the desired speed by 16.67 m/s², and a 20 s freewheel time by 1.67 m/s².
    /// OnValidate and the property setters keep each at least 0.1 s so the divisions stay finite.
    /// </summary>
    [Tooltip("Minimum time in seconds for rice the MaxForwardSpeed")]
    [SerializeField]
    float m_accelTime = 2f;
    [Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when braking")]
    [SerializeField]
    float m_brakeTime = 2f;
    [Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when no braking or accelerating")]
    [SerializeField]
    float m_freewheelBrakeTime = 20f;
    [SerializeField]
    float m_maxForwardSpeedKmh = 120f;
    [SerializeField]
    float m_maxRearSpeedKmh = 20f;
    /// <summary>
    /// Per-axis cap on the velocity change applied at each wheel in ApplyMoveForces, in the same
    /// units as a per-step wheel displacement.
    /// </summary>
    [Range(0, 50f)]
    [SerializeField]
    float m_maxWheelVelChange = 20f;

    [Header("Air vs Ground")]
    [SerializeField]
    float m_timeForAirMode = 0.2f;
    /// <summary>
    /// Gravity multipliers applied manually in FixedUpdate, because OnEnable turns off the
    /// Rigidbody's own gravity; the air handling amount scales steering, drift and the forces of
    /// wheels off the ground.
    /// </summary>
    [SerializeField]
    float m_airGravityScale = 4f;
    [Range(0, 1)]
    [SerializeField]
    float m_airHandleAmount = 0.2f;
    [Space(10)]
    [SerializeField]
    float m_groundGravityScale = 1.5f;
    /// <summary>
    /// Scales steer and drift angles while the car is not in air mode.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    float m_groundHandleAmount = 1f;

    //Graphic setup variavles=======================================================================
    [Header("Graphic Setup")]
    [Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
    [SerializeField]
    AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(new Keyframe(0f, 0f, 1.080649f, 1.080649f), new Keyframe(20f, 15f, 0.6294742f, 0.6294742f), new Keyframe(55.2683f, 34.6055f, 0.3979239f, 0.3979239f), new Keyframe(80f, 40f, 0f, 0f));
    /// <summary>
    /// Steer angle in degrees, scaled by the steer input, used for wheel graphics and, while drive
    /// is off, for wheel colliders.
    /// </summary>
    [Range(0f, 90f)]
    [SerializeField]
    float m_maxGraphicSteer = 35f;

    //Components setup classes and variables=======================================================
    [Header("Components Setup")]
    [SerializeField]
    WheelCartoon_smodel[] wheels = new WheelCartoon_smodel[4];

    //Internal Variables============================================================================
    DVirtualTransform m_nextCarTransform = new DVirtualTransform();
    /// <summary>
    /// Average of the grounded wheels' contact normals, or world up when fewer than two wheels
    /// touch ground; this is the plane the car moves on.
    /// </summary>
    Vector3 m_movePlaneNormal = Vector3.up;
    /// <summary>
    /// Car forward projected onto the move plane and refreshed every fixed step; it signs the speed
    /// and seeds the next move direction.
    /// </summary>
    Vector3 m_moveForward = Vector3.forward;

    /// <summary>
    /// Holds per-wheel setup plus the per-step state the car computes: positions projected onto the
    /// center-of-mass plane, velocities, contact frame, steer angle, spin and slip. The base class
    /// reads it through the overridden properties.
    /// </summary>
    [System.Serializable]
    public class WheelCartoon_smodel : Wheel_smodel
    {
        //Components setup classes and variables=======================================================
        public Transform m_graphicTransform;
        public WheelCollider m_wCollid;
        public SteeringMode m_steerMode;
        /// <summary>
        /// Derived from m_steerMode by SetSteeringMode every fixed step, so they stay hidden in the
        /// inspector.
        /// </summary>
        [HideInInspector]
        public bool m_steer;
        [HideInInspector]
        public bool m_inverseSteer;
        [HideInInspector]
        public bool m_driftSteer;
        public bool m_isFront = false;
        /// <summary>
        /// Handbrake wheels keep some friction near standstill while driving and receive handbrake
        /// forces when drive is off; the others lose all friction while driving.
        /// </summary>
        public bool m_handbrake = true;

        //Internal Variables============================================================================
        [HideInInspector]
        public Vector3 m_currVelocity;
        [HideInInspector]
        public Vector2 m_currLocalVelocity;
        /// <summary>
        /// Wheel points on the plane through the center of mass: at the previous step, at the
        /// current step, and where the predicted next pose would put them.
        /// </summary>
        [HideInInspector]
        public Vector3 m_oldWPosition;
        [HideInInspector]
        public Vector3 m_currWPosition;
        [HideInInspector]
        public Vector3 m_nextWPosition;

        /// <summary>
        /// Rigidbody point velocity at the base point, with its sideways (x) and forward (y) parts
        /// on the contact surface stored just below.
        /// </summary>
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
        /// <summary>
        /// Contact point, or an estimate of the wheel's lowest point when not touching ground; see
        /// SetHitData.
        /// </summary>
        [HideInInspector]
        public Vector3 m_basePoint;
        [HideInInspector]
        public float m_steerAngle;
        [HideInInspector]
        public float m_currAngularSpeed;
        /// <summary>
        /// Graphic spin angle in radians, wrapped by a modulo of 2π in UpdateGraphicWheelTransform.
        /// </summary>
        [HideInInspector]
        public float m_currSpinAngle;
        /// <summary>
        /// Distance between the body velocity at the wheel and straight-ahead motion at the desired
        /// speed; set to zero in some cases by CalculateWheelExtraData.
        /// </summary>
        [HideInInspector]
        public float m_slip;

        //Wheel_smodel overrides concret config============================================================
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
            get { return m_steer; }
        }
        public override bool isInverseSteer
        {
            get { return m_inverseSteer; }
        }
        public override bool isDriftSteer
        {
            get { return m_driftSteer; }
        }
        public override bool isFront
        {
            get { return m_isFront; }
        }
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

        //Internal Variables================================================================================
        [HideInInspector]
        public LayerMask m_groundLayers = -1;

        /// <summary>
        /// True only when the collider is grounded, a hit is returned, and the hit collider's layer
        /// passes DMask.CheckMask against m_groundLayers; contacts on other layers leave the wheel
        /// ungrounded.
        /// </summary>
        public override bool isGrounded
        {
            get
            {
                bool grounded = false;
                WheelHit wHit;
                if (m_wCollid.isGrounded && m_wCollid.GetGroundHit(out wHit))
                {
                    grounded = DMask.CheckMask(wHit.collider.gameObject.layer, m_groundLayers.value);
                }
                return grounded;
            }
        }

        /// <summary>
        /// Takes the current wheel point into the car's local space and back out through the
        /// predicted pose, which gives where the wheel would sit if the car reached that pose; the
        /// red ray only marks it in the scene view.
        /// </summary>
        public void SetNextWPosition(DVirtualTransform nextCarTransform, Transform currTransform)
        {
            Vector3 nextwPosition = nextCarTransform.TransformPoint(currTransform.InverseTransformPoint(m_currWPosition));
            Debug.DrawRay(nextwPosition, Vector3.up * m_stopSpeed, Color.red);
            this.m_nextWPosition = nextwPosition;
        }
        /// <summary>
        /// Fills the wheel frame from the ground hit when there is one; otherwise it uses the
        /// collider's own axes and estimates the wheel's lowest point at suspension rest.
        /// </summary>
        public void SetHitData()
        {
            WheelHit wHit;
            if (m_wCollid.GetGroundHit(out wHit))
            {
                m_wForward = wHit.forwardDir;
                m_wRight = wHit.sidewaysDir;
                m_wUp = wHit.normal;
                m_basePoint = wHit.point;
            }
            else
            {
                m_wForward = m_wCollid.transform.forward;
                m_wRight = m_wCollid.transform.right;
                m_wUp = m_wCollid.transform.up;
                // Local offset below the collider center: radius plus the suspension travel above
                // the target position, minus the force application distance. With radius 0.35,
                // suspension 0.3, target 0.5 and force point 0 this is 0.35 + 0.15 = 0.5 below the
                // center.
                Vector3 wPositionB = m_wCollid.center - Vector3.up * (m_wCollid.radius + (m_wCollid.suspensionDistance * (1 - this.m_wCollid.suspensionSpring.targetPosition)) - m_wCollid.forceAppPointDistance);
                m_basePoint = m_wCollid.transform.TransformPoint(wPositionB);
            }
        }

        /// <summary>
        /// Any mode other than None marks the wheel as steering and clears both flags before
        /// setting the one that matches the mode.
        /// </summary>
        public void SetSteeringMode()
        {
            if (this.steerMode == SteeringMode.None)
            {
                m_steer = false;
            }
            else
            {
                m_steer = true;
                m_inverseSteer = false;
                m_driftSteer = false;
                if (this.steerMode == SteeringMode.InverseSteer)
                {
                    m_inverseSteer = true;
                }
                if (this.steerMode == SteeringMode.DriftSteer)
                {
                    m_driftSteer = true;
                }
            }
        }
        /// <summary>
        /// Resets the wheel for a new physics session. The contact frame is refreshed first so the
        /// base point is valid, then old, current and next positions get the same projected point,
        /// so the first measured displacement is zero. Called from InitializeCarPhysics and after a
        /// teleport without reset.
        /// </summary>
        public void Initialize()
        {
            this.SetHitData();
            var rigWorlCenterOfMass = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);
            m_oldWPosition = DVector.ProjectPointOverPlane(this.m_basePoint, rigWorlCenterOfMass, m_wCollid.attachedRigidbody.transform.up);
            m_currWPosition = this.m_oldWPosition;
            m_nextWPosition = this.m_oldWPosition;
            m_currVelocity = Vector3.zero;
            m_currLocalVelocity = Vector2.zero;
            m_currAngularSpeed = 0;
            m_slip = 0;
            // Starting friction for an initialized wheel; ApplyMoveForces overwrites it on the
            // next driving step.
            SetStiffness(2, 2);
            m_wCollid.motorTorque = 0.00001f;
        }
        /// <summary>
        /// A positive stiffness gets the fixed curve shape below; zero or negative gets a curve
        /// with every field at its default zero, which removes friction in that direction.
        /// </summary>
        public void SetStiffness(float forwardStiffness, float sidewayStiffness)
        {
            var zeroFricCurve = new WheelFrictionCurve();
            zeroFricCurve.stiffness = 0;
            if (forwardStiffness > 0)
            {
                WheelFrictionCurve FrictCarve = new WheelFrictionCurve();
                FrictCarve.extremumSlip = 0.4f;
                FrictCarve.extremumValue = 1;
                FrictCarve.asymptoteSlip = 0.8f;
                FrictCarve.asymptoteValue = 0.5f;
                FrictCarve.stiffness = forwardStiffness;
                m_wCollid.forwardFriction = FrictCarve;
            }
            else
            {
                m_wCollid.forwardFriction = zeroFricCurve;
            }
            if (sidewayStiffness > 0)
            {
                WheelFrictionCurve FrictCarve = new WheelFrictionCurve();
                // Sideways grip peaks at a slip equal to the car's stop speed constant.
                FrictCarve.extremumSlip = m_stopSpeed;
                FrictCarve.extremumValue = 1;
                FrictCarve.asymptoteSlip = 0.5f;
                FrictCarve.asymptoteValue = 0.75f;
                FrictCarve.stiffness = sidewayStiffness;
                m_wCollid.sidewaysFriction = FrictCarve;
            }
            else
            {
                m_wCollid.sidewaysFriction = zeroFricCurve;
            }
        }
    }

    //Api properties====================================================================================
    #region
    /// <summary>
    /// Accelerate the car. [Test input: Axis Vertical]
    /// </summary>
    public override float accelAmount
    {
        get
        {
            return m_accelAmount;
        }
        set
        {
            // Out-of-range values are clamped, so 1.4 becomes 1 and -3 becomes -1.
            m_accelAmount = Mathf.Clamp(value, -1, 1);
        }
    }
    /// <summary>
    /// Brake the car. [Test input: Space]
    /// </summary>
    public override float brakeAmount
    {
        get
        {
            return m_brakeAmount;
        }
        set
        {
            m_brakeAmount = Mathf.Clamp(value, 0, 1);
        }
    }
    /// <summary>
    /// Stop the car when the drive is disable. [Test input: C]
    /// </summary>
    public override float handbrakeAmount
    {
        get
        {
            return m_handbrakeAmount;
        }
        set
        {
            m_handbrakeAmount = Mathf.Clamp(value, 0, 1);
        }
    }
    /// <summary>
    /// Steer the enabled wheels. [Test input: Axis Horizontal]
    /// </summary>
    public override float steerAmount
    {
        get
        {
            return m_steerAmount;
        }
        set
        {
            m_steerAmount = Mathf.Clamp(value, -1, 1);
        }
    }
    /// <summary>
    /// Prevent the drift.
    /// </summary>
    public override float sidewayHelpAmount
    {
        get
        {
            return m_sidewayHelpAmount;
        }
        set
        {
            m_sidewayHelpAmount = Mathf.Clamp(value, -1, 1);
        }
    }
    public override float maxSteerAngle
    {
        get
        {
            return m_maxSteerAngle;
        }
        set
        {
            m_maxSteerAngle = Mathf.Clamp(value, 0, 45);
        }
    }
    public override float maxDriftAngle
    {
        get
        {
            return m_maxDriftAngle;
        }
        set
        {
            m_maxDriftAngle = Mathf.Clamp(value, 0, 90);
        }
    }
    /// <summary>
    /// Minimum time in seconds for rice the MaxForwardSpeed.
    /// </summary>
    public override float accelTime
    {
        get
        {
            return m_accelTime;
        }
        set
        {
            // Kept at least 0.1 s because UpdateDesiredSpeed divides by it.
            m_accelTime = Mathf.Max(value, 0.1f);
        }
    }
    /// <summary>
    /// Minimum time in seconds for stop the car from MaxForwardSpeed when braking.
    /// </summary>
    public override float brakeTime
    {
        get
        {
            return m_brakeTime;
        }
        set
        {
            m_brakeTime = Mathf.Max(value, 0.1f);
        }
    }
    /// <summary>
    /// Minimum time in seconds for stop the car from MaxForwardSpeed when no braking or accelerating.
    /// </summary>
    public override float freewheelBrakeTime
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
    public override float maxForwardSpeedKmh
    {
        get
        {
            return m_maxForwardSpeedKmh;
        }
        set
        {
            // Kept at least 2 km/h, the same floor OnValidate applies.
            m_maxForwardSpeedKmh = Mathf.Max(value, 2);
        }
    }
    public override float maxRearSpeedKmh
    {
        get
        {
            return m_maxRearSpeedKmh;
        }
        set
        {
            m_maxRearSpeedKmh = Mathf.Max(value, 2);
        }
    }
    public override float desiredSpeedKmh
    {
        // Converted from m/s: 10 m/s reads as 36 km/h.
        get { return m_desiredSpeed * 3.6f; }
    }
    public override float desiredSpeedMs
    {
        get { return m_desiredSpeed; }
    }
    public override float speedKmh
    {
        // Signed speed on the move plane, positive when the motion lies within 90° of
        // m_moveForward.
        get { return m_currCarSpeedFilter * 3.6f; }
    }
    public override float speedMs
    {
        get { return m_currCarSpeedFilter; }
    }
    public override float accelerationMs2
    {
        get { return m_currCarAccelFilter; }
    }

    /// <summary>
    /// [Output] The current steer angle of the wheels.
    /// </summary>
    public override float steerAngle
    {
        // Maps steer input -1..1 linearly onto -max..max, which equals steerAmount × max: 0.5 with
        // a 30° max gives 15°.
        get { return Mathf.Lerp(-m_maxSteerAngle, m_maxSteerAngle, (m_steerAmount + 1) / 2); }
    }
    /// <summary>
    /// The Current Drift Angle.
    /// </summary>
    public override float driftAngleReal
    {
        get { return m_driftCurrAngle; }
    }
    /// <summary>
    /// The Drift Angle by driftBySteer.
    /// </summary>
    public override float driftAngleBySteer
    {
        // The sign comes from the steer input and the size from m_driftBySteer on its magnitude:
        // steer -0.5, curve value 0.4 and a 35° max give -14°.
        get { return Mathf.Sign(m_steerAmount) * m_maxDriftAngle * m_driftBySteer.Evaluate(Mathf.Abs(m_steerAmount)); }
    }
    public override Vector3 moveDirection
    {
        // Returns the filtered velocity direction, or the zero vector at or below the stop speed;
        // Update relies on the result being either unit length or zero.
        get
        {
            if (speedMs > m_stopSpeed)
                return m_rigVelocityFilter.normalized;
            else
                return Vector3.zero;
        }
    }
    public override Vector3 movePlaneNormal
    {
        get
        {
            return m_movePlaneNormal;
        }
    }
    public override float moveCurveAngle
    {
        get { return m_moveCurveAngleFilter; }
    }

    Vector3 m_rigVelocity;
    Vector3 m_rigVelocityFilter;
    float m_rigSpeedFilterKmh;
    float m_currCarSpeedFilter = 0;
    float m_oldCarSpeedFilter = 0;
    float m_currCarAccelFilter = 0;


    Vector3 m_oldMoveDirection;
    float m_driftCurrAngle = 0;
    float m_moveCurveAngleFilter;

    int m_accelerationBufferIx=0;
    int m_curveAngleBufferIx=0;
    int m_velocityBufferIx = 0;
    float[] m_accelerationBuffer = new float[10];
    float[] m_curveAngleBuffer = new float[10];
    Vector3[] m_velocityBuffer = new Vector3[5];

    /// <summary>
    /// Uses the cached transform, so it is valid only after Awake.
    /// </summary>
    public override Vector3 worldCenterOfMass
    {
        get
        {
            return transform.TransformPoint(m_rigid.centerOfMass);
        }
    }
    public override int groundedWheels
    {
        get { return m_groundedCount; }
    }
    public override bool isInAir
    {
        get { return m_isInAir; }
    }
    public override float timeInAir
    {
        get { return m_timeInAir; }
    }
    public override bool isStuck
    {
        get { return m_isStuck; }
    }
    public override float stuckTime
    {
        get { return m_stuckTime; }
    }

    public override bool isDriveEnable
    {
        get { return m_isDriveEnable; }
    }
    public override bool isKinematicCar
    {
        get { return m_isKinematic; }
    }
    public override int wheelCount
    {
        get { return wheels.Length; }
    }
    #endregion

    /// <summary>
    /// Applies the property setters' minimums to values edited in the inspector, plus a small floor
    /// for the air time and non-negative gravity scales.
    /// </summary>
    void OnValidate()
    {
        m_accelTime = Mathf.Max(m_accelTime, 0.1f);
        m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
        m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
        m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh, 2);
        m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh, 2);

        m_timeForAirMode = Mathf.Max(m_timeForAirMode, 0.001f);
        m_airGravityScale = Mathf.Max(m_airGravityScale, 0);
        m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0);
    }

    //Unity messages====================================================================================
    void Awake()
    {
        transform = this.GetComponent<Transform>();
        m_rigid = this.GetComponent<Rigidbody>();
        // Caps on the body's spin rate and on the speed used to push it out of overlaps.
        m_rigid.maxAngularVelocity = 6;
        m_rigid.maxDepenetrationVelocity = 8;
        if (centerOfMass)
        {
            // Stored in body-local space, as Rigidbody.centerOfMass expects.
            m_rigid.centerOfMass = transform.InverseTransformPoint(centerOfMass.position);
        }
    }
    
    bool m_iniUseGravity;
    /// <summary>
    /// Remembers the gravity setting for OnDisable and turns it off because FixedUpdate applies
    /// scaled gravity itself, then starts or stops the car; runs after Awake, so m_rigid is already
    /// set.
    /// </summary>
    void OnEnable()
    {
        m_iniUseGravity = m_rigid.useGravity;
        //we will manual control of gravity
        m_rigid.useGravity = false;
        SetDriveEnable(m_startCarOnEnableFunction);
    }
    void OnDisable()
    {
        // Restores unit friction and small torques so the colliders behave as ordinary wheels
        // while this component is off.
        DefaultWheelSetup();
        m_rigid.useGravity = m_iniUseGravity;
    }
    void Start()
    {
        m_isInitialized = true;
    }
    void Update()
    {
        if (m_teleporting)
        {
            return;
        }

        // An assigned onInputUpdate handler takes the place of the keyboard test input.
        if (onInputUpdate != null)
        {
            onInputUpdate();
        }
        else if (enableTestInputs)
        {
            TestInputs();
        }

        // A kinematic car still gets its wheel graphics placed from the colliders but skips the
        // curve angle.
        if (m_isKinematic)
        {
            UpdateGraphicWheelTransform();
            return;
        }

        float moveCurveAngle = 0;
        // moveDirection is either a unit vector or zero, so these checks mean both the previous
        // and the current direction exist; otherwise the sample fed to the filter is 0.
        if (m_oldMoveDirection.sqrMagnitude > m_stopSpeed)
        {
            if (this.moveDirection.sqrMagnitude > m_stopSpeed)
            {
                moveCurveAngle = DVector.SignedAngleOverSurface(m_oldMoveDirection, this.moveDirection, m_movePlaneNormal);
            }

        }
        // The raw angle goes to DMathf.LowPassFilter together with its own buffer of 10 values and
        // index.
        m_moveCurveAngleFilter = DMathf.LowPassFilter(moveCurveAngle, ref m_curveAngleBuffer, ref m_curveAngleBufferIx);
        m_oldMoveDirection = this.moveDirection;
    }
    void FixedUpdate()
    {
        if (m_teleporting || m_isKinematic)
        {
            return;
        }

        //Calculate current local car velocity
        m_rigVelocity = m_rigid.velocity;
        // The filtered velocity, from a separate five-entry buffer, drives speed, move direction
        // and drift; the raw velocity is kept for the stop check in CalculateNextCarPositions.
        m_rigVelocityFilter = DVector.LowPassFilter(m_rigid.velocity,ref m_velocityBuffer,ref m_velocityBufferIx);
        m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;

        if (onPreFixedUpdate != null)
        {
            onPreFixedUpdate();
        }

        // The desired speed only changes while driving; with drive off it stays at the zero
        // OffCarSetup left.
        if (m_isDriveEnable)
        {
            UpdateDesiredSpeed();
        }

        // Contacts and positions must be measured before CalculateWheelExtraData and
        // CalculateNextCarPositions read the grounded count, base points and wheel displacements.
        UpdateCurrCarPositions(m_rigVelocityFilter);
        CalculateWheelExtraData();

        // Exactly one of the two force paths runs each step, chosen by drive state.
        if (m_isDriveEnable)
        {
            CalculateNextCarPositions();
            ApplyMoveForces();
        }
        if (!m_isDriveEnable)
        {
            
            ApplyHandBrakeForces();
        }

        // Steering and graphics run in both states after the forces, so the graphics see the drift
        // angle computed this step.
        UpdateWheelSteering();
        UpdateGraphicWheelTransform();

        // Added as acceleration because OnEnable turned off the Rigidbody's own gravity; with the
        // default scales the car falls at 4 g in the air and 1.5 g on the ground.
        if (m_isInAir)
        {
            m_rigid.AddForce(Physics.gravity * m_airGravityScale, ForceMode.Acceleration);
        }
        else
        {
            m_rigid.AddForce(Physics.gravity * m_groundGravityScale, ForceMode.Acceleration);
        }

        if (onPostFixedUpdate != null)
        {
            onPostFixedUpdate();
        }
    }
    /// <summary>
    /// Any ongoing contact marks the car as colliding, which the stuck test needs.
    /// </summary>
    void OnCollisionStay(Collision _colls)
    {
        m_isInCollision = true;
    }
    void OnCollisionExit(Collision _colls)
    {
        m_isInCollision = false;
    }

    //Move Methods==============================================================================
    Vector3 CalculateVelocityChange(Vector3 currVelocity, Vector3 desiredVelocity, float maxVelocityChange)
    {
        Vector3 currMoveVel = currVelocity;
        // Each world axis is clamped separately, so the direction can change: a difference of (30,
        // 0, -5) with a cap of 20 becomes (20, 0, -5).
        Vector3 velocityChange = (desiredVelocity - currMoveVel);
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
        velocityChange.y = Mathf.Clamp(velocityChange.y, -maxVelocityChange, maxVelocityChange);
        return velocityChange;
    }
    void DefaultWheelSetup()
    {
        // Unit friction and tiny torques for every wheel, applied from OnDisable.
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1f, 1f);
            wheels[i].m_wCollid.brakeTorque = 0.01f;
            wheels[i].m_wCollid.motorTorque = 0.01f;
        }
    }
    void OffCarSetup()
    {
        // Clears driving inputs and the desired speed so a restart begins from rest; the handbrake
        // input is left as is. Wheels get unit friction and no torque, so with drive off the car
        // rolls on ordinary WheelCollider physics plus the handbrake forces.
        m_steerAmount = 0;
        m_accelAmount = 0;
        m_brakeAmount = 0;
        m_sidewayHelpAmount = 0;

        m_desiredSpeed = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetStiffness(1f, 1f);
            wheels[i].m_wCollid.brakeTorque = 0;
            wheels[i].m_wCollid.motorTorque = 0;
        }
    }
    void InitializeCarPhysics()
    {
        // Resets filters, air, stuck and speed state, and re-seeds the virtual next pose and the
        // move plane from the current transform. It is needed after any jump in position: wheel
        // velocities are differences from the previous step, and a stale old position would
        // produce one large velocity change.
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

        m_desiredSpeed = 0;
        m_steerAngle = 0;
        m_driftAngle = 0;

        m_nextCarTransform.SetValues(transform);
        m_movePlaneNormal = transform.up;
        m_moveForward = transform.forward;
        m_groundedCount = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Initialize();
            // The car's ground layers reach each wheel here, the only place they are copied.
            wheels[i].m_groundLayers = m_groundLayers;
        }

    }
    void UpdateDesiredSpeed()
    {
        // Rates in m/s per second from the top forward speed (0.2777778 converts km/h to m/s); the
        // time fields above give worked numbers.
        float accelSpeed = m_maxForwardSpeedKmh * 0.2777778f / m_accelTime;
        float brakeSpeed = m_maxForwardSpeedKmh * 0.2777778f / m_brakeTime;
        float driveBreakSpeed = m_maxForwardSpeedKmh * 0.2777778f / m_freewheelBrakeTime;
        float absAccelAmount = Mathf.Abs(m_accelAmount);

        //Brake -------------------
        if (m_brakeAmount > 0)
        {
            // Braking moves the desired speed toward zero at brakeAmount × brake rate and stops at
            // zero, never crossing into the other direction.
            if (m_desiredSpeed > 0)
            {
                m_desiredSpeed -= m_brakeAmount * brakeSpeed * Time.deltaTime;
                if (m_desiredSpeed < 0)
                {
                    m_desiredSpeed = 0;
                }
            }
            else if (m_desiredSpeed < 0)
            {
                m_desiredSpeed += m_brakeAmount * brakeSpeed * Time.deltaTime;
                if (m_desiredSpeed > 0)
                {
                    m_desiredSpeed = 0;
                }
            }
        }
        //Accelerate --------------
        else if (m_accelAmount > 0)
        {
            // Forward input while the desired speed is still negative uses the brake rate until
            // zero is passed, and the acceleration rate on the following steps.
            if (m_desiredSpeed >= 0)
            {
                m_desiredSpeed += absAccelAmount * accelSpeed * Time.deltaTime;
            }
            else
            {
                m_desiredSpeed += absAccelAmount * brakeSpeed * Time.deltaTime;
            }

        }
        //Decelerate (Reverse)----------------
        else if (m_accelAmount < 0)
        {
            // Mirror of the forward case for reverse input.
            if (m_desiredSpeed <= 0)
            {
                m_desiredSpeed -= absAccelAmount * accelSpeed * Time.deltaTime;
            }
            else
            {
                m_desiredSpeed -= absAccelAmount * brakeSpeed * Time.deltaTime;
            }
        }
        else
        {
            // With no input the speed coasts toward zero at the freewheel rate and stops there;
            // 33.33 m/s over 20 s removes about 0.033 m/s per 0.02 s step.
            if (m_desiredSpeed > 0)
            {
                m_desiredSpeed -= driveBreakSpeed * Time.deltaTime;
                if (m_desiredSpeed < 0)
                {
                    m_desiredSpeed = 0;
                }
            }
            else if (m_desiredSpeed < 0)
            {
                m_desiredSpeed += driveBreakSpeed * Time.deltaTime;
                if (m_desiredSpeed > 0)
                {
                    m_desiredSpeed = 0;
                }
            }
        }
        // The handbrake scales the result on every step, so a full handbrake zeroes it at once.
        m_desiredSpeed = m_desiredSpeed * (1f - Mathf.Clamp01(m_handbrakeAmount));
        // Final clamp to the reverse and forward limits in m/s: 20 km/h reverse gives -5.56 m/s.
        m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh * 0.2777778f, m_maxForwardSpeedKmh * 0.2777778f);
    }
    void UpdateCurrCarPositions(Vector3 currCarVelocity)
    {
        // Speed is measured on the previous step's move plane, before the plane is recomputed
        // below.
        Vector3 rigVelocityProjOverNormal = Vector3.ProjectOnPlane(m_rigVelocityFilter, m_movePlaneNormal);
        float angleToMoveForward = Vector3.Angle(m_moveForward, rigVelocityProjOverNormal);

        float speedSign = 1;
        // Motion more than 90° away from m_moveForward counts as reverse, so the speed becomes
        // negative.
        if (angleToMoveForward > 90)
        {
            speedSign = -1;
        }
        m_currCarSpeedFilter = speedSign * rigVelocityProjOverNormal.magnitude;
        // Raw acceleration is the change in signed speed over one step, then smoothed with its own
        // buffer.
        float currAccel = (m_currCarSpeedFilter - m_oldCarSpeedFilter) / Time.deltaTime;
        m_oldCarSpeedFilter = m_currCarSpeedFilter;
        m_currCarAccelFilter = DMathf.LowPassFilter(currAccel, ref m_accelerationBuffer, ref m_accelerationBufferIx);

        m_movePlaneNormal = Vector3.zero;
        m_groundedCount = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].isGrounded)
            {
                m_movePlaneNormal += wheels[i].m_wUp;
                m_groundedCount++;
            }
        }
        // Fewer than two grounded wheels fall back to world up.
        if (m_groundedCount >= 2)
        {
            m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
        }
        else
        {
            m_movePlaneNormal = Vector3.up;
        }

        //Calculate in air features
        m_oldIsInAir = m_isInAir;
        // Two or fewer grounded wheels run the air timer, so a four-wheel car on two wheels also
        // turns airborne after m_timeForAirMode; the flag clears once three or more wheels touch
        // ground.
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
            m_timeInAir = 0;
        }

        if (!m_oldIsInAir && m_isInAir)
        {
            // Marks the take-off point in the scene view for five seconds.
            Debug.DrawRay(this.worldCenterOfMass, transform.up, Color.black, 5f);
        }

        //Calculate is stuck
        if (m_groundedCount >= 2 && Mathf.Abs(m_desiredSpeed) > m_stopSpeed && Mathf.Abs(speedKmh * 0.2777778f) <= 0.4f && m_isInCollision)
        {
            // Stuck requires at least two grounded wheels, a desired speed above 0.2 m/s, a
            // measured speed of at most 0.4 m/s (speedKmh converted back) and an ongoing
            // collision; the timer resets as soon as any condition fails.
            m_isStuck = true;
            m_stuckTime += Time.deltaTime;
        }
        else
        {
            m_isStuck = false;
            m_stuckTime = 0;
        }
        if (currCarVelocity.magnitude > m_stopSpeed)
        {
            m_moveForward = Vector3.ProjectOnPlane(transform.forward, m_movePlaneNormal).normalized;
        }
        else
        {
            m_moveForward = Vector3.ProjectOnPlane(transform.forward, m_movePlaneNormal).normalized;
        }
        //Calculate projected wheel positions over car plane
        for (int i = 0; i < wheels.Length; i++)
        {
            // Each wheel's contact frame is refreshed and its base point is projected onto the
            // plane through the center of mass along the car's up; the displacement since the last
            // step is stored before the old position is overwritten.
            wheels[i].SetHitData();
            wheels[i].m_currWPosition = DVector.ProjectPointOverPlane(wheels[i].m_basePoint, worldCenterOfMass, transform.up);

            //Srores the velocity of wheel
            wheels[i].m_currVelocity = wheels[i].m_currWPosition - wheels[i].m_oldWPosition;
            wheels[i].m_oldWPosition = wheels[i].m_currWPosition;
        }
    }
    void CalculateWheelExtraData()
    {
        //Calculate extra wheel features
        for (int i = 0; i < wheels.Length; i++)
        {
            // Body velocity at the contact, split into forward (y) and sideways (x) parts on the
            // contact surface.
            wheels[i].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);
            var rigOverSurface = Vector3.ProjectOnPlane(wheels[i].m_currRigVelocity, wheels[i].m_wUp);
            wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(rigOverSurface, wheels[i].m_wForward);
            wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(rigOverSurface, wheels[i].m_wRight);

            // The wheel-point displacement is turned into a speed and split the same way.
            var wOverPlane = Vector3.ProjectOnPlane(wheels[i].m_currVelocity / Time.deltaTime, wheels[i].m_wUp);
            wheels[i].m_currLocalVelocity.y = Vector3.Dot(wOverPlane, wheels[i].m_wForward);
            wheels[i].m_currLocalVelocity.x = Vector3.Dot(wOverPlane, wheels[i].m_wRight);
            // Slip compares the body velocity at the wheel with straight-ahead motion at the
            // desired speed: local (1, 9) against (0, 10) gives √2 ≈ 1.41.
            Vector2 v2Brake = new Vector2(0, m_desiredSpeed);
            wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, v2Brake);

            // Spin follows the ground speed only when the wheel is grounded, DMathf.SameSign holds
            // for desired and measured speed, and the desired speed is nonzero; otherwise the
            // wheel spins at the desired speed and slip is zero. ω = v / r, so 10 m/s on a 0.35 m
            // radius gives about 28.6 rad/s.
            if (wheels[i].isGrounded && DMathf.SameSign(m_desiredSpeed, this.speedMs) && m_desiredSpeed != 0)
            {
                wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
            }
            else
            {
                wheels[i].m_currAngularSpeed = m_desiredSpeed / wheels[i].m_wCollid.radius;
                wheels[i].m_slip = 0;
            }

            // With drive off, spin and slip come from the body's motion, overriding the branch
            // above.
            if (!m_isDriveEnable)
            {
                wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
                wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, v2Brake);
            }

        }
    }

    void CalculateNextCarPositions()
    {
        // The handling amount scales both angles; with 0.2 in the air, a 15° steer becomes 3°.
        if (m_isInAir)
        {
            m_steerAngle = this.steerAngle * m_airHandleAmount;
            m_driftAngle = driftAngleBySteer * m_airHandleAmount;
        }
        else
        {
            m_steerAngle = this.steerAngle * m_groundHandleAmount;
            m_driftAngle = driftAngleBySteer * m_groundHandleAmount;
        }
        
        // Degrees turned this step are the steer angle × max steer speed × speed curve × step
        // time. A 15° steer, speed 10, curve 0.15 at standstill and a 0.02 s step give 0.45°; at
        // 85 km/h the curve is 1 and the result is 3°.
        float angleByStep = m_steerAngle * m_maxSteerAngleSpeed * m_steerAngleSpeedByCarSpeed.Evaluate(this.speedKmh) * Time.deltaTime;
        // Mathf.Sign returns 1 for zero, so a zero desired speed counts as forward.
        float moveDirection = Mathf.Sign(m_desiredSpeed);
        // The step turn is multiplied by the direction sign, so its sense flips in reverse; the
        // drift rotation uses the unsigned step plus the drift angle and is applied only going
        // forward.
        Quaternion rotationByStep = Quaternion.Euler(0, moveDirection * angleByStep, 0);
        Quaternion rotationByStepWithDrift = Quaternion.Euler(0, angleByStep + m_driftAngle, 0);

        //Calculate next position
        m_localCarForward = transform.InverseTransformDirection(m_moveForward).normalized;
        // The move forward is taken into car space, flipped for reverse, rotated by the step and
        // brought back to world space.
        Vector3 newMoveForward = transform.TransformDirection(rotationByStep * (m_localCarForward * moveDirection));

        // Sideways direction on the move plane, scaled by the help amount and rotated the same
        // way.
        Vector3 normalOfMoveForward = transform.InverseTransformDirection(Vector3.Cross(m_movePlaneNormal, m_moveForward)).normalized;
        Vector3 sidewaysHelp = transform.TransformDirection(rotationByStep * (normalOfMoveForward * m_sidewayHelpAmount));

        //Stop car when is desired
        if (m_rigVelocity.magnitude < m_stopSpeed || m_desiredSpeed < m_stopSpeed)
        {
            // The push is dropped when the body is almost still or the desired speed is below the
            // stop speed, which covers every negative desired speed.
            sidewaysHelp = Vector3.zero;
        }
        //Calculate next desired position
        Vector3 moveStep = (newMoveForward + sidewaysHelp).normalized * Mathf.Abs(m_desiredSpeed) * Time.deltaTime;
        // The step length is |desired speed| × step time, flattened onto the move plane before it
        // is added: 10 m/s over 0.02 s moves 0.2 m.
        Vector3 newPosition = transform.position + Vector3.ProjectOnPlane(moveStep, m_movePlaneNormal);

        //Calculate next rotation
        Quaternion newRotation = transform.rotation;
        // Above the stop speed the pose looks along the new direction with the plane normal as up;
        // forward motion adds the step rotation plus drift, and reverse looks along the direction
        // flipped back toward the car's front and adds only the step rotation.
        if (Mathf.Abs(m_desiredSpeed) > m_stopSpeed)
        {
            if (moveDirection > 0)
            {
                newRotation = Quaternion.LookRotation(newMoveForward, m_movePlaneNormal) * rotationByStepWithDrift;
            }
            else
            {
                newRotation = Quaternion.LookRotation(moveDirection * newMoveForward, m_movePlaneNormal) * rotationByStep;
            }
        }
        else
        {
            // Almost stopped: the car keeps its current rotation.
            newRotation = transform.rotation;
        }



        // Only the wheel target points use this pose; the body is moved by forces, never assigned
        // to it.
        m_nextCarTransform = new DVirtualTransform(newPosition, newRotation);

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetNextWPosition(m_nextCarTransform, transform);

        }

    }
    void ApplyMoveForces()
    {
        // A stuck car gets a quarter of every wheel's velocity change.
        float stuckAccel = 1;
        if (m_isStuck)
        {
            stuckAccel = 0.25f;
        }
        //Apply Wheels static friction
        for (int i = 0; i < wheels.Length; i++)
        {
            // Both vectors are per-step displacements: the target is the gap to where the
            // predicted pose puts the wheel, and the current one is how far the wheel moved last
            // step. Their clamped difference is applied as an instant velocity change at the wheel
            // point.
            Vector3 nextWheelVel = wheels[i].m_nextWPosition - wheels[i].m_currWPosition;
            Vector3 currWheelVel = wheels[i].m_currVelocity;
            Vector3 velChange = CalculateVelocityChange(currWheelVel, nextWheelVel, m_maxWheelVelChange);

            // A wheel off the ground contributes only the air handling share, e.g. 0.2 of the
            // change, or 0.05 when the car is also stuck.
            float airHandler = stuckAccel * m_airHandleAmount;
            if (wheels[i].isGrounded)
            {
                airHandler = stuckAccel;
            }
            m_rigid.AddForceAtPosition(velChange * airHandler, wheels[i].m_currWPosition, ForceMode.VelocityChange);

            if (wheels[i].isGrounded)
            {
                // Motor torque is set only when the body is almost still, proportional to the
                // desired speed (10 m/s gives 100).
                if (m_rigid.velocity.magnitude <= m_stopSpeed)
                {
                    wheels[i].m_wCollid.motorTorque = m_desiredSpeed * 10;
                }
            }
            // handAmout is 1 at zero desired speed, 0.5 at 0.1 m/s and 0 from the stop speed
            // upward. Handbrake wheels regain friction, and every wheel gets brake torque, only as
            // the car comes to rest; other wheels always drive with zero friction.
            float handAmout = Mathf.Clamp01(1f - Mathf.Abs(m_desiredSpeed) / m_stopSpeed);
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(handAmout, handAmout);
            }
            else
            {
                wheels[i].SetStiffness(0, 0);
            }
            wheels[i].m_wCollid.brakeTorque = 10 * handAmout;

        }
        // Angular velocity is cleared on the take-off step, and with two or fewer grounded wheels
        // only the world-y spin is kept.
        if (!m_oldIsInAir && m_isInAir)
        {
            m_rigid.angularVelocity = Vector3.zero;
        }
        if (m_groundedCount <= 2)
        {
            m_rigid.angularVelocity = new Vector3(0, m_rigid.angularVelocity.y, 0);
        }
        // While stuck and steering, a local yaw velocity change of the effective steer angle times
        // the help factor is added.
        if (m_isStuck && m_steerAmount!=0)
        {
            m_rigid.AddRelativeTorque(new Vector3(0, m_steerAngle * m_SteerHelpWhenStocked, 0), ForceMode.VelocityChange);
        }
    }
    void ApplyHandBrakeForces()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            // Braking with drive off for handbrake wheels: stiffness rises from 1 toward 2 and
            // brake torque grows with speed, so a full handbrake at 5 m/s gives 500.
            float handAmount = Mathf.Clamp01(m_handbrakeAmount);
            if (wheels[i].isHandbrake)
            {
                wheels[i].SetStiffness(1 + handAmount, 1 + handAmount);
                wheels[i].m_wCollid.brakeTorque = 100 * handAmount * Mathf.Abs(speedMs);
            }
        }
    }
    void UpdateWheelSteering()
    {
        // Signed angle between the filtered velocity and the car's forward around the car's up;
        // forced to 0 at or below the stop speed.
        m_driftCurrAngle = DVector.SignedAngleOverSurface(m_rigVelocityFilter, transform.forward, transform.up);
        if (speedMs <= m_stopSpeed)
        {
            m_driftCurrAngle = 0;
        }
        for (int i = 0; i < wheels.Length; i++)
        {
            // Steering flags are refreshed from the mode every step, so mode changes apply at
            // once.
            wheels[i].SetSteeringMode();
            if (wheels[i].isSteer)
            {
                // While driving, the turn comes from forces, so collider steering is zero except
                // on drift-steer wheels, which take the negated drift angle above 5 km/h and the
                // effective steer angle below it.
                if (m_isDriveEnable)
                {
                    if (wheels[i].isDriftSteer)
                    {
                        if (speedKmh > 5)
                        {
                            wheels[i].m_wCollid.steerAngle = -m_driftCurrAngle;
                        }
                        else
                        {
                            wheels[i].m_wCollid.steerAngle = m_steerAngle;
                        }
                    }
                    else
                    {
                        wheels[i].m_wCollid.steerAngle = 0;
                    }
                }
                else
                {
                    // With drive off, steering wheels turn their colliders by raw input ×
                    // m_maxGraphicSteer, negated for inverse-steer wheels, so the car steers
                    // through WheelCollider physics.
                    float steerMult = 1;
                    if (wheels[i].isInverseSteer)
                    {
                        steerMult = -1;
                    }
                    wheels[i].m_wCollid.steerAngle = steerMult * m_steerAmount * m_maxGraphicSteer;
                }
            }
            else
            {
                wheels[i].m_wCollid.steerAngle = 0;
            }
        }
    }
    void UpdateGraphicWheelTransform()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].m_graphicTransform != null)
            {

                Transform graphT = wheels[i].m_graphicTransform;

                Quaternion quat = Quaternion.identity;
                Vector3 pos = Vector3.zero;
                // Position comes from the collider's world pose, but rotation is rebuilt below
                // from the collider transform so spin and steer come from this class's own values.
                wheels[i].m_wCollid.GetWorldPose(out pos, out quat);
                graphT.position = pos;
                // Mirrors the collider rule, except that a drift-steer wheel below 5 km/h shows
                // the input-based angle rather than m_steerAngle.
                if (wheels[i].m_steer)
                {
                    if (wheels[i].isDriftSteer && speedKmh > 5)
                    {

                        wheels[i].m_steerAngle = -m_driftCurrAngle;
                    }
                    else
                    {
                        float steerMult = 1;
                        if (wheels[i].isInverseSteer)
                        {
                            steerMult = -1;
                        }
                        wheels[i].m_steerAngle = steerMult * m_steerAmount * m_maxGraphicSteer;
                    }
                }
                else
                {
                    wheels[i].m_steerAngle = 0;
                }

                // The spin magnitude goes through m_GraphicSpinVsRealSpin and keeps its sign; with
                // the default keys a real 20 rad/s shows as 15 and 80 as 40. The angle advances at
                // that rate, wraps by 2π and is converted to degrees for the X rotation.
                float angularSpeedSign = Mathf.Sign(wheels[i].m_currAngularSpeed);
                float angularSpeedAbs = Mathf.Abs(wheels[i].m_currAngularSpeed);
                float graphSpeedAbs = m_GraphicSpinVsRealSpin.Evaluate(angularSpeedAbs);
                float graphSpeed = angularSpeedSign * graphSpeedAbs;
                wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + graphSpeed * Time.deltaTime) % (Mathf.PI * 2);

                graphT.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg, wheels[i].m_steerAngle, 0);

            }
        }
    }
    IEnumerator m_execTeleportCoroutine;
    /// <summary>
    /// Runs the move over several frames while m_teleporting pauses both update loops.
    /// </summary>
    IEnumerator TeleportCoroutine(Vector3 position, Quaternion rotation, bool resetPhysics)
    {
        Debug.DrawRay(transform.position, Vector3.up * 3f, Color.black, 10f);
        m_teleporting = true;
        // Set transform properties
        if (resetPhysics)
        {
            // A resetting move zeroes velocities while the body is still dynamic, makes it
            // kinematic and sets the transform; a plain move sets the Rigidbody position and
            // rotation and keeps the motion.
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


        //Is necesary update physics 3 or 5 times in order to respond ok
        bool isInPosition = false;
        int frameCount = 0;
        // Waits one frame at a time, at most six, until the transform is within 0.1 m of the
        // target.
        while (!isInPosition && frameCount < 6)
        {
            frameCount++;
            isInPosition = (Vector3.Distance(position, transform.position) < 0.1f);
            //Wait for fixed update is not reliable
            yield return null;
        }

        // A reset then clears all car state and restarts the body from rest as dynamic; a plain
        // move re-initializes only the wheels, so their old positions match the new place.
        if (resetPhysics)
        {
            InitializeCarPhysics();


            m_rigid.isKinematic = false;
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;


        }
        else
        {
            for (int i = 0; i < this.wheels.Length; i++)
            {
                wheels[i].Initialize();
            }
        }

        // Clearing the flag lets Update and FixedUpdate resume.
        m_teleporting = false;
        Debug.DrawRay(transform.position, Vector3.up * 3f, Color.blue, 10f);
    }

    void TestInputs()
    {
        // Both axes go through the clamping properties.
        float steer = Input.GetAxis("Horizontal");
        float accel = Input.GetAxis("Vertical");
        steerAmount = steer;
        accelAmount = accel;

        // Holding Jump raises braking by 2 per second, reaching 1 in 0.5 s, and releasing lowers
        // it at the same rate; the property keeps it in [0, 1].
        if (Input.GetButton("Jump"))
        {
            brakeAmount += Time.deltaTime / 0.5f;
        }
        else
        {
            brakeAmount -= Time.deltaTime / 0.5f;
        }

        // The handbrake field is written directly, as 0 or 1.
        if (Input.GetKey(KeyCode.C))
        {
            m_handbrakeAmount = 1;
        }
        else
        {
            m_handbrakeAmount = 0;
        }

        // Z toggles the drive state; X toggles kinematic mode.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            SetDriveEnable(!isDriveEnable);
        }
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
    }

    //Api methods===========================================================================================================
    public override Wheel_smodel GetWheel(int wheelIndex)
    {
        // Valid indices run from 0 to wheelCount - 1; any other index throws
        // IndexOutOfRangeException.
        return this.wheels[wheelIndex];
    }
    public override void Spawn(Vector3 position, Quaternion rotation)
    {
        // Spawn is refused while a teleport runs; otherwise any stored coroutine is stopped and a
        // resetting move starts.
        if (m_teleporting)
        {
            Debug.Log("Spawn fails. The car is teleporting right now.");
            return;
        }
        if (m_execTeleportCoroutine != null)
        {
            StopCoroutine(m_execTeleportCoroutine);
        }
        m_execTeleportCoroutine = TeleportCoroutine(position, rotation, true);
        StartCoroutine(m_execTeleportCoroutine);
    }
    public override void Teleport(Vector3 position, Quaternion rotation)
    {
        // Teleport interrupts a running move; if one was mid-way, the body's kinematic flag is
        // restored from m_isKinematic before the new move without reset starts.
        if (m_execTeleportCoroutine != null)
        {
            StopCoroutine(m_execTeleportCoroutine);
        }
        if (m_teleporting)
        {
            m_rigid.isKinematic = m_isKinematic;
        }
        m_execTeleportCoroutine = TeleportCoroutine(position, rotation, false);
        StartCoroutine(m_execTeleportCoroutine);
    }

    public override void SetDriveEnable(bool enable)
    {
        // Enabling always re-initializes physics, even when the car is already on; the start and
        // turn-off events fire only on an actual change.
        bool changeState = (m_isDriveEnable == enable) ? false : true;
        if (enable)
        {
            InitializeCarPhysics();
            m_isDriveEnable = true;
            if(changeState && onStartCar!=null)
            {
                onStartCar();
            }
        }
        else
        {
            m_isDriveEnable = false;
            // Turning off clears inputs and wheel torques through OffCarSetup.
            OffCarSetup();
            if (changeState && onTurnOffCar != null)
            {
                onTurnOffCar();
            }
        }
    }
    public override void SetAsKinematic()
    {
        // Clears inputs, zeroes motion while the body is still dynamic, then freezes it and resets
        // state; the drive state itself is left unchanged.
        m_isKinematic = true;
        Debug.DrawRay(this.transform.position, Vector3.up * 5, Color.black, 10);

        OffCarSetup();
        if (!m_rigid.isKinematic)
        {
            m_rigid.velocity = Vector3.zero;
            m_rigid.angularVelocity = Vector3.zero;
        }
        m_rigid.isKinematic = true;
        InitializeCarPhysics();
    }
    public override void SetAsNonKinematic(bool resetVelocity)
    {
        SetAsNonKinematic(0);
    }
    public override void SetAsNonKinematic(float startSpeed)
    {
        // Physics comes back on from rest and state is reset before the flag clears, so
        // FixedUpdate resumes with fresh filters.
        Debug.DrawRay(this.transform.position, Vector3.up * 5, Color.blue, 10);

        m_rigid.isKinematic = false;

        m_rigid.velocity = Vector3.zero;
        m_rigid.angularVelocity = Vector3.zero;
        InitializeCarPhysics();
        m_isKinematic = false;
    }
    public System.Type GetAttachedType()
    {
        return this.GetType();
    }
    public MonoBehaviour GetAttachedMonoBehaviour()
    {
        return this;
    }
    public bool IsInitialized()
    {
        return m_isInitialized;
    }
}
