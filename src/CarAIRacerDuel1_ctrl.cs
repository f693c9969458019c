/*
 * Drives a car as an AI opponent by writing accel, brake, speed-cap and steer values into its
 * CarMove_ctrl each time that component raises onInputUpdate. Steering aims at a point a few
 * meters ahead that is snapped onto the road spline. That point is pushed sideways toward a
 * curve's side, or to the road edge when a car is ahead, and a caught nitro can override it. Speed
 * stays at a standard value, or, once racing for targets, is derived from the distance and time
 * left to the current checkpoint. InitializeAI interpolates those checkpoint times from a recorded
 * run. Start wires the trigger and nitro events and, by default, enables input and begins running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RSP;


public class CarAIRacerDuel1_ctrl : CarInput_ctrl {

	/// <summary>
	/// Reports this controller as AI-driven to code that checks the input type.
	/// </summary>
	public override CarInput_ctrl.InputType inputType
	{
		get
		{
			return CarInput_ctrl.InputType.AI;
		}
	}

	[Serializable]
	public class RacerTargets
	{
		public PositionOverPath_model checkpoint;
		public float timeForReachChekpoint;

		public RacerTargets(PositionOverPath_model checkpoint, float timeForReachChekpoint)
		{
			this.checkpoint = checkpoint;
			this.timeForReachChekpoint = timeForReachChekpoint;
		}
	}

	[Space(10f)]
	public RemoteTrigger_Ctrl remoteTrigger;

	[Header("IA Sources")]
	[SerializeField, ReadOnly]
	private int checkPointIndex;

	public List<RacerTargets> racerTargets;
	public bool m_reverse;

	// References
    [SerializeField] private CarMove_ctrl carMove;
    [SerializeField] private PositionOverPath_model carPos;
    private CarSkillsBasic_ctrl carSkills;

	[Header("IA Parameters")]

	[SerializeField]
	private float m_standarSpeedKmh = 80f;
	[SerializeField]
	private float m_minForwardSpeedKmh = 70f;
	[SerializeField]
	private float m_maxForwardSpeedKmh = 100f;

	[SerializeField]
	private float m_maxRearSpeedKmh = 40f;

	/// <summary>
	/// Meters ahead along pointReference's forward where the point that gets projected onto the
	/// road spline is sampled.
	/// </summary>
	[SerializeField]
	private float m_guidePointDistance = 3f;

	/// <summary>
	/// Fraction of half the road width the steer target is shifted toward a curve's side; at 0 or
	/// less the shift is skipped and m_desiredOffset keeps its last value.
	/// </summary>
	[SerializeField]
	private float m_curveByInsideFactor = 0.5f;

	/// <summary>
	/// Curve angle at which the sideways shift reaches its full amount; smaller angles scale it
	/// linearly.
	/// </summary>
	[SerializeField]
	private float m_minCurveForMaxSteer = 10f;

	[SerializeField, ReadOnly]
	private float m_desiredSteerAngle;

	[SerializeField]
	private bool m_enableAIInputOnStart = true;

	[SerializeField]
	private bool m_beginRunOnStart = true;

	[SerializeField]
	private bool m_useStandarSpeedBeforStart = true;

	/// <summary>
	/// Seconds counted while racing for targets, compared with m_currTargetTime to get the time
	/// left.
	/// </summary>
	[SerializeField]
	private float m_currTime;

	/// <summary>
	/// fromStartMeters of the current target checkpoint.
	/// </summary>
	[SerializeField]
	private float m_currTargetPathPos;

	[SerializeField]
	private float m_currTargetTime;

	[SerializeField, ReadOnly]
	private float m_desiredSpeedKmh = 80f;

	[SerializeField]
	private bool m_running;

	[SerializeField]
	private bool m_runningForTargets;

	[SerializeField]
	private bool m_aiInputEnable;

	[SerializeField]
	private bool m_isAIInitialized;

	/// <summary>
	/// Cleared while nitro is active so the AI stops rewriting the car's speed caps.
	/// </summary>
	[SerializeField, ReadOnly]
	private bool m_enableSpeedCtrl = true;

	[Header("Turbo Parameters")]

	[SerializeField]
	private float m_catchTurboProbability = 1f;
	[SerializeField]
	private Vector3 m_targetTurboOffset = Vector3.zero;
	[SerializeField]
	private float m_reachDistance = 1f;
	/// <summary>
	/// Upper end of the live chase angle m_currAngleForCatchTurbo, which ranges from 10 up to this
	/// value.
	/// </summary>
	[SerializeField]
	private float m_maxAngleForCatchTurbo = 50f;
	/// <summary>
	/// Desired speed at which the catch chance reaches 1.
	/// </summary>
	[SerializeField]
	private float m_maxSegmentSpeed = 90f;

	[SerializeField]
	private RemoteTrigger_Ctrl m_turboRadar;

	[SerializeField]
	private Transform m_targetTurbo;

	[SerializeField, ReadOnly]
	private float m_currSegmentSpeed;
	[SerializeField, ReadOnly]
	private float m_currAngleForCatchTurbo = 50f;

	[Header("Cars interaction")]
	[SerializeField]
	private LayerMask m_carDetectableLayers;

	[SerializeField]
	private Vector3 m_rayOffset = Vector3.zero;

	/// <summary>
	/// Positive values, clamped to 0..1, are the throttle; zero or negative switches to a pulsed
	/// full/no throttle with period m_badAccelDelay.
	/// </summary>
	[SerializeField]
	private float m_autoAccelPerformance = 1f;

	[SerializeField]
	private float m_badAccelDelay = 1f;

	[SerializeField]
	private float m_detectionDistance = 3f;

	/// <summary>
	/// Time fed to the throttle pulse; SetEnableInput resets it.
	/// </summary>
	private float m_badAccelTime;

	[SerializeField]
	private RaycastHit[] m_hits = new RaycastHit[10];

	[SerializeField]
	private float m_desiredOffset;

	/// <summary>
	/// Helper transform used to project points onto the spline; it keeps the last projected spline
	/// pose so its forward follows the road on the next update.
	/// </summary>
	private Transform pointReference;

	public override float autoAccelPerformance
	{
		get
		{
			return this.m_autoAccelPerformance;
		}
		set
		{
			this.m_autoAccelPerformance = value;
		}
	}

	/// <summary>
	/// Falls back to components on the same GameObject for unassigned references and creates the
	/// helper GameObject, which is not parented to the car.
	/// </summary>
	private void Awake()
	{
		if (this.carMove == null)
		{
			this.carMove = base.GetComponent<CarMove_ctrl>();
		}
		if (this.carPos == null)
		{
			this.carPos = base.GetComponent<PositionOverPath_model>();
		}
		this.carSkills = base.GetComponent<CarSkillsBasic_ctrl>();
		this.pointReference = new GameObject("GhostPointReference").GetComponent<Transform>();
	}

	private void Start()
	{
		// remoteTrigger and m_turboRadar must be assigned, since their events are subscribed
		// without checks.
		this.remoteTrigger.onTriggerEnter += new Action<Collider>(this.ROnTriggerChrono);
		if (this.m_enableAIInputOnStart)
		{
			this.SetAIInputEnable(true);
		}
		if (this.m_beginRunOnStart)
		{
			// Resetting first means CalculateTarget, if StartToRun calls it, starts at checkpoint
			// 0 with the clock at 0.
			this.ResetRunningTargets();
			this.StartToRun();
		}
		this.m_enableSpeedCtrl = true;
		if (this.carSkills != null)
		{
			// Nitro drops any nitro being chased and suspends speed capping until it ends, so the
			// AI does not rewrite maxForwardSpeedKmh during the boost.
			this.carSkills.onStartNitro += delegate()
			{
				this.m_enableSpeedCtrl = false;
				this.m_targetTurbo = null;
			};
			this.carSkills.onFinishNitro += delegate()
			{
				this.m_enableSpeedCtrl = true;
			};
		}
		this.m_turboRadar.onTriggerEnter += new Action<Collider>(this.ROnTriggerTurbo);
	}

	/// <summary>
	/// Runs per onInputUpdate while subscribed: computes a steer target on the road, then a desired
	/// speed if racing for targets, then the accel, brake, speed cap and steer outputs if running.
	/// </summary>
	private void AIUpdate()
	{
		if (!base.isActiveAndEnabled)
		{
			return;
		}
		float carFromStartMeters = 0f;
		// Without a path model the target is one meter straight ahead, so the steer stays near
		// zero.
		Vector3 steerTarget = base.transform.position + base.transform.forward;
		Vector3 roadRight = Vector3.zero;
		// Starts the helper at the car and moves it along its own forward, which is the road
		// direction stored on the previous update.
		pointReference.position = base.transform.position;
		if (this.carPos != null)
		{
			carFromStartMeters = this.carPos.fromStartMeters;
			pointReference.position += pointReference.forward * this.m_guidePointDistance;
			LorbeNix.DPointOverSpline3D positionOverSpline = this.carPos.roadPath.mainPath.GetPositionOverSpline(pointReference);
			roadRight = positionOverSpline.rotation * Vector3.right;
			float curveAngle = this.carPos.roadPath.mainPath.GetCurveAngleOverSurfaceAt(positionOverSpline.continuousIndex, 2f, Vector2.up);
			float halfRoadWidth = this.carPos.currRoadWidth / 2f;
			if (this.m_curveByInsideFactor > 0f)
			{
				Debug.DrawRay(positionOverSpline.position, roadRight * 3f, Color.magenta);
				// Example: curve 5, m_minCurveForMaxSteer 10, half width 4 and factor 0.5 give 0.5
				// * 4 * 0.5 = 1 m toward the road's right; the 0.1 floor keeps the divisor
				// non-zero.
				this.m_desiredOffset = Mathf.Clamp(curveAngle / Mathf.Max(0.1f, this.m_minCurveForMaxSteer), -1f, 1f) * halfRoadWidth * this.m_curveByInsideFactor;
			}
			if (this.AreACarInFront(positionOverSpline.rotation * Vector3.forward))
			{
				// A car ahead along the road overrides this with a full half-width shift on the
				// curve's side; Mathf.Sign returns 1 for 0, so on a straight it moves to the right
				// edge.
				this.m_desiredOffset = Mathf.Sign(curveAngle) * halfRoadWidth;
			}
			steerTarget = positionOverSpline.position + roadRight * this.m_desiredOffset;
			// Stores the spline pose so the next guide point is projected along the road
			// direction.
			pointReference.position = positionOverSpline.position;
			pointReference.rotation = positionOverSpline.rotation;
			Debug.DrawRay(steerTarget, Vector3.up * 10f, Color.red);
		}
		if (this.m_runningForTargets)
		{
			this.m_currTime += Time.deltaTime;
			// Abs makes the distance independent of which way the path is measured.
			float metersToTarget = Mathf.Abs(this.m_currTargetPathPos - carFromStartMeters);
			float secondsToTarget = Mathf.Max(this.m_currTargetTime - this.m_currTime, 0f);
			// Example: 100 m and 5 s left give 3.6 * 100 / 5 = 72 km/h.
			this.m_desiredSpeedKmh = 3.6f * metersToTarget / secondsToTarget;
			// The catch chance rises linearly from 0 at standard speed to 1 at m_maxSegmentSpeed:
			// standard speed 80, m_maxSegmentSpeed 90 and a desired 85 give 0.5, and the chase
			// angle becomes Lerp(10, 50, 0.5) = 30.
			this.m_catchTurboProbability = Mathf.InverseLerp(this.m_standarSpeedKmh, this.m_maxSegmentSpeed, this.m_desiredSpeedKmh);
			this.m_currAngleForCatchTurbo = Mathf.Lerp(10f, this.m_maxAngleForCatchTurbo, this.m_catchTurboProbability);
		}
		if (this.m_running)
		{
			float throttle = 0f;
			if (this.m_autoAccelPerformance > 0f)
			{
				throttle = Mathf.Clamp01(this.m_autoAccelPerformance);
			}
			else
			{
				this.m_badAccelTime += Time.deltaTime;
				// Pulsed throttle: with a 1 s delay, full throttle in the second half of each
				// second and none in the first.
				if (Mathf.Repeat(this.m_badAccelTime / this.m_badAccelDelay, 1f) > 0.5f)
				{
					throttle = 1f;
				}
				else
				{
					throttle = 0f;
				}
			}
			// Before targets are active, the AI cruises at standard speed.
			if (!this.m_runningForTargets)
			{
				this.m_desiredSpeedKmh = this.m_standarSpeedKmh;
			}
			if (this.m_desiredSpeedKmh > 0f)
			{
				if (this.m_enableSpeedCtrl)
				{
					// The cap never exceeds standard speed, so a desired speed above it only
					// raises the turbo chance; below the minimum it is lifted to
					// m_minForwardSpeedKmh.
					this.carMove.maxForwardSpeedKmh = Mathf.Clamp(this.m_desiredSpeedKmh, this.m_minForwardSpeedKmh, this.m_standarSpeedKmh);
				}
				this.carMove.accelAmount = 1f * throttle;
				this.carMove.brakeAmount = 0f;
			}
			else if (this.m_desiredSpeedKmh < 0f)
			{
				if (this.m_enableSpeedCtrl)
				{
					// With a positive m_maxRearSpeedKmh the Max picks it: Max(-30, 40) = 40.
					this.carMove.maxRearSpeedKmh = Mathf.Max(this.m_desiredSpeedKmh, this.m_maxRearSpeedKmh);
				}
				this.carMove.accelAmount = -1f * throttle;
				this.carMove.brakeAmount = 0f;
			}
			else
			{
				// A desired speed of exactly zero brakes fully with no throttle.
				this.carMove.accelAmount = 0f;
				this.carMove.brakeAmount = 1f;
			}
			if (this.m_targetTurbo != null)
			{
				Vector3 to = this.m_targetTurbo.position + this.m_targetTurbo.rotation * this.m_targetTurboOffset - base.transform.position;
				// Once the nitro falls outside the allowed angle it is abandoned, and this update
				// steers at the road target instead.
				if (Vector3.Angle(to, base.transform.forward) > this.m_currAngleForCatchTurbo)
				{
					this.m_targetTurbo = null;
					this.m_desiredSteerAngle = LorbeNix.DVector.SignedAngleOverSurface(base.transform.forward, steerTarget - base.transform.position, base.transform.up);
				}
				else
				{
					this.m_desiredSteerAngle = LorbeNix.DVector.SignedAngleOverSurface(base.transform.forward, to, base.transform.up);
				}
			}
			else
			{
				this.m_desiredSteerAngle = LorbeNix.DVector.SignedAngleOverSurface(base.transform.forward, (steerTarget - base.transform.position).normalized, Vector3.up);
			}
			// Normalized steer: 15 desired against a maximum of 30 gives 0.5; the value is not
			// clamped here.
			float steerAmount = this.m_desiredSteerAngle / this.carMove.maxSteerAngle;
			this.carMove.steerAmount = steerAmount;
		}
	}

	private void ROnTriggerChrono(Collider _otherColl)
	{
		if (!base.isActiveAndEnabled)
		{
			return;
		}
	}

	/// <summary>
	/// Handles anything entering the turbo radar, and ignores it while a nitro is already targeted.
	/// Only a collider whose object carries PowerNitro_ctrl counts, and it is caught when
	/// Random.value is below m_catchTurboProbability.
	/// </summary>
	private void ROnTriggerTurbo(Collider _otherColl)
	{
		if (this.m_targetTurbo != null)
		{
			return;
		}
		PowerNitro_ctrl nitro = _otherColl.GetComponent<PowerNitro_ctrl>();
		if (nitro != null)
		{
			if (UnityEngine.Random.value < this.m_catchTurboProbability)
			{
				Debug.Log("TurboRadar");
				this.m_targetTurbo = nitro.transform;
			}
			else
			{
				Debug.Log("NoCatch Turbo");
			}
		}
	}

	/// <summary>
	/// Loads the current checkpoint's path position and deadline. A null checkpoint is skipped by
	/// one step only, and an index past the end is pulled back to the last entry.
	/// </summary>
	private void CalculateTarget()
	{
		if (this.racerTargets[this.checkPointIndex].checkpoint == null)
		{
			this.checkPointIndex++;
		}
		if (this.checkPointIndex >= this.racerTargets.Count)
		{
			this.checkPointIndex = this.racerTargets.Count - 1;
		}
		this.m_currTargetPathPos = this.racerTargets[this.checkPointIndex].checkpoint.fromStartMeters;
		this.m_currTargetTime = this.racerTargets[this.checkPointIndex].timeForReachChekpoint;
	}

	/// <summary>
	/// Casts a ray of m_detectionDistance from the offset car position along direction and returns
	/// true on the first hit that has a CarMaster3_ctrl on it or a parent; trigger colliders are
	/// ignored. Only the first hitCount buffer entries are valid.
	/// </summary>
	private bool AreACarInFront(Vector3 direction)
	{
		int hitCount = Physics.RaycastNonAlloc(base.transform.position + this.m_rayOffset, direction, this.m_hits, this.m_detectionDistance, this.m_carDetectableLayers, QueryTriggerInteraction.Ignore);
		if (hitCount > 0)
		{
			for (int i = 0; i < hitCount; i++)
			{
				if (this.m_hits[i].collider.GetComponentsInParent<CarMaster3_ctrl>().Length > 0)
				{
					Debug.DrawRay(base.transform.position + this.m_rayOffset, direction * this.m_detectionDistance, Color.red, 0.2f);
					return true;
				}
			}
		}
		Debug.DrawRay(base.transform.position + this.m_rayOffset, direction * this.m_detectionDistance, Color.green);
		return false;
	}

	/// <summary>
	/// Builds racerTargets by turning each checkpoint's distance from the start point into the time
	/// the recorded run took to cover it. The Find/FindLast bracketing relies on records being
	/// sorted by ascending distanceTotal.
	/// </summary>
	public void InitializeAI(PositionOverPath_model startpoint, PositionOverPath_model[] checkpoints, RaceRecord_smodel chronoRecords)
	{
		List<ChronoInfo_smodel> records = new List<ChronoInfo_smodel>(chronoRecords.records);
		this.racerTargets = new List<RacerTargets>(checkpoints.Length);
		for (int i = 0; i < checkpoints.Length; i++)
		{
			PositionOverPath_model checkpoint = checkpoints[i];
			if (checkpoint != null)
			{
				float pointFromStartMeters = Mathf.Abs(checkpoints[i].fromStartMeters - startpoint.fromStartMeters);
				ChronoInfo_smodel sampleBefore = records.FindLast((ChronoInfo_smodel f) => f.distanceTotal <= pointFromStartMeters);
				if (sampleBefore == null)
				{
					// With no record at or before the point, interpolation starts from a new
					// sample built from zeros.
					sampleBefore = new ChronoInfo_smodel(0f, 0f, 0f, 0f);
				}
				ChronoInfo_smodel sampleAfter = records.Find((ChronoInfo_smodel f) => f.distanceTotal >= pointFromStartMeters);
				if (sampleAfter == null)
				{
					// Past the last record, the time is extrapolated at the recorded average
					// speed: a last sample at 500 m and 40 s, a point at 600 m and speedAverage 20
					// give 40 + 100 / 20 = 45 s.
					float metersPastSample = Mathf.Abs(pointFromStartMeters - sampleBefore.distanceTotal);
					float timeForReachChekpoint = sampleBefore.timeTotal + metersPastSample / chronoRecords.speedAverage;
					this.racerTargets.Add(new RacerTargets(checkpoint, timeForReachChekpoint));
				}
				else
				{
					// Between samples, time is linear in distance: samples at 100 m/10 s and 200
					// m/18 s with a point at 150 m give t 0.5 and 14 s. If both are the same
					// record, the equal bounds give t 0 and that record's time.
					float t = Mathf.InverseLerp(sampleBefore.distanceTotal, sampleAfter.distanceTotal, pointFromStartMeters);
					float timeForReachChekpoint = Mathf.Lerp(sampleBefore.timeTotal, sampleAfter.timeTotal, t);
					this.racerTargets.Add(new RacerTargets(checkpoint, timeForReachChekpoint));
				}
			}
		}
		this.m_isAIInitialized = true;
	}

	/// <summary>
	/// With m_useStandarSpeedBeforStart set, only m_running is raised and the AI cruises; otherwise
	/// the current target is loaded, so racerTargets must be non-empty.
	/// </summary>
	public void StartToRun()
	{
		this.m_running = true;
		if (!this.m_useStandarSpeedBeforStart)
		{
			this.CalculateTarget();
			this.m_runningForTargets = true;
		}
	}

	/// <summary>
	/// AIUpdate stops writing to carMove from here on.
	/// </summary>
	public void StopToRun()
	{
		this.m_running = false;
		this.m_runningForTargets = false;
		this.m_desiredSpeedKmh = 0f;
	}

	/// <summary>
	/// Does not reload the target; CalculateTarget runs only from StartToRun.
	/// </summary>
	public void ResetRunningTargets()
	{
		this.m_currTime = 0f;
		this.checkPointIndex = 0;
	}

	/// <summary>
	/// The m_aiInputEnable guard keeps AIUpdate subscribed at most once through this method.
	/// </summary>
	public void SetAIInputEnable(bool enable)
	{
		if (enable)
		{
			if (!this.m_aiInputEnable)
			{
				this.m_aiInputEnable = true;
				this.carMove.onInputUpdate += this.AIUpdate;
			}
		}
		else if (this.m_aiInputEnable)
		{
			this.carMove.onInputUpdate -= this.AIUpdate;
			this.m_aiInputEnable = false;
		}
	}

	/// <summary>
	/// Unlike SetAIInputEnable, enabling assigns the delegate outright, replacing any other
	/// onInputUpdate handlers, and the flag is set even when carMove is missing.
	/// </summary>
	public override void SetEnableInput(bool enable)
	{
		if (this.carMove)
		{
			if (enable)
			{
				this.carMove.onInputUpdate = new Action(this.AIUpdate);
			}
			else
			{
				this.carMove.onInputUpdate -= this.AIUpdate;
			}
			this.m_badAccelTime = 0f;
		}
		this.m_aiInputEnable = enable;
	}

	public bool IsInitialized()
	{
		return this.m_isAIInitialized;
	}

	public Type GetAttachedType()
	{
		return base.GetType();
	}

	public MonoBehaviour GetAttachedMonoBehaviour()
	{
		return this;
	}
}
