/*
 * Turns a mouse drag into steering, throttle and brake for the car on the same object, using a
 * virtual steering wheel whose center is placed where the left button goes down. UpdateInputs is
 * not a Unity callback. SetEnableInput assigns it to the car's onInputUpdate delegate, so it runs
 * whenever the car invokes that delegate. Each call reads the mouse, scales down steering that
 * shares the sign of the car's angle to the path, smooths it, chooses throttle and draws the wheel
 * HUD. It then writes the steer, accel and brake amounts to the car.
 */
using UnityEngine;

public class CarInputSteeringWheelAssist_ctrl : CarInput_ctrl, ICarController {
    [SerializeField] DDebugField d_debug;
	[ReadOnly]
	[SerializeField] bool m_enableInputs;
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisVertical;
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisHorizontal;
	float m_AxisHorizontalSmoothSpeed = 0f;
	float m_AxisHorizontalGraphic = 0f;
	float m_AxisHorizontalGraphicSmoothSpeed = 0f;
	[SerializeField] float m_AxisHorizontalSmoothTime = 0.2f;

	Vector3 m_refMousePos = new Vector3(.5f, 0f);
	Vector3 m_mousePosition;
	Vector3 m_mousePosNormalized;

	[SerializeField] bool m_enableInputOnStart = true;
	[SerializeField] bool showScreenGizmos = true;
	[Range(0.1f, 1f)]
	[SerializeField] float detectionWidth = 0.5f;
	public float detectionRangeAngle = 70f;
	[Range(0f, 1f)]
	public float driveVerticalPos = 0.1f;
	[Range(-1f, 0.5f)]
	public float drivePercenHidable = .1f;
	public float driveNormRadius = .07f;

