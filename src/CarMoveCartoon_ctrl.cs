using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorbeNix;

[RequireComponent(typeof(Rigidbody))]
public class CarMoveCartoon_ctrl : CarMove_ctrl
{

     //====================================================================
     #region Car Inputs /// \----
     //--------------------------------------------------------------------


     /// <summary>
     /// When is kinematic. all physics are disable and car can be moved by external scripts using the car transform.
     /// </summary>
     [Tooltip("When is kinematic. all physics are disable and car can be moved by external scripts using the car transform.")]
     [ReadOnly]
     [SerializeField]
     bool m_isKinematic = false;
     /// <summary> Do not call this variable directly. use accelAmount property instead.
     /// <para> Use it in order to accelerate the car forward or backward. Clamped [-1,1]. </para>
     /// </summary>
     [Header("Move Inputs")]
     [Range(-1f, 1f)]
     [SerializeField] float m_accelAmount;
     /// <summary> Do not call this variable directly. use brakeAmount property instead.
     /// <para>Use it in order to brake the car. Clamped [0,1].</para>
     /// </summary>
     [Range(0f, 1f)]
     [SerializeField] float m_brakeAmount;
     /// <summary> Do not call this variable directly. use steerAmount property instead. 
     /// <para> Use it in order to car turn left or right. Clamped [-1,1]. </para>
     /// </summary>
     [Range(-1f, 1f)]
     [SerializeField] float m_steerAmount;
     /// <summary> Do not call this variable directly. use sidewayHelpAmount property instead.
     /// <para> Use it in order to avoid losing the sideway friction of the car with the ground when it is turning. Clamped [-1,1]. </para>
     /// </summary>
     [Range(-1f, 1f)]
     [SerializeField] float m_sidewayHelpAmount;
     /// <summary>
     /// Use in order to regulate the drift according to steer. 
     /// <para>-Vertical axis: DriftAmount [0,1] </para>
     /// <para>-Horizontal axis: SteerAmount [0,1] </para>
     /// </summary>
     [Tooltip("Use in order to regulate the drift according to steer. \n-Vertical axis: DriftAmount [0,1] \n-Horizontal axis: SteerAmount [0,1]")]
     [SerializeField] AnimationCurve m_driftBySteer;

