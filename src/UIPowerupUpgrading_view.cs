/*
 * Plays the level-up presentation for one power-up. SetPowerupInfo stores the data. Init then
 * resets colours, popups, shine and particles left by a previous run, fills the icon, rarity look,
 * level and current stat values, picks the next level's stats and starts the animator with state
 * 1. UpgradeInfoPowerupAnim plays the level-up burst and sets the difference texts and the new
 * level label. ShowStatsPowerupUpgrade scales in the stat panels, whose completion callbacks swap
 * in the upgraded values after a delay, and the close button rebinds the animator and restores the
 * popups.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script logic para vista del Upgrade del Powerup
/// </summary>
public class UIPowerupUpgrading_view : MonoBehaviour
{
    [Header("Parameters")]
    public string titleDamagePositive;
    public string titleDamageNegative;
    public string titleEffect;
    [Space(20), ReadOnly, SerializeField] private int powerupID;
    [ReadOnly, SerializeField] private int levelPowerup;
    /// <summary>
    /// Must be set through SetPowerupInfo before Init, which reads all stats from it.
    /// </summary>
    [ReadOnly, SerializeField] private RSP.PowerUpInfo_smodel m_powerupInfo;
    [ReadOnly, SerializeField] private Api4.PoweUpLevel_smodel m_currentStats;
    /// <summary>
    /// Next level's stats, or the current ones at max level.
    /// </summary>
    [ReadOnly, SerializeField] private Api4.PoweUpLevel_smodel m_upgradetStats;
    [ReadOnly] public float differenceEffect;
    [ReadOnly] public float differenceDamage;
    [Header("Components")]
    [SerializeField] private Animator m_animUpgradePowerup;
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UIButton_view m_btnCloseUpgrading;
    [SerializeField] private Image m_imagePowerup;
    [SerializeField] private Image m_borderPowerup;
    [SerializeField] private Image m_bgPowerup;
    [SerializeField] private Image m_imgShine;
    [Space(20), SerializeField] private Text m_textValueDamage;
    [SerializeField] private Text m_textValueEffect;
    [SerializeField] private Text m_textLevelPowerup;
    /// <summary>
    /// Colour for values already switched to the upgraded stats; Init puts both values back to the
    /// normal colour.
    /// </summary>
    [SerializeField] private Color m_colorTextUpgraded;
    [SerializeField] private Color m_colorTextNormal;
    [Space(20), SerializeField] private Text m_textTitleEffect;
    [SerializeField] private Text m_textTitleDamage;
    [Space(20), SerializeField] private UITweenScale_view m_parentUpgradeEffect;
    [SerializeField] private UITweenScale_view m_parentUpgradeDamage;
    [Header("Upgrades")]
    [SerializeField] private UITweenScale_view m_parentPopupUpgradeEffect;
    [SerializeField] private UITweenScale_view m_parentPopupUpgradeDamage;
    [SerializeField] private ParticleSystem m_particleLevelup;
    [SerializeField] private ParticleSystem m_particleEffect;
    [SerializeField] private ParticleSystem m_particleDamage;
    [SerializeField] private Text m_textUpgradeEffect;
    [SerializeField] private Text m_textUpgradeDamage;
    [Header("Audio")]
    [SerializeField] private BWGameUtilities.Audio_smodel audioLevelup;



    /// <summary>
    /// Asigna la informacion recibe por paremetros para realizar el Upgrade
    /// </summary>
    /// <param name="powerupInfo"></param>
    public void SetPowerupInfo(RSP.PowerUpInfo_smodel powerupInfo)
    {
        m_powerupInfo = powerupInfo;
    }

    public void Init()
    {
        // Clears effects left over from a previous upgrade so each run starts from the same look.
        m_particleLevelup.Stop();
        m_textValueDamage.color = m_colorTextNormal;
        m_textValueEffect.color = m_colorTextNormal;
        m_parentPopupUpgradeEffect.Reset();
        m_parentPopupUpgradeDamage.Reset();

        m_parentUpgradeEffect.gameObject.SetActive(false);
        m_parentUpgradeDamage.gameObject.SetActive(false);
        m_imgShine.gameObject.SetActive(false);

        DDebug.Log("UpgradePowerup: Inicializando upgrade");
        powerupID = m_powerupInfo.gamePowerUpInfo.code;

        RSP.PowerUp_smodel powerupSO;
        if (m_powerupManager.GetPowerUp(powerupID, out powerupSO))
        {
            m_imagePowerup.sprite = powerupSO.iconLarge;
        }

        RSP.PowerUpRarity_smodel powerupRaritySO;
        if (m_powerupManager.GetRarityPowerUp(m_powerupInfo.gamePowerUpInfo.rarityCode, out powerupRaritySO))
        {
            m_borderPowerup.sprite = powerupRaritySO.borderRarity;
            m_bgPowerup.color = powerupRaritySO.bgPowerupColor;
        }

        // This is the level before the upgrade; later display code adds 1 to it.
        levelPowerup = m_powerupInfo.userPowerUpInfo.levelId;
        m_textLevelPowerup.text = "Level " + levelPowerup.ToString();

        m_currentStats = m_powerupInfo.gamePowerUpInfo.levels.Find(f => f.code == levelPowerup);

        if (m_currentStats.damageOnSpeed >= 1)
        {
            m_textTitleDamage.text = titleDamagePositive;
        }
        else
        {
            m_textTitleDamage.text = titleDamageNegative;
        }

        m_textTitleEffect.text = titleEffect;

        // Same display as the detail card: 0.8 shows 20% and 1.25 shows 25%, and the title tells
        // the direction.
        int valueDamage = Mathf.Abs(100 - (int)(m_currentStats.damageOnSpeed * 100));
        m_textValueDamage.text = valueDamage.ToString() + "%";
        m_textValueEffect.text = m_currentStats.effectDuration.ToString() + " sec";


        // Max level is the level count of the first rarity entry; at that level the next stats
        // equal the current ones.
        if (levelPowerup < CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count)
        {
            m_upgradetStats = m_powerupInfo.gamePowerUpInfo.levels.Find(f => f.code == levelPowerup + 1);
        }
        else
        {
            m_upgradetStats = m_currentStats;
        }

        // Activation and the animator state change happen only after all texts are filled.
        ShowUpgradePowerup();
    }

    /// <summary>
    /// Uses the pre-upgrade level. If it equals the maximum count the label reads "Max. Level";
    /// otherwise it reads level + 1, so level 3 shows "Level 4". The difference texts are set in
    /// both cases.
    /// </summary>
    public void UpgradeInfoPowerupAnim()
    {
        m_particleLevelup.Play();
        m_imgShine.gameObject.SetActive(true);
        if (audioLevelup.IsAvalible())
        {
            BWGameUtilities.PlaySound.PlayOneShot(audioLevelup.GetAudio());
        }

        DDebug.Log("UpgradePowerup: Nivel maximo de powerup: " + CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count);
        if (levelPowerup == CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count)
        {
            SetDifferenceToUpgrade();
            m_textLevelPowerup.text = "Max. Level";
        }
        else
        {
            SetDifferenceToUpgrade();
            m_textLevelPowerup.text = "Level " + (levelPowerup + 1).ToString();
        }
    }

    /// <summary>
    /// Each panel's tween ends by calling its update method, which waits before swapping the value:
    /// 2 s for effect, 1 s for damage.
    /// </summary>
    public void ShowStatsPowerupUpgrade()
    {
        m_parentUpgradeEffect.gameObject.SetActive(true);
        m_parentUpgradeEffect.Reset();
        m_parentUpgradeEffect.PlayForward(UpdateEffect);

        m_parentUpgradeDamage.gameObject.SetActive(true);
        m_parentUpgradeDamage.Reset();
        m_parentUpgradeDamage.PlayForward(UpdateDamage);
    }

    private void UpdateEffect()
    {
        DDebug.Log("UpgradePowerup: Actualizando Effect");
        // Invoke by name relies on the method keeping this exact name.
        Invoke("DelayUpdateEffect", 2);
    }

    private void DelayUpdateEffect()
    {
        m_parentPopupUpgradeEffect.Reset();
        // The popup hides itself once its tween ends; HideUpgradePowerup turns it back on.
        m_parentPopupUpgradeEffect.PlayForward(() => { m_parentPopupUpgradeEffect.gameObject.SetActive(false); });

        m_particleEffect.Play();

        m_textValueEffect.text = m_upgradetStats.effectDuration.ToString() + " sec";
        m_textValueEffect.color = m_colorTextUpgraded;
    }

    private void UpdateDamage()
    {
        DDebug.Log("UpgradePowerup: Actualizando Damage");
        Invoke("DelayUpdateDamage", 1);
    }

    private void DelayUpdateDamage()
    {
        m_parentPopupUpgradeDamage.Reset();
        m_parentPopupUpgradeDamage.PlayForward(() => { m_parentPopupUpgradeDamage.gameObject.SetActive(false); });

        m_particleDamage.Play();

        // Upgraded damage uses the same distance from 100, so 1.5 gives 50%.
        int valueDamage = Mathf.Abs(100 - ((int)(m_upgradetStats.damageOnSpeed * 100)));
        m_textValueDamage.text = valueDamage.ToString() + "%";
        m_textValueDamage.color = m_colorTextUpgraded;
    }

    /// <summary>
    /// The effect difference keeps its sign in the N format. Damage is the absolute change in
    /// percentage points, so it always shows a plus, e.g. 1.25 to 1.5 gives "+25%".
    /// </summary>
    private void SetDifferenceToUpgrade()
    {
        //Setear diferencias con el siguiente upgrade
        differenceEffect = m_upgradetStats.effectDuration - m_currentStats.effectDuration;
        if (differenceEffect >= 0)
        {
            m_textUpgradeEffect.text = "+" + differenceEffect.ToString("N");
        }
        else
        {
            m_textUpgradeEffect.text = differenceEffect.ToString("N");
        }

        differenceDamage = m_upgradetStats.damageOnSpeed - m_currentStats.damageOnSpeed;
        differenceDamage = Mathf.Abs(((int)(differenceDamage * 100)));
        m_textUpgradeDamage.text = "+" + differenceDamage.ToString() + "%";
    }


    #region BUTTONS
    public void BtnInvokeOnCloseUpgradePowerups()
    {
        HideUpgradePowerup();
    }
    #endregion

    #region Scripts
    private void ShowUpgradePowerup()
    {
        this.gameObject.SetActive(true);
        m_animUpgradePowerup.SetInteger("state", 1);
    }

    private void HideUpgradePowerup()
    {
        // Rebind returns the animator to its default pose before the state goes back to 0, so the
        // next show starts the animation from the beginning.
        m_animUpgradePowerup.Rebind();
        m_animUpgradePowerup.SetInteger("state", 0);

        this.gameObject.SetActive(false);

        // Re-enables the popups that their tween callbacks hid, so the next run can play them.
        m_parentPopupUpgradeEffect.gameObject.SetActive(true);
        m_parentPopupUpgradeDamage.gameObject.SetActive(true);

        m_imgShine.gameObject.SetActive(false);
    }
    #endregion
}
