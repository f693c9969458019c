using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RSP;

/// <summary>
/// Drives when an opponent fires its powers: one coroutine per power type keeps checking context
/// and fires with a chance based on race position, track progress and surroundings.
/// </summary>
public class CarPowerAIBasic_ctrl : MonoBehaviour 
{	
	/////////////
	// Members //
	/////////////
	[SerializeField]
	private CarMaster3_ctrl m_carMaster;
	[SerializeField]
	private CarPowerLauncher_ctrl m_powerLauncher;
	[SerializeField]
	private LayerMask m_powerUpsLayer;
	[SerializeField]
	private LayerMask m_carsLayer;
	[SerializeField]
	private AnimationCurve m_positionVsProbability;
	[SerializeField]
	private AnimationCurve m_raceAmountVsProbability;
	[SerializeField]
    private AnimationCurve m_contextVsProbability;
	
	[SerializeField]
	private float m_sensorRadius = 5f;

	/// <summary>
	/// Entries are read by fixed index: 0 Ahead, 1 Area, 2 Fixed, 3 Speedy, 4 Defensive, so the
	/// array needs at least five entries in that order.
	/// </summary>
	public PowersAIFeatures[] powerFeatures;

	[SerializeField]
	[ReadOnly]
	private RaceStatus_model m_raceStatus;
	[SerializeField]
    [ReadOnly]
    private bool m_isInitialized = false;
	[SerializeField]
	[ReadOnly]
	private bool m_isRunning = false;
    [SerializeField]
    [ReadOnly]
	private bool m_powerUpChasing = false;
    private IPlayerStatus m_iPlayerStatus;
    /// <summary>
    /// Buffer for the sphere overlap queries; the count they return can never exceed the buffer
    /// length.
    /// </summary>
    private Collider[] m_carsDetected = new Collider[10];
	private float m_initDistance;
	private float m_totalDistance;

	private List<int> m_aheadAttackPups;
	private List<int> m_areaAttackPups;
	private List<int> m_fixedAttackPups;
	private List<int> m_speedyPups;
	private List<int> m_defensivePups;

	private int m_aheadPupsCount = 0;
	private int m_areaPupsCount = 0;
	private int m_fixedPupsCount = 0;
	private int m_speedyPupsCount = 0;
	private int m_defensivePupsCount = 0;

	/// <summary>
	/// Index of the last chosen power of each type, within that type's list; -1 means none has been
	/// chosen yet.
	/// </summary>
	private int m_lastPupAhead = -1;
	private int m_lastPupArea = -1;
	private int m_lastPupFixed = -1;
	private int m_lastPupSpeedy = -1;
	private int m_lastPupDefensive = -1;

	/////////////
	// Structs //
	/////////////
	/// <summary>
	/// Struct which defines the revisioning and smartness feature of each power up.
	/// </summary>
	[System.Serializable]
	public class PowersAIFeatures
	{
		[SerializeField]
		private PowerUpType m_powerUpType;
		[SerializeField]
		[ReadOnly]
		private float m_minRevPeriod;
		[SerializeField]
		[ReadOnly]
		private float m_maxRevPeriod;
		[SerializeField]
		[Range(0f, 1f)]
		[ReadOnly]
		private float m_smartness;

		public PowerUpType powerUpType { get { return m_powerUpType; } }
		public float smartness { get { return m_smartness; } }

		public void SetFeatures(float minRevPeriod, float maxRevPeriod, float smartness)
		{
			m_minRevPeriod = minRevPeriod;
			m_maxRevPeriod = maxRevPeriod;
			m_smartness = Mathf.Clamp01(smartness);
		}

		public float GetRevPeriod(float value)
		{
			// Higher value gives a shorter wait. Example: min 2, max 6, value 0.75 gives 2 + 4 *
			// 0.25 = 3 seconds.
			return m_minRevPeriod + (m_maxRevPeriod - m_minRevPeriod) * (1 - value);
		}
	}