     #endregion
     //====================================================================
     #region Steer Setup /// \----
     //--------------------------------------------------------------------

#pragma warning disable 0649
     /// <summary>
     /// Use in order to regulate the steering according to car speed. 
     /// <para>-Vertical axis: SteerSpeed [0,1] </para>
     /// <para>-Horizontal axis: SpeedKmh [-Infi,Infi] </para>
     /// </summary>
     [Header("Steer Setup")]
     [Tooltip("Use in order to regulate the steering according to car speed. \n-Vertical axis: SteerSpeed [0,1] \n-Horizontal axis: SpeedKmh [-Infi,Infi]")]
     [SerializeField]
     AnimationCurve m_steerAngleSpeedByCarSpeed = new AnimationCurve(
          new Keyframe(-40f, 1f, -0.0005892909f, -0.0005892909f),
          new Keyframe(0f, 0.15f, -0.03967234f, 0f),
          new Keyframe(29.75f, 0.4912271f, 0.02371502f, 0.02371502f),
          new Keyframe(51f, 0.8339623f, 0.01057506f, 0.01057506f),
          new Keyframe(85f, 1f, 0f, 0f)
          );
     /// <summary>
     /// how much radians the wheel colliders rotate per second (Radians per Second) according to inputs. its the desired car angular velocity.
     /// <para> Want to change it at runtime? try using the method GetWheel or moving properties y m_maxSteerAngle property. </para>
     /// </summary>
     [Range(0f, 35f)]
     [SerializeField]
     float m_maxSteerAngleSpeed = 10f;
     /// <summary>
     /// Use it in order to simulate the steering wheels angle. Clamped [0,45] -def=30
     /// <para> Want to change it at runtime? try using the method GetWheel or the property maxSteerAngle. </para>
     /// </summary>
     [Range(0f, 45f)]
     [SerializeField]
     float m_maxSteerAngle = 30f;
     /// <summary>
     /// Use it in order to exagerate or disminuish the drift angle when the car is drifting.
     /// </summary>
     [Range(0f, 90f)]
     [SerializeField]
     float m_maxDriftAngle = 35f;
     /// <summary>
     /// Use it in order to simulate a tiny help when the car is deadlocked, alowing it do not get a deadlock by it self. recomended [0,1]. 
     /// <para> when the car is deadlocked you can also use CarMove_ctrl.isStuck. </para>
     /// </summary>
     [Range(0f, 1f)]
     [SerializeField]
     float m_SteerHelpWhenStocked = 1f;
     #endregion
     //====================================================================
     #region Move Setup /// \----
     //--------------------------------------------------------------------
     /// <summary>
     /// Use it in order to simulate the time in seconds it takes the engine to get the maximum speed in the forward direction. Clamped bigger than 0.1f. -def=2
     /// </summary>
     [Header("Move Setup")]
     [Tooltip("Minimum time in seconds for rice the MaxForwardSpeed")]
     [SerializeField] float m_accelTime = 2f;
     /// <summary>
     /// Use it in order to simulate the time in seconds it takes the brakes stop the car from maximum speed in the forward direction. Clamped bigger than 0.1f. -def=2
     /// </summary>
     [Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when braking")]
     [SerializeField] float m_brakeTime = 2f;
     /// <summary>
     /// Use it in order to simulate the time in seconds it takes the car stop by it self from the maximum speed in the forward direction. Clamped bigger than 0.1f. -def=20
     /// </summary>
     [Tooltip("Minimum time in seconds for stop the car from MaxForwardSpeed when no braking or accelerating")]
     [SerializeField] float m_freewheelBrakeTime = 20f;
     /// <summary>
     /// Use it in order to simulate the maximum moving forward speed in kilometers per hour.
     /// </summary>
     [SerializeField] float m_maxForwardSpeedKmh = 120f;
     /// <summary>
     /// Use it in order to simulate the maximum moving rear speed in kilometers per hour.
     /// </summary>
     [SerializeField] float m_maxRearSpeedKmh = 20f;
     /// <summary>
     /// Use it in order to simulate the maximum forces that can be applied to change the angular velocity of each wheel. Clamped [0,50]. -def=20
     /// </summary>
     [Range(0f,50f)]
     [SerializeField] float m_maxWheelVelChange = 20f;
     #endregion
     //====================================================================
     #region Air vs Ground /// \----
     //--------------------------------------------------------------------
     /// <summary>
     /// Use it in order to simulate the maximum time without touching grounded wheels the car take in AirMode. -def 0.2
     /// </summary>
     [Header("Air vs Ground")]
     [SerializeField] float m_timeForAirMode = 0.2f;
     /// <summary>
     /// Use it in order to simulate air gravity acceleration. recomended: [4,8]
     /// </summary>
     [SerializeField] float m_airGravityScale = 4f;
     /// <summary>
     /// Use it in order to simulate the steering handling when the car is in AirMode. Clamped [0,1]
     /// <para> This variable determinate how much the steer angle affect the wheels while the car is in AirMode. </para>
     /// </summary>
     [Range(0f, 1f)]
     [SerializeField] float m_airHandleAmount = 0.2f;
     /// <summary>
     /// Use it in order to simulate ground gravity acceleration. recomendedd: [1.5,2.5]
     /// </summary>
     [Space(10)]
     [SerializeField] float m_groundGravityScale = 1.5f;
     /// <summary>
     /// Use it in order to simulate the steering handling when the car is on the ground. Clamped [0,1]
     /// <para> This variable determinate how much the steer angle affect the wheels while the car is on the ground. </para>
     /// </summary>
     [Range(0f, 1f)]
     [SerializeField] float m_groundHandleAmount = 1f;
     #endregion
     //====================================================================
     #region Graphic Setup /// \----
     //--------------------------------------------------------------------
     /// <summary>
     /// Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values.
     /// <para> Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics. </para>
     /// <para>-Vertical axis: RealAngularSpeed [0,Infi] </para> 
     /// <para>-Horizontal axis: GraphicAngularSpeed [0,Infi] </para> 
     /// </summary>
     [Tooltip("Use in order to fix the estroboscopic effect in the wheels when the angular speed have high values. Graphic AngularSpeed vs Real AngularSpeed. This curve affects only the Graphics.\n\n-Vertical axis: RealAngularSpeed [0,Infi] \n-Horizontal axis: GraphicAngularSpeed [0,Infi]")]
     [Header("Graphic Setup")]
     [SerializeField]
     AnimationCurve m_GraphicSpinVsRealSpin = new AnimationCurve(
          new Keyframe(0f, 0f, 1.080649f, 1.080649f),
          new Keyframe(20f, 15f, 0.6294742f, 0.6294742f),
          new Keyframe(55.2683f, 34.6055f, 0.3979239f, 0.3979239f),
          new Keyframe(80    , 40f     , 0f,           0f)
          );
     /// <summary>
     /// Use it in order to fixed the max steer angle for the wheels graphics. Clamped [0,90].
     /// </summary>
     [Range(0f,90f)]
     [SerializeField] float m_maxGraphicSteer = 35f;
#pragma warning restore 0649
     #endregion
     //====================================================================
     #region Components Setup /// \----
     //--------------------------------------------------------------------
     /// <summary>
     /// The wheels of the car.
     /// </summary>
     [Header("Components Setup")]
     [SerializeField]
     WheelCartoon_smodel[] wheels = new WheelCartoon_smodel[4];
     #endregion
     //====================================================================
     #region target access /// \----
     //--------------------------------------------------------------------

     /// <summary> Do not call this method directly. use accelAmount property instead, this method is used by the property accelAmount as i get method.
     /// <para> Use it in order to acelerate the car forward or backward. Clamped [-1,1] </para>
     /// </summary>
     public override float accelAmount
     {
          get { return m_accelAmount; }
          set { m_accelAmount = Mathf.Clamp(value, -1f, 1f); }
     }
     /// <summary> Do not call this method directly. use brakeAmount property instead, this method is used by the property brakeAmount as i get method.
     /// <para> Use it in order brake the car forward or backward. Clamped [0,1] </para>
     /// </summary>
     public override float brakeAmount
     {
          get { return m_brakeAmount; }
          set { m_brakeAmount = Mathf.Clamp(value, 0f, 1f); }
     }
     public override float handbrakeAmount
     {
          get { return 0; }
          set { }
     }
     /// <summary>Do not call this method directly. use steerAmount property instead. this method is used by the property steerAmount as i get method.
     /// <para> Use it in order to turn the car left or right. Clamped [-1,1]</para>
     /// </summary>
     public override float steerAmount
     {
          get { return m_steerAmount; }
          set { m_steerAmount = Mathf.Clamp(value, -1f, 1f); }
     }
     /// <summary>Do not call this method directly. use sidewayHelpAmount property instead. This method is used by the property sidewayHelpAmount as i get method.
     /// <para> Use it in order to avoid lossing side friction with the ground while is turing and is in high speeds. Clamped [-1,1] </para>
     /// </summary>
     public override float sidewayHelpAmount
     {
          get { return m_sidewayHelpAmount; }
          set { m_sidewayHelpAmount = Mathf.Clamp(value, -1f, 1f); }
     }
     /// <summary>Do not call this method directly. use maxSteerAngle property instead. This method is used by the property maxSteerAngle as i get method.
     /// <para> Use it in order to simulate the wheels angle [0,45] --def=30 </para>
     /// </summary>
     public override float maxSteerAngle
     {
          get { return m_maxSteerAngle; }
          set { m_maxSteerAngle = Mathf.Clamp(value, 0f, 45f); }
     }
     /// <summary>Do not call this method directly. use maxDriftAngle property instead. This method is used by the property maxDriftAngle as i get method.
     /// <para> Use it in order to simulate the maximum drifting angle for the car </para>
     /// </summary>
     public override float maxDriftAngle
     {
          get { return m_maxDriftAngle; }
          set { m_maxDriftAngle = Mathf.Clamp(value,0f,90f); }
     }
     /// <summary>Do not call this method directly. use accelTime property instead. This method is used by the property accelTime as i get method.Clamp min=0.1
     /// <para> Use it in order to simulate the time in seconds it takes the engine to get the maximum speed in the forward direction. --def=2 </para>
     /// </summary>
     public override float accelTime
     {
          get { return m_accelTime; }
          set { m_accelTime = Mathf.Max(value, 0.1f); }
     }
     /// <summary>Do not call this method directly. use brakeTime property instead. This method is used by the property brakeTime as i get method.Clamp min=0.1
     /// <para> Use it in order to simulate the time in seconds it takes the brakes stop the car from maximum speed in the forward direction. -def=2 </para>
     /// </summary>
     public override float brakeTime
     {
          get { return m_brakeTime; }
          set { m_brakeTime = Mathf.Max(value, 0.1f); }
     }
     /// <summary>Do not call this method directly. use freewheelBrakeTime property instead. This method is used by the property freewheelBrakeTime as i get method. Clamp min=0.1
     /// <para>Use it in order to  simulate the time in seconds it takes the car stop by it self from the maximum speed in the forward direction. -def=20 </para> 
     /// </summary>
     public override float freewheelBrakeTime
     {
          get { return m_freewheelBrakeTime; }
          set { m_freewheelBrakeTime = Mathf.Max(value, 0.1f); }
     }
     /// <summary>Do not call this method directly. use maxForwardSpeedKmh property instead. This method is used by the property maxForwardSpeedKmh as i get method.Clamp min=2
     /// <para> Use it in order to simulate the maximum moving forward speed in kilometers per hour. Clamped bigger than 2 Kmh.  </para>
     /// </summary>
     public override float maxForwardSpeedKmh
     {
          get
          {        
               return m_maxForwardSpeedKmh;
          }
          set
          {
               m_maxForwardSpeedKmh = Mathf.Max(value, 2f);
          }
     }
     /// <summary>Do not call this method directly. use maxRearSpeedKmh property instead. This method is used by the property maxRearSpeedKmh as i get method.Clamp min=2
     /// <para> Use it in order to simulate the maximum moving rear speed in kilometers per hour. Clamped bigger than 2 Kmh. </para>
     /// </summary>
     public override float maxRearSpeedKmh
     {
          get
          {
               return m_maxRearSpeedKmh;
          }
          set
          {
               m_maxRearSpeedKmh = Mathf.Max(value, 2f);
          }
     }
     /// <summary> Do not call this method directly. use desiredSpeedKmh property instead. This method is used by the property desiredSpeedKmh as i get method. 
     /// <para> Returns the desired car speed. you can also use the inputs properties accelAmount and brakeAmount to regulate the desired speed by inputs. </para>
     /// </summary>
     public override float desiredSpeedKmh
     {
          get
          {
               return (m_desiredSpeed * 3.6f);
          }
     }
     /// <summary> Do not call this method directly. use desiredSpeedMs property instead. This method is used by the property desiredSpeedMs as i get method.
     /// <para> Returns the desired car speed. you can also use the inputs properties accelAmount and brakeAmount to regulate the desired speed by inputs.</para>
     /// </summary>
     public override float desiredSpeedMs
     {
          get
          {
               return m_desiredSpeed;
          }
     }
     /// <summary> Do not call this method directly. use speedKmh property instead. This method is used by the property speedKmh as i get method. 
     /// <para> Returns a filtered real value of the current car speed.</para>
     /// </summary>
     public override float speedKmh
     {
          get { return m_currCarSpeedFilter * 3.6f; }
     }
     /// <summary> Do not call this method directly. use speedMs property instead. This method is used by the property speedMs as i get method. 
     /// <para> Returns a filtered real value of the current car speed.</para>
     /// </summary>
     public override float speedMs
     {
          get { return m_currCarSpeedFilter; }
     }
     /// <summary> Do not call this method directly. use accelerationMs2 property instead. This method is used by the property accelerationMs2 as i get method. 
     /// <para> Returns a filtered real value of the current car acceleration.</para>
     /// </summary>
     public override float accelerationMs2
     {
          get { return m_currCarAccelFilter; }
     }
     /// <summary> Do not call this method directly. use steerAngle property instead. This method is used by the property steerAngle as i get method. 
     /// <para> Returns the steering angle of the car according to the steer input.</para>
     /// </summary>
     public override float steerAngle
     {
          get { return Mathf.Lerp(-m_maxSteerAngle, m_maxSteerAngle, (m_steerAmount + 1f) / 2f); }
     }
     /// <summary> Do not call this method directly. use driftAngle property instead. This method is used by the property driftAngle as i get method. 
     /// <para> Returns the current drifting angle of the car.</para>
     /// </summary>
     public override float driftAngleReal
     {
          get { return m_driftCurrAngle; }
     }
     /// <summary> Do not call this method directly. use driftAngleBySteer property instead. This method is used by the property driftAngleBySteer as i get method. 
     /// <para> Returns the desired value for car drift by steer [-VALUE, VALUE]. You can also use it for simulate drifting setting the property CarMove_ctrl.steerAmount </para>
     /// </summary>
     public override float driftAngleBySteer
     {
          get { return Mathf.Sign(m_steerAmount)*m_maxDriftAngle * m_driftBySteer.Evaluate(Mathf.Abs(m_steerAmount)); }
     }
     /// <summary> Do not call this method directly. use moveDirection property instead. This method is used by the property moveDirection as i get method. 
     /// <para> Returns the current car move direction, or zero when the car is stopped. For the moving curvature use the get property CarMove_ctrl.moveCurveAngle</para>
     /// </summary>
     public override Vector3 moveDirection
     {
          get
          {
               if (speedMs>m_stopSpeed)
                    return m_rigVelocityFilter.normalized;
               else
                    return Vector3.zero;
          }
     }
     /// <summary> Do not call this method directly. use movePlaneNormal property instead. This method is used by the property movePlaneNormal as i get method. 
     /// <para> Returns the plane normal vector calculated from the car wheels position. </para>
     /// </summary>
     public override Vector3 movePlaneNormal
     {
          get { return m_movePlaneNormal; }
     }
     /// <summary> Do not call this method directly. use moveCurveAngle property instead. This method is used by the property moveCurveAngle as i get method. 
     /// <para> Returns a filtered real value of the current car moving curvature. </para>
     /// </summary>
     public override float moveCurveAngle
     {
          get { return m_moveCurveAngleFilter; }
     }
     /// <summary> Do not call this method directly. use worldCenterOfMass property instead. This method is used by the property worldCenterOfMass as i get method. 
     /// <para> Returns the car center of mass in world space.</para>
     /// </summary>
     public override Vector3 worldCenterOfMass
     {
          get{ return transform.TransformPoint(m_rigid.centerOfMass);}
     }
     /// <summary> Do not call this method directly. use groundedWheels property instead. This method is used by the property groundedWheels as i get method. 
     /// <para> Returns the current number of grounded wheels.</para>
     /// </summary>
     public override int groundedWheels
     {
          get{ return m_groundedCount;}
     }
     /// <summary> Do not call this method directly. use isInAir property instead. This method is used by the property isInAir as i get method. 
     /// <para> Returns whether car is in air mode.</para>
     /// </summary>
     public override bool isInAir
     {
          get { return m_isInAir; }
     }
     /// <summary> Do not call this method directly. use timeInAir property instead. This method is used by the property timeInAir as i get method. 
     /// <para> Returns the current time in seconds the car is in AirMode.</para>
     /// </summary>
     public override float timeInAir
     {
          get { return m_timeInAir; }
     }
     /// <summary> Do not call this method directly. use isStuck property instead. This method is used by the property isStuck as i get method. 
     /// <para> Returns whether car is stuck moving forward or backward. Usefull for AI error debbuging</para>
     /// </summary>
     public override bool isStuck
     {
          get { return m_isStuck; }
     }
     /// <summary> Do not call this method directly. use stuckTime property instead. This method is used by the property stuckTime as i get method. 
     /// <para> Returns the current time in seconds the car is stuck moving forward or backward.</para>
     /// </summary>
     public override float stuckTime
     {
          get { return m_stuckTime; }
     }
     /// <summary> Do not call this method directly. use isDriveEnable property instead. This method is used by the property isDriveEnable as i get method. 
     /// <para> Returns whether the car engines are enable for input.</para>
     /// </summary>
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
     //====================================================================
     #region events references //---- \----


     #endregion
     //====================================================================
     #region refs //---- \----

     #endregion
     //====================================================================
     #region internal variables /// \----
     //--------------------------------------------------------------------

     /// <summary>
     /// When is disable. Input and drive forces are disable. But all state variables keep running.
     /// </summary>
     [Tooltip("When is disable. Input and drive forces are disable. But all state variables keep running.")]
     [ReadOnly]
     [SerializeField]
     bool m_isDriveEnable = true;
     /// <summary>
     /// The final desired speed after the computation of inputs.
     /// </summary>
     float m_desiredSpeed;
     /// <summary>
     /// The Final steer angle after the computation of inputs.
     /// </summary>
     float m_steerAngle;
     /// <summary>
     /// The Final drift angle after the computation of inputs.
     /// </summary>
     float m_driftAngle;
     /// <summary>
     /// The local car forward by the time the car is moving forward.
     /// </summary>
     Vector3 m_localCarForward;
     /// <summary>
     /// For internal use
     /// </summary>
     bool m_iniUseGravity;
     /// <summary>
     /// Speed when the car is stopped. (value: 0.2)
     /// </summary>
     const float m_stopSpeed = 0.2f;
     /// <summary>
     /// The number of wheels that are grounded.
     /// </summary>
     int m_groundedCount = 0;
     /// <summary>
     /// The current drift angle.
     /// </summary>
     float m_driftCurrAngle;
     /// <summary>
     /// The current rigidbody velocity (Not filtered).
     /// </summary>
     Vector3 m_rigVelocity;
     /// <summary>
     /// The current rigidbody velocity (Low-Pass filtered).
     /// </summary>
     Vector3 m_rigVelocityFilter;
     /// <summary>
     /// The current rigidbody speed [Kmh] (Low-Pass filtered).
     /// </summary>
     float m_rigSpeedFilterKmh;
     /// <summary>
     /// The current car speed [Ms] (Low-Pass filtered).
     /// </summary>
     float m_currCarSpeedFilter;
     /// <summary>
     /// The current car speed of the previuos frame.
     /// </summary>
     float m_oldCarSpeedFilter;
     /// <summary>
     /// The current car acceleration [Ms2] (Low-Pass filtered).
     /// </summary>
     float m_currCarAccelFilter;
     /// <summary>
     /// The current move direction of the of the previuos frame.
     /// </summary>
     Vector3 m_oldMoveDirection;
     /// <summary>
     /// The current move curve angle (Low-Pass filtered).
     /// </summary>
     float m_moveCurveAngleFilter;
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     int m_accelerationBufferIx;
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     int m_curveAngleBufferIx;
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     int m_velocityBufferIx;
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     bool m_teleporting;
     /// <summary>
     /// The current car time in air.
     /// </summary>
     float m_timeInAir = 0f;
     /// <summary>
     /// The current grounding state of the car.
     /// </summary>
     bool m_isInAir = false;
     /// <summary>
     /// The current grounding state of the car in the previuos frame.
     /// </summary>
     bool m_oldIsInAir = false;
     /// <summary>
     /// The current car time moving forward or backward with the wheels touching an obstacle.
     /// </summary>
     float m_stuckTime = 0f;
     /// <summary>
     /// The current car stocking state.
     /// </summary>
     bool m_isStuck = false;
     /// <summary>
     /// Collision state of the car.
     /// </summary>
     bool m_isInCollision = false;
     /// <summary>
     /// The next desired transform of the car.
     /// </summary>
     LorbeNix.DVirtualTransform m_nextCarTransform = new LorbeNix.DVirtualTransform();
     /// <summary>
     /// The plane normal calculated from the grounded wheels.
     /// </summary>
     Vector3 m_movePlaneNormal = Vector3.up;
     /// <summary>
     /// The car forward projected over the move plane.
     /// </summary>
     Vector3 m_moveForward = Vector3.forward;
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     float[] m_accelerationBuffer = new float[10];
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     float[] m_curveAngleBuffer = new float[10];
     /// <summary>
     /// Internal use for filtering.
     /// </summary>
     Vector3[] m_velocityBuffer = new Vector3[5];


     #endregion
     //====================================================================
     #region cached refs /// \----
     //--------------------------------------------------------------------
     public Transform centerOfMass;
     Rigidbody m_rigid;
     Transform transform;
     #endregion
     //====================================================================
     #region general debug [DEBUG] //---- \----
     [Space(10)]
     [SerializeField] bool showDebugGUI = false;

     bool m_isInitialized;
     IEnumerator m_execTeleportCoroutine;
     #endregion
     //====================================================================
     #region MonoBehaviours methods /// \----
     //--------------------------------------------------------------------
     void OnValidate()
     {
          /* this method not appear at mono editor */
          m_accelTime = Mathf.Max(m_accelTime, 0.1f);
          m_brakeTime = Mathf.Max(m_brakeTime, 0.1f);
          m_freewheelBrakeTime = Mathf.Max(m_freewheelBrakeTime, 0.1f);
          m_maxForwardSpeedKmh = Mathf.Max(m_maxForwardSpeedKmh, 2f);
          m_maxRearSpeedKmh = Mathf.Max(m_maxRearSpeedKmh, 2f);
          m_timeForAirMode = Mathf.Max(m_timeForAirMode, .001f);
          m_airGravityScale = Mathf.Max(m_airGravityScale, 0f);
          m_groundGravityScale = Mathf.Max(m_groundGravityScale, 0f);
     }
     void Awake()
     {
          transform = GetComponent<Transform>();
          m_rigid = GetComponent<Rigidbody>();
          // The angular velocity cap of 6 rad/s also limits the stuck steer help and any yaw
          // change from the forces.
          m_rigid.maxAngularVelocity = 6f;
          // Depenetration is capped so the car is not thrown hard when it starts inside geometry.
          m_rigid.maxDepenetrationVelocity = 8f;
          if (centerOfMass)
          {
               // centerOfMass is a scene marker converted into rigidbody local space once in
               // Awake; moving the marker later has no effect.
               m_rigid.centerOfMass = transform.InverseTransformPoint(centerOfMass.position);
          }
     }
     void OnEnable()
     {
          /* set initial values */
          m_iniUseGravity = m_rigid.useGravity;
          // Rigidbody gravity is turned off because FixedUpdate adds scaled gravity itself; the
          // original flag is stored so OnDisable can restore it.
          m_rigid.useGravity = false;
          InitializeCarPhysics();
     }
     void OnDisable()
     {
          DefaultWheelSetup();
          m_rigid.useGravity = m_iniUseGravity;
     }
     void Start()
     {
          /* now the car is initialized*/
          m_isInitialized = true;
     }
     #region Core Loop methods ///
     //--------------------------------------------------------------------
     void Update()
     {
          /* if is teleporting, cancel */
          if (m_teleporting)
               return;

          /* Update Inputs */
          if (m_isDriveEnable)
          {
               // An external input handler replaces the keyboard test inputs completely; when none
               // is set the keyboard is read.
               if (onInputUpdate != null)
                    onInputUpdate();
               else
                    TestInputs();
          }

          /* Update Non - Physics Visuals */
          if (m_isKinematic)
               return;

          float curveAngle = 0f;
          // The comparison is between squared magnitudes and a linear stop speed. Both directions
          // are unit or zero, so this only separates moving from stopped.
          if (m_oldMoveDirection.sqrMagnitude > m_stopSpeed)
          {
               if (moveDirection.sqrMagnitude > m_stopSpeed)
               {
                    curveAngle = DVector.SignedAngleOverSurface(m_oldMoveDirection, moveDirection, m_movePlaneNormal);
               }
          }
          // The curve angle is filtered over ten frames, and a zero is fed in while the car is
          // stopped, so the value decays instead of holding its last reading.
          m_moveCurveAngleFilter = DMathf.LowPassFilter(curveAngle, ref m_curveAngleBuffer, ref m_curveAngleBufferIx);
          m_oldMoveDirection = moveDirection;
     }
     void FixedUpdate()
     {  /* if is teleporting, cancel */
          // While teleporting or kinematic no forces are applied, so physics cannot fight the
          // coroutine or external movers.
          if ((m_teleporting) || m_isKinematic)
               return;
          /* Update Center of Mass velocity */
          m_rigVelocity = m_rigid.velocity;
          // The five-sample low pass filter holds the speed, direction and stuck logic steady
          // against one-step spikes.
          m_rigVelocityFilter = DVector.LowPassFilter(m_rigid.velocity, ref m_velocityBuffer, ref m_velocityBufferIx);
          m_rigSpeedFilterKmh = m_rigVelocityFilter.magnitude * 3.6f;


          /* Callbacks for external scripts */
          if (onPreFixedUpdate != null) onPreFixedUpdate();
          // Desired speed is updated before positions so that stuck detection and the slip values
          // in this step use the new target.
          if (m_isDriveEnable)
          {
               /* Update Desired Speed */
               UpdateDesiredSpeed();
          }

          /* Update Positions */
          UpdateCurrCarPositions(m_rigVelocityFilter);
          /* Update extra data for the wheels */
          CalculateWheelExtraData();
          // Next poses and forces are computed only with drive enabled, but steering, wheel
          // graphics and gravity still run, so a disabled car keeps falling and its wheels keep
          // turning.
          if (m_isDriveEnable)
          {/*------------------------------------*/
               /* Calculate best by graphics position for the next wheel iteration and the car*/
               CalculateNextCarPositions();
               /* Apply Forces for Car Movement */
               ApplyMoveForces();
          }

          /* Update Wheels Steering */
          UpdateWheelSteering();
          /* Update Wheels Graphics */
          UpdateGraphicWheelTransform();

          /* Custom Gravity */
          if (m_isInAir)
          {
               // Gravity is added by hand because OnEnable turns off the rigidbody gravity. The
               // scale is the total factor, so 4 means four times Physics.gravity and not four
               // plus one.
               m_rigid.AddForce(Physics.gravity * m_airGravityScale, ForceMode.Acceleration);
          }
          else
          {
               m_rigid.AddForce(Physics.gravity * m_groundGravityScale, ForceMode.Acceleration);
          }

          /* Callbacks for external scripts */
          if (onPostFixedUpdate != null) onPostFixedUpdate();
     }
     void OnCollisionStay(Collision _colls)
     {
          /* is Stuck cases by collisions */
          m_isInCollision = true;
     }
     void OnCollisionExit(Collision _colls)
     {
          /* is Stuck cases by collisions */
          m_isInCollision = false;
     }
     #endregion


     #endregion
     //====================================================================
     #region Inner methods /// \----
     //--------------------------------------------------------------------
     Vector3 CalculateVelocityChange(Vector3 currVelocity, Vector3 desiredVelocity, float maxVelocityChange)
     {
          Vector3 velocity = currVelocity;
          Vector3 velocityChange = (desiredVelocity - velocity);

          // Each component is clamped separately, so the limit is a box and not a sphere.
          velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
          velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
          velocityChange.y = Mathf.Clamp(velocityChange.y, -maxVelocityChange, maxVelocityChange);

          return velocityChange;
     }
     #region Init Methods ///
     /// <summary>
     /// Reset the wheels friction and torques to their default values.
     /// </summary>
     void DefaultWheelSetup()
     {
          for (int i = 0; i < wheels.Length; i++)
          {
               wheels[i].SetStiffness(1f, 1f);
               // The small non-zero torques leave the colliders with almost no motor and brake.
               wheels[i].m_wCollid.brakeTorque = 0.01f;
               wheels[i].m_wCollid.motorTorque = 0.01f;
          }
     }
     void OffCarSetup()
     {
          m_steerAmount = 0f;
          m_accelAmount = 0f;
          m_brakeAmount = 0f;
          m_sidewayHelpAmount = 0f;
          m_desiredSpeed = 0f;
          for (int i = 0; i < wheels.Length; i++)
          {
               wheels[i].SetStiffness(1f, 1f);
               // Brake torque 100 holds the wheels while drive is off; the small motor torque
               // keeps them unlocked.
               wheels[i].m_wCollid.brakeTorque = 100f;
               wheels[i].m_wCollid.motorTorque = 0.01f;
          }
     }
     /// <summary>
     /// Set the initial values for force application. Initialize the car.
     /// </summary>
     void InitializeCarPhysics()
     {
          // A new velocity buffer discards samples from before a teleport or enable. The
          // acceleration and curve buffers are kept, so those filters still blend in old values.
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

          m_desiredSpeed = 0f;
          m_steerAngle = 0f;
          m_driftAngle = 0f;

          /* Optmize: set states for initialize real movement vars*/
          m_nextCarTransform.SetValues(transform);
          m_movePlaneNormal = transform.up;
          m_moveForward = transform.forward;

          /* set grounded count to 0 */
          m_groundedCount = 0;
          /* Optimize, set wheels values */
          for (int i = 0; i < wheels.Length; i++)
          {
               wheels[i].Initialize();
          }
     }

     #endregion

     #region Move Methods ///
     /// <summary>
     /// Update the desired speed by using the inputs (Accel and brake amounts). called by FixedUpdate.
     /// </summary>
     void UpdateDesiredSpeed()
     {
          // Every rate is relative to the top forward speed. Example: 120 km/h is 33.3 m/s, so
          // with accelTime 2 the car gains 16.7 m/s per second and with freewheel 20 it loses 1.67
          // m/s per second.
          float maxFSpeedMs = m_maxForwardSpeedKmh * DMathf.KmhToMs;
          float maxFAccelMs = maxFSpeedMs / m_accelTime;
          float maxFbrakeMs = maxFSpeedMs / m_brakeTime;
          float maxFautobrakeMs = maxFSpeedMs / m_freewheelBrakeTime;
          float absAccelAmount = Mathf.Abs(m_accelAmount);

          /* if is just braking */
          if (m_brakeAmount > 0f)
          {
               if (m_desiredSpeed > 0f)
               {
                    m_desiredSpeed -= m_brakeAmount * maxFbrakeMs * Time.deltaTime;
                    if (m_desiredSpeed < 0f)
                         m_desiredSpeed = 0f;
               }
               else if (m_desiredSpeed < 0f)
               {
                    m_desiredSpeed += m_brakeAmount * maxFbrakeMs * Time.deltaTime;
                    if (m_desiredSpeed > 0f)
                         m_desiredSpeed = 0f;
               }
          }
          /* using accel */
          else if (m_accelAmount > 0f)
          {
               // Throttle against the current direction uses the brake rate until it crosses zero,
               // then the accel rate. A single step may overshoot zero at the brake rate.
               if (m_desiredSpeed >= 0f)
               {
                    m_desiredSpeed += absAccelAmount * maxFAccelMs * Time.deltaTime;
               }
               else
               {/* using rearbrake */
                    m_desiredSpeed += absAccelAmount * maxFbrakeMs * Time.deltaTime;
               }
          }
          else if (m_accelAmount < 0f)
          {
               if (m_desiredSpeed <= 0f)
               {
                    m_desiredSpeed -= absAccelAmount * maxFAccelMs * Time.deltaTime;
               }
               else
               {/* using brake */
                    m_desiredSpeed -= absAccelAmount * maxFbrakeMs * Time.deltaTime;
               }
          }
          /* if it is auto braking */
          else
          {/* forward */
               if (m_desiredSpeed > 0f)
               {
                    m_desiredSpeed -= maxFautobrakeMs * Time.deltaTime; /* force to 0 */
                    if (m_desiredSpeed < 0f)
                         m_desiredSpeed = 0f;
               }
               else if (m_desiredSpeed < 0f)
               {
                    m_desiredSpeed += maxFautobrakeMs * Time.deltaTime; /* force to 0 */
                    if (m_desiredSpeed > 0f)
                         m_desiredSpeed = 0f;
               }
          }

          // Reverse is clamped by its own top speed. Example: 20 km/h limits the desired speed to
          // minus 5.56 m/s.
          m_desiredSpeed = Mathf.Clamp(m_desiredSpeed, -m_maxRearSpeedKmh * DMathf.KmhToMs, m_maxForwardSpeedKmh * DMathf.KmhToMs);
     }
     /// <summary>
     /// Update every variable at the start of FixedUpdate. This method is a updater.
     /// </summary>
     /// <param name="currCarVelocity"></param>
     void UpdateCurrCarPositions(Vector3 currCarVelocity)
     {
          /* Calculate if the car is moving backward or forward */
          Vector3 rigVelocityPlane = Vector3.ProjectOnPlane(m_rigVelocityFilter, m_movePlaneNormal);
          float forwardAngle = Vector3.Angle(m_moveForward, rigVelocityPlane);
          float forwardSign = 1f;
          // A velocity more than 90 degrees from the car forward counts as reverse, which gives
          // speed its sign.
          if (forwardAngle > 90)
          {
               forwardSign = -1f;
          }

          /* Update car speed */
          m_currCarSpeedFilter = forwardSign * rigVelocityPlane.magnitude;

          /* Update car acceleration */
          float carAccel = (m_currCarSpeedFilter - m_oldCarSpeedFilter) / Time.deltaTime;
          m_oldCarSpeedFilter = m_currCarSpeedFilter;

          m_currCarAccelFilter = DMathf.LowPassFilter(carAccel, ref m_accelerationBuffer, ref m_accelerationBufferIx);

          /* Calculate plane normal from grounded wheels */
          m_movePlaneNormal = Vector3.zero;
          m_groundedCount = 0;
          for (int i = 0; i < wheels.Length; i++)
          {
               if (wheels[i].m_wCollid.isGrounded)
               {
                    m_movePlaneNormal += wheels[i].m_wUp;
                    m_groundedCount++;
               }
          }
          //average normal
          if (m_groundedCount >= 2)
          {
               m_movePlaneNormal = m_movePlaneNormal / m_groundedCount;
          }
          else
          {
               m_movePlaneNormal = Vector3.up;
          }

          /* Update grounded state, controlling the state with a timer. (define air mode)*/
          m_oldIsInAir = m_isInAir;
          // Air mode starts with two grounded wheels or fewer, not zero, so a car on two wheels
          // also counts as airborne once the timer runs out.
          if (m_groundedCount <= 2)
          { /* if is in Air*/
               m_timeInAir += Time.deltaTime;
               // The timer delays air mode by m_timeForAirMode, so short hops under 0.2 s by
               // default keep ground gravity and ground handling.
               if (m_timeInAir >= m_timeForAirMode)
               {
                    m_isInAir = true;
               }
          }
          else
          {
               m_isInAir = false;
               m_timeInAir = 0f;
          }
          if ((!m_oldIsInAir) && (m_isInAir))
          {
               Debug.DrawRay(worldCenterOfMass, transform.up, Color.black, 5f);
          }

          /* Update stuck state and time. */
          if ((m_groundedCount >= 2) &&
               (Mathf.Abs(m_desiredSpeed) > m_stopSpeed) &&
               (Mathf.Abs(speedKmh * DMathf.KmhToMs) <= m_stopSpeed * 2) &&
               (m_isInCollision))
          {
               m_isStuck = true;
               m_stuckTime += Time.deltaTime;
          }
          else
          {
               m_isStuck = false;
               m_stuckTime = 0f;
          }

          /* Update the car forward */
          if (currCarVelocity.magnitude > m_stopSpeed)
          {
               m_moveForward = Vector3.ProjectOnPlane(transform.forward, m_movePlaneNormal).normalized;
          }
          else
          {
               m_moveForward = Vector3.ProjectOnPlane(transform.forward, m_movePlaneNormal).normalized;
          }

          /* Optimization: update wheel data vectors */
          for (int i = 0; i < wheels.Length; i++)
          {
               wheels[i].SetHitData();
               // Each wheel's contact point is projected onto the plane through the centre of mass
               // along car up, so suspension travel does not change the tracked wheel position.
               wheels[i].m_currWPosition = DVector.ProjectPointOverPlane(wheels[i].m_basePoint, worldCenterOfMass, transform.up);
               // m_currVelocity holds a per-step displacement, not m/s; code that needs m/s
               // divides it by Time.deltaTime.
               wheels[i].m_currVelocity = (wheels[i].m_currWPosition - wheels[i].m_oldWPosition);
               wheels[i].m_oldWPosition = wheels[i].m_currWPosition;
          }
     }
     /// <summary>
     /// Calculates external infromation for optimization. This method is a preparer.
     /// </summary>
     void CalculateWheelExtraData()
     {
          for (int i = 0; i < wheels.Length; i++)
          {
               /* Optimization: update wheel data vectors  */
               wheels[i].m_currRigVelocity = m_rigid.GetPointVelocity(wheels[i].m_basePoint);
               /* Set local all previuos velocity (currRigVelocity and currVelocity) (optimize)*/
               Vector3 rigVelocityPlane = Vector3.ProjectOnPlane(wheels[i].m_currRigVelocity, wheels[i].m_wUp);
               // The local rig velocity stores forward speed in y and sideways speed in x,
               // matching desiredUp so that slip is a 2D distance.
               wheels[i].m_currLocalRigVelocity.y = Vector3.Dot(rigVelocityPlane, wheels[i].m_wForward);
               wheels[i].m_currLocalRigVelocity.x = Vector3.Dot(rigVelocityPlane, wheels[i].m_wRight);

               // The per-step displacement is divided by dt here to turn it into m/s before it is
               // projected onto the contact plane.
               Vector3 carVelocityPlane = Vector3.ProjectOnPlane(wheels[i].m_currVelocity / Time.deltaTime, wheels[i].m_wUp);
               wheels[i].m_currLocalVelocity.y = Vector3.Dot(carVelocityPlane, wheels[i].m_wForward);
               wheels[i].m_currLocalVelocity.x = Vector3.Dot(carVelocityPlane, wheels[i].m_wRight);

               /* update slip variable for wheels (optimize)*/
               Vector2 desiredUp = new Vector2(0, (m_desiredSpeed));
               // Slip is the distance between the real local velocity and a pure forward motion at
               // desired speed. Example: 10 m/s forward with 3 m/s sideways against 10 desired
               // gives 3.
               wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, desiredUp);

               /* update angular speed for wheels (optimize)*/
               if ((wheels[i].m_wCollid.isGrounded) &&
                    (DMathf.SameSign(m_desiredSpeed, speedMs)) &&
                    (m_desiredSpeed != 0f)) /*--------------------------------| Ground Case */
               {
                    // Angular speed is rad/s as forward speed over radius. Example: 10 m/s on a
                    // 0.5 m wheel gives 20 rad/s.
                    wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
               }
               else
               {
                    wheels[i].m_currAngularSpeed = m_desiredSpeed / wheels[i].m_wCollid.radius;
                    /* spin is not in slip in air case, so reset this values*/
                    wheels[i].m_slip = 0f;
               }
               // With drive disabled, the wheels always roll with the real ground speed and the
               // slip is recomputed, overriding both branches above.
               if (!m_isDriveEnable)
               { /*---------------------------------| Not in drive Case */
                    wheels[i].m_currAngularSpeed = wheels[i].m_currLocalRigVelocity.y / wheels[i].m_wCollid.radius;
                    wheels[i].m_slip = Vector2.Distance(wheels[i].m_currLocalRigVelocity, desiredUp);
               }
          }
     }
     /// <summary>
     /// Calculates the next frame positions and rotations for wheels and car transform. This method is a preparer.
     /// </summary>
     void CalculateNextCarPositions()
     {
          if (m_isInAir)
          {
               m_steerAngle = steerAngle * m_airHandleAmount;
               m_driftAngle = driftAngleBySteer * m_airHandleAmount;
          }
          else
          {
               m_steerAngle = steerAngle * m_groundHandleAmount;
               m_driftAngle = driftAngleBySteer * m_groundHandleAmount;
          }

          // The steer step per physics step is angle times rate times a speed factor times dt.
          // Example: 30 degrees times 10 times 0.15 (curve value at 0 km/h) times 0.02 s gives 0.9
          // degrees per step.
          float deltaSteer = m_steerAngle * m_maxSteerAngleSpeed * m_steerAngleSpeedByCarSpeed.Evaluate(speedKmh) * Time.deltaTime;
          // Mathf.Sign returns 1 for zero, so a stopped car steers as if it were moving forward.
          float carMoveDir = Mathf.Sign(m_desiredSpeed);
          Quaternion nextSteerRotation = Quaternion.Euler(0f, carMoveDir * deltaSteer, 0f);
          // The drift angle is added as an absolute yaw, not scaled by Time.deltaTime, so its
          // effect does not shrink with a smaller physics step the way deltaSteer does.
          Quaternion nextSteerAndDriftRotation = Quaternion.Euler(0f, deltaSteer + m_driftAngle, 0f);


          /* Car Revolve Movement calcultaion */
          m_localCarForward = transform.InverseTransformDirection(m_moveForward).normalized;
          Vector3 localDriveDir = (nextSteerRotation * (m_localCarForward * carMoveDir));
          Vector3 driveDir = transform.TransformDirection(localDriveDir);

          /* Car Side Movement calcultaion */
          Vector3 localSideDir = transform.InverseTransformDirection(Vector3.Cross(m_movePlaneNormal, m_moveForward)).normalized;
          Vector3 localSideHelpDir = (nextSteerRotation * (localSideDir * m_sidewayHelpAmount));
          Vector3 sideHelpDir = transform.TransformDirection(localSideHelpDir);

          /* Sideways move help for handling (avoid sliding). Limited when velocity is not higher than m_stopSpeed */
          if ((m_rigVelocity.magnitude < m_stopSpeed) || (m_desiredSpeed < m_stopSpeed))
          {
               sideHelpDir = Vector3.zero;
          }

          /* Calculate local drive and sidewayhelp directions */
          Vector3 localMoveDir = (driveDir + sideHelpDir).normalized * Mathf.Abs(m_desiredSpeed) * Time.deltaTime; /* Move */
          Vector3 movePos = transform.position + (Vector3.ProjectOnPlane(localMoveDir, m_movePlaneNormal));

          /* Calculate next rotation */
          Quaternion rotation = transform.rotation;
          if (Mathf.Abs(m_desiredSpeed) > m_stopSpeed)
          {
               if (carMoveDir > 0)
               {
                    // Forward motion adds the drift angle on top of the steer step, so a positive
                    // driftAngleBySteer makes the body yaw past its travel direction.
                    rotation = Quaternion.LookRotation(driveDir, m_movePlaneNormal) * nextSteerAndDriftRotation;
               }
               else
               {
                    // In reverse the look direction is flipped back to the car's nose, so the
                    // target keeps the car facing forward while it moves backward, and drift is
                    // left out of the rotation.
                    rotation = Quaternion.LookRotation(carMoveDir * driveDir, m_movePlaneNormal) * nextSteerRotation;
               }
          }
          else
          {
               // With the desired speed inside the stop band the target keeps the current
               // rotation, so the car does not turn in place.
               rotation = transform.rotation;
          }

          /* set car next and temporal position  */
          m_nextCarTransform = new LorbeNix.DVirtualTransform(movePos, rotation);

          /*Optimization: calculate each wheel position offset*/
          for (int i = 0; i < wheels.Length; i++)
          {
               wheels[i].SetNextWPosition(m_nextCarTransform, transform);
          }

     }
     /// <summary>
     /// Aply the velocity-vectors for the wheels in order to reach the desired next position and move the car. This method is an applyer.
     /// </summary>
     void ApplyMoveForces()
     {
          /* add inputs velocities to wheels for make your target real  */
          float airFactor = 1f;
          for (int i = 0; i < wheels.Length; i++)
          {
               // The offset from current to next wheel position is one step's displacement, not a
               // velocity, yet it is compared against m_currVelocity, which is also a per-step
               // displacement, so both sides use the same unit.
               Vector3 desiredPos = wheels[i].m_nextWPosition - wheels[i].m_currWPosition;
               Vector3 velocity = wheels[i].m_currVelocity; /* Velocity = DV/DT -> Fix time correction*/
               // Each axis of the change is clamped on its own to m_maxWheelVelChange, so a
               // diagonal change can be up to sqrt(3) times that limit in length.
               Vector3 velocityChange = CalculateVelocityChange(velocity, desiredPos, m_maxWheelVelChange);

               // Wheels off the ground push with only m_airHandleAmount of the correction, so in
               // the air the car can be steered only weakly.
               float airFactorWheel = airFactor * m_airHandleAmount;
               if (wheels[i].m_wCollid.isGrounded)
               {
                    airFactorWheel = airFactor;
               }
               // VelocityChange ignores mass, so the same correction moves a light or a heavy car
               // equally; it is applied once per wheel, which makes four wheels add four
               // corrections.
               m_rigid.AddForceAtPosition(velocityChange * airFactorWheel, wheels[i].m_currWPosition, ForceMode.VelocityChange);

               /* Moving forward and backward (Calculate torque). */
               if (wheels[i].m_wCollid.isGrounded)
               {
                    // The motor torque is only set near standstill to break the car free; above
                    // the stop speed it keeps whatever value was last written.
                    if (m_rigid.velocity.magnitude <= m_stopSpeed)
                    {
                         /* added a multiplier in order to avoid that the movement help torque  
                         is weaker than the applied force. */
                         wheels[i].m_wCollid.motorTorque = m_desiredSpeed * 10;
                    }
               }
               /* Braking (and Handbraking) brakes only if velocity is equal to 0 or have a different sign from accel */
               float brakeTorqueFactor = Mathf.Clamp01(1f - Mathf.Abs(m_desiredSpeed) / m_stopSpeed);   /*is 1 when decelerates to 0*/
               // Handbrake wheels get stiffness equal to the brake factor, so they grip only as
               // the desired speed nears zero and hold the car when it stops.
               if (wheels[i].isHandbrake)
               {
                    /* reduce slip limit (stiffness) for handbraking */
                    wheels[i].SetStiffness(brakeTorqueFactor, brakeTorqueFactor);
               }
               else
               {
                    // Non-handbrake wheels get zero friction in both directions, so only the
                    // forces added above move the car and the colliders do not fight them.
                    wheels[i].SetStiffness(0f, 0f);
               }
               wheels[i].m_wCollid.brakeTorque = 10 * brakeTorqueFactor;
          }

          /* Reset angular velocity when car leaves the ground */
          if ((!m_oldIsInAir) && (m_isInAir))
          {
               m_rigid.angularVelocity = Vector3.zero;
          }

          /* Stop sideway angular velocity, chasis stability rotation (y axis only) */
          if (m_groundedCount <= 2)
          {
               /* update only y axis*/
               m_rigid.angularVelocity = new Vector3(0f, m_rigid.angularVelocity.y, 0f);
          }

          /* Steer help when the car is stuck */
          if (m_isStuck)
          {
               // The stuck help adds a yaw change scaled by the current steer angle, so it only
               // acts while there is steer input.
               if (m_steerAmount != 0f)
               {
                    // A relative torque with VelocityChange ignores inertia, so the steer angle in
                    // degrees is used directly as a change in angular velocity. The rigidbody
                    // clamps the result to maxAngularVelocity 6.
                    m_rigid.AddRelativeTorque(new Vector3(0, m_steerAngle * m_SteerHelpWhenStocked, 0f), ForceMode.VelocityChange);
               }
          }
     }
     /// <summary>
     /// Update the wheel colliders steering angle. This method is an applyer.
     /// </summary>
     void UpdateWheelSteering()
     {
          /* Drift calcultaion and correction when speed is low_stopSpeed */
          m_driftCurrAngle = DVector.SignedAngleOverSurface(m_rigVelocityFilter, transform.forward, transform.up);
          if (speedMs <= m_stopSpeed)
          {
               m_driftCurrAngle = 0f;
          }

          /*Optimization: update wheels steering */
          for (int i = 0; i < wheels.Length; i++)
          {
               // Steer flags are refreshed every step from m_steerMode, so changing the mode at
               // runtime takes effect on the next physics step.
               wheels[i].SetSteeringMode();

               if (wheels[i].isSteer)
               {
                    /* Get Drift Angle */
                    if (wheels[i].isDriftSteer)
                    {
                         // Drift-steer wheels counter-steer by the drift angle above 5 km/h; below
                         // that they use the normal steer angle.
                         if (speedKmh > 5f)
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
                         // Steer wheels that are not drift-steer keep the collider at zero angle,
                         // so they turn only in the graphics and the car is steered by the pose
                         // forces.
                         wheels[i].m_wCollid.steerAngle = 0f;
                    }
               }
               else
               {/* In any other case reset steer angle */
                    wheels[i].m_wCollid.steerAngle = 0f;
               }
          }
     }
     /// <summary>
     /// Calculates the next transform for the Graphic component of the wheel. This method is an applyer.
     /// </summary>
     void UpdateGraphicWheelTransform()
     {
          /* rotate each wheel graphics */
          for (int i = 0; i < wheels.Length; i++)
          {
               if (wheels[i].m_graphicTransform != null)
               {
                    /* Set position transform of grahpic model */
                    Transform gTransform = wheels[i].m_graphicTransform;
                    Quaternion gRotationDummy = Quaternion.identity;
                    Vector3 wheelPos = Vector3.zero;
                    // The graphic takes the collider's position, which includes suspension travel,
                    // but its rotation is rebuilt below from the collider transform.
                    wheels[i].m_wCollid.GetWorldPose(out wheelPos, out gRotationDummy);
                    gTransform.position = wheelPos;

                    /* Set steer angle */
                    if (wheels[i].m_steer)
                    {
                         if (wheels[i].isDriftSteer && speedKmh > 5f)
                         {
                              wheels[i].m_steerAngle = -m_driftCurrAngle;
                         }
                         else
                         {
                              float inverse = 1f;
                              if (wheels[i].isInverseSteer) inverse = -1f;

                              // Graphic steer comes straight from the raw input times
                              // m_maxGraphicSteer, so it ignores the air and ground handling
                              // factors.
                              wheels[i].m_steerAngle = inverse * m_steerAmount * m_maxGraphicSteer;
                         }
                    }
                    else
                    {
                         wheels[i].m_steerAngle = 0;
                    }

                    /* Add extra graphic rotation for wheels (speed errors estroboscopic effect) */
                    float sign = Mathf.Sign(wheels[i].m_currAngularSpeed);
                    float realAngSpeed = Mathf.Abs(wheels[i].m_currAngularSpeed);
                    // The curve maps real spin to shown spin and saturates at 40 rad/s, which
                    // stops the wheel looking as if it turns backward at high speed. Example: 20
                    // rad/s is shown as 15.
                    float ajustSpinAngSpeed = sign * m_GraphicSpinVsRealSpin.Evaluate(realAngSpeed);

                    // The spin angle wraps at 2π radians so it stays bounded over long runs.
                    wheels[i].m_currSpinAngle = (wheels[i].m_currSpinAngle + ajustSpinAngSpeed * Time.deltaTime) % (2 * Mathf.PI);

                    gTransform.rotation = wheels[i].m_wCollid.transform.rotation *
                         Quaternion.Euler(wheels[i].m_currSpinAngle * Mathf.Rad2Deg, wheels[i].m_steerAngle, 0f);
               }

          }

     }


