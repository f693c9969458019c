/*
 * Steers the car from taps on the left or right half of the screen, or from arrow and A/D keys,
 * which ramp a steering axis up to a cap of 0.75. Path assist scales down steering that shares the
 * sign of the car's angle to the path. When there is no input, it steers the car back toward the
 * path. UpdateInputs runs through the car's onInputUpdate delegate once SetEnableInput assigns it.
 * On its first run it also starts a repeating timer that sets the car's top speed from its race
 * position.
 */
using UnityEngine;

public class CarInputTapAssist_ctrl : CarInput_ctrl, ICarController {

	[ReadOnly]
	[SerializeField] bool m_enableInputs;
	[TooltipAttribute("Debug for check the UpdateInputs() execution through delegate invocation")]
	[ReadOnly]
	[SerializeField] int m_updateInputsExecution = 0;
	[SerializeField] bool manualAccel;
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisVertical;
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisHorizontal;
	[Range(-1f, 1f)]
	[SerializeField] float m_assistedAxisHorizontal;
	[Range(-1f, 1f)]
	[SerializeField] float m_RealAxisHorizontal;
	float m_AxisHorizontalSmoothSpeed = 0f;

	Vector3 m_mousePosition;
	Vector3 m_mousePosNormalized;

	float m_holdTimeForBrake = 0f;
	/// <summary>
	/// Ramp rate is 1 / 0.1 = 10 axis units per second, so the axis reaches the 0.75 cap after
	/// 0.075 s of input.
	/// </summary>
	const float cAxisLerpTime = 0.1f;
	[SerializeField] float m_AxisHorizontalSmoothTime = 0.2f;
	float m_AxisHorizontalSmoothMaxSpeed = 5f;
	float m_badAccelTime = 0f;

	Vector3 m_refMousePos = new Vector3(.5f, 0f);
	
	[Header("Accel performance (Burnout)")]
	[SerializeField] float m_autoAccelPerformance = 1f;
	[SerializeField] float m_badAccelDelay = 1f;

	[ReadOnly]
	[SerializeField] float wrongDirAngle = 0f;
	[ReadOnly]
	[SerializeField] float m_assistInputScale;
	[Header("Assistence Steering")]
	[Tooltip("Scale the horizontalAxis value in order to limit wrong steer")]
	[SerializeField] AnimationCurve assistScaleByWrongDir = new AnimationCurve();
	[Tooltip("Adjust the horizontalAxis in order to align the car with path dir when user release all buttons")]
	[SerializeField] AnimationCurve assistAutoCorectByWrongDir = new AnimationCurve();
	
	[Header("Assistence P2P Velocity Change")]
	[SerializeField] AnimationCurve m_opponentsVsSpeedP2P;
	[SerializeField] float m_p2pTime = 10f;
	[SerializeField] float m_standardSpeedKmh = 80f;
	[SerializeField] float m_minForwardSpeedKmh = 70f;
	[SerializeField] float m_maxForwardSpeedKmh = 90f;
	[SerializeField] float m_maxP2PAddSpeedKmh = 10f;
	[SerializeField][ReadOnly] bool m_p2pOn = false;
	[SerializeField][ReadOnly] RaceStatus_model m_raceStatus;
	[SerializeField][ReadOnly] float m_desiredSpeedKmh = 0f;

	[Header("Assistence Lanes")]
	[SerializeField] bool m_lanesEnable = true;
	[SerializeField] int m_lanesCount = 3;
	[SerializeField] float m_changeLaneTime = 0.5f;
	[SerializeField][ReadOnly] int m_currLaneIx = 3;
	
