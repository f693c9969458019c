/*
 * Drives a car's power-up launching by chance and, for the player's car, records how and when
 * powers are launched and which ones stun other racers. InitPowerIA must run first: it stores race
 * references and, for the player, subscribes to the launcher's onLaunchPowerInternal and to
 * Gameplay_events.onStunRacer. StartAI then starts one LaunchPowerN coroutine per behaviour
 * statistics entry. Each coroutine wakes every avgDeltaTime seconds, checks EvaluateContext, and
 * fires through CarPowerLauncher_ctrl.LaunchPower with a probability averaged from three curves.
 * Race position, race progress and nearby car count feed both the recorded launch data and those
 * curves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarPowerAIStatistical_ctrl : MonoBehaviour
{
	#region Models

	[System.Serializable]
	public class UserBehaviorData_smodel
	{
		public List<PowerLaunchStatistics_smodel> powersStatistics;
		
		public UserBehaviorData_smodel() {
		}
		
		/// <summary>
		/// Linear search that returns the first entry with a matching tag, or null when none
		/// matches.
		/// </summary>
		public PowerLaunchStatistics_smodel GetPowerStatsByTag(RSP.PowerUpTag powerTag)
		{
			for (int i = 0; i < powersStatistics.Count; i++)
				if (powersStatistics[i].powerTag == powerTag) { return powersStatistics[i]; }
			
			return null;
		}
	}
	
	[System.Serializable]
	public class PowerLaunchStatistics_smodel
	{
		public RSP.PowerUpTag powerTag;
		public RSP.PowerUpType powerType;
		public float avgDeltaTime;
		public AnimationCurve racePosVsProbability;
		public AnimationCurve raceAmountVsProbability;
		public AnimationCurve contextVsProbability;
		public float effectiveness;
		
		public PowerLaunchStatistics_smodel(RSP.PowerUpTag powerTag, RSP.PowerUpType powerType, float avgDeltaTime, AnimationCurve racePosVsProbability, AnimationCurve raceAmountVsProbability, AnimationCurve contextVsProbability, float effectiveness)
		{
			this.powerTag = powerTag;
			this.powerType = powerType;
			this.avgDeltaTime = avgDeltaTime;
			this.racePosVsProbability = racePosVsProbability;
			this.raceAmountVsProbability = raceAmountVsProbability;
			this.contextVsProbability = contextVsProbability;
			this.effectiveness = effectiveness;
		}
	}
	
	[System.Serializable]
	public class PowerLaunchData_smodel
	{
		public RSP.PowerUpTag powerTag;
		public RSP.PowerUpType powerType;
		public float launchDeltaTime;
		public int racePosition;
		public float raceAmount;
		public int nearbyOpponents;
		
		public PowerLaunchData_smodel(RSP.PowerUpTag powerTag, RSP.PowerUpType powerType, float launchDeltaTime, int racePosition, float raceAmount, int nearbyOpponents)
		{
			this.powerTag = powerTag;
			this.powerType = powerType;
			this.launchDeltaTime = launchDeltaTime;
			this.racePosition = racePosition;
			this.raceAmount = raceAmount;
			this.nearbyOpponents = nearbyOpponents;
		}
	}

	/// <summary>
	/// Counts stuns per power tag; an entry is created on the first hit, so successfulAims starts
	/// at 1.
	/// </summary>
	public class PowerLaunchSuccesses_smodel
	{
		public RSP.PowerUpTag powerTag;
		public int successfulAims;
		
		public PowerLaunchSuccesses_smodel(RSP.PowerUpTag powerTag) {
			this.powerTag = powerTag;
			this.successfulAims = 1;
		}
		
		public void AddSuccessfulHit() {
			this.successfulAims++;
		}
	}

	#endregion
	
	#region Parameters
	
	[SerializeField] private float m_sensorRadius = 5f;
	
	#endregion
	
	#region Inspector

	[SerializeField] private CarMaster3_ctrl m_carMaster;
	[SerializeField] private CarPowerLauncher_ctrl m_powerLauncher;

	[SerializeField] private LayerMask m_powerUpsLayer;
	[SerializeField] private LayerMask m_carsLayer;
	
	[SerializeField][ReadOnly] private bool m_isPlayer;
	[SerializeField][ReadOnly] private UserBehaviorData_smodel m_userBhvData;
	[SerializeField][ReadOnly] private List<PowerLaunchData_smodel> m_powersData;
	[SerializeField][ReadOnly] private List<PowerLaunchSuccesses_smodel> m_successData;
	[SerializeField][ReadOnly] private RaceStatus_model m_raceStatus;

	[SerializeField][ReadOnly] private bool m_isInitialized;
	[SerializeField][ReadOnly] private bool m_isRunning;
	
	[SerializeField][ReadOnly] private bool m_powerUpChasing;
	
	#endregion
	
	private IPlayerStatus m_iPlayerStatus;
	
	/// <summary>
	/// Shared buffer for OverlapSphereNonAlloc, so at most 10 cars are counted in any query.
	/// </summary>
	private Collider[] m_carsDetected = new Collider[10];
	/// <summary>
	/// One timer per launcher slot, indexed like CarPowerLauncher_ctrl.powers and sized 4 in
	/// InitPowerIA.
	/// </summary>
	private float[] m_currTime;
	private float m_initDistance;
	private float m_totalDistance;
	
	void Update()
	{
		// Timers advance only for the player's car while running; GetPowersData reads and zeroes
		// the slot that launched.
		if (m_isRunning && m_isPlayer)
		{
			// Just for adquiring player AI launching statistics
			for (int i = 0; i < 4; i++) {
				m_currTime[i] += Time.deltaTime;
			}
		}
	}
	
	void OnDestroy()
	{
		m_powerLauncher.onLaunchPowerInternal -= GetPowersData;
		Gameplay_events.onStunRacer -= SuccessfulHit;
	}
	
	public void InitPowerIA(bool isPlayer, RaceStatus_model raceStatus, IPlayerStatus playerStatus, CarMaster3_ctrl carMaster, CarPowerLauncher_ctrl powerLauncher, PositionOverPath_model startReference, PositionOverPath_model finishReference, UserBehaviorData_smodel userBhvData)
	{
		m_isInitialized = true;
		m_isPlayer = isPlayer;
		
		m_raceStatus = raceStatus;
		m_iPlayerStatus = playerStatus;
		m_carMaster = carMaster;
		m_powerLauncher = powerLauncher;
		m_initDistance = startReference.fromStartMeters;
		// Example: a start reference at 100 m and a finish at 1100 m give 1000 m, so a car at 600
		// m is at race fraction 0.5.
		m_totalDistance = finishReference.fromStartMeters - startReference.fromStartMeters;
		
		m_powersData = new List<PowerLaunchData_smodel>(0);
		m_successData = new List<PowerLaunchSuccesses_smodel>(0);
		m_currTime = new float[4];
		
		if (isPlayer)
		{
			// Just for adquiring player AI launching statistics
			m_userBhvData.powersStatistics = new List<PowerLaunchStatistics_smodel>(0);
			// Removing before adding keeps a single subscription if InitPowerIA runs more than
			// once.
			m_powerLauncher.onLaunchPowerInternal -= GetPowersData;
			m_powerLauncher.onLaunchPowerInternal += GetPowersData;
			
			Gameplay_events.onStunRacer -= SuccessfulHit;
			Gameplay_events.onStunRacer += SuccessfulHit;
		}
		else
			m_userBhvData = userBhvData;
	}
	
	public void StartAI()
	{
		if (!m_isInitialized) { return; }

		m_isRunning = true;
		
		// For the player this list was reset to empty in InitPowerIA. The number of statistics
		// entries sets how many slots get a coroutine, started by name; each coroutine looks up
		// its stats by its slot's tag.
		for (int i = 0; i < m_userBhvData.powersStatistics.Count; i++)
		{
			StartCoroutine("LaunchPower"+i);
		}
	}
	
	public void StopAI()
	{
		if (!m_isInitialized) { return; }
		
		// Clearing m_isRunning is what ends the launch coroutines: each one exits at its next
		// wake-up when its while check fails.
		CancelInvoke();

		m_isRunning = false;
	}
	
	private void GetPowersData(CarMaster3_ctrl carLauncher, PowerMaster_ctrl powerLaunched)
	{
		if (!m_isInitialized) { return; }
		
		// Launch data is recorded only while the AI loop is running.
		if (!m_isRunning) { return; }
		
		// Only launches made by this controller's own car are recorded.
		if (carLauncher != m_carMaster) { return; }
		
		// Finds the launcher slot holding the launched power, so the matching timer in m_currTime
		// is read and reset.
		int index = -1;
		for (int i = 0; i < m_powerLauncher.powers.Count; i++)
		{
			if (m_powerLauncher.powers[i].powerMaster == powerLaunched)
			{
				index = i;
				break;
			}
		}
		
		// Race fraction uses the same formula as EvaluateLaunching, so recorded data and the
		// curves share one scale.
		PowerLaunchData_smodel powerData = new PowerLaunchData_smodel
		(
			powerLaunched.powerupTag,
			powerLaunched.powerupType,
			m_currTime[index],
			m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos),
			((m_carMaster.carPos.fromStartMeters - m_initDistance)) / m_totalDistance,
			Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_carsLayer)
		);
		
		m_powersData.Add(powerData);

		// Resetting makes the next record for this slot measure the gap between consecutive
		// launches.
		m_currTime[index] = 0f;
	}
	
	private void SuccessfulHit(CarMaster3_ctrl carLauncher, CarMaster3_ctrl carHit, PowerMaster_ctrl powerLaunched)
	{
		if (!m_isInitialized) { return; }
		
		if (!m_isRunning) { return; }
			
		if (carLauncher != m_carMaster) { return; }
			
		// The first stun for a tag adds an entry with count 1; later stuns with the same tag
		// increment it.
		if (m_successData.Exists(x => x.powerTag == powerLaunched.powerupTag))
			m_successData.Find(x => x.powerTag == powerLaunched.powerupTag).AddSuccessfulHit();
		else
			m_successData.Add(new PowerLaunchSuccesses_smodel(powerLaunched.powerupTag));
	}
	
	private IEnumerator LaunchPower0()
	{
		float sharpness = 0;
		// Stats are looked up by the tag of launcher slot 0; the wait between checks is that
		// power's avgDeltaTime.
		PowerLaunchStatistics_smodel powerStats = m_userBhvData.GetPowerStatsByTag(m_powerLauncher.powers[0].powerTag);
		
		// The loop ends at the first wake-up after StopAI clears m_isRunning.
		while (m_isRunning)
		{
			EvaluateLaunching(sharpness, powerStats, 0);
			
			yield return new WaitForSeconds(powerStats.avgDeltaTime);
		}
	}
	
	private IEnumerator LaunchPower1()
	{
		float sharpness = 0;
		// Same loop as LaunchPower0, for launcher slot 1; LaunchPower2 and LaunchPower3 repeat it
		// for slots 2 and 3.
		PowerLaunchStatistics_smodel powerStats = m_userBhvData.GetPowerStatsByTag(m_powerLauncher.powers[1].powerTag);
		
		while (m_isRunning)
		{
			EvaluateLaunching(sharpness, powerStats, 1);
			
			yield return new WaitForSeconds(powerStats.avgDeltaTime);
		}
	}
	
	private IEnumerator LaunchPower2()
	{
		float sharpness = 0;
		PowerLaunchStatistics_smodel powerStats = m_userBhvData.GetPowerStatsByTag(m_powerLauncher.powers[2].powerTag);
		
		while (m_isRunning)
		{
			EvaluateLaunching(sharpness, powerStats, 2);
			
			yield return new WaitForSeconds(powerStats.avgDeltaTime);
		}
	}
	
	private IEnumerator LaunchPower3()
	{
		float sharpness = 0;
		PowerLaunchStatistics_smodel powerStats = m_userBhvData.GetPowerStatsByTag(m_powerLauncher.powers[3].powerTag);
		
		while (m_isRunning)
		{
			EvaluateLaunching(sharpness, powerStats, 3);
			
			yield return new WaitForSeconds(powerStats.avgDeltaTime);
		}
	}
	
	private void EvaluateLaunching(float sharpness, PowerLaunchStatistics_smodel powerStats, int index)
	{
		// Launch chances are rolled only when the power is usable and the situation suits its
		// type.
		if (EvaluateContext(powerStats.powerType, index))
		{
			float racePosSharpness = powerStats.racePosVsProbability.Evaluate((float)m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos));
			float raceAmountSharpness = powerStats.raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
			float contextSharpness = powerStats.contextVsProbability.Evaluate((float)Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_carsLayer));
			// Averages the three curve values. Example: 0.9, 0.6 and 0.3 give 0.6, so the power
			// fires on about 60% of checks while conditions hold.
			sharpness = (racePosSharpness + raceAmountSharpness + contextSharpness) / 3;
			
			// Random.value lies in 0 to 1, so a sharpness of 1 or above always fires.
			if (Random.value <= sharpness)
				m_powerLauncher.LaunchPower(index);
		}
	}
	
	/// <summary>
	/// Returns true only when the slot has uses left, its cooldown is 0 (enough energy, as set by
	/// the launcher's UpdatePowerState) and the type's own condition holds; unlisted types return
	/// false.
	/// </summary>
	private bool EvaluateContext(RSP.PowerUpType powerUpType, int powerIndex)
	{
		switch (powerUpType)
		{
			case RSP.PowerUpType.Ahead: 
				// Ahead powers need a racer in front, so position 1 is excluded.
				if (m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) <= 1) { return false; }
				if (m_powerLauncher.powers[powerIndex].leftUses <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].currCooldown > 0f) { return false; }
			break;
			case RSP.PowerUpType.Area: 
				// Area powers need at least one car collider inside the sensor radius.
				if (Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_carsLayer) <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].leftUses <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].currCooldown > 0f) { return false; }
			break;
			case RSP.PowerUpType.Fixed: 
				// Fixed powers need someone behind, so the last position (racersCount) is
				// excluded.
				if (m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) >= m_raceStatus.racersCount) { return false; }
				if (m_powerLauncher.powers[powerIndex].leftUses <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].currCooldown > 0f) { return false; }
			break;
			case RSP.PowerUpType.Speedy: 
				if (m_powerLauncher.powers[powerIndex].leftUses <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].currCooldown > 0f) { return false; }
			break;
			case RSP.PowerUpType.Defensive:
				if (m_iPlayerStatus.isInvulnerable) { return false; }
				// Defensive powers need the car to be vulnerable and a power-up collider within
				// the sensor radius.
				if (Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_powerUpsLayer) <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].leftUses <= 0) { return false; }
				if (m_powerLauncher.powers[powerIndex].currCooldown > 0f) { return false; }
			break;
			default: return false;
		}
		
		return true;
	}
	
	private void BuildPowerStatistics(List<PowerLaunchData_smodel> powersData, List<PowerLaunchSuccesses_smodel> successData)
	{
	}
}