	[SerializeField] bool manualAccel = true;
	[SerializeField] bool enableAssist = true;
	[SerializeField] float m_autoAccelPerformance = 1f;
	[SerializeField] float m_badAccelDelay = 1f;
	float timeBrake = 0f, m_badAccelTime = 0f;
	bool isSlidingValid = false;
	[ReadOnly]
	[SerializeField] float wrongDirAngle = 0f;
	[ReadOnly]
	[SerializeField] float assistInputScale;
	[SerializeField] AnimationCurve steerByHorizontal = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, 0.1971847f, 0.1971847f), new Keyframe(0.1588978f, 0.1333819f, 0.4280768f, 0.4280768f), new Keyframe(0.7367019f, 0.6672639f, 1.214743f, 1.214743f), new Keyframe(1f, 0.8933718f, 0.1609337f, 0.1609337f) });
	[SerializeField] bool showAssist=true;
	[SerializeField] AnimationCurve assistScaleByWrongDir = new AnimationCurve();

    public Camera cameraUI;
    public UISteeringWheel_view steeringWheelHUD;
	
	public override InputType inputType{
		get{ return InputType.Player; }
	}

    public override float autoAccelPerformance{
        get{ return m_autoAccelPerformance; }
        set{ m_autoAccelPerformance = value; }
    }

    private CarMove_ctrl m_carMove;
	public CarMove_ctrl carMove{
		get{
			if(m_carMove==null) m_carMove= GetComponent<CarMove_ctrl>();
			return m_carMove;
		}
	}

    private PositionOverPath_model m_carPosition;
	public PositionOverPath_model carPosition{
		get{
			if(m_carPosition==null) m_carPosition= GetComponent<PositionOverPath_model>();
			return m_carPosition;
		}
	}

    void Awake(){
		// Builds always use automatic acceleration, so the Jump button only gives throttle in the
		// editor.
		if(!Application.isEditor)manualAccel = false;
        m_carPosition = GetComponent<PositionOverPath_model>();
	}

	void Start(){
		m_carMove = GetComponent<CarMove_ctrl>();
		if(m_enableInputOnStart){
			SetEnableInput(true);
		}
		m_refMousePos	= new Vector3(.5f, 0f);
    }
    
    void UpdateInputs(){
        m_mousePosition = Input.mousePosition;
		m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
		m_mousePosNormalized.y = m_mousePosition.y / Screen.height;
		Vector2 hudPos = Vector2.zero;

		if(Input.GetMouseButtonDown(0) ){
			isSlidingValid = true;
			// The center x is clamped to stay detectionWidth * wMax from each edge. With
			// detectionWidth 0.5 and drivePercenHidable 0.1, wMax is 0.4 and the center stays
			// within 0.2..0.8. Full lock needs a drag of 0.25, so from a clamped center only 0.8
			// is reachable toward that edge.
			float wMax = 0.5f - drivePercenHidable;
			m_refMousePos	= new Vector3(Mathf.Clamp( m_mousePosNormalized.x, detectionWidth * wMax, 1-detectionWidth * wMax) , driveVerticalPos);

			hudPos = (Vector2)cameraUI.ScreenToWorldPoint( new Vector3(m_refMousePos.x * Screen.width, m_refMousePos.y * Screen.height) - new Vector3(0f, driveNormRadius * Screen.height, 0f) );
		}

		float horizontalAxis = 0f;
        if (Input.GetMouseButton(0) && isSlidingValid)
        {
			// The drag is measured in screen widths and divided by half the detection width. With
			// detectionWidth 0.5, a drag of 0.125 to the right gives 0.125 / 0.5 / 0.5 = 0.5.
			horizontalAxis = Mathf.Clamp((m_mousePosNormalized - m_refMousePos).x / 0.5f / detectionWidth, -1f, 1f);
			// inputs assist
			if(carPosition!=null){
				// Signed angle from the path's forward direction to the car's move direction,
				// measured around the path's up axis. If there is no path position, the last value
				// is kept.
				wrongDirAngle = LorbeNix.DVector.SignedAngleOverSurface(carPosition.pointOverPath.vTransform.forward, carMove.moveDirection, carPosition.pointOverPath.vTransform.up);
			}
			assistInputScale = 1f;
			// Only input with the same sign as wrongDirAngle is scaled by the curve, clamped to
			// 0..1. Input of the opposite sign keeps a scale of 1.
			if(enableAssist && LorbeNix.DMathf.SameSign(wrongDirAngle, horizontalAxis)){
				assistInputScale = Mathf.Clamp01(assistScaleByWrongDir.Evaluate(Mathf.Abs(wrongDirAngle)));
			}
        }
		if (Input.GetMouseButtonUp(0)) isSlidingValid=false;
		// The axis is eased on unscaled time with a maximum rate of 10 per second. After release
		// the target is 0, so the wheel eases back to center.
		m_AxisHorizontal = Mathf.SmoothDamp(m_AxisHorizontal, horizontalAxis * assistInputScale, ref m_AxisHorizontalSmoothSpeed, m_AxisHorizontalSmoothTime, 10f, Time.unscaledDeltaTime);
        
        if( Input.GetMouseButton(1) ){
            timeBrake += Time.unscaledDeltaTime;
            // The right button must be held for more than half a second before it reverses
            // throttle and centers steering. A shorter hold leaves both values as they were.
            if(timeBrake > 0.5f ){
                m_AxisVertical = -1f;
                m_AxisHorizontal = 0f;
            }
        }else{
            timeBrake = 0f;
            if(manualAccel){
    			if(Input.GetButton("Jump") ){
    				m_AxisVertical = 1f;
    			}else{
    				m_AxisVertical = 0f;
    			}
            }else{
				if(m_autoAccelPerformance > 0f){
					m_AxisVertical = Mathf.Clamp01(m_autoAccelPerformance);
				}else{
					m_badAccelTime += Time.deltaTime;
					// Pulsed throttle. With m_badAccelDelay 1, at 0.3 s the phase is 0.3 and there
					// is no throttle, and at 0.7 s there is full throttle. This counter uses
					// scaled time.
					if(Mathf.Repeat(m_badAccelTime/m_badAccelDelay, 1f) > 0.5f){
						m_AxisVertical = 1f;
					}else{
						m_AxisVertical = 0f;
					}
				}
            }
        }

		if(steeringWheelHUD){
			if(showAssist){
				m_AxisHorizontalGraphic = m_AxisHorizontal;
			}else{
				m_AxisHorizontalGraphic = Mathf.SmoothDamp(m_AxisHorizontalGraphic, horizontalAxis, ref m_AxisHorizontalGraphicSmoothSpeed, m_AxisHorizontalSmoothTime, 10f, Time.unscaledDeltaTime);
			}
			steeringWheelHUD.UpdateGraphicSteeringWheel(detectionRangeAngle * m_AxisHorizontalGraphic, m_refMousePos);
		}

        if(carMove && m_enableInputs){
            // The magnitude goes through the curve and the sign is put back afterward. For
            // example, full lock 1 maps to about 0.89.
            carMove.steerAmount = Mathf.Sign(m_AxisHorizontal ) * steerByHorizontal.Evaluate(Mathf.Abs(m_AxisHorizontal));
            carMove.accelAmount = m_AxisVertical;
            // Full brake applies when the throttle opposes the sign of the desired speed, and also
            // when the throttle is zero.
            if((carMove.desiredSpeedMs>0f && m_AxisVertical<0f) || (carMove.desiredSpeedMs<0f && m_AxisVertical>0f) ){
                carMove.brakeAmount = 1f;
            }else{
                carMove.brakeAmount = 0f;
                if(m_AxisVertical==0f) carMove.brakeAmount = 1f;
            }
        }
    }

	// Interface ICarController
	public override void SetEnableInput(bool enable){
		if(carMove){
			// Enabling assigns the delegate, which replaces any other subscriber. Disabling
			// removes only this handler.
			if(enable) carMove.onInputUpdate= UpdateInputs;
			else carMove.onInputUpdate-= UpdateInputs;
			m_badAccelTime = 0f;
		}
		if(steeringWheelHUD){
			// The HUD is shown or hidden only when the enabled state actually changes.
			if(enable && !m_enableInputs) steeringWheelHUD.ShowUI();
			else if(!enable && m_enableInputs) steeringWheelHUD.HideUI();
		}
		m_enableInputs 	= enable;
		d_debug.Log("OnEnableInput");
    }
	System.Type ICarController.GetAttachedType(){ return GetType(); }
	MonoBehaviour ICarController.GetAttachedMonoBehaviour(){ return this; }
}
