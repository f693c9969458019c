/*
 * Drives the car on the same object from a mouse drag on a virtual steering wheel. In this version
 * there is no path assist, and the HUD is moved and rotated directly through two RectTransforms.
 * Start subscribes UpdateInputs to the car's onInputUpdate delegate. From then on each invocation
 * reads the mouse, eases the steering axis, chooses throttle and rotates the HUD. It writes to the
 * car only while m_enableInputs is true.
 */
using UnityEngine;

public class CarInputSteeringWheel_ctrl : CarInput_ctrl, ICarController {
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisVertical;
	[Range(-1f, 1f)]
	[SerializeField] float m_AxisHorizontal;
	[SerializeField] float m_AxisHorizontalSmoothSpeed = 0f;
	[SerializeField] float m_AxisHorizontalSmoothTime = 0.2f;

	[ReadOnly]
	[SerializeField] Vector3 m_refMousePos = new Vector3(.5f, 0f);
	[ReadOnly]
	[SerializeField] Vector3 m_mousePosition;
	[ReadOnly]
	[SerializeField] Vector3 m_mousePosNormalized;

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
	float timeBrake = 0f;
	bool isSlidingValid = false;
	[SerializeField] AnimationCurve steerByHorizontal = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, 0.1971847f, 0.1971847f), new Keyframe(0.1588978f, 0.1333819f, 0.4280768f, 0.4280768f), new Keyframe(0.7367019f, 0.6672639f, 1.214743f, 1.214743f), new Keyframe(1f, 0.8933718f, 0.1609337f, 0.1609337f) });

    public RectTransform positionableHUD;
    public RectTransform rotableHUD;
	public Camera cameraUI;

	public override InputType inputType
	{
		get
		{
			return InputType.Player;
		}
	}

    public override float autoAccelPerformance
    {
        get
        {
            // Reports a fixed 1. Assigned values are discarded.
            return 1f;
        }
        set
        {
        }
    }

    private CarMove_ctrl carMove;
	private bool m_enableInputs = true;
	
	void Awake(){
		if(!Application.isEditor)manualAccel = false;
	}

	void Start(){
		carMove = GetComponent<CarMove_ctrl>();
		if(carMove){
			// Subscribed with += once in Start. SetEnableInput never removes it.
			carMove.onInputUpdate+= UpdateInputs;
		}
		m_refMousePos	= new Vector3(.5f, 0f);
    }

	void UpdateInputs(){
        m_mousePosition = Input.mousePosition;
		m_mousePosNormalized.x = m_mousePosition.x / Screen.width;
		m_mousePosNormalized.y = m_mousePosition.y / Screen.height;

		if(Input.GetMouseButtonDown(0) ){
			isSlidingValid = true;
			float wMax = 0.5f - drivePercenHidable;
			m_refMousePos	= new Vector3(Mathf.Clamp( m_mousePosNormalized.x, detectionWidth * wMax, 1-detectionWidth * wMax) , driveVerticalPos);
			// The wheel HUD is placed under the new center, lower by driveNormRadius of the screen
			// height, and its own z depth is kept.
			Vector3 worldPos= cameraUI.ScreenToWorldPoint( new Vector3(m_refMousePos.x * Screen.width, m_refMousePos.y * Screen.height) - new Vector3(0f, driveNormRadius * Screen.height, 0f) );
			worldPos.z		= positionableHUD.position.z;
			positionableHUD.position = worldPos;
		}

		float horizontalAxis = 0f;
        if (Input.GetMouseButton(0) && isSlidingValid)
        {
			// Same mapping as the assist variant. With detectionWidth 0.5, a drag of a quarter
			// screen width gives full lock.
			horizontalAxis = Mathf.Clamp((m_mousePosNormalized - m_refMousePos).x / 0.5f / detectionWidth, -1f, 1f);
        }
		if(Input.GetMouseButtonUp(0)) isSlidingValid=false;
		// Eased on unscaled time at up to 10 per second, back toward 0 after release.
		m_AxisHorizontal = Mathf.SmoothDamp(m_AxisHorizontal, horizontalAxis, ref m_AxisHorizontalSmoothSpeed, m_AxisHorizontalSmoothTime, 10f, Time.unscaledDeltaTime);
        
        if( Input.GetMouseButton(1) ){
            timeBrake += Time.unscaledDeltaTime;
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
                // Outside manual mode the throttle is always full.
                m_AxisVertical = 1f;
            }
        }

        // Rotates around z by the negated axis times detectionRangeAngle. With 70 degrees, full
        // right lock gives -70.
        if(rotableHUD) rotableHUD.rotation = Quaternion.Euler(0f, 0f, -detectionRangeAngle * m_AxisHorizontal);
        // Disabling only stops these writes. The mouse is still read and the HUD still turns.
        if(carMove && m_enableInputs){
            carMove.steerAmount = Mathf.Sign(m_AxisHorizontal ) * steerByHorizontal.Evaluate(Mathf.Abs(m_AxisHorizontal));
            carMove.accelAmount = m_AxisVertical;
            if( (carMove.desiredSpeedMs>0f && m_AxisVertical<0f) || (carMove.desiredSpeedMs<0f && m_AxisVertical>0f) ){
                carMove.brakeAmount = 1f;
            }else{
                carMove.brakeAmount = 0f;
                if(m_AxisVertical==0f) carMove.brakeAmount = 1f;
            }
        }
    }

	// Interface ICarController
	public override void SetEnableInput(bool enable){
		// Only toggles the flag, and the delegate subscription stays in place.
		m_enableInputs = enable;
    }
	System.Type ICarController.GetAttachedType(){ return GetType(); }
	MonoBehaviour ICarController.GetAttachedMonoBehaviour(){ return this; }
}
