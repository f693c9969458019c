/*
 * Keeps a car's energy pool and its power cartridges, and fires powers on request from UI buttons
 * or from CarPowerAIStatistical_ctrl. InitPowerLauncher instantiates one power per info entry
 * under the pool parent and binds UI buttons when a panel is given. StartEnergizing must follow
 * before energy recharges, is added or is spent. Each frame, Update refills energy and derives
 * every cartridge's cooldown from current energy against its cost. LaunchPower fires a cartridge
 * only when it has uses left and that cooldown is zero, then raises onLaunchPowerInternal.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarPowerLauncher_ctrl : MonoBehaviour, IRechargeable
{
	#region Models

	[System.Serializable]
	public class PowerCartridge_smodel
	{
		public UIPowerButton_view uiButton;
		public RSP.PowerUpTag powerTag;
		public PowerMaster_ctrl powerMaster;
		/// <summary>
		/// Fraction of the energy cost still missing: 1 means no energy, 0 means ready. It starts
		/// at 1 until the first update.
		/// </summary>
		public float currCooldown;
		public int leftUses;
		public float energyCost;
		
		public PowerCartridge_smodel(RSP.PowerUpTag powerTag, PowerMaster_ctrl powerMaster, int leftUses, float energyCost, UIPowerButton_view uiButton = null) {
			this.powerTag = powerTag;
			this.powerMaster = powerMaster;
			this.currCooldown = 1f;
			this.leftUses = leftUses;
			this.energyCost = energyCost;
			this.uiButton = uiButton;
		}
	}
	
	#endregion

	[SerializeField] private int 		m_maxEnergy = 10;
	[SerializeField] private float 	m_rechargePeriod = 1f;

	[SerializeField] private bool m_isPlayer;
	[SerializeField] private CarMaster3_ctrl m_carMaster;
	[SerializeField] private Transform m_launchPivot;
	[SerializeField] private Transform m_poolParent;
	
	[SerializeField] private float m_startEnergy;
	[SerializeField][ReadOnly] private float m_currEnergy;
	
	[SerializeField][ReadOnly] private List<RSP.PowerUpInfoGameplay_smodel> m_powersInfoGame;
	
	[SerializeField] private BWGameUtilities.Audio_smodel m_sfxGetEnergy;

	private IPlayerStatus m_iPlayerStatus;
	private UIPowersPanel_view m_uiPowersPanel;
	
	private List<PowerCartridge_smodel> m_powers;
	
	private UIEnergyBar_view m_uiEnergyBar;
	private int m_powersCount;
	
	private bool m_isInitialized;
	private bool m_running;
	
	/// <summary>
	/// Raised after each successful launch with this car and the launched power;
	/// CarPowerAIStatistical_ctrl records player launches from it.
	/// </summary>
	public System.Action<CarMaster3_ctrl, PowerMaster_ctrl> onLaunchPowerInternal;

	public float rechargePeriod 
	{ 
		get { return m_rechargePeriod; } 
		set { m_rechargePeriod = value; }
	}
	
	public int powersCount
	{
		get { return m_powers != null ? m_powers.Count : 0; }
	}
	
	public List<PowerCartridge_smodel> powers
	{
		get { return m_powers; }
	}
	
	public MonoBehaviour monoBehaviour { get { return this; }}

	void Update()
	{
		if (m_isInitialized && m_running)
		{
			// Energy grows by one unit per rechargePeriod seconds. Example: a period of 1 and a
			// max of 10 refill an empty bar in 10 s.
			m_currEnergy = Mathf.Clamp(m_currEnergy + Time.deltaTime / m_rechargePeriod, 0, m_maxEnergy);

			if (m_uiEnergyBar != null) { m_uiEnergyBar.UpdateGraphics(m_currEnergy, m_maxEnergy); }
			
			for (int i = 0; i < m_powersCount; i++)
				UpdatePowerState(m_powers[i]);
		}
	}
	
	public void InitPowerLauncher(RaceStatus_model raceStatus, bool isPlayer, List<RSP.PowerUpInfoGameplay_smodel> powersInfoGame, UIEnergyBar_view uiEnergyBar, UIPowersPanel_view uiPowersPanel = null)
	{
		this.m_iPlayerStatus = m_carMaster.GetComponent<IPlayerStatus>();
		this.m_powersInfoGame = powersInfoGame;
		this.m_uiEnergyBar = uiEnergyBar;
		this.m_uiPowersPanel = uiPowersPanel;
		this.m_isPlayer = isPlayer;
		this.m_currEnergy = m_startEnergy;
		
		if (m_uiEnergyBar != null) { m_uiEnergyBar.InitUIEnergyBar(m_startEnergy, m_maxEnergy); }
		
		m_powers = new List<PowerCartridge_smodel>(0);
		GameObject powerInstance;
		PowerMaster_ctrl powerMaster;
		int count = powersInfoGame.Count;
		
		int btnPosLimit = 0;
		if (m_uiPowersPanel != null) { btnPosLimit = m_uiPowersPanel.powerButtons.Length; }
		
		for (int i = 0; i < count; i++)
		{
			powerInstance = Instantiate(powersInfoGame[i].gameplayPrefab, m_poolParent, true);
			powerInstance.transform.localPosition = Vector3.zero;
			powerMaster = powerInstance.GetComponent<PowerMaster_ctrl>();
			powerMaster.Init(m_carMaster, raceStatus);
			
			// Values from the gameplay info override the prefab's stats only when positive; zero
			// or negative keeps the prefab value.
			if (powersInfoGame[i].powerStats.cooldown > 0) 			 powerMaster.powerStats.cooldown = powersInfoGame[i].powerStats.cooldown;
			if (powersInfoGame[i].powerStats.energyCost > 0) 		 powerMaster.powerStats.energyCost = powersInfoGame[i].powerStats.energyCost;
			if (powersInfoGame[i].powerStats.effectInCarDuration > 0) powerMaster.powerStats.effectInCarDuration = powersInfoGame[i].powerStats.effectInCarDuration;
			if (powersInfoGame[i].powerStats.effectIntensity > 0) 	 powerMaster.powerStats.effectIntensity = powersInfoGame[i].powerStats.effectIntensity;
			
			UIPowerButton_view uiButton = null;
			// Only as many powers as the panel has buttons get a UI button; the rest run without
			// one.
			if (m_uiPowersPanel != null && i < btnPosLimit)
			{
				m_uiPowersPanel.powerButtons[i].Init(i, powersInfoGame[i].iconMini, powersInfoGame[i].btnBorder, powersInfoGame[i].iconBgColor, powersInfoGame[i].availableUses, UIPowerButton_view.PowerBtnState.Cooldown);
				m_uiPowersPanel.powerButtons[i].onLaunchPower = LaunchPower;
				uiButton = m_uiPowersPanel.powerButtons[i];
			}

			// The cartridge takes its energy cost after the overrides above, so it matches the
			// power's final stats.
			m_powers.Add(new PowerCartridge_smodel(powersInfoGame[i].powerUpTag, powerMaster, powersInfoGame[i].availableUses, powerMaster.powerStats.energyCost, uiButton));
		}
		
		m_powersCount = m_powers.Count;
		m_isInitialized = true;
	}
	
	public void LaunchPower(int powerIndex)
	{
		if (!m_isInitialized) { return; }
		
		// SpendEnergy runs after LaunchProcess, so the cooldown check there sees the energy before
		// this cost is taken.
		LaunchProcess(m_powers[powerIndex]);
		SpendEnergy(m_powers[powerIndex].energyCost);
	}
	
	public void StartEnergizing()
	{
		if (!m_isInitialized) { return; }
		
		m_running = true;
	}
	
	public void StopEnergizing()
	{
		if (!m_isInitialized) { return; }
		
		m_running = false;
	}
	
	public void AddEnergy(float energy)
	{
		// Ignored while not energizing; the total is capped at m_maxEnergy.
		if (m_isInitialized && m_running)
			m_currEnergy = Mathf.Min(m_currEnergy + energy, m_maxEnergy);
	}
	
	public void SpendEnergy(float energy)
	{
		if (m_isInitialized && m_running)
			m_currEnergy = Mathf.Max(0, m_currEnergy - energy);
	}
	
	private void UpdatePowerState(PowerCartridge_smodel power)
	{
		// Example: energy 3 against a cost of 4 gives a cooldown of 0.25; energy 5 gives 0, and
		// the power is ready.
		power.currCooldown = 1f - Mathf.Clamp01(m_currEnergy / power.energyCost);
		
		// With uses left and energy short, the button shows cooldown progress. Otherwise it is set
		// to Locked, and the check at the end turns it Available when uses remain and the cooldown
		// is 0.
		if (power.leftUses > 0 && power.currCooldown > 0) {
			if (power.currCooldown <= 0)
			{
				power.currCooldown = 0;
				if (power.uiButton != null) { power.uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Available); }
			}
			
			if (power.uiButton != null) { power.uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Cooldown); }
			if (power.uiButton != null) { power.uiButton.SetCooldown(m_currEnergy, power.energyCost); }
		} else {
			if (power.uiButton != null) { power.uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Locked); }
		}
		
		if (power.leftUses>0 && power.currCooldown <= 0 && power.uiButton != null) { power.uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Available); }
	}
	
	private void LaunchProcess(PowerCartridge_smodel power)
	{
		for (int i = 0; i < m_powersCount; i++)
		{
			// Cooldowns of all cartridges are refreshed against current energy before the check
			// below, so the launch test never uses a value from the previous frame.
			m_powers[i].currCooldown = 1f - Mathf.Clamp01(m_currEnergy / m_powers[i].energyCost);
			if (m_powers[i].uiButton != null) { m_powers[i].uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Cooldown); }
		}
		
		if (power.leftUses > 0 && power.currCooldown <= 0)
		{
			power.powerMaster.VirtualCreate(m_launchPivot.position, m_launchPivot.rotation);
			power.powerMaster.Launch();
			
			if (onLaunchPowerInternal != null) { onLaunchPowerInternal(m_carMaster, power.powerMaster); }
			
			if (m_isPlayer)
			{
				// Outside the tutorial, the remaining count comes back from the session store; in
				// the tutorial only the local count drops.
				if (!Gameplay_persist.isTutorial)
					power.leftUses = CurrSession_persist.GPPlayerConsumePowerUp(power.powerTag, 1);
				else
					power.leftUses--;
				
				if (power.uiButton != null) { power.uiButton.SetUses(power.leftUses); }
				if (power.uiButton != null && power.leftUses <= 0) { power.uiButton.ChangeBtnState(UIPowerButton_view.PowerBtnState.Locked); }
			}
		}
	}
}
