/*
 * Gates opening the free envelope behind a Unity Ads rewarded video. When the free-envelope view
 * raises onOpenFreeEnvelope, its info is stored and a video is shown if one is ready. A finished
 * video, or the lack of one, leads to OnOpenFreeEnvelope, which shows the envelope contents and
 * sends the open request to the database. A successful reply reloads the free-envelope info and
 * refreshes the envelope, powerup and garage views; a failed one raises an alert whose callback
 * retries the opening. Every frame, the free-envelope view is redrawn with the current Unix time.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class TopMenu_Ctrl : MonoBehaviour
{
    [Header("Components")]
    [SerializeField][ReadOnly] private RSP.EnvelopInfo_smodel m_lastEnvelopeInfo;
    [SerializeField] private EnvelopContent_ctrl openEnvelopCtrl;
    [SerializeField] private Home_Ctrl home_ctrl;
    [SerializeField] private AppFocusManager appFocusManager;

    [Header("UIViews")]
    [SerializeField] private UIFreeEnvelope_view m_UIFreeEnvelope;

    [Header("Controllers")]
    [SerializeField] public Chartboost_Ctrl chartboost_ctrl;  

    [SerializeField] public bool videoAvalaible;
    [SerializeField] public bool videoViewed;

    void Awake()
    {
        // Replaces any Inspector value with the scene's AppFocusManager, which ShowRewardedVideo
        // and HandleShowResult both write to.
        appFocusManager = (AppFocusManager)FindObjectOfType(typeof(AppFocusManager));   
    }

    // Use this for initialization
    void Start()
    {
        // UnityAds
        DDebug.Log("TopMenu: gameID " + Advertisement.gameId);

        m_UIFreeEnvelope.onOpenFreeEnvelope -= OnShowVideoFreeEnvelope;
        m_UIFreeEnvelope.onOpenFreeEnvelope += OnShowVideoFreeEnvelope;

        Init();
    }

    private void Init()
    {
        // Runs at start and again after each successful open, so the view picks up the info for
        // the user's current free-envelope openId.
        Api4.UserEnvelop_smodel userFreeEnvelope = CurrSession_persist.userData.userEnvelopes.freeEnvelope;

        int envelopeID = userFreeEnvelope.openId;
        
        DDebug.Log("TopMenu: userFreeEnvelope ID: " + userFreeEnvelope.openId, Color.cyan);

        RSP.EnvelopInfo_smodel envelopInfo;
        // When the lookup fails, the view keeps whatever envelopeInfo it already had.
        if (CurrSession_persist.GetFreeEnvelopInfo(envelopeID, out envelopInfo))
        {
            DDebug.Log("TopMenu: FreeEnvelope Encontrado", Color.cyan);

            m_UIFreeEnvelope.envelopeInfo = envelopInfo;
        }
        else
        {
            DDebug.Log("TopMenu: FreeEnvelope NO Encontrado", Color.cyan);
        }
    }

    void Update()
    {
        UpdateFreeEnvelopesView();
    }

    private void UpdateFreeEnvelopesView()
    {
        // Until Init has found envelope info, the per-frame redraw is skipped.
        if (m_UIFreeEnvelope.envelopeInfo == null)
        {
            return;
        }

        if (m_UIFreeEnvelope != null)
        {
            m_UIFreeEnvelope.UpdateView(CurrSession_persist.currentUnixTime);
        }
    }

    // Muestra VideoUnityAds ANTES de la apertura del Envelope Free
    private void OnShowVideoFreeEnvelope(RSP.EnvelopInfo_smodel envelopInfo)
    {
        // Kept so that the open request, the opened-info display and any retry after a failed
        // request all use the envelope that triggered the video.
        m_lastEnvelopeInfo = envelopInfo;

        ShowRewardedVideo();
    }

    // Muestra en la UI la entrega del EnvelopeFree y efectua la LLamada de Abrir el sobre en DB
    private void OnOpenFreeEnvelope()
    {
        // UI For FreeEnvelope
        openEnvelopCtrl.ShowEnvelopContent();

        DDebug.Log("TopMenu: ID sobre gratis  " + m_lastEnvelopeInfo.userEnvelopeInfo.openId, Color.cyan);

        // DB Update Envelope Request
        APIDataBase_Ctrl.EnvelopOpen_Req(m_lastEnvelopeInfo.userEnvelopeInfo.openId,
            Api4.EnvelopAction.Open,
            0,
            OnRequestOpenEnvelopComplete);

        DDebug.Log("TopMenu: Abriendo sobre gratis...  ", Color.cyan);

        openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
    }

    private void OnRequestOpenEnvelopComplete(bool status, string message)
    {
        DDebug.Log("FreeEnvelope: Opened FreeEnvelope: " + message, Color.cyan);

        if (status)
        {
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_ENVELOPE_OPEN_FREE);

            Init();

            openEnvelopCtrl.Init();
            home_ctrl.powerupCtrl.UpdateViews();
            home_ctrl.garageCtrl.UpdateViews();
        }
        else
        {
            if (UI_persist.onAlertMessage != null)
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", OnOpenFreeEnvelope);
        }


    }

    void OnDestroy()
    {
        m_UIFreeEnvelope.onOpenFreeEnvelope -= OnShowVideoFreeEnvelope;
    }

    // SHOW_VIDEO UNITY_ADS 
    public void ShowRewardedVideo()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Cleared while the ad plays and set back to true in HandleShowResult, whatever the
            // result.
            appFocusManager.validOutOfFocus = false;

            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            DDebug.Log("TopMenu: Rewarded video no Avalable UnityAds");
            // With no ad ready, the envelope opens without one, so ad availability never blocks
            // the reward.
            OnOpenFreeEnvelope();
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a finished video opens the envelope; skipped or failed results just log and leave
        // it closed.
        if (result == ShowResult.Finished)
        {

            DDebug.Log("Video completed - Offer a reward to the player  Unity Ads", LorbeNix.DHTMLColor.Orange_Tomato);
            OnOpenFreeEnvelope();
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.VIDEO_UNITYADS);
        }
        else if (result == ShowResult.Skipped)
        {
            DDebug.Log("Video was skipped - Do NOT reward the player Unity Ads", LorbeNix.DHTMLColor.Orange_Tomato);
            Debug.LogWarning("Video was skipped - Do NOT reward the player Unity Ads");
        }
        else if (result == ShowResult.Failed)
        {
            DDebug.Log("Video failed to show Unity Ads", LorbeNix.DHTMLColor.Orange_Tomato);
            Debug.LogError("Video failed to show Unity Ads");
        }

        appFocusManager.validOutOfFocus = true;
    }
}
