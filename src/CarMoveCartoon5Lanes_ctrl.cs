using UnityEngine;
using System;
using LorbeNix;

[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon5Lanes_ctrl : MonoBehaviour, ICarPhysics, ICarStats,ICarInputLanes
{
	static readonly Color colorwheelNextPos = new Color(1f, 0f, 0f, 0.7f);
	static readonly Color colorwheelCurrPos = new Color(0f, 0f, 1f, 0.7f);

	static readonly Color colorMoveVector = new Color(1f, 0f, 1f, 0.8f);

	static readonly Color colorSomeWheelGrounded = new Color(1f, 0.5f, 0f, 1f);
	static readonly Color colorNoWheelsGrounded = Color.black;

	static readonly Color colorGroundAirChange = Color.black;

	static readonly Color colorCarTurnAmount = Color.black;

	static readonly Color colorKinematicChange = Color.cyan;
	static readonly Color colorNonKinematicChange = Color.blue;


	[Tooltip("When is disable. The car is off. Input and drive forces are disable. But all state variables keep running and physic behaviour steel enable. [Test input: Z]")]
	[SerializeField, ReadOnly] private bool m_isDriveEnable = false; //Drive behaviour
	[SerializeField, ReadOnly] private bool m_specialMove = false;
	[Tooltip("When is kinematic all physics are disable and car can be moved by external scripts using the car transform. [Test input: X]")]
	[SerializeField, ReadOnly] private bool m_isKinematic = false;
	[Tooltip("If is true, the car will be started at OnEnable function ")]
	[SerializeField] private bool m_startCarOnEnableFunction = true;

	[Header("Move Inputs")]
	[Tooltip("Accelerate the car. [Test input: Axis Vertical]"), Range(-1f, 1f), SerializeField] private float m_accelAmount;
	[Tooltip("Brake the car. [Test input: Space]"), Range(0f, 1f), SerializeField] private float m_brakeAmount;
	[Tooltip("Keep car stoped when drive is disable. [Test input: C]"), Range(0f, 1f), SerializeField] private float m_handbrakeAmount; //Controla si las ruedas activas en handbrake mode estan en estado handbrake. Sea el valor 0f significa que no estan efecto. 1f que estan en efecto máximo.

	[Header("Steer Setup")]
	[Range(0f, 50f), SerializeField] private float m_maxSteerAngle = 30f; //max steer angle for regular wheels in the car.
	[Range(0f, 1440f), SerializeField] private float m_maxSteerAngleSpeed = 30f;
	/// <summary>
	/// Range 0 to 1.
	/// </summary>
	[Range(0f, 1f), SerializeField] private float m_SteerHelpWhenStocked = 1f;

	[Header("Components Setup")]
	public Transform centerOfMass;

	[Header("Move Setup")]
	[SerializeField] private LayerMask m_groundLayers = (LayerMask)(-1);
	[Tooltip("Minimum time in seconds for rice 100km/h")]
	[SerializeField] private float m_accelTime = 2f;
	[Tooltip("Minimum time in seconds for stop the car from 100km/h when braking")]
	[SerializeField] private float m_brakeTime = 2f;
	[Tooltip("Minimum time in seconds for stop the car from 100km/h when no braking or accelerating")]
	[SerializeField] private float m_freewheelBrakeTime = 20f;
	[SerializeField] private float m_maxForwardSpeedKmh = 120f;
	[SerializeField] private float m_maxRearSpeedKmh = 20f;
	private Rigidbody m_rigid;
	private new Transform transform;

	private float m_desiredSpeed = 0f; //Este valor calula en funcion de la velcidad maxima, el tiempo de aceleración y la cantidad de aceleración (input).
	private float m_steerAngle = 0f;

	[SerializeField] private float m_driftAngle = 0f;
	private float m_driftCurrAngle = 0f;

	private Vector3 m_rigVelocity;
	private Vector3 m_rigVelocityFilter;
	private float m_rigSpeedFilterKmh;
	private float m_currCarSpeedFilter; //the lateral part is not contemplated just the forward or backward part of the velocity
	private float m_oldCarSpeedFilter;
	private float m_currCarAccelFilter;
	private float m_desiredSpeedBeforeKinematic;
	private Vector3 m_oldMoveDirection;
	private float m_moveCurveAngleFilter;
	private int m_accelerationBufferIx = 0;
	private int m_curveAngleBufferIx = 0;
	private int m_velocityBufferIx = 0;
	private float[] m_accelerationBuffer = new float[10];
	private float[] m_curveAngleBuffer = new float[10];
	private Vector3[] m_velocityBuffer = new Vector3[5];

	private Vector3 m_movePlaneNormal = Vector3.up;
	private Vector3 m_moveCarForward = Vector3.forward;

	/// <summary>
	/// 100 km/h in m/s: 100 / 3.6 = 27.78. Passed to DriveUtil as the reference speed for the
	/// accel, brake and freewheel times.
	/// </summary>
	private const float RefHighSpeed = 100 / 3.6f;//27.777779
	/// <summary>
	/// Speeds at or below this (m/s) count as stopped. It is compared against squared magnitudes
	/// and distances too, so the same number serves as several different thresholds.
	/// </summary>
	private const float StopSpeed = 0.2f;
	/// <summary>
	/// Compared against the squared in-plane distance to the target, so the car stops within about
	/// 0.22 m of it.
	/// </summary>
	private const float StopDistance = 0.05f;
	private const float sideMinFricion = 1f;


	private Vector3 m_distanceToTargetInMovePlane = Vector3.zero;
	private DVirtualTransform m_transRigid = new DVirtualTransform();

	[Header("Graphic Setup")]
	[Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
	[SerializeField]
	private AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(new Keyframe(0f, 0f, 1.080649f, 1.080649f), new Keyframe(20.0f, 15.0f, 0.6294742f, 0.6294742f), new Keyframe(55.2683f, 34.6055f, 0.3979239f, 0.3979239f), new Keyframe(80f, 40f, 0.0f, 0.0f));
	[SerializeField,Range(0f, 1f)] private float m_steerAngleSmoothTime = 0.2f;
	private float m_steerAngleSmoothVel = 0f; //velocity variable for steer smooth algorithm.

	[SerializeField] private WheelCartoon4_smodel[] wheels = new WheelCartoon4_smodel[4];

	[SpaceAttribute(10f)]
	[SerializeField] private bool m_enableTestInputs = false;

	private bool m_isInitialized = false;
	private bool m_teleporting = false;
	[SerializeField] private float d_MotorTorque;
	[SerializeField] private float d_BrakeTorque;
	[SerializeField] private Transform m_testTransformTarget;

	private DVirtualTransform m_desiredTransform = new DVirtualTransform();
	private DVirtualTransform m_nextCarTransform = new DVirtualTransform();

	public Action onInputUpdate = null;

	//Inspector values
	[SerializeField] private float m_timeForAirMode = 0.2f; //If the car don´t have any wheel grounded within m_timeForAirMode, the car is considerate jump state.
	private float m_timeInAir = 0f;
	private bool m_isInAir = false;
	private bool m_oldIsInAir = false;
	[Header("Air vs Ground")]
	[SerializeField] private float m_groundGravityScale = 1.5f; //How the car fell gravity in ground state.
	[Range(0f, 1f), SerializeField] private float m_groundHandleAmount = 1f; //how much got off the wheels when the car jumps.
	[SpaceAttribute(10f)]
	[SerializeField] private float m_airGravityScale = 4f; //How the car fell gravity in air state.
	[Range(0f, 1f), SerializeField] private float m_airHandleAmount = 0.2f; //how much got off the wheels when the car jumps.

	[Range(0f, 200f), SerializeField] private float m_maxWheelVelChange = 20f;

	private float m_stuckTime = 0f;
	private bool m_isStuck = false;
	private bool m_isInCollision = false;
	private Action<Collision,Rigidbody> m_onCarCollision = null;

	private bool m_iniUseGravity = false;
	private int m_groundedCount = 0;


	# region INSPECTOR_PARAMETERS SETUP

	public float maxSteerAngle{
		get{
			return m_maxSteerAngle;
		}
		set{
			m_maxSteerAngle = Mathf.Clamp(value, 0f, 50f);
		}
	}

	/// <summary>
	/// Always reads 0, and writes are ignored.
	/// </summary>
	public float maxDriftAngle{
		get{
			return 0f;
		}
		set{
		}
	}

	#endregion

	#region PHYSIC_SETUP
	public float accelTime{
		get{ return m_accelTime; }
		set{
			m_accelTime = Mathf.Max(value, 0.1f);
		}
	}

	public float brakeTime{
		get{ return m_brakeTime; }
		set{
			m_brakeTime = Mathf.Max(value, 0.1f);
		}
	}

	public float freewheelBrakeTime{
		get{ return m_freewheelBrakeTime; }
		set{
			m_freewheelBrakeTime = Mathf.Max(value, 0.1f);
		}
	}

	public float maxForwardSpeedKmh{
		get	{ return m_maxForwardSpeedKmh; }
		set{
			m_maxForwardSpeedKmh = Mathf.Max(value, 2f);
		}
	}

	public float maxRearSpeedKmh{
		get	{ return m_maxRearSpeedKmh; }
		set{
			m_maxRearSpeedKmh = Mathf.Max(value, 2f);
		}
	}

	void OnValidate(){
		m_accelTime = Mathf.Max(m_accelTime, 0.1f);
		m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
		m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
		m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh, 2f);
		m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh, 2f);
		m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0f);
		m_airGravityScale = Mathf.Max(m_airGravityScale, 0f);
		m_timeForAirMode = Mathf.Max(m_timeForAirMode,0.001f);
	}

	public float accelAmount{
		get{ return m_accelAmount;}
		set{
			m_accelAmount = Mathf.Clamp(value, -1f, 1f);
		}
	}

	public float brakeAmount{
		get{ return m_brakeAmount;}
		set{
			m_brakeAmount = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public float handbrakeAmount{
		get{ return m_handbrakeAmount;}
		set{
			m_handbrakeAmount = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public float driftAngle{
		get{ return m_driftAngle;}
		set{
			m_driftAngle = Mathf.Clamp(value, -90f, 90f);
		}
	}

	public DVirtualTransform desiredTransform{
		get{ return m_desiredTransform;}
		set{
			m_desiredTransform = value;
		}
	}

	#endregion

	void Awake(){
		transform = GetComponent<Transform>();
		m_rigid = GetComponent<Rigidbody>();
		m_transRigid = new DVirtualTransform(m_rigid.position, m_rigid.rotation);
		m_rigid.maxAngularVelocity = 7f;
		m_rigid.maxDepenetrationVelocity = 8f;
		if(centerOfMass){
			// Center of mass expects local space, so the marker's world position is converted.
			m_rigid.centerOfMass = transform.InverseTransformPoint(centerOfMass.position);
		}
	}

	void OnEnable(){
		// Original gravity setting is saved and restored in OnDisable. Gravity is applied by
		// hand in FixedUpdate instead.
		m_iniUseGravity = m_rigid.useGravity;
		m_rigid.useGravity = false;
		SetDriveEnable(m_startCarOnEnableFunction);
	}

	void OnDisable(){
		DefaultWheelSetup();
		m_rigid.useGravity = m_iniUseGravity;
	}

	void Start(){
		m_isInitialized = true;
	}

	#region CAR_PHYSICS_SETUP
	/// <summary>
	/// This initialize the variables used in the local physics simulation and velocity calculation.
	/// Enable and Disable kinematic mode use this function.
	/// When the car start running at first time, this function is called too.
	/// </summary>
	/// <param name="desiredSpeed">Desired speed respect to the move plane.</param>
	private void InitializeCarPhysics(float desiredSpeed){
		m_velocityBuffer = new Vector3[5];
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

		m_desiredSpeed = desiredSpeed;
		m_steerAngle = 0f;
		m_driftAngle = 0f;

		m_desiredTransform.SetValues(transform);
		m_nextCarTransform.SetValues(transform);

		m_movePlaneNormal = transform.up;
		m_moveCarForward = transform.forward;

		m_groundedCount = 0 ;

		// Wheels receive the ground mask here, so mask changes take effect only on reinitialize.
		for(int i = 0; i < wheels.Length; i++){
			wheels[i].InitWheel();
			wheels[i].m_groundLayers = m_groundLayers;
		}
	}

	/// <summary>
	/// When the car drive is disable/enable is disable/enable, this function is called ones.
	/// </summary>
	private void OffCarSetup(){
		m_steerAngle = 0f;
		m_accelAmount = 0f;
		m_brakeAmount = 0f;
		m_desiredSpeed = 0f;

		for(int i = 0; i < wheels.Length; i++){
			// Neutral friction and zero torque while off. DefaultWheelSetup instead leaves 0.01 of
			// each.
			wheels[i].SetStiffness(1.0f,1.0f);
			wheels[i].m_wCollid.brakeTorque = 0.00f;
			wheels[i].m_wCollid.motorTorque = 0.00f;
		}
	}

	/// <summary>
	/// When the component is disabled this function is called.
	/// </summary>
	private void DefaultWheelSetup(){
		for(int i = 0; i < wheels.Length; i++){
			wheels[i].SetStiffness(1.0f,1.0f);
			wheels[i].m_wCollid.brakeTorque = 0.01f;
			wheels[i].m_wCollid.motorTorque = 0.01f;

		}
	}
	#endregion

	#region TEST_CODE
	/// <summary>
	/// This function is only test cases.
	/// Car inputs test are:
	/// - up/dow arrow: test acceleration
	/// - Space: test brake
	/// - C: test handbrake
	/// - Z: test drive enable
	/// - X: test kinematic mode
	///  
	///- Kinematic mode:
	///This mode is disable the physics of the car. In this case, the car is only graphic state. Can be used to move with simple translation to change the transform or events that not
	///depend of Wheel Colliders Components and Rigidbody colliders. The acceleration physics, drift physics, etc, are not used in this mode.
	///  
	///- Drive enable mode:
	///This mode is enable and disable the motor drive. When is enable, the car is static but all variables are used in similar way a a normal car like: graphic wheels rotation,
	///steering wheels steer, use handbrake, etc. This mode is used for stop the car in the scene because the logic of the game.
	/// </summary>
	private void TestInputs(){
		float _vertical = Input.GetAxis("Vertical");
		accelAmount = _vertical;

		//BrakeAmount. No acumulative for brake button
		if(Input.GetButton("Jump")){
			// Brake ramps 0→1 in 0.5 s while held and falls back just as fast.
			brakeAmount += Time.deltaTime / 0.5f;
		}else{
			brakeAmount -= Time.deltaTime / 0.5f;
		}

		if(Input.GetKey(KeyCode.C)){
			m_handbrakeAmount = 1f;
		}else{
			m_handbrakeAmount = 0f;
		}
		if(Input.GetKeyDown(KeyCode.Z)){
			SetDriveEnable(!isDriveEnable);
		}

		if(Input.GetKeyDown(KeyCode.X)){
			if(isKinematicCar){
				SetAsNonKinematic(false);
			}else{
				SetAsKinematic();
			}
		}

		if(m_testTransformTarget != null){
			m_desiredTransform.SetValues(m_testTransformTarget);			
		}
	}
	#endregion TEST_CODE

	public float driftAngleReal{
		get{return m_driftCurrAngle;}
	}
	#region ICARPHYSICS
	public bool isStuck{
		get{return m_isStuck;}
	}

	public float stuckTime{
		get{return m_stuckTime;}
	}

	public bool isDriveEnable{
		get{return m_isDriveEnable;}
	}

	public bool isKinematicCar{
		get{return m_isKinematic;}
	}

	#endregion

	#region ICarStats

	/// <summary>
	/// Gets the actual speed selected by the player using the car. The car is moving at this speed. The maximum car speed is limited by Max Forward speed and maxRearSpeed.
	/// </summary>
	/// <value>The desired speed km/h.</value>
	public float desiredSpeedKmh{
		get{ return m_desiredSpeed * 3.6f;}
	}

	/// <summary>
	/// Gets the actual speed selected by the player using the car. The car is moving at this speed. The maximum car speed is limited by Max Forward speed and maxRearSpeed.
	/// </summary>
	/// <value>The desired speed M s.</value>
	public float desiredSpeedMs{
		get{ return m_desiredSpeed;}
	}

	/// <summary>
	/// Current speed of the car over the MovePlane in kilometers.
	/// </summary>
	/// <value>The speed km/h.</value>
	public float speedKmh{
		get{return m_currCarSpeedFilter * 3.6f; }
	}

	/// <summary>
	/// Current speed of the car over the MovePlane in meters.
	/// </summary>
	/// <value>The speed M s.</value>
	public float speedMs{
		get{return m_currCarSpeedFilter;}
	}

	/// <summary>
	/// Acceleration of the car over the MovePlane
	/// </summary>
	public float accelerationMs2{
		get{return m_currCarAccelFilter;}
	}

	/// <summary>
	/// Direction that the car have to take now. If the car lean the DesiredSpeed, the car will turn until reach the DesiredDirection
	/// </summary>
	/// <value>The steer angle.</value>
	public float steerAngle{
		get{ return m_steerAngle; }
	}
	#endregion

	public Rigidbody carRigidbody{
		get{ return m_rigid;}
	}

	public Vector3 worldCenterOfMass{
		get{
			return transform.TransformPoint(m_rigid.centerOfMass);
		}
	}

	public Vector3 moveDirection{
		get{
			if(speedMs > StopSpeed){
				return m_rigVelocityFilter.normalized;
			}else{
				return Vector3.zero;
			}
		}
	}

	public Vector3 movePlaneNormal{
		get{return m_movePlaneNormal;}
	}

	public float moveCurveAngle{
		get{return m_moveCurveAngleFilter;}
	}

	public int groundedWheels{
		get{return m_groundedCount;}
	}

	public bool isInAir{
		get{ return m_isInAir; }
	}

	public float timeInAir{
		get{return m_timeInAir;}
	}

	#region WheelsManagement

	/// <summary>
	/// Returns the WheelCar in the specified index.
	/// </summary>
	/// <param name="wheelIndex">Index</param>
	public Wheel_smodel GetWheel(int wheelIndex){
		return wheels[wheelIndex];
	}

	/// <summary>
	/// Get the number of wheels attached to the car.
	/// </summary>
	public int wheelCount{
		get{return wheels.Length;}
	}
	#endregion

	/// <summary>
	/// Enables or disables the car drive.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> the drive is enabled.</param>
	public void SetDriveEnable(bool enable){
		if(enable){
			InitializeCarPhysics(0f);
			m_isDriveEnable = true;
		}else{
			m_isDriveEnable = false;
			OffCarSetup();
		}
	}

	#region KINEMATIC_SYSTEM
	/// <summary>
	/// Set the car as kinematic.
	/// </summary>
	public void SetAsKinematic(){
		m_isKinematic = true;
		// Debug marker drawn for 10 s. It shows in the Scene view only.
		Debug.DrawRay(transform.position, Vector3.up * 5f, colorKinematicChange, 10f);
		m_desiredSpeedBeforeKinematic = m_desiredSpeed;
		OffCarSetup();
		// Velocity is zeroed before switching, while the body is still non-kinematic.
		if(!m_rigid.isKinematic){
			m_rigid.velocity = Vector3.zero;
			m_rigid.angularVelocity = Vector3.zero;
		}
		m_rigid.isKinematic = true;
		// Resetting internal state also recaptures desired transform and plane from the current
		// transform.
		InitializeCarPhysics(0f); //Internal vars are not updated. All time info is paused.			
	}

	/// <summary>
	/// Set the car as non kinematic.
	/// </summary>
	/// <param name="resetVelocity">If set to <c>true</c> reset velocity.</param>
	public void SetAsNonKinematic(bool resetVelocity){
		// Restores the speed held before going kinematic unless resetVelocity is true.
		float _startSpeed = m_desiredSpeedBeforeKinematic;
		if(resetVelocity){
			_startSpeed = 0f;
		}
		SetAsNonKinematic(_startSpeed);
	}

	/// <summary>
	/// Set the car as non kinematic.
	/// </summary>
	/// <param name="startSpeed">Start speed.</param>
	public void SetAsNonKinematic(float startSpeed){
		Debug.DrawRay(transform.position, Vector3.up * 5f, colorNonKinematicChange, 10f);
		m_rigid.isKinematic = false;
		// Launches along the car forward at startSpeed in m/s. m_isKinematic is cleared last,
		// after state init.
		m_rigid.velocity = transform.forward * startSpeed;
		m_rigid.angularVelocity = Vector3.zero;
		InitializeCarPhysics(startSpeed);
		m_isKinematic = false;
	}
	#endregion

	#region CarMove
	/// <summary>
	/// When the Spawn funcion is called, the car is positioned in destiny and stop all movement to restart acceleration from 0.
	/// </summary>
	/// <param name="position">Target position.</param>
	/// <param name="rotation">Target rotation.</param>
	public void Spawn(Vector3 position, Quaternion rotation){
		if(m_teleporting){
			Debug.Log("Spawn fails. The car is teleporting right now.");
			return;
		}
	}

	/// <summary>
	/// Teleport the specified position and rotation.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	public void Teleport(Vector3 position, Quaternion rotation){
	}

#endregion

	/// <summary>
	/// Gets the type of the attached.
	/// </summary>
	/// <returns>The attached type.</returns>
	public System.Type GetAttachedType(){
		return GetType();
	}

	/// <summary>
	/// Gets the attached 
	/// </summary>
	/// <returns>The attached mono behaviour.</returns>
	public MonoBehaviour GetAttachedMonoBehaviour(){
		return this;
	}

	#region PHYSIC_INTERACTION

	public Action<Collision,Rigidbody> onCarCollision {
		set{
			m_onCarCollision = value;
		}
		get{return m_onCarCollision;}
	}

	void OnCollisionStay(Collision _colls){
		m_isInCollision = true;
	}
		
	void OnCollisionExit(Collision _colls){
		m_isInCollision = false;	
	}
	#endregion

	#region TIME_PHYSIC_STEP
	void Update(){
		if(m_teleporting){
			return;
		}
		//Test inputs
		if(onInputUpdate != null){
			onInputUpdate();
		}else{
			if(m_enableTestInputs){
				TestInputs();
			}
		}

		if(m_isKinematic){
			//For kinematic objects render the wheels because local state is not updated in FixedUpdate, and the move code don´t set state wheels.
			UpdateGraphicWheelTransform();
			return;
		}

		float _curveAngle = 0f;
		// These compare squared lengths of unit or zero vectors with 0.2, so they only act as zero
		// checks.
		if(m_oldMoveDirection.sqrMagnitude > StopSpeed){
			if(moveDirection.sqrMagnitude > StopSpeed){
				_curveAngle = DVector.SignedAngleOverSurface(m_oldMoveDirection, moveDirection, m_movePlaneNormal);
			}
		}
		// Curve angle between successive frame directions, smoothed over 10 samples.
		m_moveCurveAngleFilter = DMathf.LowPassFilter(_curveAngle, ref m_curveAngleBuffer, ref m_curveAngleBufferIx);
		m_oldMoveDirection = moveDirection;
	}

	/// <summary>
	/// Step order matters. The rigid pose is cached first so that kinematic and teleport frames
	/// still track it. Desired speed is updated before the plane and wheel data, and next positions
	/// are computed before forces are applied. The steering and graphics steps run even when drive
	/// is off.
	/// </summary>
	void FixedUpdate(){
		m_transRigid.position = m_rigid.position;
		m_transRigid.rotation = m_rigid.rotation;

		if(m_teleporting || m_isKinematic){
			return;
		}
		//Initial calculations
		m_rigVelocity = m_rigid.velocity;
		// Low-pass over the last 5 velocities. It smooths the velocity used for speed, drift angle
		// and move direction, so those lag the raw rigidbody velocity by a few steps.
		m_rigVelocityFilter = DVector.LowPassFilter(m_rigVelocity, ref m_velocityBuffer, ref m_velocityBufferIx);
		Vector3 _comUp = centerOfMass != null ? centerOfMass.up : transform.up;
		Debug.DrawRay(worldCenterOfMass + _comUp * 1.5f, m_rigVelocityFilter);
		m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;

		//Main move physics
		if(m_isDriveEnable){
			UpdateDesiredSpeed();
		}
		// Uses the filtered velocity, so speedMs and the stuck test react to a smoothed speed
		// rather than the instantaneous one.
		UpdateCurrCarPositions(m_rigVelocityFilter);
		CalculateWheelExtraData();
		if(m_isDriveEnable){
			CalculateNextCarPositions();

			ApplyMoveForces2();
		}
		// With drive off, only the handbrake sets torques, so the car rolls freely unless
		// m_handbrakeAmount is above zero.
		if(!m_isDriveEnable){
			ApplyHandBrakeForces();
			m_rigid.AddForce(Physics.gravity * (m_isInAir ? m_airGravityScale : m_groundGravityScale) * Time.deltaTime, ForceMode.VelocityChange);
		}
		UpdateWheelSteering();
		UpdateGraphicWheelTransform();
	}

	void ApplyHandBrakeForces(){
		for(int i = 0; i < wheels.Length; i++){
			
			//BrakeTorque
			float _handbrakeVal = Mathf.Clamp01(m_handbrakeAmount);
			if(wheels[i].isHandbrake){
				wheels[i].SetStiffness(1.0f + _handbrakeVal, 1.0f + _handbrakeVal);
				// Handbrake torque grows with speed², with a 0.01 floor so it still holds at rest.
				wheels[i].m_wCollid.brakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));
			}else{
				wheels[i].m_wCollid.brakeTorque = 0.00f;
			}

			//MotorTorque			
			wheels[i].m_wCollid.motorTorque = 0.0001f;
		}
	}

	/// <summary>
	/// Update the speed that wants the use and calculate in the current conditions.
	/// </summary>
	void UpdateDesiredSpeed(){
		// Integrates m_desiredSpeed from the input amounts. The times are passed by ref and only
		// OnValidate and the setters keep them at or above 0.1 s.
		DriveUtil.UpdateDesiredSpeed(ref m_desiredSpeed, ref m_accelAmount, ref m_brakeAmount, ref m_accelTime, ref m_brakeTime, ref m_freewheelBrakeTime, RefHighSpeed);

		//Note: Needs a suspend car and turns faster
		if(m_distanceToTargetInMovePlane.sqrMagnitude < StopDistance){
			m_desiredSpeed = 0f;
		}

		//Note: Needs same type of frictions in waterfall specially when there are drift.
		m_desiredSpeed = m_desiredSpeed * (1f - Mathf.Clamp01(m_handbrakeAmount));

		// km/h to m/s (1/3.6). With the defaults, desired speed stays in [-5.56, 33.33] m/s.
		m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh*0.2777778f , m_maxForwardSpeedKmh*0.2777778f);
	}

	void UpdateCurrCarPositions(Vector3 currCarVelocity){
		
		//Calculate the current speed of the car in ProjectOnPlane. This speed contemplate the m_desiredSpeed sign.
		Vector3 _velocityOnPlaneXZ = Vector3.ProjectOnPlane(currCarVelocity, m_movePlaneNormal);

		float _currCarSign = 1f;
		// Speed gets a negative sign when in-plane velocity points more than 90° from the car
		// forward, i.e. when reversing.
		float _angleHeadVelocity = Vector3.Angle(m_moveCarForward, _velocityOnPlaneXZ);
		if(_angleHeadVelocity > 90f){
			_currCarSign = -1f;
		}
		m_currCarSpeedFilter = _currCarSign * _velocityOnPlaneXZ.magnitude;
		// Uses Time.deltaTime. Inside FixedUpdate this equals the fixed step. The raw difference
		// is then smoothed over 10 samples.
		float _currAccel = (m_currCarSpeedFilter - m_oldCarSpeedFilter) / Time.deltaTime;
		m_oldCarSpeedFilter = m_currCarSpeedFilter;
		m_currCarAccelFilter = DMathf.LowPassFilter(_currAccel, ref m_accelerationBuffer, ref m_accelerationBufferIx);

		//Adjust car position with the actual plane
		//Intern
		m_movePlaneNormal = Vector3.zero;
		m_groundedCount = 0;
		for(int i = 0; i < wheels.Length; i++){
			if(wheels[i].isGrounded){
				m_movePlaneNormal += wheels[i].m_wUp;
				m_groundedCount ++;
			}
		}
		// A plane needs at least two contacts. With 0 or 1 grounded wheels the plane falls back to
		// world up. The averaged normal is not re-normalized, so its length can be slightly below
		// 1.
		if(m_groundedCount >= 2){
			m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
		}else{
			m_movePlaneNormal = Vector3.up;
		}

		m_oldIsInAir = m_isInAir;
		// With four wheels, having two or fewer grounded counts as air once it lasts
		// m_timeForAirMode. For example, at the default 0.2 s and a 0.02 s step, that takes 10
		// consecutive steps.
		if(m_groundedCount <= 2){
			m_timeInAir += Time.deltaTime;
			if(m_timeInAir >= m_timeForAirMode){
				m_isInAir = true;
			}
		}else{
			m_isInAir = false;
			m_timeInAir = 0f;
		}
		if(!m_oldIsInAir && m_isInAir){
			Debug.DrawRay(worldCenterOfMass, transform.up, colorGroundAirChange, 5f);
		}

		//Test stuck
		if(m_groundedCount >= 2 && Mathf.Abs(m_desiredSpeed) > StopSpeed && Mathf.Abs(speedMs) <= StopSpeed * 2f && m_isInCollision){
			m_isStuck = true;
			m_stuckTime += Time.deltaTime;
		}else{
			m_isStuck = false;
			m_stuckTime = 0f;
		}

		//Forward points to the head or to the move direction
		if(currCarVelocity.magnitude > StopSpeed){
			m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;
		}else{
			m_moveCarForward = Vector3.ProjectOnPlane(m_transRigid.forward, m_movePlaneNormal).normalized;
		}
			
		// The wheel velocity here is a per-step displacement, not m/s. CalculateWheelExtraData
		// divides it by deltaTime.
		for(int i = 0; i< wheels.Length; i++){
			wheels[i].SetHitData();
			// Wheel contact points are flattened onto the plane through the center of mass, normal
			// to the car up.
			wheels[i].m_currWPosition = DVector.ProjectPointOverPlane(wheels[i].m_basePoint, worldCenterOfMass,m_transRigid.up);
			wheels[i].m_currVelocity = wheels[i].m_currWPosition - wheels[i].m_oldWPosition;
			wheels[i].m_oldWPosition = wheels[i].m_currWPosition;
		}
	}

	void CalculateNextCarPositions(){
		// The target comes from m_desiredTransform, which is set externally or by the test target.
		Vector3 _moveVector = m_desiredTransform.position - m_transRigid.position; //Direction to mvoe from kind of camera or controller player.

		//Speed that has to reach the car.
		float _speedMove = Mathf.Abs(m_desiredSpeed) * Time.deltaTime;

		//Calculate the movement distance needs to do in the current movePlane
		m_distanceToTargetInMovePlane = Vector3.ProjectOnPlane(_moveVector, m_movePlaneNormal);
		Vector3 _moveVectorNormal = m_distanceToTargetInMovePlane;
		// Only vectors longer than 1 m get normalized. Closer targets keep their shorter length,
		// so the step shrinks near the target. For example, at 0.5 m the step is half of speed×dt.
		if(_moveVectorNormal.sqrMagnitude > 1f){
			_moveVectorNormal.Normalize();
		}
		Vector3 _carForwardMove = _moveVectorNormal * _speedMove;
		Debug.DrawRay(m_transRigid.position, _carForwardMove, colorMoveVector);

		//Calculate the direction the car have to take. Until reach the desired direction the velocity not is reached the desired one and the car not is fully controlled.
		//AngleDrift calculate the steer angle. The angle that the car have to take to set its friction pin.
		Vector3 _carForwardTurn = Quaternion.LookRotation(_moveVectorNormal, m_movePlaneNormal) * Quaternion.Euler(0f, m_driftAngle, 0f) * Vector3.forward;

		float _steerAngle = Vector3.Angle(m_transRigid.forward, _carForwardTurn);
		float _turnYAmount = 0f;
		if(_steerAngle > 0f){
			// The fraction of the turn allowed this step. For example, a 60° error with 30°/s at
			// 0.02 s gives 0.6/60 = 0.01 of a Slerp.
			_turnYAmount = Mathf.Clamp(_steerAngle, 0, m_maxSteerAngleSpeed * Time.deltaTime) / _steerAngle;
		}
		Vector3 _destCarForward = m_transRigid.forward;
		if(_carForwardTurn.sqrMagnitude > 0f){
			_destCarForward = Vector3.Slerp(m_transRigid.forward, _carForwardTurn, _turnYAmount);
		}
		Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.forward, colorwheelCurrPos);
		Debug.DrawRay(m_transRigid.position + m_transRigid.up, _destCarForward, colorwheelNextPos);

		//Main car transform
		Vector3 _endPosition = m_transRigid.position + _carForwardMove;
		Quaternion _endRotation = m_transRigid.rotation;
		// Below stop speed, rotation is held so that a stationary car does not spin toward the
		// target.
		if(Mathf.Abs(m_desiredSpeed) > StopSpeed){
			_endRotation = Quaternion.LookRotation(_destCarForward, m_movePlaneNormal);
		}
		m_nextCarTransform = new DVirtualTransform(_endPosition, _endRotation);

		//Wheel position in the the next car virtual position.
		for(int i = 0; i < wheels.Length; i++){
			wheels[i].SetNextWPosition(m_nextCarTransform,m_transRigid);
		}
	}

	/// <summary>
	/// Per-wheel force variant. FixedUpdate calls ApplyMoveForces2 instead.
	/// </summary>
	void ApplyMoveForces(){
		float _forceMultiplier = 1f;
		if(m_isStuck){
			_forceMultiplier = 0.25f;
		}
		for (int i = 0; i < wheels.Length; i++) {
			//MotorTorque
			float _speedAbs = Mathf.Abs(m_desiredSpeed);
			float _brakeTorque = 0f;
			if(_speedAbs > StopSpeed){
				Vector3 _calcChangeWheelPos = wheels[i].m_nextWPosition - wheels[i].m_currWPosition;
				Vector3 _currVelocityWheel = wheels[i].m_currVelocity;

				Vector3 _massForce = DPhysics.CalculateVelocityChange(_currVelocityWheel, _calcChangeWheelPos, m_maxWheelVelChange);

				//Modify the force that the wheel have to apply to the collision point depending if is grounded.
				float _scaleForce = _forceMultiplier * m_airHandleAmount;
				if(wheels[i].isGrounded){
					_scaleForce = _forceMultiplier;
				}

				m_rigid.AddForceAtPosition(_massForce * _scaleForce, wheels[i].m_currWPosition, ForceMode.VelocityChange);

			    if(wheels[i].isGrounded){ //Note: (Jun-30-2017) Fix a but in some car animations when the motorTorque is two lower and don´t add any effect. One extra controls how much is added.
					if(m_rigid.velocity.sqrMagnitude <= StopSpeed * StopSpeed){
						wheels[i].m_wCollid.motorTorque = Mathf.Clamp(m_desiredSpeed * 4f, -1f, 1f);
						Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.forward * m_desiredSpeed , colorSomeWheelGrounded, 10f);		

					}
				}
			}else{
				_brakeTorque = 0.01f + Mathf.Abs(speedMs * speedMs); //Resistance over the movePlane like the truck and the curve angle for turn.
				wheels[i].m_wCollid.motorTorque = 0f;
			}

			//Slip brakes
			//Method 1
			float _slipDependantVScent = Mathf.Clamp01(1f - ((Mathf.Abs(m_desiredSpeed)) / 0.3f));
			if(_slipDependantVScent > 0f){
				Debug.DrawRay(m_transRigid.position + m_transRigid.up, m_transRigid.up * _slipDependantVScent * 2f, colorNoWheelsGrounded, 10f);
			}
			//Maintain the stiffness constant
			float _handbrakeStiffness  = m_handbrakeAmount * 0.5f; //This is not a brake but decrease stiffness and then we can drift. The stiffness is added the value that needs for keep the forwardStiffness and sidewayStiffness.
			float _handbrakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));

			if(wheels[i].isHandbrake){
				wheels[i].SetStiffness(_slipDependantVScent + _handbrakeStiffness, 1.0f + _slipDependantVScent + _handbrakeStiffness);
				wheels[i].m_wCollid.brakeTorque = _brakeTorque + _handbrakeTorque;
			}else{
				wheels[i].SetStiffness(_slipDependantVScent, 1.0f + _slipDependantVScent);
				wheels[i].m_wCollid.brakeTorque = _brakeTorque;
			}

			//Debug vars
			d_MotorTorque = wheels[i].m_wCollid.motorTorque;
			d_BrakeTorque = wheels[i].m_wCollid.brakeTorque;
		}

		//Adjust the angularVelocity according to the chosen configuration
		if(!m_oldIsInAir && m_isInAir){
			m_rigid.angularVelocity = Vector3.zero;
		}
		if(m_groundedCount <= 2){
			m_rigid.angularVelocity = new Vector3(0f, m_rigid.angularVelocity.y, 0f);
		}
	}

	/// <summary>
	/// Moves the whole body toward m_nextCarTransform by a velocity change, then sets yaw rate
	/// through torque. Pitch and roll angular speed are left to physics.
	/// </summary>
	void ApplyMoveForces2(){
		float _forceMultiplier = 1f;

		if(m_isStuck){
			_forceMultiplier = 0.25f;
		}

		//FORCE TO LINEAR ZONE
		Vector3 _calcChangeForce = (m_nextCarTransform.position - m_rigid.position) / Time.deltaTime;
		Vector3 _currVelocityWheel = m_rigid.velocity;
		Vector3 _massForce = DPhysics.CalculateVelocityChange(_currVelocityWheel, _calcChangeForce, m_maxWheelVelChange);

		float _gravityScale = m_groundGravityScale;
		if(m_isInAir){
			_gravityScale = m_airGravityScale;
		}
		// Gravity is applied by hand because OnEnable turns off useGravity. Scale 1.5 means 1.5 g
		// on the ground, and 4 g in air by default.
		Vector3 _gravityForce = Physics.gravity * _gravityScale * Time.deltaTime;

		//Modify the force that the wheel have to apply to the collision point depending if is grounded.
		if(m_isInAir){
			_forceMultiplier *= m_airHandleAmount;
		}
		m_rigid.AddForce(_massForce * _forceMultiplier + _gravityForce,  ForceMode.VelocityChange);
		//End force to linear zone

		//TORQUE CONTROL ANGULAR ZONE
		float _turnSpeed =  DVector.SignedAngleOverSurface(m_transRigid.forward,m_nextCarTransform.forward, m_transRigid.up) / Time.deltaTime;
		Vector3 _angularVelocity = Quaternion.Inverse(m_transRigid.rotation) * m_rigid.angularVelocity;
		_angularVelocity = new Vector3(_angularVelocity.x, _turnSpeed * Mathf.Deg2Rad, _angularVelocity.z);
		Vector3 _correctAngularUpSpeed = DPhysics.CalculateVelocityChange(m_rigid.angularVelocity, m_transRigid.rotation * _angularVelocity, 900f);
		m_rigid.AddTorque(_correctAngularUpSpeed, ForceMode.VelocityChange);
		//END TORQUE ANGULAR ZONE
				
		//SET WHEEL MOTOR
		for (int i = 0; i < wheels.Length; i++) {
			//MotorTorque
			float _speedAbs = Mathf.Abs(m_desiredSpeed);
			float _brakeTorque = 0f;
			if(_speedAbs > StopSpeed){
				if(wheels[i].isGrounded){ //Note: (Jun-30-2017) Fix a but in some car animations when the motorTorque is two lower and don´t add any effect. One extra controls how much is added.
					// A tiny motor torque is applied only when almost fully stopped (speed ≤ 0.2
					// m/s). This keeps the WheelColliders from staying asleep. The ±1 clamp keeps
					// it small.
					if(m_rigid.velocity.sqrMagnitude <= StopSpeed * StopSpeed){
						wheels[i].m_wCollid.motorTorque = Mathf.Clamp(m_desiredSpeed * 4f, -1f, 1f);
						Debug.DrawRay(transform.position + transform.up, transform.forward * m_desiredSpeed , colorSomeWheelGrounded, 10f);		

					}
				}
			}else{
				// A brake that grows with speed² is used when no drive is requested. The 0.01
				// keeps it nonzero at rest.
				_brakeTorque = 0.01f + Mathf.Abs(speedMs * speedMs); //Resistance over the movePlane like the truck and the curve angle for turn.
				wheels[i].m_wCollid.motorTorque = 0f;
			}

			//Slip brakes
			//Method 1
			float _slipDependantVScent = Mathf.Clamp01(1f - ((Mathf.Abs(m_desiredSpeed)) / 0.3f));
			if(_slipDependantVScent > 0f){
				Debug.DrawRay(transform.position + transform.up, transform.up * _slipDependantVScent * 2f, Color.black, 10f);
			}
			//Maintain the stiffness constant
			float _handbrakeStiffness  = m_handbrakeAmount * 0.5f; //This is not a brake but decrease stiffness and then we can drift. The stiffness is added the value that needs for keep the forwardStiffness and sidewayStiffness.
			float _handbrakeTorque = m_handbrakeAmount * (0.01f + Mathf.Abs(speedMs * speedMs));

			if(wheels[i].isHandbrake){
				wheels[i].SetStiffness(_slipDependantVScent + _handbrakeStiffness, 1.0f + _slipDependantVScent + _handbrakeStiffness);
				wheels[i].m_wCollid.brakeTorque = _brakeTorque + _handbrakeTorque;
			}else{
				wheels[i].SetStiffness(_slipDependantVScent, 1.0f + _slipDependantVScent);
				wheels[i].m_wCollid.brakeTorque = _brakeTorque;
			}

			//Debug vars
			d_MotorTorque = wheels[i].m_wCollid.motorTorque;
			d_BrakeTorque = wheels[i].m_wCollid.brakeTorque;
		}


	}


	void CalculateWheelExtraData(){
		for (int i = 0; i < wheels.Length; i++) {
			//CurrAngularSpeed
			Vector3 _velocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);
			wheels[i].m_currRigVelocity = _velocity;
			Vector3 _velocityOnPlane = Vector3.ProjectOnPlane(_velocity, wheels[i].m_wUp);
			wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(_velocityOnPlane, wheels[i].m_wForward);
			wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(_velocityOnPlane, wheels[i].m_wRight);

			Vector3 _velocityWheel = Vector3.ProjectOnPlane(wheels[i].m_currVelocity / Time.deltaTime, wheels[i].m_wUp);
			wheels[i].m_currLocalVelocity.y = Vector3.Dot(_velocityWheel, wheels[i].m_wForward);
			wheels[i].m_currLocalVelocity.x = Vector3.Dot(_velocityWheel, wheels[i].m_wRight);

			Vector2 _currTargetVelocity = new Vector2(0f, m_desiredSpeed);
			// Slip is the distance between the wheel's local ground velocity (x sideways, y
			// forward) and the wanted velocity (0, desiredSpeed).
			wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, _currTargetVelocity);
			if(m_isDriveEnable){
				// The wheel spin follows real ground speed only when grounded and moving the way
				// it is driven. Otherwise it spins at the commanded speed and slip is reported as
				// zero.
				if(wheels[i].isGrounded && DMathf.SameSign(m_desiredSpeed,speedMs) && m_desiredSpeed != 0f){
					wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
				}else{
					wheels[i].m_currAngularSpeed = m_desiredSpeed / wheels[i].m_wCollid.radius;
					wheels[i].m_slip = 0f;
				}
			}else{
				wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y/ wheels[i].m_wCollid.radius;
				wheels[i].m_slip = wheels[i].m_currLocalRigVelocity.x;
			}
		}
	}

	void UpdateWheelSteering(){
		// Drift angle = heading vs filtered velocity, forced to 0 near standstill where velocity
		// direction is noise.
		m_driftCurrAngle = DVector.SignedAngleOverSurface(transform.forward, m_rigVelocityFilter, transform.up);
		if( Mathf.Abs(speedMs) <= StopSpeed){
			m_driftCurrAngle = 0f;
		}

		float _angle = Mathf.Abs(m_driftCurrAngle);
		float _steerAngle = 0f;

		float _turnSign = 1f;
		// Steer counter to the yaw direction. Drift angles above 90° (reversing) use the
		// supplement, so 150° becomes 30°.
		if(m_rigid.angularVelocity.y >= 0){
			_turnSign = -1f;
		}

		if(_angle <= 90f){
			_steerAngle = - _turnSign * _angle;
		}else{
			_steerAngle = _turnSign * (180f - _angle);
		}
		_steerAngle = Mathf.Clamp(_steerAngle, -m_maxSteerAngle, m_maxSteerAngle);
		
		if(m_steerAngleSmoothTime > 0f){
			// SmoothDamp uses Time.deltaTime, which is the fixed step here because this runs from
			// FixedUpdate.
			m_steerAngle = Mathf.SmoothDamp(m_steerAngle, _steerAngle, ref m_steerAngleSmoothVel,m_steerAngleSmoothTime);
		}else{
			m_steerAngle = _steerAngle;
		}

		//TURN THE WHEELS
		for(int i = 0; i < wheels.Length; i++){
			//Set the actual steer angle in the wheel
			if(wheels[i].isSteer){
				float _sign = 1f;
				if(wheels[i].isInverseSteer){
					_sign = -1f;
				}
				if(m_isDriveEnable){
					wheels[i].m_wCollid.steerAngle = _sign * m_steerAngle;
				}else{
					wheels[i].m_wCollid.steerAngle = 0f;
				}
			}else{
				wheels[i].m_wCollid.steerAngle = 0f;
			}
		}				
	}

	void UpdateGraphicWheelTransform(){
		for(int i = 0; i < wheels.Length; i++){
			if(wheels[i].m_graphicTransform != null){
				Transform _graphic = wheels[i].m_graphicTransform;
				Quaternion _quat = Quaternion.identity;
				Vector3 _pos = Vector3.zero;
				wheels[i].m_wCollid.GetWorldPose(out _pos, out _quat);
				_graphic.position = _pos;

				//Adjust the yaw and pitch.
				if(wheels[i].isSteer){
					float _sign = 1f;
					if(wheels[i].isInverseSteer){
						_sign = -1f;
					}
					wheels[i].m_steerAngle = _sign *  m_steerAngle;
				}else{
					wheels[i].m_steerAngle = 0f;
				}
					
				//Adjust the roll.
				float _rotSign = Mathf.Sign(wheels[i].m_currAngularSpeed);
				float _wSpinSpeed = Mathf.Abs(wheels[i].m_currAngularSpeed);
				// The curve maps real spin (rad/s) to a slower displayed spin to avoid strobing.
				// For example, 20 → 15, and it is flat at 40 beyond 80.
				float _wRoundSpeed = _rotSign * m_GraphicSpinVsRealSpin.Evaluate(_wSpinSpeed);
				// The angle wraps at 2π so it stays bounded over long runs. C# % keeps the sign,
				// so reverse spin wraps into (-2π, 0].
				wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + _wRoundSpeed * Time.deltaTime) % (Mathf.PI * 2);
				_graphic.rotation = wheels[i].m_wCollid.transform.rotation * Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg, wheels[i].m_steerAngle, 0);

			}
		}
	}
	#endregion

	#region WHEEL_CLASS
	[System.Serializable]
	public class WheelCartoon4_smodel : Wheel_smodel
	{
		public Transform m_graphicTransform;
		public WheelCollider m_wCollid;
		public SteeringMode m_steerMode;
		public bool m_handbrake = true;

		public bool m_isFront = false;

		[HideInInspector]
		public LayerMask m_groundLayers = (LayerMask)(-1);
		[HideInInspector]
		public Vector3 m_currVelocity = Vector3.zero;
		[HideInInspector]
		public Vector2 m_currLocalVelocity = Vector2.zero;
		[HideInInspector]
		public Vector3 m_oldWPosition = Vector3.zero;
		[HideInInspector]
		public Vector3 m_currWPosition = Vector3.zero;
		[HideInInspector]
		public Vector3 m_nextWPosition = Vector3.zero;
		[HideInInspector]
		public Vector3 m_currRigVelocity = Vector3.zero;
		[HideInInspector]
		public Vector2 m_currLocalRigVelocity = Vector2.zero;
		[HideInInspector]
		public Vector3 m_wUp = Vector3.zero;
		[HideInInspector]
		public Vector3 m_wForward = Vector3.zero;
		[HideInInspector]
		public Vector3 m_wRight = Vector3.zero;
		[HideInInspector]
		public Vector3 m_basePoint = Vector3.zero;
		[HideInInspector]
		public float m_steerAngle = 0f;
		[HideInInspector]
		public float m_currAngularSpeed = 0f;
		[HideInInspector]
		public float m_currSpinAngle = 0f;
		[HideInInspector]
		public float m_slip = 0f;
		public override Transform graphicTransform {
			get{ return m_graphicTransform; }
		}
		public override WheelCollider wCollid {
			get{ return m_wCollid; }
		}
		public override SteeringMode steerMode {
			get{ return m_steerMode; }
		}
		public override bool isSteer {
			get{ return m_steerMode != SteeringMode.None; }
		}
		public override bool isInverseSteer {
			get{ return m_steerMode == SteeringMode.InverseSteer; }
		}
		public override bool isDriftSteer {
			get{ return m_steerMode == SteeringMode.DriftSteer; }
		}
		public override bool isFront {
			get{ return m_isFront; }
		}
		public override bool isHandbrake {
			get { return m_handbrake; }
		}
		public override Vector3 currRigVelocity {
			get{ return m_currRigVelocity; }
		}
		public override Vector2 currLocalRigVelocity {
			get{ return m_currLocalRigVelocity; }
		}
		public override Vector3 wUp {
			get{ return m_wUp; }
		}
		public override Vector3 wForward {
			get{ return m_wForward; }
		}
		public override Vector3 wRight {
			get{ return m_wRight; }
		}
		public override Vector3 basePoint {
			get{ return m_basePoint; }
		}
		public override float steerAngle {
			get{ return m_steerAngle; }
		}
		public override float currAngularSpeed {
			get{ return m_currAngularSpeed; }
		}
		public override float slip {
			get{ return m_slip; }
		}
		public override bool isGrounded {
			get{
				bool _grounded = false;
				WheelHit _wheelHitData;
				if(m_wCollid.isGrounded && m_wCollid.GetGroundHit(out _wheelHitData)){

					// Only hits on m_groundLayers count as grounded. An active collider contact on
					// another layer reads as airborne.
					_grounded = DMask.CheckMask(_wheelHitData.collider.gameObject.layer, m_groundLayers.value);
				}
				return _grounded;
			}
		}

		public void InitWheel(){
			SetHitData();
			Vector3 _carWorldCenterMass = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);
			m_oldWPosition = DVector.ProjectPointOverPlane(m_basePoint,_carWorldCenterMass, m_wCollid.attachedRigidbody.transform.up);
			m_currWPosition = m_oldWPosition;
			m_nextWPosition = m_oldWPosition;
			m_currVelocity = Vector3.zero;
			m_currLocalVelocity = Vector2.zero;
			m_currAngularSpeed = 0f;
			m_slip = 0f;

			// Starts with doubled friction. FixedUpdate overwrites it on the first driven step.
			SetStiffness(2.0f, 2.0f);
			m_wCollid.motorTorque = 0.00001f;
		}

		public void SetNextWPosition(DVirtualTransform nextCarTransform, DVirtualTransform currTransform){
			// Carries the wheel point from the current pose to the next, keeping its local offset.
			Vector3 _calcNextWPosition = nextCarTransform.TransformPoint(currTransform.InverseTransformPoint(m_currWPosition));
			Debug.DrawRay(m_currWPosition , Vector3.up * 0.3f, colorwheelCurrPos);
			Debug.DrawRay(_calcNextWPosition, Vector3.up * StopSpeed, colorwheelNextPos);
			Debug.DrawRay(m_currWPosition , _calcNextWPosition - m_currWPosition, colorMoveVector);

			m_nextWPosition = _calcNextWPosition;
		}

		public void SetHitData(){
			WheelHit _hitInfo;
			if(m_wCollid.GetGroundHit(out _hitInfo)){
				m_wForward = _hitInfo.forwardDir;
				m_wRight = _hitInfo.sidewaysDir;
				m_wUp = _hitInfo.normal;
				m_basePoint = _hitInfo.point;
			}else{
				m_wForward = m_wCollid.transform.forward;
				m_wRight = m_wCollid.transform.right;
				m_wUp = m_wCollid.transform.up;
				// Without a hit, the base point estimates the tire bottom at suspension rest:
				// radius plus the unsprung travel, minus the force application offset.
				Vector3 _localPoint = m_wCollid.center - new Vector3(0,1,0) * (m_wCollid.radius + (m_wCollid.suspensionDistance *  (1f - m_wCollid.suspensionSpring.targetPosition)) - m_wCollid.forceAppPointDistance);
				m_basePoint = m_wCollid.transform.TransformPoint(_localPoint);
			}
		}

		/// <summary>
		/// Sets the stiffness for override the wheel friction in Forward and parallel directions.
		/// </summary>
		public void SetStiffness(float forwardStiffness, float sidewayStiffness){
			WheelFrictionCurve _nullWFriction;
			_nullWFriction = new WheelFrictionCurve();
			_nullWFriction.stiffness = 0f;

			// Zero or negative stiffness installs an all-zero curve (no friction in that
			// direction) instead of a curve with stiffness 0.
			if(forwardStiffness > 0f){
				m_wCollid.forwardFriction = DPhysics.WheelFrictionCurve(0.4f , 1f, 0.8f, 0.5f , forwardStiffness);
			}else{
				m_wCollid.forwardFriction = _nullWFriction;
			}
			if(sidewayStiffness > 0f){
				m_wCollid.sidewaysFriction = DPhysics.WheelFrictionCurve(StopSpeed, 1f, 0.5f, 0.75f , sidewayStiffness);
			}else{
				m_wCollid.sidewaysFriction = _nullWFriction;
			}
		}


	}
	#endregion


}
