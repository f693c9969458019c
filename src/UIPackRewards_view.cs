/*
 * Runs a rewards screen that shows collected coins, earned points and, if one was won, an
 * envelope. It steps through them with an Animator integer "state" and timed Invoke calls. Init
 * sets the numbers and envelope art, then either starts the coin-claim view or sets state 2. The
 * claim view's onClaimCoins chains ShowCoinsRewards and ShowPointsRewards. ShowEnvelopeRewards
 * chooses between the envelope animation and the full-slots popup. That popup's buttons route back
 * here to open the envelope by coins or by a Unity Ads rewarded video through APIDataBase_Ctrl.
 * HidePackRewards resets state to 0 and returns home.
 */
using Api4;
using BWGameUtilities;
using LorbeNix;
using RSP;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UIPackRewards_view : MonoBehaviour {
    #region Parameters
    /// <summary>
    /// Read by StartClaimRewards. Init takes a parameter of the same name that hides this field
    /// inside Init.
    /// </summary>
    [Header("Parameters")]
    public bool isGarage;
    public bool envelopSlotFull;
    public bool isEnvelopeWon;
    [ReadOnly]
    public EnvelopInfo_smodel m_lastEnvelopeInfo;

    [Space(20)]
    public int envelopeIndex;
    public int coinsCollected;
    public int pointsEarned;
    /// <summary>
    /// Set from the claim view's callback. It replaces coinsCollected in the counter and is the
    /// amount added to the coin bag.
    /// </summary>
    public int coinsReturned;
    #endregion
    #region Components
    [Header("Controllers")]
    [SerializeField]
    private Chartboost_Ctrl chartboost_ctrl;
    [SerializeField]
    private AppFocusManager appFocusManager_ctrl;
    [SerializeField]
    private Home_Ctrl home_ctrl;
    [SerializeField]
    private EnvelopContent_ctrl openEnvelopCtrl;

    [Header("Components")]
    [SerializeField]
    private Animator m_animRewards;
    [SerializeField]
    private EnvelopesManager_scrObj m_envelopesManager;
    [SerializeField]
    private GameObject m_parentEnvelope;
    [SerializeField]
    private GameObject m_parentEnvelopeBack;
    [SerializeField]
    private RectTransform m_parentCoins;
    [SerializeField]
    private RectTransform m_parentPoitns;

    [Space(20)]
    [SerializeField]
    private GameObject m_parentPackRewards;
    [SerializeField]
    private Image m_imgEnvelop;
    [SerializeField]
    private Image m_imgShineEnvelop;
    [SerializeField]
    private Image m_imgEnvelopBack;
    [SerializeField]
    private Image m_imgShineEnvelopBack;
    [SerializeField]
    private UIBouncingNumber_view m_points;
    [SerializeField]
    private ParticleSystem m_particleNewEnvelope;
    [SerializeField]
    private ParticleSystem m_particlePoints;

    [Header("UI Views")]
    [SerializeField]
    private UIClaimRewardCoins_view m_claimCoins;
    [SerializeField]
    private UIOpenEnvelopeFullSlots_view m_envelopeFullSlots;
    [SerializeField]
    private UIBouncingNumber_view m_CoinsAmount;
    [SerializeField]
    private UICoinsBag_View coinsUI;
    [SerializeField]
    private UIPopupNoEnoughtCoins_view m_noCoinsUI;

    [Header("Materials")]
    [SerializeField]
    private Material m_lockedMaterial;
    [SerializeField]
    private Material m_unlockedMaterial;

    [Header("Audio")]
    [SerializeField]
    private Audio_smodel audioCoins;
    [SerializeField]
    private Audio_smodel audioPoints;
    [SerializeField]
    private Audio_smodel audioEnvelope;
    public AudioSource audioSource;

    public Action onShowPointsWon;
    public Action onShowEnvelopeFullSlots;
    #endregion
    #region UI Methods
    void Awake() {
        // These scene lookups replace whatever the inspector assigned to the two controllers.
        appFocusManager_ctrl = (AppFocusManager)FindObjectOfType(typeof(AppFocusManager));
        chartboost_ctrl = FindObjectOfType<Chartboost_Ctrl>();

        m_claimCoins.chartboost_ctrl = chartboost_ctrl;

        m_parentPackRewards.SetActive(false);
        // Using -= before += keeps one subscription per handler, and OnDestroy removes them.
        m_claimCoins.onClaimCoins -= OnClaimCoins;
        m_claimCoins.onClaimCoins += OnClaimCoins;

        if (m_envelopeFullSlots != null) {
            m_envelopeFullSlots.onShowVideoFullSlots -= ShowRewardedVideo;
            m_envelopeFullSlots.onShowVideoFullSlots += ShowRewardedVideo;

            m_envelopeFullSlots.onBuyEnvelopeCoins -= OpenEnvelopeByCoins;
            m_envelopeFullSlots.onBuyEnvelopeCoins += OpenEnvelopeByCoins;

            m_envelopeFullSlots.onClosePopupFullSlots -= OnClosePopupFullSlots;
            m_envelopeFullSlots.onClosePopupFullSlots += OnClosePopupFullSlots;
        }

        if (m_particleNewEnvelope != null)
            m_particleNewEnvelope.Stop();

        if (m_particlePoints != null)
            m_particlePoints.Stop();
    }

    /// <summary>
    /// Example: with envelopSlotFull false and isEnvelopeWon true, the envelope gets the unlocked
    /// material, both shines and the back image. A lost envelope gets the locked look, also hides
    /// the front image, and moves coins and points to x = 0 while keeping their y.
    /// </summary>
    public void Init(bool isGarage) {
        m_CoinsAmount.numberValue = coinsCollected;
        m_points.numberValue = pointsEarned;
        UI_persist.isEnvelopeWon = isEnvelopeWon;

        if (envelopSlotFull || !isEnvelopeWon) {
            m_imgEnvelop.material = m_lockedMaterial;
            m_imgShineEnvelop.gameObject.SetActive(false);
            m_imgEnvelopBack.gameObject.SetActive(false);
            m_imgShineEnvelopBack.gameObject.SetActive(false);
        } else {
            m_imgEnvelop.material = m_unlockedMaterial;
            m_imgShineEnvelop.gameObject.SetActive(true);
            m_imgEnvelopBack.material = m_unlockedMaterial;
            m_imgEnvelopBack.gameObject.SetActive(true);
            m_imgShineEnvelopBack.gameObject.SetActive(true);
        }

        if (!isEnvelopeWon) {
            m_imgEnvelop.gameObject.SetActive(false);
            m_imgShineEnvelop.gameObject.SetActive(false);
            m_parentEnvelopeBack.gameObject.SetActive(false);
            m_parentCoins.anchoredPosition = new Vector2(0, m_parentCoins.anchoredPosition.y);
            m_parentPoitns.anchoredPosition = new Vector2(0, m_parentPoitns.anchoredPosition.y);
        }

        Debug.Log("UIPack: " + envelopeIndex);
        // This uses the same int-cast tag match as the popup, so the lines below need an entry
        // whose tag equals envelopeIndex.
        Envelope_smodel envelope = m_envelopesManager.envelopes.Find(f => (int)f.envelopeTag == envelopeIndex);
        Debug.Log("UIPack: " + envelope.envelopeTag);
        m_imgEnvelop.sprite = envelope.imgEnvelope;
        m_imgEnvelopBack.sprite = envelope.imgEnvelope;

        // Only here are the popup's envelopeInfo and m_lastEnvelopeInfo filled, from the session's
        // aux race envelope. If the lookup fails, both keep their earlier values, and the coin and
        // video paths use those.
        if (envelopSlotFull && isGarage) {
            UserEnvelop_smodel userAuxEnvelope = CurrSession_persist.userData.userEnvelopes.auxRaceEnvelope;
            int auxEnvelopeOpenId = userAuxEnvelope.openId;
            DDebug.Log("PackReward: userFreeEnvelope ID: " + userAuxEnvelope.openId, Color.cyan);
            EnvelopInfo_smodel infoAuxEnvelop;
            if (CurrSession_persist.GetAuxEnvelopInfo(auxEnvelopeOpenId, out infoAuxEnvelop)) {
                m_envelopeFullSlots.envelopeInfo = infoAuxEnvelop;
                m_lastEnvelopeInfo = infoAuxEnvelop;
            } else {
                DDebug.Log("PackReward: AuxEnvelope NO Encontrado", Color.cyan);
            }
        }

        ShowPackRewards();

        // This uses the parameter, not the field. Garage results go through the coin-claim view,
        // whose onClaimCoins callback continues the chain. Otherwise the animator goes straight to
        // state 2.
        if (isGarage) {
            Debug.Log("PackReward: IsGarage, GoTo Coins x2");
            m_claimCoins.coins = coinsCollected;
            m_claimCoins.Init();
        } else {
            m_animRewards.SetInteger("state", 2);
        }
    }

    /// <summary>
    /// Same branch as the end of Init, but it reads the isGarage field.
    /// </summary>
    private void StartClaimRewards() {
        if (isGarage) {
            Debug.Log("IsGarage, GoTo Coins x2");
            m_claimCoins.coins = coinsCollected;
            m_claimCoins.Init();
        } else {
            m_animRewards.SetInteger("state", 2);
        }
    }

    public void OnClaimCoins(int coinsAmount) {
        coinsReturned = coinsAmount;
        m_CoinsAmount.numberValue = coinsReturned;
        // Invoke looks methods up by name, so ShowCoinsRewards and ShowPointsRewards must keep
        // these exact names for the 0.5 s and 1.5 s delays to fire.
        Invoke("ShowCoinsRewards", 0.5f);
    }

    public void ShowCoinsRewards() {
        // The coin sound plays only for more than one coin. The counter animates down to 0 while
        // the same amount is added to the bag over 0.15 s, and UI_persist.coinsUpdated is set.
        if (coinsReturned > 1 && audioCoins.IsAvalible()) {
            PlaySound.PlayOneShot(audioSource, audioCoins.GetAudio());
        }
        m_CoinsAmount.SetValueAnimated(0, null);
        coinsUI.AddCoins(coinsReturned, 0.15f, null);
        UI_persist.coinsUpdated = true;

        DDebug.Log("PackReward: Mostrando Puntos...", DHTMLColor.Green_Palegreen);
        Invoke("ShowPointsRewards", 1.5f);
    }

    public void ShowPointsRewards() {
        if (audioPoints.IsAvalible()) {
            PlaySound.PlayOneShot(audioSource, audioPoints.GetAudio());
        }

        if (onShowPointsWon != null) {
            onShowPointsWon();
        }

        m_points.SetValueAnimated(0, null);

        if (m_particlePoints != null)
            m_particlePoints.Play();

        DDebug.Log("PackReward: Mostrando Envelope...", DHTMLColor.Green_Palegreen);
    }

    /// <summary>
    /// There are three outcomes. A win with a free slot sets state 1, and no win sets state 3. A
    /// win with full slots opens the popup, offering video only if Unity Ads reports the rewarded
    /// placement ready at this moment.
    /// </summary>
    public void ShowEnvelopeRewards() {
        if (!envelopSlotFull && isEnvelopeWon) {
            m_animRewards.SetInteger("state", 1);
        } else if (!isEnvelopeWon) {
            m_animRewards.SetInteger("state", 3);
        } else {

            if (GetVideoAvailable()) {
                m_envelopeFullSlots.isVideoAvailable = true;
            } else {
                m_envelopeFullSlots.isVideoAvailable = false;
            }
            m_envelopeFullSlots.Init();
        }
    }

    public void EndEnvelopeReward() {
        if (audioEnvelope.IsAvalible()) {
            PlaySound.PlayOneShot(audioSource, audioEnvelope.GetAudio());
        }

        if (UI_persist.onNotificationNewItem != null) {
            UI_persist.onNotificationNewItem(NotificationUI.Envelope);
        }

        if (m_particleNewEnvelope != null)
            m_particleNewEnvelope.Play();
    }

    public void ShowPackRewards() {
        m_parentPackRewards.SetActive(true);
        Debug.Log("PackRewards: Mostrando Paquete de premios");
    }

    public void HidePackRewards() {
        Debug.Log("PackRewards: Ocultando Paquete de premios");
        m_parentPackRewards.SetActive(false);
        // State 0 is set before onHomeFromGameplay fires.
        m_animRewards.SetInteger("state", 0);
        
        if (UI_events.onHomeFromGameplay != null)
            UI_events.onHomeFromGameplay();
    }

    public void OpenEnvelopeByCoins() {
        DDebug.Log("PackRewards: OpenEnvelope with Coins", DHTMLColor.Green_Palegreen);
        // Funds are checked against the same purchaseCostGameplay that is sent as the price. If
        // funds fall short, only the not-enough-coins popup opens and the full-slots popup stays.
        // Otherwise the content view is shown and the request sent before any reply, and
        // OnRequestOpenEnvelopComplete later initialises it.
        if (CurrSession_persist.HaveEnoughFunds(m_lastEnvelopeInfo.gameEnvelopeInfo.purchaseCostGameplay)) {
            openEnvelopCtrl.ShowEnvelopContent();
            APIDataBase_Ctrl.EnvelopOpen_Req(m_lastEnvelopeInfo.userEnvelopeInfo.openId, EnvelopAction.Open, m_lastEnvelopeInfo.gameEnvelopeInfo.purchaseCostGameplay, OnRequestOpenEnvelopComplete);
            openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
            m_envelopeFullSlots.HideOpenEnvelopeFullSlots();
            m_animRewards.SetInteger("state", 3);
        } else {
            m_noCoinsUI.Init();
        }
    }

    public void OpenEnvelopeByVideo() {
        DDebug.Log("PackRewards: Open envelope With Video", DHTMLColor.Green_Palegreen);
        openEnvelopCtrl.ShowEnvelopContent();
        // Same as the coin path, but it sends a price of 0 and checks no funds. It is reached from
        // a finished video or from the retry alert.
        APIDataBase_Ctrl.EnvelopOpen_Req(m_lastEnvelopeInfo.userEnvelopeInfo.openId, EnvelopAction.Open, 0, OnRequestOpenEnvelopComplete);  
        openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
        m_envelopeFullSlots.HideOpenEnvelopeFullSlots();
        m_animRewards.SetInteger("state", 3);
    }

    /// <summary>
    /// On success the content view is initialised and the powerup and garage views refreshed. On
    /// failure the popup's isVideoAvailable flag picks which open method the alert passes as its
    /// retry action.
    /// </summary>
    private void OnRequestOpenEnvelopComplete(bool status, string message) {
        if (status) {
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_ENVELOPE_OPEN_FULLSLOTS);
            openEnvelopCtrl.Init();
            home_ctrl.powerupCtrl.UpdateViews();
            home_ctrl.garageCtrl.UpdateViews();
        } else {
            if (m_envelopeFullSlots.isVideoAvailable) {
                if (UI_persist.onAlertMessage != null)
                    UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", OpenEnvelopeByVideo);
            } else {
                if (UI_persist.onAlertMessage != null)
                    UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", OpenEnvelopeByCoins);
            }
        }
    }

    public void OnClosePopupFullSlots() {
        DDebug.Log("PackRewards: Reject open envelope", DHTMLColor.Green_Palegreen);
        m_envelopeFullSlots.HideOpenEnvelopeFullSlots();
        m_animRewards.SetInteger("state", 3);
    }

    private bool GetVideoAvailable() {
        // Only the Unity Ads placement "rewardedVideo" is checked, and ShowRewardedVideo shows
        // that same placement.
        if (Advertisement.IsReady("rewardedVideo")) {
            DDebug.Log("PackRewards: Rewarded video Available UnityAds", DHTMLColor.Green_Palegreen);
            return true;
        } else {
            DDebug.Log("PackRewards: Rewarded video NO Avalable UnityAds", DHTMLColor.Green_Palegreen);
            return false;
        }
    }

    public void ShowRewardedVideo() {
        if (appFocusManager_ctrl != null) {
            // validOutOfFocus stays false while the ad plays, and HandleShowResult sets it back to
            // true for every result.
            appFocusManager_ctrl.validOutOfFocus = false;
        }

        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo", options);
    }

    private void HandleShowResult(ShowResult result) {
        // The popup closes whatever the result. Only Finished opens the envelope; skipped or
        // failed videos just log.
        m_envelopeFullSlots.HideOpenEnvelopeFullSlots();
        if (result == ShowResult.Finished) {
            DDebug.Log("Video completed - Offer a reward to the player  Unity Ads", DHTMLColor.Orange_Tomato);
            OpenEnvelopeByVideo();
        } else if (result == ShowResult.Skipped) {
            DDebug.Log("Video was skipped - Do NOT reward the player Unity Ads", DHTMLColor.Orange_Tomato);

            Debug.LogWarning("Video was skipped - Do NOT reward the player Unity Ads");
        } else if (result == ShowResult.Failed) {
            DDebug.Log("Video failed to show Unity Ads", DHTMLColor.Orange_Tomato);

            Debug.LogError("Video failed to show Unity Ads");
        }

        if (appFocusManager_ctrl != null) {
            appFocusManager_ctrl.validOutOfFocus = true;
        }
    }

    void OnDestroy() {
        if (m_envelopeFullSlots != null) {
            m_claimCoins.onClaimCoins -= OnClaimCoins;
            m_envelopeFullSlots.onShowVideoFullSlots -= ShowRewardedVideo;

            m_envelopeFullSlots.onBuyEnvelopeCoins -= OpenEnvelopeByCoins;

            m_envelopeFullSlots.onClosePopupFullSlots -= OnClosePopupFullSlots;
        }
    }

    #endregion
}