     #endregion
     #endregion

     #region Public methods ///
     /// <summary>
     /// Reads test inputs from the keyboard. Called by Update.
     /// </summary>
     void TestInputs()
     {
          float axisX = Input.GetAxis("Horizontal");
          float axisY = Input.GetAxis("Vertical");
          steerAmount = axisX;
          accelAmount = axisY;

          if (Input.GetButton("Jump"))
          {
               // Holding Jump raises brake from 0 to 1 in half a second, and releasing it lowers
               // brake over the same time, clamped by the property.
               brakeAmount += Time.deltaTime / 0.5f;
          }
          else
          {
               brakeAmount -= Time.deltaTime / 0.5f;
          }
     }
     public override Wheel_smodel GetWheel(int wheelIndex)
     {
          return wheels[wheelIndex];
     }
     public override void Spawn(Vector3 position, Quaternion rotation)
     {
          // Spawn is refused during any teleport, while Teleport stops the running coroutine and
          // replaces it.
          if (m_teleporting)
          {
               Debug.Log("Spawn fails. The car is teleporting right now.");
               return;
          }
          if (m_execTeleportCoroutine != null)
               StopCoroutine(m_execTeleportCoroutine);
          /* Teleport car in the desired position and reset physics. */
          m_execTeleportCoroutine = TeleportCoroutine(position, rotation, true);
          StartCoroutine(m_execTeleportCoroutine);
     }
     public override void Teleport(Vector3 position, Quaternion rotation)
     {
          if (m_execTeleportCoroutine != null)
               StopCoroutine(m_execTeleportCoroutine);
          if (m_teleporting && !m_isKinematic)
               m_rigid.isKinematic = false;
          /* Teleport car in the desired position without resetting physics. */
          m_execTeleportCoroutine = TeleportCoroutine(position, rotation, false);
          StartCoroutine(m_execTeleportCoroutine);
     }
     public override void SetDriveEnable(bool enable)
     {
          if (enable)
          {
               /* Initialize car and enable for input capture. */
               InitializeCarPhysics();
               // Physics is reinitialised before drive is enabled so the first driven step starts
               // from zero state.
               m_isDriveEnable = enable;
          }
          else
          {
               /* inputs disable and zero all inputs for not car finc.*/
               m_isDriveEnable = enable;
               OffCarSetup();
          }
     }
     /// <summary>
     /// Disable all physics and mantain controls for external scries that move the car (independent from physics).
     /// </summary>
     public override void SetAsKinematic()
     {
          m_isKinematic = true;
          Debug.DrawRay(transform.position, Vector3.up * 5f, Color.black, 10f);
          /* reset some physics vars */
          OffCarSetup();
          // Velocities are cleared only while the body is non-kinematic, because writing them on a
          // kinematic body is not supported.
          if (!m_rigid.isKinematic)
          {
               m_rigid.velocity = Vector3.zero;
               m_rigid.angularVelocity = Vector3.zero;
          }
          m_rigid.isKinematic = true;
          /* Reset wheels informations, Initialize del car */
          InitializeCarPhysics();
     }
     /// <summary>
     /// Enable all physics. Kinematic false.
     /// </summary>
     public override void SetAsNonKinematic(bool resetVelocity)
     {
          // The resetVelocity flag is not used; this overload always starts from zero speed.
          SetAsNonKinematic(0f);
     }
     public override void SetAsNonKinematic(float startSpeed)
     {
          Debug.DrawRay(transform.position, Vector3.up * 5f, Color.blue, 10f);

          // Velocities are zeroed after isKinematic is switched off so they can be written, and
          // the startSpeed argument is not applied.
          m_rigid.isKinematic = false;
          /* reset all speeds */
          m_rigid.velocity = Vector3.zero;
          m_rigid.angularVelocity = Vector3.zero;

          /* Reset wheels informations, Initialize del car */
          InitializeCarPhysics();

          /* disable kinematic mode */
          m_isKinematic = false;
     }

