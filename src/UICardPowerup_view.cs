/*
 * Renders one powerup card and reports taps through events. The card works in one of two modes,
 * picked by enableSubBtn when Awake runs. With sub-buttons, a tap on an unlocked card toggles
 * Details and Select buttons, and Select raises onSelectPU. Without them, a tap raises
 * onShowCardDetails. Set powerupID, powerupInfo and isUnlocked before calling Init, because Init
 * reads them. The isShowBar setter builds the XP bar from session rarity levels and records the
 * first card that is ready to upgrade in UI_persist. Update drives the shake, the pulsing white
 * bar and the blinking zero amount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Api4;

public class UICardPowerup_view : MonoBehaviour
{
    [Header("Parameters")]
    [ReadOnly] public RSP.PowerUpInfo_smodel powerupInfo;
    public bool enableSubBtn;    
    public bool isUserPowerup;    
    public int powerupID;
    public string namePU;
    public int powerupAmount;
    
    /// <summary>
    /// Does the user have the powerup unlocked?
    /// </summary>
    public bool m_isUnlocked = false;
    public bool isUnlocked
    {
        get
        {
            return m_isUnlocked;
        }

        set
        {
            m_isUnlocked = value;

            // Locking a card closes any open sub-buttons and clears the open flag, so a later
            // unlock starts with them closed.
            if (!value) //false
            {
                if (m_btnIsActive)
                {
                    HideButtonsCards();
                }

                m_btnIsActive = false;
                m_btnCardPU.interactable = true;
                isUserPowerup = false;
            }
            else
            {
                m_btnCardPU.interactable = true;
                isUserPowerup = true;
            }

            // Runs after the field is written, because ApplyLockEffect reads isUnlocked.
            ApplyLockEffect();
        }
    }                        

    /// <summary>
    /// Can we interact with the button?
    /// </summary>
    public bool m_interactable;
    public bool isInteractable
    {
        get
        {
            return m_interactable;
        }

        set
        {
            m_interactable = value;

            if (!value) //false
            { 
                m_btnCardPU.interactable = true;
            }
            else
            {
                m_btnCardPU.interactable = true;
            }
        }
    }

    public bool isPowerupSelected = false;
    private bool m_btnIsActive = false;
    public bool isSelect = false;
    public int indexPowerup;

    // ==================================== 
    [Header("BarProgressExperiencia")]    
    [Header("Parameters")]
    [Range(0f, 1f)]
    public float percentAlphaBtnGo;
    public bool m_isShowBar;
    public bool isShowBar
    {
        get
        {
            return m_isShowBar;
        }

        set
        {
            m_isShowBar = value;

            // Hiding the bar also stops the white-bar pulse in Update.
            if (value == false)
            {
                isReadyUpgrade = false;
                m_parentBarXP.SetActive(false);
                return;
            }

            m_parentBarXP.SetActive(true);
            // powerupInfo must already be set, because SetInfoBarXP reads its level, xp and
            // rarity.
            SetInfoBarXP();
        }
    }

    [SerializeField] private GameObject m_parentBarXP;
    [SerializeField] private Image m_imgFillXP;
    [SerializeField] private Text m_textXP;
    [SerializeField] private Image m_imgArrowUp;
    [SerializeField] private Image m_imgWhiteBar;
    
    public float valueBar = 0;
    /// <summary>
    /// Set only by SetInfoBarXP. While true, Update pulses the white bar's alpha.
    /// </summary>
    private bool isReadyUpgrade = false;

    // ==================================== 
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private CategoryManager_scrObj m_categoryManager;
    [SerializeField] private UIButton_view m_btnCardPU;
    [SerializeField] private UIButton_view m_btnDetailsPU;
    [SerializeField] private UIButton_view m_btnSelectPU;
    [SerializeField] private Image m_powerupBorder;
    [SerializeField] private Image m_powerupImg;
    [SerializeField] private Image m_powerupBakcground;
    [SerializeField] private Image m_bgGlowCard;    
    [SerializeField] private Text m_namePowerup;
    [SerializeField] private Image m_bgAmountPU;
    [SerializeField] private Image m_lockedIcon;
    [SerializeField] private Text m_amountPU;
    [SerializeField] private Text m_levelPU;
    [SerializeField] private Image[] m_imgForLockEffect;
    [SerializeField] private Material m_lockedMaterial;
    [SerializeField] private Material m_unlockedMaterial;
    [SerializeField] private Color m_endColor;
    [SerializeField] private Color m_initColor;
    
    [System.Serializable]
    public class MyUnityEventInteger : UnityEvent<int>
    {
    }

    [Space(5)]
    [Tooltip("Use in order to know when user request a card details. onShowCardDetails(int requestedCarID)")]
    public MyUnityEventInteger onShowCardDetails;

    [Tooltip("Use in order to know when user select a car. onSelectPU(int selectedCarID)")]
    public MyUnityEventInteger onSelectPU;

    public UnityAction<GameObject> onCardActive;
    public UnityAction<GameObject> onCardDetailActive;

    public Color lockedColor = Color.black;
    public float shakeDuration = 5f; //How long should the shake be?
    public float shakeAmplitude = 10f;

    ///////////////////////////////////////////////////////////////////////////

    private void Awake() 
    {
        m_amountPU.color = m_initColor;
        isSelect = false;

        // The listeners depend on enableSubBtn at Awake time, so changing the flag later does not
        // rewire the buttons. In this mode a card tap runs onCardActive, then OnShowDetailsCardCar
        // (which does nothing here), then OnSelectThisCard.
        if(enableSubBtn == true)
        {
            m_btnCardPU.onClick.AddListener(() => 
            {
                if (onCardActive != null)
                {
                    onCardActive(gameObject);
                }
            });

            m_btnDetailsPU.onClick.AddListener(() => 
            {
                if (onCardDetailActive != null)
                {
                    onCardDetailActive(gameObject);
                }
            });

            // Removing before adding keeps a single registration of OnShowDetailsCardCar.
            m_btnCardPU.onClick.RemoveListener(OnShowDetailsCardCar);
            m_btnCardPU.onClick.AddListener(OnShowDetailsCardCar);
            m_btnCardPU.onClick.AddListener(OnSelectThisCard);
            m_btnSelectPU.onClick.AddListener(OnSelectCar);
        }
        else
        {
            // Without sub-buttons, a tap only raises onCardActive and, through
            // OnShowDetailsCardCar, onShowCardDetails with powerupID.
            m_btnCardPU.onClick.AddListener(() => 
            {
                if (onCardActive != null)
                {
                    onCardActive(gameObject);
                }
            });

            m_btnCardPU.onClick.RemoveListener(OnShowDetailsCardCar);
            m_btnCardPU.onClick.AddListener(OnShowDetailsCardCar);
        }
    }

    public void DisableButtonMyPowerup()
    {
        m_btnCardPU.interactable = false;
    }
    

    public void ActivateButtonMyPowerup()
    {
         m_btnCardPU.interactable = true;
    }

    public void Init()
    {
        if(enableSubBtn == true)
        {
            m_amountPU.text = powerupAmount.ToString();

            // If no powerup matches powerupID, the icon, border and background keep their previous
            // look.
            if (m_powerupManager.GetPowerUp(powerupID, out RSP.PowerUp_smodel powerup))
            {
                m_powerupImg.sprite = powerup.iconMini;
                m_powerupBorder.sprite = powerup.borderType;
                m_powerupBakcground.color = powerup.bgPowerupColor;
            }                    
            if(isUnlocked == true)
            {
                m_powerupImg.color = Color.white;
            }
            else
            {
                m_powerupImg.color = lockedColor;
            }

            m_btnDetailsPU.gameObject.SetActive(false);
            m_btnSelectPU.gameObject.SetActive(false);
        }
        else
        {
            m_amountPU.text = powerupAmount.ToString();
            if (m_powerupManager.GetPowerUp(powerupID, out RSP.PowerUp_smodel powerup))
            {
                m_powerupImg.sprite = powerup.iconMini;
                
                // A level at or past the number of levels in the first rarity entry counts as
                // maxed. For example, with 5 levels, levelId 5 shows "Max. Level" and levelId 4
                // shows "Level 4".
                if(powerupInfo.userPowerUpInfo.levelId >= CurrSession_persist.gameData.gamePowerUpRarities[0].levels.Count)
                {
                    m_levelPU.text = "Max. Level";
                }
                else
                {
                    m_levelPU.text = "Level " + powerupInfo.userPowerUpInfo.levelId.ToString();
                }
            }            

            // Border and background come from the rarity here, not from the powerup as in the
            // sub-button mode.
            if (m_powerupManager.GetRarityPowerUp(powerupInfo.gamePowerUpInfo.rarityCode, out RSP.PowerUpRarity_smodel rariryPU))
            {
                m_powerupBorder.sprite = rariryPU.borderRarity;
                m_powerupBakcground.color = rariryPU.bgPowerupColor;
            }

            if (isUnlocked == true)
            {
                m_powerupImg.color = Color.white;                
            }
            else
            {
                m_powerupImg.color = lockedColor;                
                // This runs after the rarity colour, so a locked card's background always ends up
                // as lockedColor.
                m_powerupBakcground.color = lockedColor;                
            }
        }
    }  

    public void StopShake()
    {
        isSelect = false;        
        // Update stops writing the rotation once isSelect is false, so the rotation is zeroed here
        // to leave the card upright.
        transform.rotation = Quaternion.Euler(0, 0, 0);
    }
    public void StartShake()
    {
        isSelect = true;        
    }
    
    private void Update() 
    {
        if(isSelect == true)
        {            
            // This gives a sine rotation on z with period shakeDuration seconds and peak
            // shakeAmplitude degrees. With 5 and 10, the card swings between -10° and 10° once
            // every 5 seconds.
            float f = shakeAmplitude * Mathf.Sin(Time.time * 2f * Mathf.PI / Mathf.Max(shakeDuration, 0));
            transform.rotation = Quaternion.Euler(0, 0, f);            
        }

        if(isReadyUpgrade == true)
        {
            Color auxiliarColor = m_imgWhiteBar.color;
            // sin(πt) has a 2-second period, so the alpha rises to percentAlphaBtnGo and falls
            // back once every 2 seconds.
            auxiliarColor.a = percentAlphaBtnGo * Mathf.Sin(2f * Mathf.PI * Time.time * 0.5f);
            m_imgWhiteBar.color = auxiliarColor;
        }

        if(powerupAmount == 0 && m_amountPU != null)
        {
            // Color.Lerp clamps s to 0–1. Over each 2-second cycle the colour goes from
            // m_initColor to m_endColor and back in the first second, then holds m_initColor for
            // the next second.
            float s = Mathf.Sin(Mathf.PI * Time.time);
            m_amountPU.color = Color.Lerp(m_initColor, m_endColor, s);
        }        
    }

    private void ApplyLockEffect()
    {        
        // With an empty array, the lock icon and amount background are not touched. The lock icon
        // ends up hidden in both states, and the amount background shows only when unlocked.
        for(int i = 0; i < m_imgForLockEffect.Length; i++)
        {
            if (m_imgForLockEffect[i] == null)
            {
                continue;
            }

            if (isUnlocked == true)
            {
                m_imgForLockEffect[i].material = m_unlockedMaterial;
                m_lockedIcon.gameObject.SetActive(false);
                m_bgAmountPU.gameObject.SetActive(true);
            }
            else
            {
                m_bgAmountPU.gameObject.SetActive(false);
                m_lockedIcon.gameObject.SetActive(false);
                m_imgForLockEffect[i].material = m_lockedMaterial;
            }            
        }
    }

    private void OnShowDetailsCardCar()
    {        
        // Only the no-sub-button mode raises the details event. In the other mode this listener is
        // a no-op.
        if (enableSubBtn == false)
        {
            onShowCardDetails.Invoke(powerupID);
        }        
    }

    private void OnSelectCar()
    {
        // Locked cards never raise onSelectPU.
        if(isUnlocked == false)
        {
            return;
        }

        if(enableSubBtn == true)
        {
            onSelectPU.Invoke(powerupID);
        }
        else
        {
            onSelectPU.Invoke(powerupID);
        }        
    }

    /// <summary>
    /// Locked cards ignore taps, so their sub-buttons never open.
    /// </summary>
    private void OnSelectThisCard()
    {
        if(isUnlocked == false)
        {
            return;
        }

        if(enableSubBtn == true)
        {
            if (m_btnIsActive == true)
            {
                HideButtonsCards();                
            }
            else
            {
                ShowButtonsCards();                
            }
        }
    }

    private void SetInfoBarXP()
    {
        // The pulse alpha starts at 0 on each refresh. Update takes over only if the powerup is
        // ready to upgrade.
        Color auxiliarColor =  m_imgWhiteBar.color;
        auxiliarColor.a = 0f;
        m_imgWhiteBar.color = auxiliarColor;

        int levelPowerup = powerupInfo.userPowerUpInfo.levelId;

        // If no rarity matches, the text, fill, arrow and isReadyUpgrade keep their previous
        // values.
        if (CurrSession_persist.GetPowerupInfoExperience(powerupInfo.gamePowerUpInfo.rarityCode, out GamePoweUpRarity_smodel rarityPW))
        {
            PoweUpRarityLevel_smodel pwrl = rarityPW.levels.Find((f) =>
            {
                return f.code == levelPowerup;
            });
            // The next level is looked up by code levelId + 1. If there is none, the powerup is
            // treated as maxed.
            PoweUpRarityLevel_smodel pwrlNext = rarityPW.levels.Find((f) =>
            {
                return f.code == levelPowerup+1;
            });

            if (pwrlNext != null)
            {
                m_textXP.text = powerupInfo.userPowerUpInfo.xp.ToString() + " / " + pwrlNext.xpNeeded.ToString();
                // Lerp(0, xp, 1) is just xp, so valueBar is xp / xpNeeded clamped to 0–1. For
                // example, 30 xp with 120 needed gives 0.25.
                valueBar = Mathf.InverseLerp(0, pwrlNext.xpNeeded, Mathf.Lerp(0, powerupInfo.userPowerUpInfo.xp, 1));

                m_imgFillXP.fillAmount = valueBar;

                if (powerupInfo.userPowerUpInfo.xp >= pwrlNext.xpNeeded)
                {
                    // Only the first card found ready records its position. Later ready cards
                    // leave UI_persist unchanged until the flag is cleared.
                    if (UI_persist.isPowerupAlreadyUpgrade == false)
                    {
                        UI_persist.isPowerupAlreadyUpgrade = true;
                        UI_persist.positionPowerupAlready = gameObject.transform.position;                        
                    }
                    
                    m_imgArrowUp.gameObject.SetActive(true);
                    isReadyUpgrade = true;
                }
                else
                {
                    m_imgArrowUp.gameObject.SetActive(false);
                    isReadyUpgrade = false;
                }
            }
            else 
            { 
                m_textXP.text = "Max. Level";
                // InverseLerp(0, xp, xp) gives 1 when xp is above 0, so the maxed bar shows full.
                m_imgFillXP.fillAmount = Mathf.InverseLerp(0, powerupInfo.userPowerUpInfo.xp, Mathf.Lerp(0, powerupInfo.userPowerUpInfo.xp, 1));
                m_imgArrowUp.gameObject.SetActive(false);
                isReadyUpgrade = false;
            }
        }
    }

    public void SelectCar() 
    {          
        if(enableSubBtn == true)
        {
            isPowerupSelected = true;
            m_bgGlowCard.gameObject.SetActive(true);            
        }
        else
        {
            isPowerupSelected = true;
            // Resets the blink colour. Update keeps blinking it while powerupAmount is 0.
            m_amountPU.color = m_initColor;
            m_bgGlowCard.gameObject.SetActive(true);            
        }        
    }

    public void DeselectCar() 
    {           
        if(enableSubBtn == true)
        {
            m_bgGlowCard.gameObject.SetActive(false);
            isPowerupSelected = false;
        }
        else
        {
            m_bgGlowCard.gameObject.SetActive(false);
            isPowerupSelected = false;
        }        
    }

    /// <summary>
    /// In the no-sub-button mode, only the flag is set and no buttons appear.
    /// </summary>
    public void ShowButtonsCards()
    {
        if(enableSubBtn == true)
        {
            m_btnIsActive = true;
            m_btnDetailsPU.gameObject.SetActive(true);
            m_btnSelectPU.gameObject.SetActive(true);

            // Each sub-button's scale tween is reset and then played, so both pop in every time
            // they open.
            m_btnDetailsPU.GetComponent<UITweenScale_view>().Reset();
            m_btnDetailsPU.GetComponent<UITweenScale_view>().PlayForward();

            m_btnSelectPU.GetComponent<UITweenScale_view>().Reset();
            m_btnSelectPU.GetComponent<UITweenScale_view>().PlayForward();
        }
        else
        {
            m_btnIsActive = true;            
        }
    }

    public void HideButtonsCards()
    {
        if(enableSubBtn == true)
        {
            m_btnIsActive = false;
            m_btnDetailsPU.gameObject.SetActive(false);
            m_btnSelectPU.gameObject.SetActive(false);
        }
        else
        {
            m_btnIsActive = false;            
        }
    }    

    /// <summary>
    /// Awake adds OnSelectThisCard and OnShowDetailsCardCar, not SelectCar. Listeners owned by the
    /// buttons die with them anyway.
    /// </summary>
    private void OnDestroy() 
    {
        if(enableSubBtn == true)
        {
            m_btnCardPU.onClick.RemoveListener(OnSelectThisCard);
            m_btnDetailsPU.onClick.RemoveListener(OnShowDetailsCardCar);        
            m_btnSelectPU.onClick.RemoveListener(SelectCar);
        }        
    }
}