	////////////////////
	// Implementation //
	////////////////////
	/// <param name="raceStatus">Instance that keeps every racer info up to date.</param>
	public void InitPowerIA(RaceStatus_model raceStatus, IPlayerStatus playerStatus, CarMaster3_ctrl carMaster, CarPowerLauncher_ctrl powerLauncher)
	{
		// The power lists are built here, so StartAI must come after this call.
		m_isInitialized = true;
        m_raceStatus = raceStatus;
        m_iPlayerStatus = playerStatus;
		m_powerLauncher = powerLauncher;
		m_carMaster = carMaster;
		GetPowerLauncherStatus();
	}

	public void InitReferences(PositionOverPath_model startReference, PositionOverPath_model finishReference)
	{
		m_initDistance = startReference.fromStartMeters;
		// Track length from start to finish reference; progress divides by it, so equal references
		// give a division by zero.
		m_totalDistance = finishReference.fromStartMeters - startReference.fromStartMeters;
	}

	/// <summary>
	/// Starts the AI revisioning of all powers.
	/// </summary>
	public void StartAI()
	{
		// Returns quietly before InitPowerIA, since the power lists would still be unset.
		if (!m_isInitialized) { return; }

		// Set before the coroutines start, since StartPowerUpLaunching does nothing while not
		// running.
		m_isRunning = true;

		if (m_aheadAttackPups.Count > 0)
		{
			StartPowerUpLaunching(PowerUpType.Ahead);
		}

		if (m_areaAttackPups.Count > 0)
		{
			StartPowerUpLaunching(PowerUpType.Area);
		}

		if (m_fixedAttackPups.Count > 0)
		{
			StartPowerUpLaunching(PowerUpType.Fixed);
		}

		if (m_speedyPups.Count > 0)
		{
			StartPowerUpLaunching(PowerUpType.Speedy);
		}

		if (m_defensivePups.Count > 0)
		{
			StartPowerUpLaunching(PowerUpType.Defensive);
		}
	}

	/// <summary>
	/// Stops the AI revisioning of all powers.
	/// </summary>
	public void StopAI()
	{
		if (!m_isInitialized) { return; }

		// Stops the running coroutines so a later StartAI does not run them twice.
		CancelInvoke();
		StopAllCoroutines();
		m_isRunning = false;
	}