     #endregion

     #region Geters architecture //---- \----

     public System.Type GetAttachedType()
     {
          return GetType();
     }
     public MonoBehaviour GetAttachedMonoBehaviour()
     {
          return this;
     }
     public bool IsInitialized()
     {
          return m_isInitialized;
     }
     #endregion
     //====================================================================
     #region IEnumerators /// \----
     //--------------------------------------------------------------------
     /// <summary>
     /// Teleport the car to the desired transform.
     /// </summary>
     /// <param name="position"></param>
     /// <param name="rotation"></param>
     /// <param name="resetPhysics"></param>
     /// <returns></returns>
     IEnumerator TeleportCoroutine(Vector3 position, Quaternion rotation, bool resetPhysics)
     {
          Debug.DrawRay(transform.position, Vector3.up * 3.0f, Color.black, 10f);
          /* control corrutine overlap */
          m_teleporting = true;

          if (resetPhysics)
          {
               if (!m_rigid.isKinematic)
               {
                    m_rigid.velocity = Vector3.zero;
                    m_rigid.angularVelocity = Vector3.zero;
               }
               // A physics reset makes the body kinematic and moves the transform, so the solver
               // cannot add velocity during the move.
               m_rigid.isKinematic = true;
               /* Set transforms */
               transform.position = position;
               transform.rotation = rotation;
          }
          else
          {
               // Without a reset the rigidbody position and rotation are set, keeping velocity.
               m_rigid.position = position;
               m_rigid.rotation = rotation;
          }

          bool isInPosition = false;
          int frameCount = 0;
          // The coroutine waits until the car is within 0.1 m of the target, or for at most six
          // frames, whichever comes first.
          while ((!isInPosition) && (frameCount < 6))
          {
               frameCount++;
               /* wait until distance between points are less than this value */
               isInPosition = (Vector3.Distance(position, transform.position) < 0.1f);
               yield return null;
          }

          if (resetPhysics)
          {
               /* Reset wheels informations, Initialize del car */
               InitializeCarPhysics();
               m_rigid.isKinematic = false;
               m_rigid.velocity = Vector3.zero;
               m_rigid.angularVelocity = Vector3.zero;
          }
          else
          {
               /* Optimization: Reset wheels informations */
               for (int i = 0; i < wheels.Length; i++)
               {
                    wheels[i].Initialize();
               }
          }
          /* re-enable controls */
          m_teleporting = false;
          Debug.DrawRay(transform.position, Vector3.up * 3.0f, Color.blue, 10f);
     }
     #endregion
     //====================================================================
     #region nested classes //---- \----

