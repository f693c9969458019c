/*
 * Turns car physics, input and gameplay events into character animation calls. InitAnimBehaviour
 * finds the CharacterAnimation_ctrl under the anim parent and stores the car interfaces. It also
 * hooks speed-change and collision callbacks and subscribes to global gameplay events. Each frame,
 * UpdateIdlePose blends a steering-based turn amount with a forward lean. The lean is timed by
 * whichever callback last set it. Intro, power-launch, stun and end poses are fired from the
 * global events. The end pose is chosen differently in tutorial and normal races.
 */
using UnityEngine;

public class CharAnimBehaviour_ctrl : MonoBehaviour {
	[SerializeField]
	[ReadOnly]
	private CarMaster3_ctrl m_carMaster;
	[SerializeField]
	[ReadOnly]
	private PositionOverPath_model m_carPos;
	[SerializeField]
	[ReadOnly]
	private CarSpecialMove_ctrl m_specialMoveCtrl;
	[SerializeField]
	private Transform m_charAnimParent;
	[SerializeField] 
	[Range(0, 10.0f)] 
	private float m_idleMultiplier = 1.0f;
	[SerializeField] 
	[Range(0, 10.0f)] 
	private float m_animSensitivity = 1.0f;
	[SerializeField]
	private float m_hitAnimDuration = 0.5f;
	[SerializeField]
	private AnimationCurve m_timeVsFwdAnim;
	[SerializeField]
	private AnimationCurve m_timeVsSpeedChange;
	[SerializeField]
	[ReadOnly]
	private RaceStatus_model m_raceStatus;
	[SerializeField] 
	[ReadOnly]
	private CharacterAnimation_ctrl m_charAnim;
	[SerializeField] 
	private float m_smoothTurn = 0.2f;
	[SerializeField] 
	private float m_maxSteerAngle = 30.0f;
	[SerializeField] 
	private float m_speedForMaxTurn = 80.0f;
	[SerializeField] 
	private AnimationCurve m_driftVsTurnAmount;


	private ICarPhysics m_iCarPhysics = null;
	private IPlayerStatus m_iPlayerStatus = null;
	private ICarInputFollower m_iCarInput = null;

	private float m_currTurnAmount = 0.0f;
	private float m_turnVelocity = 0.0f;

	private float m_currFwdAmount = 0.0f;
	private float m_fwdAmountTarget = 0.0f;

	private float m_currFwdTime = 0.0f;
	private float m_fwdAnimDuration = 0.0f;
	private bool m_speedChange = false;

	private bool m_succeeded = false;

	void Start()
	{
		if ( m_raceStatus == null )
			m_raceStatus = FindObjectOfType<RaceStatus_model>();
	}


	public void InitAnimBehaviour(CarMaster3_ctrl carMaster, ICarPhysics carPhysics,
		IPlayerStatus playerStatus, 
		ICarInputFollower carInput,
		PositionOverPath_model carPos,
		CarSpecialMove_ctrl specialMoveCtrl)
	{
		m_charAnim = m_charAnimParent.GetComponentInChildren<CharacterAnimation_ctrl>();
		// Without the animation component the behaviour disables itself, so Update never runs with
		// a missing m_charAnim.
		if ( m_charAnim == null )
		{
			DDebug.Log(carMaster.name + "/ CharAnimBehaviour: Init fails, CharacterAnimation_ctrl not found. Maybe the skin doesn't have this component");
			this.enabled = false;
			return;
		}

		m_charAnim.InitCharAnim(m_idleMultiplier);
		m_carMaster = carMaster;
		m_iCarPhysics = carPhysics;
		m_iPlayerStatus = playerStatus;
		m_iCarInput = carInput;
		m_carPos = carPos;
		
		m_specialMoveCtrl = specialMoveCtrl;
		m_specialMoveCtrl.onSpeedChange += SetIdleZAmount;
		m_iCarPhysics.onCarCollision += SetIdleZAmount;

		// Removing the handlers before adding them means a repeated init leaves a single
		// subscription to each static event.
		CleanGlobalEvents();
		Gameplay_events.onStartPrologue += PlayIntroAnim;
		Gameplay_events.onLaunchPower += PlayPowerLaunchAnim;
		Gameplay_events.onStunRacer += PlayStunAnim;

		// In normal races the end pose follows this racer crossing the finish line. In the
		// tutorial it follows the epilogue's success flag.
		if ( ! Gameplay_persist.isTutorial )
			Gameplay_events.onRacerCrossesFinishLine += SetWinnerAndPlayEndAnim;
		else
			Gameplay_events.onStartEpilogue += SetSuccessAndPlayEndAnim;
	}



	// Update is called once per frame
	void Update () {
		UpdateIdlePose();
	}