	/// <summary>
	/// Starts the AI revisioning of the indicated power up type.
	/// </summary>
	/// <param name="powerUpType">The type of power up to be revisioned.</param>
	public void StartPowerUpLaunching(PowerUpType powerUpType)
	{ 
		// Calling this twice for one type starts a second loop for that type.
		if (!m_isRunning) { return; }

		switch (powerUpType)
		{
			case PowerUpType.Ahead:
				StartCoroutine(LaunchPowerAhead());
				break;
			case PowerUpType.Area:
				StartCoroutine(LaunchPowerArea());
				break;
			case PowerUpType.Fixed:
				StartCoroutine(LaunchPowerFixed());
				break;
			case PowerUpType.Speedy:
				StartCoroutine(LaunchPowerSpeedy());
				break;
			case PowerUpType.Defensive:
				StartCoroutine(LaunchPowerDefensive());
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Set some UI features page of IA properties.
	/// </summary>
	public void SetProbabilityCurves(AnimationCurve positionVsProbability, AnimationCurve raceAmountVsProbability, AnimationCurve contextVsProbability)
	{
		m_positionVsProbability = positionVsProbability;
		m_raceAmountVsProbability = raceAmountVsProbability;
		m_contextVsProbability = contextVsProbability;
	}

	/// <summary>
	/// Set some UI features page of IA properties.
	/// </summary>
	public void SetPowerAIFeatures(PowerUpType powerUpType, float minRevPeriod, float maxRevPeriod, float smartness)
	{ 
		for (int i = 0; i < powerFeatures.Length; i++)
		{
			if (powerFeatures[i].powerUpType == powerUpType)
			{
				powerFeatures[i].SetFeatures(minRevPeriod, maxRevPeriod, smartness);
			}
		}
	}


	/////////////
	// Private //
	/////////////
	#region [#Launching]
	private void GetPowerLauncherStatus()
	{ 
		m_aheadAttackPups = new List<int>(0);
		m_areaAttackPups = new List<int>(0);
		m_fixedAttackPups = new List<int>(0);
		m_speedyPups = new List<int>(0);
		m_defensivePups = new List<int>(0);

		// Each launcher index is stored in the list matching its type, so the lists hold indices
		// into the launcher's powers.
		for (int i = 0; i < m_powerLauncher.powersCount; i++)
		{
			if (m_powerLauncher.powers[i].powerMaster.powerupType == PowerUpType.Ahead)
			{
				m_aheadAttackPups.Add(i);
			}

			if (m_powerLauncher.powers[i].powerMaster.powerupType == PowerUpType.Speedy)
			{
				m_speedyPups.Add(i);
			}

			if (m_powerLauncher.powers[i].powerMaster.powerupType == PowerUpType.Defensive)
			{
				m_defensivePups.Add(i);
			}

			if (m_powerLauncher.powers[i].powerMaster.powerupType == PowerUpType.Area)
			{
				m_areaAttackPups.Add(i);
			}

			if (m_powerLauncher.powers[i].powerMaster.powerupType == PowerUpType.Fixed)
			{
				m_fixedAttackPups.Add(i);
			}
		}

		// The counts are cached once and are not updated if the launcher's powers change later.
		m_aheadPupsCount = m_aheadAttackPups.Count;
		m_areaPupsCount = m_areaAttackPups.Count;
		m_fixedPupsCount = m_fixedAttackPups.Count;
		m_speedyPupsCount = m_speedyPups.Count;
		m_defensivePupsCount = m_defensivePups.Count;
	}

	private IEnumerator LaunchPowerAhead()
	{
		float sharpness = 0;
		
		while (m_isRunning)
		{
			int powerUpIndex;
			if (EvaluateContext(PowerUpType.Ahead, out powerUpIndex))
			{
				// Race position over racer count gives a value in (0, 1]; with 8 racers, 4th place
				// gives 0.5.
				float positionContext = m_positionVsProbability.Evaluate(m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) / (float)m_raceStatus.racersCount);
				// Fraction of the track covered: 300 m driven past a start at 100 m on a 1000 m
				// track gives 0.2.
				float raceAmountContext = m_raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
				float smartness = powerFeatures[0].smartness;
				// Mean of the curve values scaled by skill; smartness 0.8 with curve values 0.5
				// and 0.7 gives 0.48.
				sharpness = smartness * ((positionContext + raceAmountContext) / 2f);

				// Random.value covers 0 to 1 inclusive, so a sharpness of 0 can still fire when it
				// returns exactly 0.
				if (Random.value <= sharpness)
				{
					m_powerLauncher.LaunchPower(m_aheadAttackPups[powerUpIndex]);
				}
			}

			// A sharpness that stays unchanged after a rejected check still sets the next wait.
			yield return new WaitForSeconds(powerFeatures[0].GetRevPeriod(sharpness));
		}
	}

	private IEnumerator LaunchPowerArea()
	{
		float sharpness = 0;
		
		while (m_isRunning)
		{
			int powerUpIndex;
			if (EvaluateContext(PowerUpType.Area, out powerUpIndex))
			{
				float positionContext = m_positionVsProbability.Evaluate(m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) / (float)m_raceStatus.racersCount);
				float raceAmountContext = m_raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
				// Cars nearby over 3, clamped: 1 car gives 0.33 and 3 or more give 1. The car
				// itself counts if its own collider is on the cars layer.
				float circleAmount = Mathf.Clamp01(Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_carsLayer) / 3f);
                float contextContext = m_contextVsProbability.Evaluate(circleAmount);
				float smartness = powerFeatures[1].smartness;
				// Area adds surrounding cars as a third term, so each of the three weighs one
				// third.
				sharpness = smartness * ((positionContext + raceAmountContext + contextContext) / 3f);

				if (Random.value <= sharpness)
				{
					m_powerLauncher.LaunchPower(m_areaAttackPups[powerUpIndex]);
				}
			}

			yield return new WaitForSeconds(powerFeatures[1].GetRevPeriod(sharpness));
		}
	}

	private IEnumerator LaunchPowerFixed()
	{
		float sharpness = 0;
		
		while (m_isRunning)
		{
			int powerUpIndex;
			if (EvaluateContext(PowerUpType.Fixed, out powerUpIndex))
			{
				float positionContext = m_positionVsProbability.Evaluate(m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) / (float)m_raceStatus.racersCount);
				float raceAmountContext = m_raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
				float smartness = powerFeatures[2].smartness;
				sharpness = smartness * ((positionContext + raceAmountContext) / 2f);

				if (Random.value <= sharpness)
				{
					m_powerLauncher.LaunchPower(m_fixedAttackPups[powerUpIndex]);
				}
			}

			yield return new WaitForSeconds(powerFeatures[2].GetRevPeriod(sharpness));
		}
	}

	private IEnumerator LaunchPowerSpeedy()
	{
		float sharpness = 0;
		
		while (m_isRunning)
		{
			int powerUpIndex;
			if (EvaluateContext(PowerUpType.Speedy, out powerUpIndex))
			{
				float positionContext = m_positionVsProbability.Evaluate(m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) / (float)m_raceStatus.racersCount);
				float raceAmountContext = m_raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
				float smartness = powerFeatures[3].smartness;
				sharpness = smartness * ((positionContext + raceAmountContext) / 2f);

				if (Random.value <= sharpness)
				{
					m_powerLauncher.LaunchPower(m_speedyPups[powerUpIndex]);
				}
			}

			yield return new WaitForSeconds(powerFeatures[3].GetRevPeriod(sharpness));
		}
	}

	private IEnumerator LaunchPowerDefensive()
	{
		float sharpness = 0;
		
		while (m_isRunning)
		{
			int powerUpIndex;
			if (EvaluateContext(PowerUpType.Defensive, out powerUpIndex))
			{
				// Defensive ignores race position and weighs only progress and nearby power-ups.
				float raceAmountContext = m_raceAmountVsProbability.Evaluate((m_carMaster.carPos.fromStartMeters - m_initDistance) / m_totalDistance);
                // Nearby objects on the power-ups layer over 3, clamped to 1, as nearby threats.
                float powerUpsAmount = Mathf.Clamp01(Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_powerUpsLayer) / 3f);
                float contextContext = m_contextVsProbability.Evaluate(powerUpsAmount);
				float smartness = powerFeatures[4].smartness;
				sharpness = smartness * ((raceAmountContext + contextContext) / 2f);

				if (Random.value <= sharpness)
				{
					m_powerLauncher.LaunchPower(m_defensivePups[powerUpIndex]);
				}
			}

			yield return new WaitForSeconds(powerFeatures[4].GetRevPeriod(sharpness));
		}
	}

	private bool EvaluateContext(PowerUpType powerUpType, out int powerUpIndex)
	{
		// Stays -1 on every rejected path, so the final return is false unless a power was picked.
		powerUpIndex = -1;

		// No power of any type is chosen while a special move is under way.
		if (m_iPlayerStatus.isUnderSpecialMove) { return false; }
		
		switch (powerUpType)
		{
			case PowerUpType.Ahead:
				if (m_aheadPupsCount <= 0) { 
					// This power type doesn't exist: discard power up type
					return false; 
				}
				// Position 1 or lower is treated as leading, with no car ahead to hit.
				if (m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) <= 1)
				{
					// Car is first, it shouldn't be using this powerup: discard powerup type
					return false;
				}

				int index;
				if (m_aheadPupsCount > 1)
				{
					// Redraws until the choice differs from the last one, so with two or more
					// powers the same one is never picked twice running.
					do
				    {
				    	index = Random.Range(0, m_aheadPupsCount);
				    }while (index == m_lastPupAhead);
				}
				else
				{
					index = 0;
				}
				// Only the picked power is checked; a used or cooling choice rejects the whole
				// type for this cycle instead of trying another.
				if (m_powerLauncher.powers[m_aheadAttackPups[index]].leftUses <= 0)
				{
					m_lastPupAhead = index;
					// There is no more uses left: discard power up type
					return false;
				}
				if (m_powerLauncher.powers[m_aheadAttackPups[index]].currCooldown > 0)
				{
					// Power up is being cooled down: discard power up type
					return false;
				}
				// The pick is remembered as last once it passes the checks, or when it is used up.
				m_lastPupAhead = powerUpIndex = index;

				break;
			
			case PowerUpType.Area:
				if (m_areaPupsCount <= 0)
				{
					// This power type doesn't exist: discard power up type
					return false;
				}
				// Requires at least one car in the sensor sphere before an area attack is
				// considered.
				int cars = Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_carsLayer);
				if (cars <= 0)
				{
					// No cars detected around
					return false;
				}
				if (m_areaPupsCount > 1)
				{
					do
				    {
				    	index = Random.Range(0, m_areaPupsCount);
				    }while (index == m_lastPupArea);
				}
				else
				{
					index = 0;
				}
				if (m_powerLauncher.powers[m_areaAttackPups[index]].leftUses <= 0)
				{
					m_lastPupArea = index;
					// There is no more uses left: discard power up type
					return false;
				}
				if (m_powerLauncher.powers[m_areaAttackPups[index]].currCooldown > 0)
				{
					// Power up is being cooled down: discard power up type
					return false;
				}
				m_lastPupArea = powerUpIndex = index;

				break;
			
			case PowerUpType.Fixed:
				if (m_fixedPupsCount <= 0)
				{
					// This power type doesn't exist: discard power up type
					return false;
				}
				// A car in last place or further is not given a placed trap, as no one is behind
				// it.
				if (m_raceStatus.GetPositionInTheRaceOf(m_carMaster.carPos) >= m_raceStatus.racersCount)
				{
					// Car is last, it shouldn't be using this powerup: discard powerup type
					return false;
				}
				if (m_fixedPupsCount > 1)
				{
					do
				    {
				    	index = Random.Range(0, m_fixedPupsCount);
				    }while (index == m_lastPupFixed);
				}
				else
				{
					index = 0;
				}
				if (m_powerLauncher.powers[m_fixedAttackPups[index]].leftUses <= 0)
				{
					m_lastPupFixed = index;
					// There is no more uses left: discard power up type
					return false;
				}
				if (m_powerLauncher.powers[m_fixedAttackPups[index]].currCooldown > 0)
				{
					// Power up is being cooled down: discard power up type
					return false;
				}
				m_lastPupFixed = powerUpIndex = index;

				break;
				
			case PowerUpType.Speedy:
				if (m_speedyPupsCount <= 0)
				{
					// This power type doesn't exist: discard power up type
					return false;
				}
				if (m_speedyPupsCount > 1)
				{
					do
				    {
				    	index = Random.Range(0, m_speedyPupsCount);
				    }while (index == m_lastPupSpeedy);
				}
				else
				{
					index = 0;
				}
				if (m_powerLauncher.powers[m_speedyPups[index]].leftUses <= 0)
				{
					m_lastPupSpeedy = index;
					// There is no more uses left: discard power up type
					return false;
				}
				if (m_powerLauncher.powers[m_speedyPups[index]].currCooldown > 0)
				{
					// Power up is being cooled down: discard power up type
					return false;
				}
				m_lastPupSpeedy = powerUpIndex = index;

				break;
			
			case PowerUpType.Defensive:
				// Already invulnerable, so no shield is needed.
				if (m_iPlayerStatus.isInvulnerable) { return false; }

				if (m_defensivePupsCount <= 0)
				{
					// This power type doesn't exist: discard power up type
					return false; 
				}
				// Reuses the local declared in the Area case; the switch shares one scope across
				// cases.
				cars = Physics.OverlapSphereNonAlloc(transform.position, m_sensorRadius, m_carsDetected, m_powerUpsLayer);
				if (cars <= 0)
				{
					// No power ups detected around
					return false;
				}
				if (m_defensivePupsCount > 1)
				{
					do
				    {
				    	index = Random.Range(0, m_defensivePupsCount);
				    }while (index == m_lastPupDefensive);
				}
				else
				{
					index = 0;
				}
				if (m_powerLauncher.powers[m_defensivePups[index]].leftUses <= 0)
				{
					m_lastPupDefensive = index;
					// There is no more uses left: discard power up type
					return false;
				}
				if (m_powerLauncher.powers[m_defensivePups[index]].currCooldown > 0)
				{
					// Power up is being cooled down: discard power up type
					return false;
				}
				m_lastPupDefensive = powerUpIndex = index;

				break;
			
			default:
				break;
		}

		// If here, the power up type is viable
		return (powerUpIndex != -1);
	}
	#endregion // [#Launching]
}