     [System.Serializable]
     public class WheelCartoon_smodel : Wheel_smodel
     {
          public Transform m_graphicTransform;
          public WheelCollider m_wCollid;
          public SteeringMode m_steerMode;

          [HideInInspector]
          public bool m_steer;
          [HideInInspector]
          public bool m_inverseSteer;
          [HideInInspector]
          public bool m_driftSteer;
          /* Is a front wheel? */
          public bool m_isFront;
          //lineal velocity
          [HideInInspector]
          public Vector3 m_currVelocity;
          [HideInInspector]
          public Vector2 m_currLocalVelocity;
          [HideInInspector]
          public Vector3 m_oldWPosition;
          [HideInInspector]
          public Vector3 m_currWPosition;
          [HideInInspector]
          public Vector3 m_nextWPosition;
          //actually rigidbody velocity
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
          /* steerAngle */
          [HideInInspector]
          public float m_steerAngle;
          [HideInInspector]
          public float m_currAngularSpeed;
          [HideInInspector]
          public float m_currSpinAngle;
          [HideInInspector]
          public float m_slip;

          /// <summary>
          /// The is Handbrake wheel
          /// </summary>
          public bool m_handbrake = true;

          #region Property Access ///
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
          public override bool isGrounded
          {
               get { return m_wCollid.isGrounded; }
          }
          #endregion
          //--------------------------------------------------------------------
          #region Wheel calculations ///
          public void SetNextWPosition(LorbeNix.DVirtualTransform nextCarTransform, Transform currTransform)
          {
               // The current wheel position is carried into car-local space and then into the next
               // target pose, so each wheel keeps its offset from the car.
               Vector3 nextWPosition = nextCarTransform.TransformPoint(currTransform.InverseTransformPoint(m_currWPosition));
               Debug.DrawRay(nextWPosition, Vector3.up * m_stopSpeed, Color.red);

               m_nextWPosition = nextWPosition;
          }
          public void SetHitData()
          {
               WheelHit whit;
               if (m_wCollid.GetGroundHit(out whit))
               {
                    m_wForward = whit.forwardDir;
                    m_wRight = whit.sidewaysDir;
                    m_wUp = whit.normal;
                    m_basePoint = whit.point;
               }
               else
               {
                    m_wForward = m_wCollid.transform.forward;
                    m_wRight = m_wCollid.transform.right;
                    m_wUp = m_wCollid.transform.up;

                    // With no hit, the base point is the bottom of the wheel at rest length,
                    // centre minus radius plus the unextended suspension, shifted up by the force
                    // application distance.
                    Vector3 localBasePoint = m_wCollid.center - Vector3.up * (m_wCollid.radius + m_wCollid.suspensionDistance *
                           (1 - m_wCollid.suspensionSpring.targetPosition) - m_wCollid.forceAppPointDistance);
                    m_basePoint = m_wCollid.transform.TransformPoint(localBasePoint);
               }
          }
          #endregion
          //--------------------------------------------------------------------
          #region Steering calculations ///
          public void SetSteeringMode()
          {
               if (m_steerMode == SteeringMode.NoSteer)
               {
                    m_steer = false;
               }
               else
               {
                    m_steer = true;
                    // The inverse and drift flags are only cleared for steering modes; under
                    // NoSteer they keep old values but are not read because m_steer is false.
                    m_inverseSteer = false;
                    m_driftSteer = false;

                    if (m_steerMode == SteeringMode.InverseSteer)
                    {
                         m_inverseSteer = true;
                    }
                    if (m_steerMode == SteeringMode.DriftSteer)
                    {
                         m_driftSteer = true;
                    }
               }
          }

