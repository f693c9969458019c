/*
 * Shows the detail card of one owned power-up and sends its upgrade request. SetPowerupInfo stores
 * the data first. Init then fills the icon, rarity look, level, damage, effect duration, energy
 * cost and experience, and works out from experience and level whether an upgrade is possible. It
 * sets the button and the upgrade hints to match, shows the card and animates the experience bar.
 * The upgrade button raises onUpgradePowerup with the ID, the coin cost and the info, and
 * EndUpgrade restores the cost panel afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script logic para vista de la carta del Powerup
/// </summary>
public class UIPowerupCardDetails_view : MonoBehaviour
{
    [Header("Parameters")]
    public string messageUpgrading;
    public string messageMaxLevel;
    public string titleDamagePositive;
    public string titleDamageNegative;
    public string titleEffect;
    [ReadOnly] public bool isUserPowerup;
    [ReadOnly] public float differenceEffect;
    [ReadOnly] public float differenceDamage;
    [ReadOnly] public int costUpgrade;
    /// <summary>
    /// Set in Init only when experience reaches the requirement and the level is below the maximum.
    /// It gates the button, the upgrade hints and the pulse in Update.
    /// </summary>
    [ReadOnly, SerializeField] private bool isUpgradeReady;
    [ReadOnly, SerializeField] private int powerupID;
    [ReadOnly, SerializeField] private int levelPowerup;
    /// <summary>
    /// Experience needed for the next level, or the current level's requirement at max level. It is
    /// the full mark of the progress bar.
    /// </summary>
    [ReadOnly, SerializeField] private float m_topPointsExp;
    [ReadOnly, SerializeField] private float m_currentPointsExp;
    [ReadOnly, SerializeField] private RSP.PowerUpInfo_smodel m_powerupInfo;
    [ReadOnly, SerializeField] private Api4.PoweUpLevel_smodel m_currentStats;
    /// <summary>
    /// Stats of level + 1, or the same object as m_currentStats at max level.
    /// </summary>
    [ReadOnly, SerializeField] private Api4.PoweUpLevel_smodel m_upgradetStats;
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UIButton_view m_btnUpgrade;
    [SerializeField] private GameObject m_parentCost;
    [SerializeField] private Image m_imagePowerup;
    [SerializeField] private Image m_borderPowerup;
    [SerializeField] private Image m_bgPowerup;
    [SerializeField] private Text m_textStatePowerupUpgrade;
    [Space(20), SerializeField] private Text m_textPowerupRarity;
    [SerializeField] private Text m_textPowerupType;
    [Space(20), SerializeField] private Text m_textAmountsPowerup;
    [SerializeField] private Text m_textEnergyNeeded;
    [SerializeField] private Text m_textDescriptionPowerup;
    [SerializeField] private Text m_textNamePowerup;
    [SerializeField] private Text m_textLevelPowerup;
    [SerializeField] private Text m_textValueDamage;
    [SerializeField] private Text m_textValueEffect;
    [SerializeField] private Text m_textExpPoints;
    [SerializeField] private Text m_textCostUpgrade;
    [Space(20), SerializeField] private Text m_textTitleEffect;
    [SerializeField] private Text m_textTitleDamage;
    [Header("Upgrades")]
    [SerializeField] private UITweenScale_view m_parentUpgradeEffect;
    [SerializeField] private UITweenScale_view m_parentUpgradeDamage;
    [SerializeField] private UITweenScale_view m_parentUpgradeEnergy;
    [SerializeField] private Text m_textUpgradeEffect;
    [SerializeField] private Text m_textUpgradeDamage;
    [SerializeField] private Text m_textUpgradeEnergy;
    [Header("ProgressBar")]
    [Range(0f, 1f)] public float percentAlphaBtnGo;
    [SerializeField] private SliderCategory_smodel m_progresBarExp;
    [SerializeField] private Image m_imgWhiteBar;
    [SerializeField] private Material m_lockedMaterial;
    [SerializeField] private Material m_unlockedMaterial;

    /// <summary>
    /// Raised by the upgrade button with the power-up ID, the coin cost (0 at max level) and the
    /// stored info. The card itself does not change level or experience.
    /// </summary>
    public System.Action<int, int, RSP.PowerUpInfo_smodel> onUpgradePowerup;

    /// <summary>
    /// Handle of the running bar animation, kept so a new run can stop the previous one.
    /// </summary>
    private IEnumerator c_UpdateBarProgress;
    [Space(20)] public float durationProgress = 0.5f;

    [System.Serializable]
	private class SliderCategory_smodel
	{
		public Image slider;

		public void UpdateSlider(float startValue, float targetValue, float maxValue, float t)
		{
			// Lerp moves from start to target over t, and InverseLerp maps that onto start..max.
			// With start 0, target 30, max 120 and t 0.5 the fill is 15/120 = 0.125. Lerp clamps
			// t, so a t past 1 stays at the target.
			slider.fillAmount = Mathf.InverseLerp(startValue, maxValue, Mathf.Lerp(startValue, targetValue, t));
		}
	}

	private void Awake()
    {
		// The energy hint starts hidden, and SetInfoForUpgrade never activates it, although
		// TweenUpgrades still replays its tween.
		m_parentUpgradeEnergy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Requires SetPowerupInfo first, since every value read here comes from m_powerupInfo.
	/// </summary>
	public void Init()
	{
		// Clears the pulse bar so a card that is not ready shows no glow left from an earlier run;
		// Update only writes the alpha while ready.
		var col = m_imgWhiteBar.color;
		col.a = 0.0f;
		m_imgWhiteBar.color = col;

        // Resets the cost panel and state text, which the upgrade flow or the max-level branch may
        // have switched.
        m_parentCost.SetActive(true);
        m_textStatePowerupUpgrade.gameObject.SetActive(false);

		powerupID = m_powerupInfo.gamePowerUpInfo.code;
		RSP.PowerUp_smodel powerupSO;
		if (m_powerupManager.GetPowerUp(powerupID, out powerupSO))
		{
			m_imagePowerup.sprite = powerupSO.iconLarge;
			m_textNamePowerup.text = powerupSO.visibleName;
			m_textPowerupType.text = m_powerupInfo.gamePowerUpInfo.type;
		}

		RSP.PowerUpRarity_smodel powerupRaritySO;
		if (m_powerupManager.GetRarityPowerUp(m_powerupInfo.gamePowerUpInfo.rarityCode, out powerupRaritySO))
		{
            m_borderPowerup.sprite = powerupRaritySO.borderRarity;
            m_bgPowerup.color = powerupRaritySO.bgPowerupColor;

			m_textPowerupRarity.text = powerupRaritySO.powerupRarity.ToString();
		}

        levelPowerup = m_powerupInfo.userPowerUpInfo.levelId;

        m_textAmountsPowerup.text = m_powerupInfo.userPowerUpInfo.availableUses.ToString();
		m_currentStats = m_powerupInfo.gamePowerUpInfo.levels.Find(f => f.code == levelPowerup);
        // The level count of the first rarity entry is used as the maximum level for every
        // power-up. For example, at level 3 of 5 the next stats come from level code 4.
        if (levelPowerup < CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count)
        {
            m_upgradetStats = m_powerupInfo.gamePowerUpInfo.levels.Find(f => f.code == levelPowerup + 1);

            m_textDescriptionPowerup.text = m_powerupInfo.gamePowerUpInfo.description;
            m_textLevelPowerup.text = "Level " + levelPowerup.ToString();
        }
        else
        {
            DDebug.Log("PowerupDetail: Maximo Nivel");
            // At max level the next stats mirror the current ones, and the state text is prepared
            // with the max-level message.
            m_upgradetStats = m_currentStats;

            m_textStatePowerupUpgrade.text = messageMaxLevel;
            m_textLevelPowerup.text = messageMaxLevel;
        }

		// damageOnSpeed acts as a multiplier: 1 or more picks the positive title, below 1 the
		// negative one.
		if (m_currentStats.damageOnSpeed >= 1)
        {
            m_textTitleDamage.text = titleDamagePositive;
        }
        else
        {
            m_textTitleDamage.text = titleDamageNegative;
        }

        m_textTitleEffect.text = titleEffect;

		// Shows the distance from 100 %. A value of 1.25 gives 125 and |100 - 125| = 25; a value
		// of 0.8 gives 80 and 20. The title tells which direction.
		int valueDamage = Mathf.Abs(100 - (int)(m_currentStats.damageOnSpeed * 100));
        m_textValueDamage.text = valueDamage.ToString() + " %";
		m_textValueEffect.text = m_currentStats.effectDuration.ToString() + " sec";

		m_textEnergyNeeded.text = m_currentStats.costInRays.ToString();

        Api4.GamePoweUpRarity_smodel gRaritySO;
        // The rarity enum of the power-up asset is the key into the experience table. If it is not
        // found, nothing below runs and isUpgradeReady keeps its earlier value.
        if (CurrSession_persist.GetPowerupInfoExperience((int)powerupSO.powerupRarity, out gRaritySO))
        {
            m_currentPointsExp = m_powerupInfo.userPowerUpInfo.xp;
            Api4.PoweUpRarityLevel_smodel URLevel = gRaritySO.levels.Find(f => f.code == levelPowerup);
            Api4.PoweUpRarityLevel_smodel URLevelNext = gRaritySO.levels.Find(f => f.code == levelPowerup + 1);

            // A missing next-level entry means the power-up is at the top of the table.
            if (URLevelNext != null)
            {
                m_topPointsExp = URLevelNext.xpNeeded;
                m_textExpPoints.text = m_currentPointsExp.ToString() + " / " + m_topPointsExp.ToString();
                m_textCostUpgrade.text = URLevelNext.coinsNeeded.ToString();
                costUpgrade = URLevelNext.coinsNeeded;
            }
            else
            {
                //tope o nivel maximo
                m_topPointsExp = URLevel.xpNeeded;
                // At the top, the text shows current over current so it reads as full, while the
                // bar's top stays at the current level's requirement.
                m_textExpPoints.text = m_currentPointsExp.ToString() + " / " + m_currentPointsExp.ToString();
                m_textCostUpgrade.text = URLevel.coinsNeeded.ToString();
                // A zero cost goes out with any upgrade request made from this state.
                costUpgrade = 0;
            }

            // Checked in order: too little experience means not ready; below max means ready;
            // otherwise the power-up is at max level with full experience, so the cost is hidden
            // and the max-level message shown.
            if(m_currentPointsExp < m_topPointsExp)
            {
                isUpgradeReady = false;
            }
            else if(levelPowerup < CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count)
            {
                isUpgradeReady = true;
                SetDifferenceToUpgrade();
            }
            else
            {
                isUpgradeReady = false;
                m_parentCost.SetActive(false);
                m_textStatePowerupUpgrade.gameObject.SetActive(true);
            }
        }

        //Parametros para el Upgrade
        SetInfoForUpgrade();

        DDebug.Log("PowerupDetail: Mostrando detalles de PU");
        // Activation happens here, after all values are set; it also comes before the bar update
        // because a coroutine cannot start on an inactive object.
        ShowPowerupCardDetails();
	}

    /// <summary>
    /// Replays the scale tween of the three hint panels from the start. SetInfoForUpgrade schedules
    /// it repeatedly.
    /// </summary>
    private void TweenUpgrades()
    {
        m_parentUpgradeEffect.Reset();
        m_parentUpgradeEffect.PlayForward();

        m_parentUpgradeDamage.Reset();
        m_parentUpgradeDamage.PlayForward();

        m_parentUpgradeEnergy.Reset();
        m_parentUpgradeEnergy.PlayForward();
    }

    /// <summary>
    /// Only called when ready, so m_upgradetStats holds the next level. Effect is shown signed with
    /// the N format: 3 to 4.5 sec gives "+1.50" where the culture uses a point. Damage is shown as
    /// the absolute percentage change, so 1.25 to 1.5 gives "+25%" and it always carries a plus.
    /// </summary>
    private void SetDifferenceToUpgrade()
    {
        //Setear diferencias con el siguiente upgrade
        differenceEffect = m_upgradetStats.effectDuration - m_currentStats.effectDuration;
        if (differenceEffect >= 0)
        {
            m_textUpgradeEffect.text = "+" + differenceEffect.ToString("N");
        } else {
            m_textUpgradeEffect.text = differenceEffect.ToString("N");
        }

        differenceDamage = m_upgradetStats.damageOnSpeed - m_currentStats.damageOnSpeed;
        differenceDamage = Mathf.Abs(((int)(differenceDamage * 100)));
        m_textUpgradeDamage.text = "+" + differenceDamage.ToString() + "%";
    }

    private void SetInfoForUpgrade()
    {
        // The button's Image material swaps between the locked and unlocked look along with
        // interactability.
        var imageBtnUpgrade = m_btnUpgrade.GetComponent<Image>();
        if (isUpgradeReady)
        {
            // When ready, the hints show and the button unlocks. The hint tween replays after 2 s
            // and then every 5 s, until CancelInvoke in HidePowerupCardDetails or the upgrade
            // button stops it.
            m_parentUpgradeEffect.gameObject.SetActive(true);
            m_parentUpgradeDamage.gameObject.SetActive(true);

            imageBtnUpgrade.material = m_unlockedMaterial;
            m_btnUpgrade.interactable = true;

            //Tween para los upgrades
            InvokeRepeating("TweenUpgrades", 2f, 5f);
        }
        else
        {
            imageBtnUpgrade.material = m_lockedMaterial;
            m_btnUpgrade.interactable = false;

            m_parentUpgradeEffect.gameObject.SetActive(false);
            m_parentUpgradeDamage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Accion para hacer Upgrade del Powerup usando el rayo energia
    /// </summary>
    private void GoToUpgradePowerups()
    {
        // Swaps the cost for the upgrading message until EndUpgrade swaps them back.
        m_parentCost.SetActive(false);
        m_textStatePowerupUpgrade.text = messageUpgrading;
        m_textStatePowerupUpgrade.gameObject.SetActive(true);

        //Powerups
        DDebug.Log("PowerupDetail: Upgrading... ");

        if (onUpgradePowerup != null)
        {
            onUpgradePowerup(powerupID, costUpgrade, m_powerupInfo);
        }
    }

    /// <summary>
    /// Called after an upgrade request ends to bring back the cost panel. It does not refresh the
    /// stats; that needs another Init.
    /// </summary>
    public void EndUpgrade()
    {
        m_textStatePowerupUpgrade.gameObject.SetActive(false);
        m_parentCost.SetActive(true);
    }

    /// <summary>
    /// Asigna la informacion recibe por paremetros para mostrar los detalles correspondientes
    /// </summary>
    /// <param name="powerupInfo"></param>
    public void SetPowerupInfo(RSP.PowerUpInfo_smodel powerupInfo)
	{
		m_powerupInfo = powerupInfo;
	}

	public void ShowPowerupCardDetails()
	{
		gameObject.SetActive(true);
		UpdateBarPowerupExperience();
	}

	public void HidePowerupCardDetails()
	{
		DDebug.Log("PowerupDetail: Ocultando detalles de PU");
		// Stops the repeating hint tween scheduled by SetInfoForUpgrade before the card is hidden.
		CancelInvoke();
		gameObject.SetActive(false);
	}

	public void UpdateBarPowerupExperience()
	{
		// Stopping the previous run keeps two animations from writing the fill at once.
		if (c_UpdateBarProgress != null)
		{
			StopCoroutine(c_UpdateBarProgress);
		}

		c_UpdateBarProgress = UpdateBarProgress(durationProgress);
		StartCoroutine(c_UpdateBarProgress);
	}

	private IEnumerator UpdateBarProgress(float duration, System.Action onComplete = null)
	{
		float elapsedTime = 0f;
		float t = 0;

		// Bucle a traves de la duracion
		while (elapsedTime <= (duration + Time.unscaledDeltaTime))
		{
			// The loop runs one frame past duration so the last t reaches at least 1. Unscaled
			// time keeps it moving when Time.timeScale is 0.
			t = elapsedTime / duration;

            // Experience above the requirement is capped, so the bar stops at full.
            if (m_currentPointsExp > m_topPointsExp)
            {
                m_progresBarExp.UpdateSlider(0, m_topPointsExp, m_topPointsExp, t);
            }
            else
            {
                m_progresBarExp.UpdateSlider(0, m_currentPointsExp, m_topPointsExp, t);
            }

            elapsedTime += Time.unscaledDeltaTime;

			yield return null;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

    private void Update()
    {
        if (isUpgradeReady)
        {
            var col = m_imgWhiteBar.color;
            // A sine at frequency 0.5 gives a 2 s period. Each cycle the alpha goes from 0 up to
            // percentAlphaBtnGo, then down to its negative.
            col.a = percentAlphaBtnGo * Mathf.Sin(Mathf.PI * 2 * Time.time * 0.5f);
            m_imgWhiteBar.color = col;
        }
    }

    #region BUTTONS
    public void BtnInvokeOnClosePowerupDetails()
    {
        HidePowerupCardDetails();
    }

    public void BtnInvokeOnUpgradePowerup()
    {
        GoToUpgradePowerups();
        // Cancels the hint tween once the request has been sent.
        CancelInvoke();
    }
    #endregion
}
