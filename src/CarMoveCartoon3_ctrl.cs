/*
 * Drives a Rigidbody car in a cartoon style. Each physics step it moves a target speed according
 * to the accel, brake and handbrake inputs, predicts where the body should be on the next step,
 * and pushes each wheel point toward that predicted spot with clamped velocity-change forces.
 * FixedUpdate runs these stages in a fixed order: filter the body velocity, update the target
 * speed, measure the current state (ground plane, air and stuck state, wheel points), derive
 * per-wheel speeds and slip, predict the next pose, apply forces, then set collider steering and
 * place the wheel meshes. Gravity is added by hand with separate air and ground scales, so the
 * body's built-in gravity is off while the component is enabled. The car writes straight into the
 * public fields of the nested wheel type. Teleport and spawn run as a coroutine that pauses both
 * update loops through m_teleporting, and kinematic mode stops physics while the wheel meshes keep
 * following their colliders.
 */
using UnityEngine;
using System;
using System.Collections;
using LorbeNix;

/// <summary>
/// Awake reads the Rigidbody without a null check, so it must sit on the same GameObject.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon3_ctrl : CarMove_ctrl 
{
	#region PUBLIC_VARIABLES
	/// <summary>
	/// Every wheel loop reads m_wCollid without a null check, so each entry needs its
	/// WheelCollider. With two or fewer wheels grounded, the car counts as airborne once
	/// m_timeForAirMode has passed.
	/// </summary>
	[HeaderAttribute("Components Setup")]

	[SerializeField]
	private WheelCartoon_smodel[] wheels =new WheelCartoon_smodel[4];

	[SerializeField]
	private DDebugField d_debug;

	/// <summary>
	/// Read only in OnEnable and passed to SetDriveEnable. False leaves the car off, so handbrake
	/// forces run instead of drive forces.
	/// </summary>
	[Tooltip("If is true, the car will be started at OnEnable function ")]
	[SerializeField]
	private bool m_startCarOnEnableFunction = true;

	/// <summary>
	/// Only SetDriveEnable and EnableCarMoveCtrl change this. FixedUpdate runs UpdateDesiredSpeed
	/// and the drive forces only while it is true.
	/// </summary>
	[Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
	[ReadOnly]
	[SerializeField]
	private bool m_isDriveEnable = false;

	/// <summary>
	/// Set by EnableCarMoveCtrl(false). With drive off and this flag true, FixedUpdate applies
	/// neither drive nor handbrake forces.
	/// </summary>
	[SerializeField]
	[ReadOnly]
	private bool m_specialMove = false;

	/// <summary>
	/// While true, FixedUpdate returns at once and Update only moves the wheel meshes.
	/// </summary>
	[Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
	[ReadOnly]
	[SerializeField]
	private bool m_isKinematic = false;


	[HeaderAttribute("Move Inputs")]

	[Tooltip("Accelerate the car. [Test input: Axis Vertical]")]
	[Range(-1,1)]
	[SerializeField]
	private float m_accelAmount =0f;

	/// <summary>
	/// Any value above zero makes UpdateDesiredSpeed ignore accelAmount and pull the target speed
	/// toward zero.
	/// </summary>
	[Tooltip("Brake the car. [Test input: Space]")]
	[Range(0,1)]
	[SerializeField]
	private float m_brakeAmount =0f;  

	[Tooltip("Steer the enabled wheels. [Test input: Axis Horizontal]")]
	[Range(-1,1)]
	[SerializeField]
	private float m_steerAmount =0f;

	/// <summary>
	/// Scales a sideways push added to the predicted move. It is ignored while the body or the
	/// target speed is below m_stopSpeed, which covers all reversing.
	/// </summary>
	[Tooltip("Prevent drift.")]
	[Range(-1,1)]
	[SerializeField]
	private float m_sidewayHelpAmount =0f;

	/// <summary>
	/// While drive is on, the target speed is multiplied by (1 - value) each step. While drive is
	/// off, it scales friction and brake torque on handbrake wheels.
	/// </summary>
	[Tooltip("Keep car stoped when drive is disable. [Test input: C]")]
	[Range(0,1)]
	[SerializeField]
	private float m_handbrakeAmount =0f;

	/// <summary>
	/// Sampled at |steerAmount| in driftAngleBySteer, then multiplied by m_maxDriftAngle and given
	/// the steer sign.
	/// </summary>
	[Tooltip("Use in order to regulate the drift according to steer. \n-Vertical axis: DriftAmount [0,1] \n-Horizontal axis: SteerAmount [0,1]")]
	[SerializeField]
	private AnimationCurve m_driftBySteer;


	/// <summary>
	/// Evaluated at the signed speed in km/h to scale the yaw rate. With these keys the factor is
	/// 0.15 at standstill, 1 at 85 km/h, and also 1 when reversing at 40 km/h.
	/// </summary>
	[HeaderAttribute("Steer Setup")]

	[Tooltip("Use in order to regulate the steering according to car speed. \n-Vertical axis: SteerSpeed [0,1] \n-Horizontal axis: SpeedKmh [-Infi,Infi]")]
	[SerializeField]
	private AnimationCurve m_steerAngleSpeedByCarSpeed = 
		new AnimationCurve(new Keyframe(-40, 1f, -0.0005892909f, -0.0005892909f), 
			new Keyframe(0f, 0.15f, -0.03967234f, 0.0f), 
			new Keyframe(29.75f, 0.4912271f, 0.02371502f, 0.02371502f), 
			new Keyframe(51f, 0.8339623f, 0.01057506f, 0.01057506f), 
			new Keyframe(85f, 1f, 0.0f, 0.0f));

	/// <summary>
	/// Multiplier from steer angle to yaw rate: a 15 degree steer at curve factor 1 turns the
	/// predicted pose 150 degrees per second.
	/// </summary>
	[Range(0,35)]
	[SerializeField]
	private float m_maxSteerAngleSpeed = 10f;
	 

	[Range(0,45)]
	[SerializeField]
	private float m_maxSteerAngle = 30f;

	[Range(0,90)]
	[SerializeField]
	private float m_maxDriftAngle = 35f;

	/// <summary>
	/// Scale of the yaw velocity change added each step while the car is stuck and steering.
	/// </summary>
	[Range(0,1)]
	[SerializeField]
	private float m_SteerHelpWhenStocked = 1f;
	

	[HeaderAttribute("Move Setup")]

	[SerializeField]
	private LayerMask m_groundLayers = -1;

	/// <summary>
	/// Together with m_maxForwardSpeedKmh these times set the rates in UpdateDesiredSpeed.
	/// OnValidate and the setters keep each at 0.1 s or more, so the divisions stay finite.
	/// </summary>
	[Tooltip("Minimum time in seconds for rice the MaxForwardSpeed")]
	[SerializeField]
	private float m_accelTime = 2f;

	[Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when braking")]
	[SerializeField]
	private float m_brakeTime = 2f;

	[Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when no braking or accelerating")]
	[SerializeField]
	private float m_freewheelBrakeTime = 20f;

	[SerializeField]
	private float m_maxForwardSpeedKmh = 120f;

	[SerializeField]
	private float m_maxRearSpeedKmh = 20f;

	/// <summary>
	/// Per-axis cap on each wheel's correction in ApplyMoveForces. It clamps a difference of
	/// per-step displacements, which is then applied as a velocity change.
	/// </summary>
	[Range(0,50)]
	[SerializeField]
	private float m_maxWheelVelChange = 20f; 


	 
	/// <summary>
	/// m_timeForAirMode is how long, in seconds, two or fewer wheels must stay grounded before
	/// isInAir turns true.
	/// </summary>
	[HeaderAttribute("Air vs Ground")]

	[SerializeField]
	private float m_timeForAirMode = 0.2f;

	/// <summary>
	/// Multiplier on Physics.gravity while airborne; m_groundGravityScale replaces it on the
	/// ground.
	/// </summary>
	[SerializeField]
	private float m_airGravityScale = 4f;

	/// <summary>
	/// Share of the steer and drift angle kept in the air, and the weight of corrections on wheels
	/// that are not grounded.
	/// </summary>
	[Range(0,1)]
	[SerializeField]
	private float m_airHandleAmount = 0.2f;


	[Space(10)]

	[SerializeField]
	private float m_groundGravityScale = 1.5f;

	/// <summary>
	/// Share of the steer and drift angle kept on the ground in CalculateNextCarPositions.
	/// </summary>
	[Range(0,1)]
	[SerializeField]
	private float m_groundHandleAmount = 1f;
	

	/// <summary>
	/// Maps real wheel spin in rad/s to displayed spin. With these keys, 20 rad/s shows as 15 and
	/// 80 rad/s shows as 40.
	/// </summary>
	[HeaderAttribute("Graphic Setup")]

	[Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
	[SerializeField]
	private AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(
		new Keyframe(0,0,1.080649f,1.080649f), 
		new Keyframe(20f,15f,0.6294742f,0.6294742f), 
		new Keyframe(55.2683f,34.6055f,0.3979239f,0.3979239f), 
		new Keyframe(80,40,0,0)
	);

	/// <summary>
	/// Steer angle in degrees at full input, used on the wheel meshes and, while drive is off, on
	/// the colliders.
	/// </summary>
	[Range(0,90)]
	[SerializeField]
	private float m_maxGraphicSteer = 35f;

	#endregion PUBLIC_VARIABLES
	 


	#region INHERITED_PROPERTIES 
	/// <summary>
	/// Each setter clamps to the Range on its backing field, so scripts cannot set values the
	/// Inspector would reject.
	/// </summary>
	public override float accelAmount{get{return m_accelAmount;} set{m_accelAmount=Mathf.Clamp(value,-1,1);}} 

	public override float brakeAmount{get{return m_brakeAmount;} set{m_brakeAmount=Mathf.Clamp(value,0,1);}} 

	public override float handbrakeAmount{get{return m_handbrakeAmount;} set{m_handbrakeAmount=Mathf.Clamp(value,0,1);}} 

	public override float steerAmount{get{return m_steerAmount;} set{m_steerAmount=Mathf.Clamp(value,-1,1);}} 

	public override float sidewayHelpAmount{get{return m_sidewayHelpAmount;} set{m_sidewayHelpAmount=Mathf.Clamp(value,-1,1);}} 

	public override float maxSteerAngle{get{return m_maxSteerAngle;} set{m_maxSteerAngle=Mathf.Clamp(value,0,45);}} 

	public override float maxDriftAngle{get{return m_maxDriftAngle;} set{m_maxDriftAngle=Mathf.Clamp(value,0,90);}} 

	/// <summary>
	/// These floors match OnValidate: 0.1 s for the times and 2 km/h for the top speeds.
	/// </summary>
	public override float accelTime{get{return m_accelTime;} set{m_accelTime=Mathf.Max(value,0.1f);}} 

	public override float brakeTime{get{return m_brakeTime;} set{m_brakeTime=Mathf.Max(value,0.1f);}} 

	public override float freewheelBrakeTime{get{return m_freewheelBrakeTime;} set{m_freewheelBrakeTime=Mathf.Max(value,0.1f);}} 

	public override float maxForwardSpeedKmh{get{return m_maxForwardSpeedKmh;} set{m_maxForwardSpeedKmh=Mathf.Max(value,2);}} 

	public override float maxRearSpeedKmh{get{return m_maxRearSpeedKmh;} set{m_maxRearSpeedKmh=Mathf.Max(value,2);}} 

	/// <summary>
	/// Signed target speed; a negative value means reversing. Multiplying by 3.6 converts m/s to
	/// km/h.
	/// </summary>
	public override float desiredSpeedKmh{ get{return m_desiredSpeed*3.6f;}} 

	public override float desiredSpeedMs{ get{return m_desiredSpeed;}} 

	/// <summary>
	/// Measured speed from UpdateCurrCarPositions. Its sign says whether the car moves with or
	/// against its forward direction over the move plane.
	/// </summary>
	public override float speedKmh{get{return m_currCarSpeedFilter*3.6f;}} 

	public override float speedMs{ get{return m_currCarSpeedFilter;}} 

	public override float accelerationMs2{ get{return m_currCarAccelFilter;}} 

	/// <summary>
	/// Maps steerAmount from [-1,1] onto [-max,max]. With max 30, steer 0.5 gives t = 0.75 and 15
	/// degrees.
	/// </summary>
	public override float steerAngle{ get{return Mathf.Lerp(-m_maxSteerAngle,m_maxSteerAngle, (m_steerAmount + 1)/2); } }  // Bounds_direction: -maxSteerAngle = 0 + maxSteerAngle = 1

	public override float driftAngleReal{ get{return m_driftCurrAngle;} } 

	/// <summary>
	/// Example: max drift 35 and a curve value of 0.5 at |steer| 0.6 give -17.5 degrees for steer
	/// -0.6.
	/// </summary>
	public override float driftAngleBySteer{ get{return Mathf.Sign(m_steerAmount) * m_maxDriftAngle * m_driftBySteer.Evaluate(Mathf.Abs(m_steerAmount));} } 

	/// <summary>
	/// speedMs is signed, so this returns zero both when stopped and when reversing.
	/// </summary>
	public override Vector3 moveDirection{get {if(speedMs > m_stopSpeed){return m_rigVelocityFilter.normalized;} return Vector3.zero;}} 

	public override Vector3 movePlaneNormal{get{ return m_movePlaneNormal;}} 

	public override float moveCurveAngle{get{return m_moveCurveAngleFilter;}} 

	public override Vector3 worldCenterOfMass{get{return transform.TransformPoint(m_rigid.centerOfMass);}} 
	 
	public override int groundedWheels{get{return m_groundedCount;}} 

	public override bool isInAir{get{return m_isInAir;}} 

	public override float timeInAir{get{return m_timeInAir;}} 

	public override bool isStuck{get{return m_isStuck;}} 

	public override float stuckTime{get{return m_stuckTime;}} 

	public override bool isDriveEnable{get{return m_isDriveEnable;} }

	public override bool isKinematicCar{get{return m_isKinematic;} }

	public override int wheelCount{get{return wheels.Length;}}
	#endregion INHERITED_PROPERTIES




	#region PRIVATE_VARIABLES 
	/// <summary>
	/// Predicted pose for the next step. CalculateNextCarPositions replaces it and each wheel maps
	/// its point through it.
	/// </summary>
	private DVirtualTransform m_nextCarTransform= new DVirtualTransform(); 

	/// <summary>
	/// Threshold in m/s used by many tests: stop detection, the brake-weight ramp, and the minimum
	/// target speed for sideway help and for rotation.
	/// </summary>
	private const float m_stopSpeed = 0.2f;

	/// <summary>
	/// Target speed in m/s that the drive forces chase; the measured speed is m_currCarSpeedFilter.
	/// </summary>
	private float m_desiredSpeed;

	private float m_steerAngle;

	private float m_driftAngle;

	/// <summary>
	/// Average of the grounded wheels' hit normals when at least two wheels are grounded, world up
	/// otherwise. Speed, steering and motion are measured over this plane.
	/// </summary>
	private Vector3 m_movePlaneNormal = Vector3.up;

	private Vector3 m_moveForward = Vector3.forward;

	private Vector3 m_localCarForward;

	private bool m_iniUseGravity;

	private int m_groundedCount;

	private float m_driftCurrAngle;


	private Vector3 m_rigVelocity;

	/// <summary>
	/// Output of DVector.LowPassFilter over m_velocityBuffer. Most speed and direction readings use
	/// this rather than the raw m_rigVelocity.
	/// </summary>
	private Vector3 m_rigVelocityFilter;

	private float m_rigSpeedFilterKmh;

	private float m_currCarSpeedFilter;

	private float m_oldCarSpeedFilter;

	private float m_currCarAccelFilter;

	private Vector3 m_oldMoveDirection;

	private float m_moveCurveAngleFilter;

	/// <summary>
	/// Each low-pass filter gets its own buffer and write index, passed by ref.
	/// </summary>
	private float[] m_accelerationBuffer = new float[10];

	private int m_accelerationBufferIx = 0;

	private float[] m_curveAngleBuffer = new float[10];

	private int m_curveAngleBufferIx = 0;

	private Vector3[] m_velocityBuffer = new Vector3[5];

	private int m_velocityBufferIx = 0;

	/// <summary>
	/// True while TeleportCoroutine runs; Update and FixedUpdate both return early.
	/// </summary>
	private bool m_teleporting = false;

	private float m_timeInAir = 0;

	private bool m_isInAir = false;

	private bool m_oldIsInAir = false;

	private float m_stuckTime = 0f;

	private bool m_isStuck = false;

	/// <summary>
	/// Saved by SetAsKinematic so that SetAsNonKinematic(false) can resume at this speed.
	/// </summary>
	private float m_desiredSpeedBeforeKinematic = 0f; 

	/// <summary>
	/// Only the stuck test reads this. Any contact sets it, and any exit clears it.
	/// </summary>
	private bool m_isInCollision = false;
	#endregion PRIVATE_VARIABLES




	#region COMPONENTS
	public Transform centerOfMass; 

	private Rigidbody m_rigid;

	/// <summary>
	/// Hides the inherited Component.transform, so every transform use in the class reads this
	/// cache, which Awake fills.
	/// </summary>
	private Transform transform;
	#endregion COMPONENTS




	#region INITIALIZE_METHODS

	[SpaceAttribute(10)]
	[SerializeField]
	private bool showDebugGUI;

	[SerializeField]
	private bool enableTestInputs;


	/// <summary>
	/// Applies the same floors as the setters to values edited in the Inspector, and keeps the air
	/// time positive and the gravity scales non-negative.
	/// </summary>
	private void OnValidate()
	{
		m_accelTime = Mathf.Max(m_accelTime,0.1f);

		m_brakeTime = Mathf.Max(m_brakeTime,0.1f);

		m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime,0.1f);

		m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh,2);

		m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh,2);

		m_timeForAirMode = Mathf.Max(m_timeForAirMode,0.001f);

		m_airGravityScale = Mathf.Max(m_airGravityScale,0);

		m_groundGravityScale = Mathf.Max(m_groundGravityScale,0);
	}

	private void Awake()
	{
		transform = GetComponent<Transform>();

		m_rigid = GetComponent<Rigidbody>();

		// Caps body spin at 6 rad/s and the speed of overlap push-out at 8 m/s.
		m_rigid.maxAngularVelocity = 6f;

		m_rigid.maxDepenetrationVelocity = 8f;  


		if(centerOfMass)
		{ 
			// The marker's world position is converted to body-local space, which is what
			// Rigidbody.centerOfMass takes.
			m_rigid.centerOfMass = transform.InverseTransformPoint(centerOfMass.position);
		}
	}

	private void OnEnable()
	{
		m_iniUseGravity = m_rigid.useGravity;

		// FixedUpdate adds its own scaled gravity, so built-in gravity is turned off here. The
		// saved flag lets OnDisable restore it.
		m_rigid.useGravity = false;

		SetDriveEnable(m_startCarOnEnableFunction);
	}

	private void OnDisable()
	{
		DefaultWheelSetup();

		m_rigid.useGravity = m_iniUseGravity;
	}

	private bool m_isInitialized = false;
	private void Start()
	{
		m_isInitialized = true;
	}
 
	#endregion INITIALIZE_METHODS
	 



	#region UPDATE_METHODS

	/// <summary>
	/// Reads inputs first, then measures how much the move direction curved since the last frame.
	/// Kinematic cars only update the wheel meshes.
	/// </summary>
	private void Update()
	{ 
		if(m_teleporting){return;}

		// An attached onInputUpdate handler takes priority. Test keys are read only when no
		// handler is attached and enableTestInputs is set.
		if(onInputUpdate != null)
		{
			onInputUpdate();
		}
		else if(enableTestInputs)
		{
			TestInputs() ;
		}

		if(m_isKinematic)
		{
			UpdateGraphicWheelTransform();
			return;
		}

		float moveCurveAngle = 0f;
		// moveDirection is unit length or zero, so both tests against 0.2 only check that the car
		// was moving forward and still is.
		if(m_oldMoveDirection.sqrMagnitude > m_stopSpeed)
		{
			if(moveDirection.sqrMagnitude > m_stopSpeed)
			{
				moveCurveAngle = DVector.SignedAngleOverSurface(m_oldMoveDirection,moveDirection,m_movePlaneNormal);
			}
		}
		 
		m_moveCurveAngleFilter = DMathf.LowPassFilter(moveCurveAngle,ref m_curveAngleBuffer,ref m_curveAngleBufferIx);
		m_oldMoveDirection = moveDirection;
	}
 
	/// <summary>
	/// The order of steps matters: wheel extra data needs the points from step 1, the forces need
	/// the predicted points from step 3, and steering uses the filtered velocity sampled at the
	/// top.
	/// </summary>
	void FixedUpdate()
	{ 
		if(m_teleporting || m_isKinematic){return;}


		// The raw velocity is kept only for the sideway-help cut-off; everything else reads the
		// filtered copy.
		m_rigVelocity = m_rigid.velocity; 
		m_rigVelocityFilter = DVector.LowPassFilter(m_rigid.velocity,ref m_velocityBuffer,ref m_velocityBufferIx) ; 
		m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;

		// onPreFixedUpdate sees the new velocity sample before any state changes;
		// onPostFixedUpdate runs after gravity.
		if(onPreFixedUpdate != null){onPreFixedUpdate();}


		// STEP 0: Update car speed
		if(m_isDriveEnable){UpdateDesiredSpeed();}

		// STEP 1: Calculate current car positions
		UpdateCurrCarPositions(m_rigVelocityFilter);

		// STEP 2: No depend physics wheel calc
		CalculateWheelExtraData();

		if(m_isDriveEnable)
		{
			// STEP 3: Calculate drive forces and assign velocity drive moves
			CalculateNextCarPositions();

			// STEP 4: Apply forces for drive and stability
			ApplyMoveForces();
		}

		// Handbrake forces run only when drive was switched off by SetDriveEnable.
		// EnableCarMoveCtrl(false) sets m_specialMove, which skips them.
		if(!m_isDriveEnable && !m_specialMove)
		{
			// STEP 4b: Apply forces for brake
			ApplyHandBrakeForces();
		}

		// STEP 5: Update wheel steering 
		UpdateWheelSteering();

		// STEP 6: Graphic wheels updates (no physics)
		UpdateGraphicWheelTransform();

		// STEP 7: Gravity force
		if(m_isInAir)
		{
			// ForceMode.Acceleration ignores mass, so the scale is a plain multiple of gravity: 4
			// gives four times the normal fall acceleration.
			m_rigid.AddForce(Physics.gravity * m_airGravityScale, ForceMode.Acceleration);
		}
		else
		{
			m_rigid.AddForce(Physics.gravity * m_groundGravityScale, ForceMode.Acceleration);
		}


		if(onPostFixedUpdate != null){onPostFixedUpdate();}
	}







	void OnCollisionStay(Collision _colls)
	{
		m_isInCollision = true;
	}

	void OnCollisionExit(Collision _colls)
	{
		m_isInCollision = false;
	}

	/// <summary>
	/// Returns desired minus current with each axis clamped to ±max. Example: current (0,0,0.1),
	/// desired (0,0,0.3) and max 20 give (0,0,0.2).
	/// </summary>
	private Vector3 CalculateVelocityChange(Vector3 currVelocity,Vector3 desiredVelocity, float maxVelocityChange)
	{
		//Calculate velocity change
		Vector3 velocityChange = currVelocity; 
		velocityChange = desiredVelocity - velocityChange;


		//Clamp
		velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
		velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
		velocityChange.y = Mathf.Clamp(velocityChange.y, -maxVelocityChange, maxVelocityChange);

		return velocityChange;
	}
	#endregion UPDATE_METHODS








	#region PRIVATE_METHODS

	/// <summary>
	/// Called from OnDisable to leave every wheel at friction stiffness 1 and near-zero torques.
	/// </summary>
	private void DefaultWheelSetup()
	{
		for(int i=0;i<wheels.Length;i++)
		{
			wheels[i].SetStiffness(1f,1f);

			wheels[i].m_wCollid.brakeTorque = 0.01f;
			wheels[i].m_wCollid.motorTorque = 0.01f;
		}
	}

	/// <summary>
	/// Zeroes the inputs and the target speed, and gives each wheel stiffness 1 with no torque.
	/// handbrakeAmount is left as it was.
	/// </summary>
	private void OffCarSetup()
	{
		m_steerAmount = 0f;
		m_accelAmount = 0f;
		m_brakeAmount = 0f;
		m_sidewayHelpAmount = 0f;
		m_desiredSpeed = 0f;

		for(int i=0;i<wheels.Length;i++)
		{
			wheels[i].SetStiffness(1f,1f);
			wheels[i].m_wCollid.brakeTorque = 0f;
			wheels[i].m_wCollid.motorTorque = 0f;
		}
	}

	/// <summary>
	/// Clears the filtered, air and stuck state, seeds the target speed, re-reads the move frame
	/// from the transform and reinitialises each wheel. It runs on drive enable, on spawn and on
	/// both kinematic switches, so stale buffers do not reach the first step.
	/// </summary>
	private void InitializeCarPhysics(float desiredSpeed)
	{
		// Only the velocity buffer is renewed here; the acceleration and curve buffers keep their
		// samples.
		m_velocityBuffer = new Vector3[5];
		m_velocityBufferIx = 0;

		m_driftCurrAngle = 0f;

		m_rigVelocity = Vector3.zero;

		m_rigVelocityFilter = Vector3.zero;

		m_rigSpeedFilterKmh = 0f;

		m_currCarSpeedFilter = 0f;

		m_oldCarSpeedFilter = 0f;
		 
		m_currCarAccelFilter = 0f;

		m_timeInAir = 0;

		m_isInAir = false;

		m_oldIsInAir = false;

		m_stuckTime = 0f;

		m_isStuck = false;

		m_isInCollision = false;

		m_desiredSpeed = desiredSpeed;

		m_steerAngle = 0f;

		m_driftAngle = 0f;


		m_nextCarTransform.SetValues(transform);

		m_movePlaneNormal = transform.up;

		m_moveForward = transform.forward;

		m_groundedCount = 0;

		// isGrounded reads the ground layers from each wheel, so they are copied across.
		for(int i=0;i<wheels.Length;i++)
		{
			wheels[i].Initialize();
			wheels[i].m_groundLayers = m_groundLayers;
		}
	}

	/// <summary>
	/// Brake input wins over accel. Accel in the direction of travel uses the accel rate, accel
	/// against it uses the brake rate, and with no input the speed coasts toward zero. The
	/// handbrake then scales the result, which is clamped to the rear and forward limits.
	/// </summary>
	private void UpdateDesiredSpeed()
	{
		// 0.2777778 converts km/h to m/s. With 120 km/h and 2 s, the top speed is 33.3 m/s and the
		// accel and brake rates are both 16.7 m/s², while a 20 s freewheel gives 1.67 m/s². At a
		// 0.02 s step, full accel adds 0.33 m/s per step.
		float maxDesSpeed = m_maxForwardSpeedKmh*0.2777778f;

		float accelSpeed = m_maxForwardSpeedKmh*0.2777778f / m_accelTime;

		float brakeSpeed = m_maxForwardSpeedKmh*0.2777778f / m_brakeTime;

		float freewheelSpeed = m_maxForwardSpeedKmh*0.2777778f / m_freewheelBrakeTime;


		float absAccelAmount = Mathf.Abs(m_accelAmount);

		if(m_brakeAmount > 0)
		{
			// Braking stops at zero instead of crossing it, so holding brake never starts
			// reversing.
			if(m_desiredSpeed > 0)
			{
				m_desiredSpeed -= m_brakeAmount*brakeSpeed * Time.deltaTime;
				if(m_desiredSpeed < 0f){m_desiredSpeed = 0;}
			}
			else if(m_desiredSpeed < 0)
			{
				m_desiredSpeed += m_brakeAmount*brakeSpeed * Time.deltaTime;
				
				if(m_desiredSpeed > 0f){m_desiredSpeed = 0;}
			}
		}
		else if(m_accelAmount > 0)
		{
			if(m_desiredSpeed >= 0)
			{
				m_desiredSpeed += absAccelAmount*accelSpeed * Time.deltaTime;
			}
			else
			{
				// Pressing forward while the target is negative slows the reverse at the brake
				// rate and can carry it past zero into forward motion.
				m_desiredSpeed += absAccelAmount*brakeSpeed * Time.deltaTime;
			}
		}
		else if(m_accelAmount < 0)
		{
			if(m_desiredSpeed <= 0)
			{
				m_desiredSpeed -= absAccelAmount*accelSpeed * Time.deltaTime;
			}
			else
			{
				m_desiredSpeed -= absAccelAmount*brakeSpeed * Time.deltaTime;
			}
		}
		else
		{
			// Freewheel ---
			if(m_desiredSpeed > 0)
			{
				m_desiredSpeed -= freewheelSpeed* Time.deltaTime;
				if(m_desiredSpeed < 0f){m_desiredSpeed = 0;}
			}
			else if(m_desiredSpeed < 0)
			{
				m_desiredSpeed += freewheelSpeed* Time.deltaTime;
				
				if(m_desiredSpeed > 0f){m_desiredSpeed = 0;}
			}
		}

		// A handbrake of 1 zeroes the target every step; 0.5 halves it each step.
		m_desiredSpeed = m_desiredSpeed * (1-Mathf.Clamp01(m_handbrakeAmount));

		// With a 20 km/h rear limit, the floor is -5.56 m/s.
		m_desiredSpeed = Mathf.Clamp(m_desiredSpeed,-m_maxRearSpeedKmh*0.2777778f,maxDesSpeed);
	} 

	/// <summary>
	/// Speed is signed using the previous step's m_moveForward and plane normal, before both are
	/// refreshed further down.
	/// </summary>
	private void UpdateCurrCarPositions(Vector3 currCarVelocity)
	{
		// STEP 1: Calculate current movement frame.
		Vector3 carVelocityOverSurface = Vector3.ProjectOnPlane(m_rigVelocityFilter,m_movePlaneNormal);

		// An angle above 90 degrees means the car is moving backward; for example, 170 degrees
		// gives a sign of -1.
		float speedSign = Vector3.Angle(m_moveForward,carVelocityOverSurface);
		float downMoveSign = 1;
		if(speedSign > 90){downMoveSign = -1;}
		m_currCarSpeedFilter = downMoveSign * carVelocityOverSurface.magnitude;

		// At 0.02 s, going from 10 to 10.1 m/s gives 5 m/s² before filtering.
		float currCarAccel = (m_currCarSpeedFilter - m_oldCarSpeedFilter)/Time.deltaTime;
		m_oldCarSpeedFilter = m_currCarSpeedFilter;
		m_currCarAccelFilter = DMathf.LowPassFilter(currCarAccel,ref m_accelerationBuffer,ref m_accelerationBufferIx);


		// STEP 2: Calculate move plane and move forward 

		m_movePlaneNormal = Vector3.zero;
		m_groundedCount = 0;
		for(int i=0;i<wheels.Length;i++)
		{
			if(wheels[i].isGrounded)
			{
				m_movePlaneNormal += wheels[i].m_wUp;
				m_groundedCount ++;
			}
		}
		// With zero or one grounded wheel, the normal sum is replaced by world up.
		if(m_groundedCount >= 2)
		{
			m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
		}
		else
		{
			m_movePlaneNormal = Vector3.up;
		}
		

		m_oldIsInAir = m_isInAir;    



		// Two or fewer grounded wheels start the air timer, and air mode begins only when the
		// timer reaches m_timeForAirMode. Three or more grounded wheels reset the timer and air
		// mode at once.
		if(m_groundedCount <= 2)
		{ 
			m_timeInAir += Time.deltaTime;

			if(m_timeInAir >=  m_timeForAirMode) 
			{
				m_isInAir = true;
			}
		}
		else
		{
			m_isInAir = false;
			m_timeInAir = 0;
		}



		if(!m_oldIsInAir && m_isInAir){Debug.DrawRay(worldCenterOfMass,transform.up,Color.black,5f);}


		// STEP 3: calc stuck time
		if(m_groundedCount >= 2 && (Mathf.Abs(m_desiredSpeed) > m_stopSpeed && Mathf.Abs(speedKmh * 0.2777778f) <= 0.4f ) && m_isInCollision)
		{
			// Stuck means: at least two wheels grounded, a target above 0.2 m/s, a measured speed
			// of at most 0.4 m/s, and a live collision. stuckTime counts how long this has held.
			m_isStuck = true;
			m_stuckTime += Time.deltaTime;
		}else{
			m_isStuck = false;
			m_stuckTime = 0;
		}



		// STEP 4: Move forward calculation. 
		if(currCarVelocity.magnitude > m_stopSpeed)
		{
			m_moveForward = Vector3.ProjectOnPlane(transform.forward,m_movePlaneNormal).normalized;
		}
		else
		{
			m_moveForward = Vector3.ProjectOnPlane(transform.forward,m_movePlaneNormal).normalized;
		}



		// STEP 5: Calculate wheel current position 
		for(int i=0; i<wheels.Length;i++)
		{
			// SetHitData must run first so m_basePoint is current before it is projected.
			wheels[i].SetHitData();
			
			// The hit point is projected onto the plane through the centre of mass with the car's
			// up as normal, so suspension travel along up does not count as wheel motion.
			wheels[i].m_currWPosition = DVector.ProjectPointOverPlane(wheels[i].m_basePoint,worldCenterOfMass,transform.up);

			// This is a displacement per step, not per second. ApplyMoveForces compares it with
			// the predicted displacement.
			wheels[i].m_currVelocity = wheels[i].m_currWPosition - wheels[i].m_oldWPosition;

			wheels[i].m_oldWPosition = wheels[i].m_currWPosition;
		}

	}

	/// <summary>
	/// Fills the per-wheel readings: body velocity at the contact, that velocity and the wheel's
	/// own displacement rate in wheel space, angular speed, and slip.
	/// </summary>
	private void CalculateWheelExtraData()
	{
		for(int i=0;i<wheels.Length;i++)
		{
			// world rig velocity at wheel point 
			wheels[i].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);

			// local rig velocity at wheel point 
			Vector3 wheelLocalRigVelocity = Vector3.ProjectOnPlane(wheels[i].m_currRigVelocity,wheels[i].m_wUp);
			// In the Vector2, y is along the wheel's forward direction and x is sideways.
			wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(wheelLocalRigVelocity,wheels[i].m_wForward);
			wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(wheelLocalRigVelocity,wheels[i].m_wRight); 

			// Dividing the per-step displacement by the step length turns it into m/s.
			Vector3 wheelLocalVelocity = Vector3.ProjectOnPlane(wheels[i].m_currVelocity/Time.deltaTime,wheels[i].m_wUp);
			wheels[i].m_currLocalVelocity.y = Vector3.Dot(wheelLocalVelocity,wheels[i].m_wForward);
			wheels[i].m_currLocalVelocity.x = Vector3.Dot(wheelLocalVelocity,wheels[i].m_wRight);

			// Slip is the distance from the ground velocity to pure forward motion at the target
			// speed. Target 10 m/s with ground (1,8) gives sqrt(1+4) ≈ 2.24.
			Vector2 actionVelocity = new Vector2(0,m_desiredSpeed); 
			float forcedSlip = Vector2.Distance(wheels[i].currLocalRigVelocity,actionVelocity); 



			// current angular speed
			if(wheels[i].isGrounded && DMathf.SameSign(m_desiredSpeed,speedMs) && m_desiredSpeed != 0) 
			{
				// When grounded and driving in the direction already travelled, spin comes from
				// ground speed: 7 m/s on a 0.35 m radius gives 20 rad/s.
				wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y/wheels[i].m_wCollid.radius;
			}
			else
			{
				// Otherwise (airborne, opposite direction, or zero target) the wheel spins at the
				// target speed and slip is set to zero.
				wheels[i].m_currAngularSpeed = m_desiredSpeed/wheels[i].m_wCollid.radius;
				forcedSlip = 0;
			}

			// With drive off, spin and slip follow the ground and override the branch above.
			if(!m_isDriveEnable)
			{
				wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y/wheels[i].m_wCollid.radius;

				forcedSlip = Vector2.Distance(wheels[i].currLocalRigVelocity,actionVelocity); 
			}
			

			wheels[i].m_slip = forcedSlip;
		}
	}

	/// <summary>
	/// Predicts the next pose: picks the steer and drift angles for air or ground, turns the planar
	/// forward by a speed-dependent yaw, adds optional sideways help, advances by one step at the
	/// target speed, and maps each wheel point through the result.
	/// </summary>
	private void CalculateNextCarPositions()
	{ 
		// STEP 1: Calc steerAngle with current world space vectors.
		if(m_isInAir)
		{ 
			m_steerAngle = steerAngle * m_airHandleAmount;
			m_driftAngle = driftAngleBySteer * m_airHandleAmount;
		}
		else
		{ 
			m_steerAngle = steerAngle * m_groundHandleAmount; 
			m_driftAngle = driftAngleBySteer * m_groundHandleAmount; 
		}


		// STEP 2: Calc turn quaternion
	   
		float turnAngleRot = m_steerAngle * m_maxSteerAngleSpeed *  m_steerAngleSpeedByCarSpeed.Evaluate(speedKmh) * Time.deltaTime;
		// The turn follows the sign of the target speed, so steering reverses when backing up;
		// Mathf.Sign gives 1 at zero. Example: 15 degrees × 10 × curve 0.834 at 51 km/h × 0.02 s ≈
		// 2.5 degrees per step.
		float rotMagnitudeSign = Mathf.Sign(m_desiredSpeed); 
		Quaternion turnQuaternion = Quaternion.Euler(0,rotMagnitudeSign* turnAngleRot,0);

		Quaternion driftQuaternion = Quaternion.Euler(0,turnAngleRot + m_driftAngle,0);
		 

		// STEP 3: Calc steer movement

		// Local to world
		m_localCarForward = transform.InverseTransformDirection(m_moveForward).normalized;


		// The planar forward is rotated about the car's local up and converted back to world
		// space. When reversing it is flipped to point along the direction of travel.
		Vector3 steeringMove = transform.TransformDirection(turnQuaternion * (m_localCarForward * rotMagnitudeSign));

		Vector3 localSideMove = transform.InverseTransformDirection(Vector3.Cross(m_movePlaneNormal,m_moveForward)).normalized; 

		Vector3 sidewayHelpMove = transform.TransformDirection(turnQuaternion * (localSideMove * m_sidewayHelpAmount));

		// No sideways help while the body is nearly still or the target is below 0.2 m/s; this
		// excludes all reversing.
		if(m_rigVelocity.magnitude < m_stopSpeed || m_desiredSpeed < m_stopSpeed) 
		{ 
			sidewayHelpMove = Vector3.zero;
		}

		  
		// The sum is normalised and then scaled, so the step length depends only on the speed: 10
		// m/s at 0.02 s gives 0.2 m whatever the help amount.
		Vector3 totalMove = (steeringMove + sidewayHelpMove).normalized * Mathf.Abs(m_desiredSpeed) * Time.deltaTime;


		// Only the in-plane part of the step is kept.
		Vector3 nextCarPos = transform.position + Vector3.ProjectOnPlane(totalMove,m_movePlaneNormal);



		// STEP 4: Calc final rotation
		Quaternion nextCarRot = transform.rotation;
		// At near-zero desired speed there is no usable move direction for LookRotation, so the
		// current rotation is kept instead.
		if(Mathf.Abs(m_desiredSpeed)  > m_stopSpeed)
		{
			if(rotMagnitudeSign > 0)
			{
				nextCarRot = Quaternion.LookRotation(steeringMove,m_movePlaneNormal);
			}
			else
			{
				// When reversing, steeringMove points backward, so it is negated to keep the nose
				// facing forward.
				nextCarRot = Quaternion.LookRotation(rotMagnitudeSign*steeringMove,m_movePlaneNormal); // rotate the next move
			}
		}
		else
		{
			nextCarRot = transform.rotation;
		}


		// STEP 4: Function set

		m_nextCarTransform = new DVirtualTransform(nextCarPos, nextCarRot);

		// ApplyMoveForces reads the m_nextWPosition values written here.
		for(int i=0;i<wheels.Length;i++)
		{
			wheels[i].SetNextWPosition(m_nextCarTransform,transform);
		}
	}

	/// <summary>
	/// Pushes the body toward the predicted pose through a clamped velocity change at each wheel.
	/// Then it sets friction and brake torque by how close the target is to zero, trims spin while
	/// few wheels touch the ground, and adds a yaw kick while stuck.
	/// </summary>
	private void ApplyMoveForces()
	{
		// A stuck car gets a quarter of the normal correction.
		float slipStuckFactor = 1f;
		if(m_isStuck)
		{ 
			slipStuckFactor = 0.25f;
		}
		for(int i=0;i<wheels.Length;i++)
		{
			// wheel Stabilizer
			Vector3 desiredWheelVel = wheels[i].m_nextWPosition - wheels[i].m_currWPosition;
			Vector3 currWheelVel = wheels[i].m_currVelocity;

			// Both inputs are per-step displacements, so the correction is the gap between where
			// the wheel went and where it should go.
			Vector3 wheelVelChange = CalculateVelocityChange(currWheelVel,desiredWheelVel,m_maxWheelVelChange);

			// Wheels not on the ground get only m_airHandleAmount of the push.
			float FactorWeight = slipStuckFactor*m_airHandleAmount;
			if(wheels[i].isGrounded)
			{
				FactorWeight = slipStuckFactor; 
			}

			// VelocityChange ignores mass and is applied at the wheel point, so off-centre wheels
			// also add spin.
			m_rigid.AddForceAtPosition(wheelVelChange*FactorWeight,wheels[i].m_currWPosition,ForceMode.VelocityChange);

			if(wheels[i].isGrounded)
			{
				// Drive forces

				if(m_rigid.velocity.magnitude  <= m_stopSpeed)
				{
					// Motor torque is set only near standstill, at 10 × the target speed.
					wheels[i].m_wCollid.motorTorque = m_desiredSpeed*10f;
				}
			}

			// no rigid body auto stop when no motor forces
			float nonMotorStopWeight = Mathf.Clamp01(1 - Mathf.Abs(m_desiredSpeed) / m_stopSpeed);


			// nonMotorStopWeight is 1 at zero target, 0.5 at 0.1 m/s and 0 from 0.2 m/s, so
			// friction and brake torque return only as the target nears zero.
			if(wheels[i].isHandbrake)
			{
				// stiffness to stop
				wheels[i].SetStiffness(nonMotorStopWeight,nonMotorStopWeight);

			}
			else
			{
				// Wheels without a handbrake get zero friction while driving.
				wheels[i].SetStiffness(0,0);
			}
			 
		
			// Brake torque reaches 10 at zero target.
			wheels[i].m_wCollid.brakeTorque = 10f*nonMotorStopWeight;

		}

		// Change only XZ angular speed if is in air
		if(!m_oldIsInAir && m_isInAir){m_rigid.angularVelocity = Vector3.zero;}
		// Entering air zeroes all spin. With two or fewer grounded wheels, only the yaw part of
		// the spin is kept.
		if(m_groundedCount <= 2)
		{
			m_rigid.angularVelocity = new Vector3(0,m_rigid.angularVelocity.y,0);
		}

		// apply force out of collision
		if(m_isStuck && m_steerAmount != 0)
		{
			// Example: a 15 degree steer with help 1 adds 15 rad/s of yaw, which
			// maxAngularVelocity then caps at 6.
			m_rigid.AddRelativeTorque(new Vector3(0,m_steerAngle * m_SteerHelpWhenStocked,0),ForceMode.VelocityChange);
		}
	}

	/// <summary>
	/// Handbrake wheels get stiffness 1 + amount and brake torque proportional to speed: amount 1
	/// at 5 m/s gives stiffness 2 and torque 500. Other wheels keep what OffCarSetup set.
	/// </summary>
	private void ApplyHandBrakeForces()
	{
		for(int i=0;i<wheels.Length;i++)
		{
			float forcedInertial = Mathf.Clamp01(m_handbrakeAmount);

			if(wheels[i].isHandbrake)
			{ 
				// stiffness and forced decelaration to stop
				wheels[i].SetStiffness(1+forcedInertial,1+forcedInertial);
				wheels[i].m_wCollid.brakeTorque = (100)*forcedInertial*Mathf.Abs(speedMs);

			}
		}

	}

	

	/// <summary>
	/// Measures the drift angle between the filtered velocity and the car's forward, then sets each
	/// collider's steer angle.
	/// </summary>
	private void UpdateWheelSteering()
	{
		// drift steer
		// use only if the car is in move
		m_driftCurrAngle = DVector.SignedAngleOverSurface(m_rigVelocityFilter,transform.forward,transform.up);
		// speedMs is signed, so drift also reads zero when reversing.
		if(speedMs <= m_stopSpeed)
		{
			m_driftCurrAngle = 0f;
		}
		 

		for (int i = 0; i < wheels.Length ; i++)
		{
			// The flags are rebuilt from m_steerMode each step, so Inspector changes apply at
			// once.
			wheels[i].SetSteeringMode();

			if(wheels[i].isSteer)
			{
				if(m_isDriveEnable)
				{
					if(wheels[i].isDriftSteer)
					{
						if(speedKmh > 5f)
						{
							// Negating the drift angle turns the wheel toward the direction of
							// travel.
							wheels[i].m_wCollid.steerAngle = -m_driftCurrAngle;
						}
						else
						{
							// Below 5 km/h, drift wheels take the predicted steer angle instead.
							wheels[i].m_wCollid.steerAngle = m_steerAngle;
						}
					}
					else
					{
						wheels[i].m_wCollid.steerAngle = 0f;// front fixed direction when drift
					}
				}
				else // point wheel to near move direction
				{
					float steerMult = 1;
					if(wheels[i].isInverseSteer)
					{
						steerMult = -1;
					}
					wheels[i].m_wCollid.steerAngle = steerMult * m_steerAmount *  m_maxGraphicSteer;
				}
			}
			else
			{
				wheels[i].m_wCollid.steerAngle = 0f;
			}
		}
	}

	/// <summary>
	/// Runs from FixedUpdate in normal mode and from Update in kinematic mode; Time.deltaTime
	/// follows whichever loop calls it.
	/// </summary>
	private void UpdateGraphicWheelTransform()
	{
		for (int i = 0; i < wheels.Length; i++)
		{
			if(wheels[i].m_graphicTransform != null)
			{
				Transform graphicWheel = wheels[i].m_graphicTransform;

				Quaternion wQuat = Quaternion.identity;
				Vector3 wPos = Vector3.zero;


				// Only the position of the pose is used; the rotation is rebuilt from the collider
				// transform below.
				wheels[i].m_wCollid.GetWorldPose(out wPos ,out wQuat);

				graphicWheel.position = wPos;

				// m_steer is refreshed only in UpdateWheelSteering, so kinematic mode keeps the
				// last flags.
				if(wheels[i].m_steer)
				{
					if(wheels[i].isDriftSteer && speedKmh > 5f)
					{
						wheels[i].m_steerAngle = -m_driftCurrAngle;
					}
					else
					{
						float steerMult = 1;
						if(wheels[i].isInverseSteer)
						{
							steerMult = -1;
						}
						wheels[i].m_steerAngle = steerMult * m_steerAmount * m_maxGraphicSteer;
					}
				}
				else
				{
					wheels[i].m_steerAngle = 0f;// no drift and no steer
				} 

				// obtain the sign of the grachSpeed vs realSpeed min or max (improves accuracy for stability issues)
				float graphicSpinSign = Mathf.Sign(wheels[i].currAngularSpeed);
				// The curve takes the magnitude and the sign is applied again afterwards, so
				// reverse spin maps the same way as forward spin.
				float realAngularSpeed = Mathf.Abs(wheels[i].currAngularSpeed);
				float graphicSpin = graphicSpinSign * m_GraphicSpinVsRealSpin.Evaluate(realAngularSpeed); 
				// The angle builds up in radians and wraps at 2π.
				wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + graphicSpin * Time.deltaTime)%(2*Mathf.PI);

				// Spin is converted to degrees for the X Euler angle; steer is already in degrees.
				graphicWheel.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg,wheels[i].m_steerAngle,0);// world rotaion to local
			}
		}
	}
 

	private IEnumerator m_execTeleportCoroutine = null;
	
	/// <summary>
	/// With resetPhysics it makes the body kinematic, sets the transform, waits, rebuilds all state
	/// at zero speed and makes the body dynamic again. Without it, it moves the Rigidbody, waits,
	/// and reinitialises only the wheels.
	/// </summary>
	private IEnumerator TeleportCoroutine(Vector3 position, Quaternion rotation,bool resetPhysics)
	{
		Debug.DrawRay(transform.position,Vector3.up*3f,Color.black,10f);

		m_teleporting = true;

		if(resetPhysics)
		{
			// default state
			if(!m_rigid.isKinematic)
			{
				// Velocities are cleared only while the body is still dynamic, before the switch
				// to kinematic.
				m_rigid.velocity = Vector3.zero;
				m_rigid.angularVelocity = Vector3.zero;
			}

			m_rigid.isKinematic = true; 

			transform.position = position;

			transform.rotation = rotation;
		}
		else
		{
			// Without a reset, the Rigidbody position and rotation are set; velocity is kept.
			m_rigid.position = position;
			m_rigid.rotation = rotation;
		}

		


		bool isInPosition = false;

		int frameCount = 0;
		// Exits after six frames at most, even if the car is not yet within 0.1 m.
		while(!isInPosition && frameCount < 6) // try in each frame until to get a valid state ( one per frame is enought)
		{ 
			frameCount ++;
			isInPosition = Vector3.Distance(position,transform.position) < 0.1f;

			yield return null;
		}

		if(resetPhysics)
		{
			// State is rebuilt before the body becomes dynamic again, and velocities are zeroed
			// afterwards.
			InitializeCarPhysics(0f);

			m_rigid.isKinematic = false; 
			m_rigid.velocity = Vector3.zero;
			m_rigid.angularVelocity = Vector3.zero;
		}
		else
		{
			// Reinitialising the wheels resets their tracked points, so the jump does not show up
			// as wheel displacement.
			for(int i=0; i< wheels.Length;i++)
			{
				wheels[i].Initialize();
			}
		}

		m_teleporting = false;

		Debug.DrawRay(transform.position,Vector3.up*3f,Color.blue,10f);
	}

	/// <summary>
	/// The axes set steer and accel through the clamped setters. Jump ramps brake to 1 over 0.5 s
	/// and back down. C holds full handbrake, Z toggles drive, and X toggles kinematic mode,
	/// resuming at the saved speed.
	/// </summary>
	private void TestInputs()
	{
		float steer = Input.GetAxis("Horizontal");

		float accel = Input.GetAxis("Vertical");


		steerAmount = steer;

		accelAmount = accel;


		if(Input.GetButton("Jump"))
		{
			brakeAmount += Time.deltaTime/0.5f;
		}
		else
		{
			brakeAmount -= Time.deltaTime/0.5f;
		}
		 

		if(Input.GetKey(KeyCode.C))
		{
			m_handbrakeAmount = 1f; 
		}
		else
		{
			m_handbrakeAmount = 0f; 
		} 
		
		
		if(Input.GetKeyDown(KeyCode.Z))
		{
			SetDriveEnable(!isDriveEnable);
		}

		if(Input.GetKeyDown(KeyCode.X))
		{
			if(isKinematicCar)
			{
				SetAsNonKinematic(false);
			}
			else
			{
				SetAsKinematic();
			}
		}
	}
	#endregion PRIVATE_METHODS







	#region PUBLIC_METHODS

	/// <summary>
	/// No bounds check: an index outside the wheels array throws.
	/// </summary>
	public override Wheel_smodel GetWheel(int wheelIndex)
	{
		return wheels[wheelIndex];
	}

	public override void Spawn(Vector3 position, Quaternion rotation)
	{
		// Spawn is refused while any teleport is running. Teleport, by contrast, stops the running
		// coroutine and restarts it, first restoring the body's kinematic state if it was
		// interrupted mid-way.
		if(m_teleporting)
		{
			Debug.Log("Spawn fails. The car is teleporting right now.");
			return;
		}

		if(m_execTeleportCoroutine != null)
		{
			StopCoroutine(m_execTeleportCoroutine);
		}
		m_execTeleportCoroutine = TeleportCoroutine(position,rotation,true);
		StartCoroutine(m_execTeleportCoroutine);
	}


	public override void Teleport(Vector3 position, Quaternion rotation)
	{
		if(m_execTeleportCoroutine != null)
		{
			StopCoroutine(m_execTeleportCoroutine);
		}

		// An interrupted reset run can leave the body kinematic, so this returns it to the car's
		// own kinematic mode first.
		if(m_teleporting)
		{
			m_rigid.isKinematic = m_isKinematic;
		}

		m_execTeleportCoroutine = TeleportCoroutine(position,rotation,false);
		StartCoroutine(m_execTeleportCoroutine);
	}
 
	/// <summary>
	/// Enabling always reinitialises physics at zero target, even when drive is already on. The
	/// start and turn-off events fire only when the state actually changes.
	/// </summary>
	public override void SetDriveEnable(bool enable)
	{
		bool differentState = !(m_isDriveEnable == enable);

		if(enable)
		{ 
			InitializeCarPhysics(0f);

			m_isDriveEnable = true;


			if(differentState){if(onStartCar!=null){onStartCar();}}
		}
		else
		{
			// OFF CAR UPDATE --------------
			m_isDriveEnable = false;
			OffCarSetup(); // For handbrake braking
			// OFF CAR END --------------
			
			if(differentState){if(onTurnOffCar!=null){onTurnOffCar();}}
		}
	}

	/// <summary>
	/// Switches between normal driving and special move without firing events. Turning it off
	/// zeroes the inputs and target and removes all friction and torque.
	/// </summary>
	public void EnableCarMoveCtrl(bool value)
	{ 
		if(value)
		{
			m_isDriveEnable = true;
			m_specialMove = false;
			InitializeCarPhysics(0f);
		}
		else
		{
			m_isDriveEnable = false;
			m_specialMove = true;

			m_steerAmount = 0f;
			m_accelAmount = 0f;
			m_brakeAmount = 0f;
			m_sidewayHelpAmount = 0f;
			m_desiredSpeed = 0f;
			handbrakeAmount = 0;

			for(int i=0;i<wheels.Length;i++)
			{
				wheels[i].SetStiffness(0f,0f);
				wheels[i].m_wCollid.brakeTorque = 0f;
				wheels[i].m_wCollid.motorTorque = 0f;
			}
		}
	}

	/// <summary>
	/// Saves the target speed, zeroes the drive inputs, clears velocity while the body is still
	/// dynamic, makes it kinematic and resets state. m_isDriveEnable is left unchanged.
	/// </summary>
	public override void SetAsKinematic()
	{ 
		m_isKinematic = true;

		Debug.DrawRay(transform.position,Vector3.up * 5f, Color.black,10f);

		m_desiredSpeedBeforeKinematic = m_desiredSpeed;

		OffCarSetup();
		  
		if(!m_rigid.isKinematic)
		{
			m_rigid.velocity = Vector3.zero;
			m_rigid.angularVelocity = Vector3.zero;
		}

		m_rigid.isKinematic = true;

		InitializeCarPhysics(0f);
	}

	/// <summary>
	/// false resumes at the speed saved by SetAsKinematic; true starts from rest.
	/// </summary>
	public override void SetAsNonKinematic(bool resetVelocity)
	{ 
		float startSpeed = m_desiredSpeedBeforeKinematic;
		if(resetVelocity){startSpeed = 0f;}
		SetAsNonKinematic(startSpeed);
	}

	/// <summary>
	/// Gives the body the start speed along its current forward and seeds the target with the same
	/// value, so the two begin equal.
	/// </summary>
	public override void SetAsNonKinematic(float startSpeed)
	{
		Debug.DrawRay(transform.position,Vector3.up * 5f, Color.blue,10f);
		
		m_rigid.isKinematic = false; 
		
		m_rigid.velocity = transform.forward * startSpeed;
		m_rigid.angularVelocity = Vector3.zero;
		InitializeCarPhysics(startSpeed);
		
		m_isKinematic = false;
	}

	#endregion PUBLIC_METHODS
	  



	#region FACTORY_METHODS 

	public Type GetAttachedType()
	{
		return GetType();
	}

	public MonoBehaviour GetAttachedMonoBehaviour()
	{
		return this;
	}

	/// <summary>
	/// True once Start has run.
	/// </summary>
	public bool IsInitialized()
	{
		return m_isInitialized;
	}
	#endregion FACTORY_METHODS








	#region SERIALIZABLE_CLASSES




	/// <summary>
	/// Per-wheel data plus wheel-level helpers. The car writes most fields directly each step, and
	/// the overridden properties expose them read-only.
	/// </summary>
	[Serializable]
	public class WheelCartoon_smodel : Wheel_smodel
	{  
		#region PUBLIC_VARIABLES
		public Transform m_graphicTransform;

		public WheelCollider m_wCollid;

		/// <summary>
		/// SetSteeringMode rebuilds m_steer, m_inverseSteer and m_driftSteer from this.
		/// </summary>
		public SteeringMode m_steerMode; 

		[HideInInspector]
		public bool m_steer=false;

		[HideInInspector]
		public bool m_inverseSteer=false;

		[HideInInspector]
		public bool m_driftSteer=false;

		public bool m_isFront;

		/// <summary>
		/// Handbrake wheels keep friction near a stop and take handbrake torque; the other wheels
		/// have no friction while driving.
		/// </summary>
		public bool m_handbrake = true;

		/// <summary>
		/// Per-step displacement of the projected wheel point, written by UpdateCurrCarPositions.
		/// </summary>
		[HideInInspector]
		public Vector3 m_currVelocity = Vector3.zero;

		[HideInInspector]
		public Vector2 m_currLocalVelocity;
		 

		/// <summary>
		/// Projected wheel points for the last step, this step and the predicted next step.
		/// </summary>
		[HideInInspector]
		public Vector3 m_oldWPosition;
		[HideInInspector]
		public Vector3 m_currWPosition;
		[HideInInspector]
		public Vector3 m_nextWPosition;


		 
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
		/// The contact point, or an estimated point under the wheel when there is no hit.
		/// </summary>
		[HideInInspector]
		public Vector3 m_basePoint = Vector3.zero;

		[HideInInspector]
		public float m_steerAngle = 0f;

		[HideInInspector]
		public LayerMask m_groundLayers = -1; 

		/// <summary>
		/// Angular speed in rad/s; it drives the mesh spin.
		/// </summary>
		[HideInInspector]
		public float m_currAngularSpeed = 0;

		[HideInInspector]
		public float m_currSpinAngle = 0;

		[HideInInspector]
		public float m_slip = 0;
		#endregion PUBLIC_VARIABLES

		 
		 
		#region INHERITED_PROPERTIES
		public override Transform graphicTransform{ get{ return m_graphicTransform;} } 

		public override WheelCollider wCollid{ get{ return m_wCollid;} } 

		public override SteeringMode steerMode{ get{ return m_steerMode;} } 

		public override bool isSteer{ get{ return m_steer;} } 

		public override bool isInverseSteer{ get{ return m_inverseSteer;} } 

		public override bool isDriftSteer{ get{ return m_driftSteer;} } 

		public override bool isFront{ get{ return m_isFront;} } 

		public override bool isHandbrake{ get{ return m_handbrake;} } 

		public override Vector3 currRigVelocity{ get{return m_currRigVelocity;} } 

		public override Vector2 currLocalRigVelocity{ get{return m_currLocalRigVelocity;} } 

		public override Vector3 wUp{ get{return m_wUp;} } 

		public override Vector3 wForward{ get{return m_wForward;} } 

		public override Vector3 wRight{ get{return m_wRight;} } 

		public override Vector3 basePoint{ get{return m_basePoint;} } 

		public override float steerAngle{ get{return m_steerAngle;} } 

		public override float currAngularSpeed{ get{return m_currAngularSpeed;} } 

		public override float slip{ get{return m_slip;} } 

		/// <summary>
		/// True only if the collider has a hit and the hit object's layer passes DMask.CheckMask
		/// against m_groundLayers. Each read queries the collider again.
		/// </summary>
		public override bool isGrounded
		{
			get
			{
				bool newGroundHit = false;
				WheelHit wHit;
				
				if(m_wCollid.isGrounded && m_wCollid.GetGroundHit(out wHit))
				{
					newGroundHit = DMask.CheckMask(wHit.collider.gameObject.layer,m_groundLayers.value) ;
				}
				return newGroundHit;
			}
		} 
		#endregion INHERITED_PROPERTIES




		 
		#region WHEEL_METHODS
		public void SetNextWPosition(DVirtualTransform nextCarTransform, Transform currTransform)
		{
			// The point is taken into the car's current local space and back out through the
			// predicted transform, giving where the wheel lands if the car reaches that pose.
			Vector3 nextPos = nextCarTransform.TransformPoint(currTransform.InverseTransformPoint(m_currWPosition));


			Debug.DrawRay(nextPos,Vector3.up * m_stopSpeed,Color.red);

			m_nextWPosition = nextPos;
		}
		 
		public void SetHitData()
		{
			WheelHit wHit;
			if(m_wCollid.GetGroundHit(out wHit))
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

				// The contact is estimated below the centre by radius plus the suspension
				// extension left by targetPosition, less forceAppPointDistance. Example: radius
				// 0.4, suspension 0.3, target 0.5 and distance 0 give 0.55 below the centre.
				Vector3 localPoint = m_wCollid.center - Vector3.up * (m_wCollid.radius + m_wCollid.suspensionDistance*(1f - m_wCollid.suspensionSpring.targetPosition) - m_wCollid.forceAppPointDistance );

				m_basePoint = m_wCollid.transform.TransformPoint(localPoint);
			}
		}

		/// <summary>
		/// The inverse and drift flags are reset before the mode check, so at most one of them ends
		/// up true.
		/// </summary>
		public void SetSteeringMode()
		{
			if(m_steerMode ==  SteeringMode.NoSteer)
			{
				m_steer = false;
			}
			else
			{
				m_steer = true;

				m_inverseSteer =false;
				m_driftSteer =false;

				if(m_steerMode == SteeringMode.InverseSteer)
				{
					m_inverseSteer=true;
				}
				if(m_steerMode == SteeringMode.DriftSteer)
				{
					m_driftSteer=true;
				}
			}
		}

		public void Initialize()
		{ 
			SetHitData();

			// Projects onto the same plane as worldCenterOfMass in the car, so the first
			// displacement comes out as zero.
			Vector3 attPos = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);

			// STEP 2: Calculate current movement frame.
			m_oldWPosition = DVector.ProjectPointOverPlane(m_basePoint, attPos, m_wCollid.attachedRigidbody.transform.up);
			m_currWPosition = m_oldWPosition; 
			m_nextWPosition = m_oldWPosition;

			m_currVelocity = Vector3.zero;
			m_currLocalVelocity = Vector2.zero; 

			m_currAngularSpeed = 0;
			 

			// Stable initial value to tyre
			m_slip = 0f; 
			// Slip is zeroed and friction starts at stiffness 2, with a tiny motor torque.
			SetStiffness(2f, 2f); 



			// Get low init
			m_wCollid.motorTorque = 0.00001f;
		}

		/// <summary>
		/// A positive stiffness installs fixed curve shapes scaled by that stiffness. Zero or less
		/// installs a default curve with stiffness 0, which gives no grip in that direction.
		/// </summary>
		public void SetStiffness(float forwardStiffness, float sidewayStiffness)
		{
			WheelFrictionCurve wff;
			if(forwardStiffness > 0)
			{ 
				wff = new WheelFrictionCurve();
				// Forward grip peaks at slip 0.4 and falls to half by 0.8.
				wff.extremumSlip = 0.4f;
				wff.extremumValue = 1f;
				wff.asymptoteSlip = 0.8f;
				wff.asymptoteValue = 0.5f;
				wff.stiffness = forwardStiffness;
				m_wCollid.forwardFriction = wff;
			}
			else
			{ 
				wff = new WheelFrictionCurve();
				wff.stiffness = 0;
				m_wCollid.forwardFriction = wff;
			}


			// drift
			if(sidewayStiffness > 0)
			{ 
				// Sideways grip peaks earlier, at slip 0.2, and keeps three quarters of it beyond
				// 0.5.
				WheelFrictionCurve wfs = new WheelFrictionCurve();
				wfs.extremumSlip = 0.2f;
				wfs.extremumValue = 1f;
				wfs.asymptoteSlip = 0.5f;
				wfs.asymptoteValue = 0.75f;
				wfs.stiffness = sidewayStiffness;
				m_wCollid.sidewaysFriction = wfs;
			}
			else
			{ 
				wff = new WheelFrictionCurve();
				wff.stiffness = 0;
				m_wCollid.sidewaysFriction = wff;
			}
		}
		#endregion WHEEL_METHODS 
	}
	#endregion SERIALIZABLE_CLASSES
}