          #endregion
          //--------------------------------------------------------------------
          #region Wheel Init Set ///

          public void Initialize()
          {
               SetHitData();
               /* get a fake point over globalplane to fix any valley*/
               Vector3 worldCOM = m_wCollid.attachedRigidbody.transform.TransformPoint(m_wCollid.attachedRigidbody.centerOfMass);
               m_oldWPosition = DVector.ProjectPointOverPlane(m_basePoint, worldCOM, m_wCollid.attachedRigidbody.transform.up);
               m_currWPosition = m_oldWPosition;
               m_nextWPosition = m_oldWPosition;

               m_currVelocity = Vector3.zero;
               m_currLocalVelocity = Vector2.zero;
               m_currAngularSpeed = 0f;
               m_slip = 0f;

               // Stiffness 2 applies only until the first driven step, which sets the friction
               // again.
               SetStiffness(2f, 2f);
               m_wCollid.motorTorque = 0.00001f;
          }
          public void SetStiffness(float forwardStiffness, float sidewayStiffness)
          {
               // A zeroed curve with stiffness 0 removes the grip from the WheelCollider entirely.
               WheelFrictionCurve nullStiffness = new WheelFrictionCurve();
               nullStiffness.stiffness = 0f;

               if (forwardStiffness > 0f)
               {
                    WheelFrictionCurve wFCurve = new WheelFrictionCurve();
                    wFCurve.extremumSlip = 0.4f;
                    wFCurve.extremumValue = 1f;
                    wFCurve.asymptoteSlip = 0.8f;
                    wFCurve.asymptoteValue = 0.5f;
                    wFCurve.stiffness = forwardStiffness;

                    m_wCollid.forwardFriction = wFCurve;
               }
               else
               {
                    m_wCollid.forwardFriction = nullStiffness;
               }

               if (sidewayStiffness > 0f)
               {
                    WheelFrictionCurve fwFCurve = new WheelFrictionCurve();
                    // Sideways grip peaks at m_stopSpeed slip (0.2) and eases to 0.75 at 0.5, so
                    // grip begins to slide early.
                    fwFCurve.extremumSlip = m_stopSpeed;
                    fwFCurve.extremumValue = 1f;
                    fwFCurve.asymptoteSlip = 0.5f;
                    fwFCurve.asymptoteValue = 0.75f;
                    fwFCurve.stiffness = sidewayStiffness;

                    m_wCollid.sidewaysFriction = fwFCurve;
               }
               else
               {
                    m_wCollid.sidewaysFriction = nullStiffness;
               }
          }

          #endregion
          //--------------------------------------------------------------------

     }
     #endregion
}