	[Header("Components")]
	[SerializeField] CarMove_ctrl m_carMove;
	[SerializeField] PositionOverPath_model m_carPosition;
	[SerializeField] bool m_enableInputOnStart = true;
	[SerializeField] bool showScreenGizmos = true;
	[SerializeField] bool enableAssist = true;
	[SerializeField] AnimationCurve steerByHorizontal = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, 0.1971847f, 0.1971847f), new Keyframe(0.1588978f, 0.1333819f, 0.4280768f, 0.4280768f), new Keyframe(0.7367019f, 0.6672639f, 1.214743f, 1.214743f), new Keyframe(1f, 0.8933718f, 0.1609337f, 0.1609337f) });

	public override InputType inputType{
		get{ return InputType.Player; }
	}

    public override float autoAccelPerformance{
        get{ return m_autoAccelPerformance; }
        set{ m_autoAccelPerformance = value; }
    }

	void OnValidate(){
		// Keeps at least one lane.
		m_lanesCount = Mathf.Max(1, m_lanesCount);
	}

	void Awake(){
		if(!Application.isEditor) manualAccel = false;
	}

	void Start(){
		if(m_enableInputOnStart){
			SetEnableInput(true);
		}
		m_refMousePos	= new Vector3(.5f, 0f);
    }

	void UpdateInputs(){
		m_updateInputsExecution++;
		float delta = Time.unscaledDeltaTime;
		bool negativeHInput = false;
		bool positiveHInput = false;
		
		m_mousePosition = Input.mousePosition;
		m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
		m_mousePosNormalized.y = m_mousePosition.y / Screen.height;
		/// horizontal axis
		if(Input.GetMouseButton(0)){ // tap
			// Maps the tap x to -1..1. Taps with x between 0.45 and 0.55 of the width fall in the
			// dead zone and give no input.
			float horTap = m_mousePosNormalized.x * 2 - 1; // [0/1] -> [-1/1]
			if(horTap > 0.1f){
				negativeHInput = false;
				positiveHInput = true;
			}else if(horTap < -0.1f){
				negativeHInput = true;
				positiveHInput = false;
			}
		}
		// code bellow is just for debug
		if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)){
			negativeHInput = false;
			positiveHInput = true;
		}else if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)){
			negativeHInput = true;
			positiveHInput = false;
		}

		if(positiveHInput || negativeHInput){
			if(positiveHInput){
				// Switching direction first snaps the axis to 0, and the ramp in the new direction
				// starts on the next frame.
				if(m_AxisHorizontal < 0){
					m_AxisHorizontal = 0;
				}else{
					m_AxisHorizontal = Mathf.Clamp(m_AxisHorizontal + delta / cAxisLerpTime, -0.75f, 0.75f);
				}
			}else if(negativeHInput){
				if(m_AxisHorizontal > 0){
					m_AxisHorizontal = 0;
				}else{
					m_AxisHorizontal = Mathf.Clamp(m_AxisHorizontal - delta / cAxisLerpTime, -0.75f, 0.75f);
				}
			}
		}else{
			// With no input the raw axis drops to 0 at once, which turns on the auto-correct
			// branch below.
			m_AxisHorizontal = 0f;
		}
		// assist code
		m_assistedAxisHorizontal = m_AxisHorizontal;
		if(m_carPosition!=null){
			wrongDirAngle = LorbeNix.DVector.SignedAngleOverSurface(m_carPosition.pointOverPath.vTransform.forward, m_carMove.moveDirection, m_carPosition.pointOverPath.vTransform.up);
		}
		m_assistInputScale = 1f;
		if(enableAssist){
			if(m_AxisHorizontal == 0){ // horizontalAxis assist on inputs
				// Auto-correct steers with the sign opposite to wrongDirAngle. The curve, clamped
				// to 0..1, sets how hard it turns for a given angle size.
				m_assistedAxisHorizontal = Mathf.Sign(-wrongDirAngle) * Mathf.Clamp01(assistAutoCorectByWrongDir.Evaluate(Mathf.Abs(wrongDirAngle)));
			}else if(LorbeNix.DMathf.SameSign(wrongDirAngle, m_AxisHorizontal)){ // horizontalAxis assist on inputs
				// Player input with the same sign as the angle is scaled by this curve, clamped to
				// 0..1.
				m_assistInputScale = Mathf.Clamp01(assistScaleByWrongDir.Evaluate(Mathf.Abs(wrongDirAngle)));
			}
		}
		// Eases toward the assisted target at up to m_AxisHorizontalSmoothMaxSpeed, which is 5 per
		// second by default, on unscaled time.
		m_RealAxisHorizontal = Mathf.SmoothDamp(m_RealAxisHorizontal, m_assistedAxisHorizontal * m_assistInputScale, ref m_AxisHorizontalSmoothSpeed, m_AxisHorizontalSmoothTime, m_AxisHorizontalSmoothMaxSpeed, Time.unscaledDeltaTime);

        // brake is on mouse right button
        if(Input.GetMouseButton(1) ){
            m_holdTimeForBrake += Time.unscaledDeltaTime;
            if(m_holdTimeForBrake > 0.5f ){
                m_AxisVertical = -1f;
                m_RealAxisHorizontal = 0f;
            }
        }else{
            m_holdTimeForBrake = 0f;
            if(manualAccel){ // manual accel controll
    			if(Input.GetButton("Jump") ){
    				m_AxisVertical = 1f;
    			}else{
    				m_AxisVertical = 0f;
    			}
            }else{ // auto accel controll
				if(m_autoAccelPerformance > 0f){
					m_AxisVertical = Mathf.Clamp01(m_autoAccelPerformance);
				}else{
					// Same pulsed throttle as the other inputs, but counted in unscaled time.
					m_badAccelTime += delta;
					if(Mathf.Repeat(m_badAccelTime/m_badAccelDelay, 1f) > 0.5f){
						m_AxisVertical = 1f;
					}else{
						m_AxisVertical = 0f;
					}
				}
            }
        }
        // pass inputs to car controller
        if(m_carMove && m_enableInputs){
            // The smoothed axis is passed on as is, with no shaping curve.
            m_carMove.steerAmount = m_RealAxisHorizontal;
            m_carMove.accelAmount = m_AxisVertical;
            if((m_carMove.desiredSpeedMs>0f && m_AxisVertical<0f) || (m_carMove.desiredSpeedMs<0f && m_AxisVertical>0f) ){
                m_carMove.brakeAmount = 1f;
            }else{
                m_carMove.brakeAmount = 0f;
                if(m_AxisVertical==0f) m_carMove.brakeAmount = 1f;
            }
        }

		// update sped P2P
		if(m_raceStatus==null){
			// The race status is looked up each frame until one is found.
			m_raceStatus = Object.FindObjectOfType<RaceStatus_model>();
		}
		if(!m_p2pOn){
			// The m_p2pOn guard schedules the timer only once. The first speed update comes 1 s
			// later, then one every m_p2pTime seconds.
			InvokeRepeating("ChangeSpeedKmh", 1f, m_p2pTime);
			m_p2pOn = true;
		}
	}

	void ChangeSpeedKmh(){
		// The race position is divided by the racer count. For example, 3 of 6 gives 0.5. If the
		// curve returns 0.5 there, the desired speed is 80 + 10 * 0.5 = 85 km/h, which is inside
		// the 70..90 clamp.
		float scaleP2P = m_opponentsVsSpeedP2P.Evaluate((float)m_raceStatus.GetPositionInTheRaceOf(m_carPosition) / (float)m_raceStatus.racersCount );
		m_desiredSpeedKmh = m_standardSpeedKmh + m_maxP2PAddSpeedKmh * scaleP2P;
		m_carMove.maxForwardSpeedKmh = Mathf.Clamp(m_desiredSpeedKmh, m_minForwardSpeedKmh, m_maxForwardSpeedKmh);
		
	}

	void UpdateLane(){ // not used
		if(m_lanesCount <= 1){ return; }
		
		float width = m_carPosition.roadPath.GetWidthAtDistance(m_carPosition.fromStartMeters);
		float laneWidth = width / m_lanesCount;
		// Normalized center of the current lane across the road. For a 9 m road with 3 lanes, lane
		// index 1 gives (1.5 + 3) / 9 = 0.5.
		float desiredPosition = (laneWidth/2f + m_currLaneIx * laneWidth) / width;
        
	}

	// Interface ICarController
	public override void SetEnableInput(bool enable){
		if(m_carMove){
			// Assigning replaces other subscribers, and disabling removes only this handler.
			if(enable) m_carMove.onInputUpdate= UpdateInputs;
			else m_carMove.onInputUpdate-= UpdateInputs;
			m_badAccelTime = 0f;
		}
		m_enableInputs = enable;
		// Restarts the debug call counter each time the state is set.
		m_updateInputsExecution = 0;
    }
	System.Type ICarController.GetAttachedType(){ return GetType(); }
	MonoBehaviour ICarController.GetAttachedMonoBehaviour(){ return this; }
}