	private void UpdateIdlePose()
	{
		float targetTurnAmount = 0.0f;
		// Steer angle is normalized by the max angle and boosted by sensitivity. For example, 15
		// degrees with max 30 and sensitivity 1 gives 0.5 * 2 = 1.0.
		targetTurnAmount = (m_iCarPhysics.steerAngle/m_maxSteerAngle) * (1.0f + m_animSensitivity);

		m_currTurnAmount = Mathf.SmoothDamp(m_currTurnAmount, targetTurnAmount, ref m_turnVelocity, m_smoothTurn);

		// The forward lean is the target scaled by a curve sampled at elapsed/duration, clamped to
		// 0..1. Speed changes use one curve and collisions use the other.
		m_currFwdTime += Time.deltaTime;

		if ( m_speedChange  )
			m_currFwdAmount = m_fwdAmountTarget * m_timeVsSpeedChange.Evaluate(Mathf.Clamp01(m_currFwdTime/m_fwdAnimDuration));
		else
			m_currFwdAmount =  m_fwdAmountTarget * m_timeVsFwdAnim.Evaluate(Mathf.Clamp01(m_currFwdTime/m_fwdAnimDuration));


		if ( ! m_iPlayerStatus.isUnderSpecialMove )
		{
			// Turn is scaled by speed: at 40 km/h with m_speedForMaxTurn 80 it is halved. It is
			// then weighted by a curve of the absolute drift amount.
			float turnAmountBySpeed = m_currTurnAmount * (m_iCarPhysics.speedKmh/m_speedForMaxTurn);
			m_charAnim.IdlePose(m_driftVsTurnAmount.Evaluate(Mathf.Abs(m_iCarInput.driftAmount)) * turnAmountBySpeed, m_currFwdAmount);
		}
		else
			m_charAnim.IdlePose(0.0f, m_currFwdAmount);
	}


	private void SetIdleZAmount(Collision collision, Rigidbody carRig)
	{
		// A collision is ignored while an earlier forward animation is still running.
		if ( m_currFwdTime < m_fwdAnimDuration )
			return;
		// Relative z velocity is divided by 10 and clamped. For example, -5 gives -0.5, and 25
		// gives 1.
		m_fwdAmountTarget = Mathf.Clamp(collision.relativeVelocity.z/10.0f, -1.0f, 1.0f);

		m_fwdAnimDuration = m_hitAnimDuration;
		m_currFwdTime = 0.0f;
		m_speedChange = false;
	}

	private void SetIdleZAmount(int speedChangeSign, float duration)
	{
		// A positive sign gives a target of -1 and a negative sign gives +1. Unlike collisions,
		// this restarts any running animation.
		m_fwdAmountTarget = -1 * speedChangeSign;
		m_fwdAnimDuration = duration;
		m_currFwdTime = 0.0f;
		m_speedChange = true;
	}


	private void PlayIntroAnim(float camTime)
	{
		if ( m_raceStatus == null )
			m_raceStatus = FindObjectOfType<RaceStatus_model>();

		// Racers further ahead greet later. With 4 racers and camTime 8, first place waits (4-1)*1
		// = 3 s, while fourth place greets at 0 s.
		float animTime = (m_raceStatus.enrolledRacersCount - m_raceStatus.GetPositionInTheRaceOf(m_carPos)) * ( camTime/m_raceStatus.enrolledRacersCount/2.0f );
		m_charAnim.Invoke("GreetingsPose", animTime);
	}

	private void PlayPowerLaunchAnim(CarMaster3_ctrl carLauncher, PowerMaster_ctrl power)
	{
		if ( m_carMaster == carLauncher )
			m_charAnim.LaunchPowerUpPose();
	}

	private void PlayStunAnim(CarMaster3_ctrl carLauncher, CarMaster3_ctrl carTarget, PowerMaster_ctrl powerLaunched)
	{
		// The status is read from the target before the check confirms the target is this car.
		IPlayerStatus carPlayerStatus = carTarget.GetComponent<IPlayerStatus>();
		RSP.PowerUpType powerType = powerLaunched.powerupType;
		// Only the Ahead, Area and Fixed power types stun, and never while the target is
		// invulnerable.
		if ( m_carMaster == carTarget && !carPlayerStatus.isInvulnerable && 
			(powerType == RSP.PowerUpType.Ahead || powerType == RSP.PowerUpType.Area || powerType == RSP.PowerUpType.Fixed) )
				m_charAnim.StunPose();
	}

	private void SetSuccessAndPlayEndAnim(bool succeeded)
	{
		m_succeeded = succeeded;

		// PlayEndAnim is invoked by name after 0.5 s, so renaming that method breaks this call.
		Invoke("PlayEndAnim", 0.5f);
	}

	private void SetWinnerAndPlayEndAnim(CarMaster3_ctrl racer)
	{
		if ( racer != m_carMaster )
			return;

		// A finishing position of 3 or better counts as success.
		m_succeeded = m_raceStatus.GetPositionInTheRaceOf(racer.carPos) <=3;

		Invoke("PlayEndAnim", 0.5f);
	}


	private void PlayEndAnim()
	{
		m_charAnim.EndPose(m_succeeded);
	}


	private void CleanGlobalEvents()
	{
		Gameplay_events.onStartPrologue -= PlayIntroAnim;
		Gameplay_events.onLaunchPower -= PlayPowerLaunchAnim;
		Gameplay_events.onStunRacer -= PlayStunAnim;
		Gameplay_events.onRacerCrossesFinishLine -= SetWinnerAndPlayEndAnim;
		Gameplay_events.onStartEpilogue -= SetSuccessAndPlayEndAnim;
	}

	/// <summary>
	/// The events are static, so unsubscribing on destroy keeps them from calling into a destroyed
	/// object.
	/// </summary>
	void OnDestroy()
	{
		CleanGlobalEvents();
	}
}
