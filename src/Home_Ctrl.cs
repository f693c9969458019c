/*
 * Coordinates the home menu. Start wires the Go button and the first-envelope tutorial, then
 * GoToIdle initializes the garage, powerup, store and envelope controllers before asking each of
 * them to refresh. The UpdateAllViews variants are re-entry points from other screens: they
 * refresh the same four controllers, sometimes jump the horizontal scroller to a page, and start
 * an unused-asset unload. GoToVs disables the Go button until a later refresh turns it back on.
 * The first-envelope flow shows the envelope content, sends the open request, and on success
 * selects the player's first character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RSP;

public class Home_Ctrl : MonoBehaviour
{
    //----------------------------------------------------
    public EventSystem              eventSystem;
    /// <summary>
    /// Page indices of the horizontal scroller that the update methods jump to.
    /// </summary>
    public int                      pageEnvelop;
    public int                      pageGarage;
    public int                      pagePowerUps;
    public int                      pageStore;

    public RivalSearch_ctrl         rivalSearch_Ctrl;
    public GarageHome_ctrl          garageCtrl;             //-> Controller Garage View
    public PowerUpHome_ctrl         powerupCtrl;            //-> Controller Powerup View
    public StoreHome_ctrl           storeCtrl;              //-> Controller Store  View
    public EnvelopesHome_ctrl       envelopCtrl;            //-> Controller Envelop View
    public ScrollSnapRect           scrollHorizontalCtrl;
    public AudioManager             audioManager;
    public AnalyticsManager         analyticsManager;

    public Canvas                   homeCanvas;
    public Camera                   camUI;
    public GraphicRaycaster         raycasterHomeUI;

    public LevelManager_scrObj      level_manager;          //-> Mngr Level

    //........Components....................
    [Header("Components")]
    [SerializeField] private UIButton_view                    m_btnGo;        //-> Boton para ir a versus
    

    //....... Envelope Tutorial ..............
    [Header("EnvelopeTutorial")]
    [SerializeField][ReadOnly] private EnvelopInfo_smodel   m_lastEnvelopeInfo;
    [SerializeField] private EnvelopContent_ctrl            openEnvelopCtrl;
    [SerializeField] private UIFirstEnvelopeTutorial_view   firstEnvelopeUI;
    

    private bool isTutorial;
    /// <summary>
    /// Handle to the running unload coroutine, so a new request can stop the old one.
    /// </summary>
    private IEnumerator c_UnloadAssetsUnused;



    // Use this for initialization
    void Start()
    {
        //..........HomeUI................
        scrollHorizontalCtrl.ShowPanelsHome();
        // Panels are shown first, then HidePanelsHome is given the current page.
        scrollHorizontalCtrl.HidePanelsHome(scrollHorizontalCtrl.CurrentPage);
        //........................
        firstEnvelopeUI.onOpenFirstEnvelope -= OnOpenFirstEnvelope;
        firstEnvelopeUI.onOpenFirstEnvelope += OnOpenFirstEnvelope;

        m_btnGo.onClick.RemoveListener(GoToVs);
        m_btnGo.onClick.AddListener(GoToVs);

        GoToIdle();
        
    }



    /// <summary>
    /// Pings a fixed address and polls once per frame; it ends on the first completed reply or
    /// after 10 seconds measured from when the coroutine started.
    /// </summary>
    private IEnumerator CheckConnection()
    {
        float maxTime = 10f;
        float startTime = Time.timeSinceLevelLoad;
        Ping l_ping = new Ping("203.0.113.10");

        while (true)
        {
            Debug.Log("Checking network...");
            if (l_ping.isDone)
            {
                Debug.Log("Network available.");
                Debug.Log("Time Ping: " + l_ping.time);
                yield break;
            }
            // Uses time since level load, so the 10-second limit counts from startTime, not from
            // the first frame.
            if ((Time.timeSinceLevelLoad - startTime) > maxTime)
            {
                Debug.Log("No network.");
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public void GoToIdle()
    {
        DDebug.Log("HomeCtrl: He abierto sobre? " + CurrSession_persist.appData.isEnvelopeTutorialOpened, Color.red);
        // The tutorial envelope is shown only until the server-side statistic reports it as
        // opened.
        if (CurrSession_persist.userData.statistics.tutorialEnvelopeOpened == false)
        {
            DDebug.Log("GarageCtrl: Mostrando PrimerSobre");
            firstEnvelopeUI.ShowFirstEnvelope();
        }
        DDebug.Log("HomeCtrl: He abierto sobre? " + CurrSession_persist.appData.isEnvelopeTutorialOpened, Color.red);

        //........Components............
        garageCtrl.Init();
        // Every controller's Init runs before any UpdateViews call; garageCtrl.UpdateViews then
        // rebuilds the cards that garageCtrl.Init just created.
        powerupCtrl.Init();
        storeCtrl.Init();
        envelopCtrl.Init();

        //........Apps................
        audioManager.playMenuMusic();
        audioManager.stopVsMusic();

        //........UIManager screen tag....
        UI_persist.SetCurrentScreen(ScreenName.Menus);

        //..........UpdateViews....................
        garageCtrl.UpdateViews();
        envelopCtrl.UpdateViews();
        powerupCtrl.UpdateViews();
        storeCtrl.UpdateViews();
        // Re-enables the Go button, which GoToVs disables.
        m_btnGo.interactable = true;
        
        //Camera Animation
        StartCoroutine(AnimationEventInHome());

        DDebug.Log("ID_Device: " + SystemInfo.deviceUniqueIdentifier);
        Debug.Log("StoreID: " + CurrSession_persist.deviceId);
    }

    //------------------------------------------------------------------------
    //........Metodos....................
    public void UpdateAllViews()
    {
        DDebug.Log("HomeCtrl: UpdateAllViews", Color.red);
        garageCtrl.UpdateViews();
        envelopCtrl.UpdateViews();
        powerupCtrl.UpdateViews();
        storeCtrl.UpdateViews();
        // Frees assets no longer referenced, after the views have swapped their content.
        UnloadAssets();
        m_btnGo.interactable = true;
    }

    public void UpdateAllViewsFromSummary()
    {
        // Jumps to the garage page before refreshing, for returns from the race summary.
        scrollHorizontalCtrl.UpdatePanelSelect(pageGarage);
        scrollHorizontalCtrl.ShowPanelsHome();
        garageCtrl.UpdateViews();
        envelopCtrl.UpdateViews();
        UnloadAssets();
        powerupCtrl.UpdateViews();
        storeCtrl.UpdateViews();
        m_btnGo.interactable = true;
        
    }

    public void UpdateAllViewsFromStore()
    {
        garageCtrl.UpdateViews();
        envelopCtrl.UpdateViews();
        UnloadAssets();
        powerupCtrl.UpdateViews();
        storeCtrl.UpdateViews();
    }

    /// <summary>
    /// Jumps to the powerups page so the bought items are in view.
    /// </summary>
    public void UpdateViewFromStoreAfterBuyPromo()
    {
        scrollHorizontalCtrl.UpdatePanelSelect(pagePowerUps);
        scrollHorizontalCtrl.ShowPanelsHome();
        garageCtrl.UpdateViews();
        envelopCtrl.UpdateViews();
        UnloadAssets();
        powerupCtrl.UpdateViews();
        storeCtrl.UpdateViews();
    }
    //..........UnloadAssets()....................
    public void UnloadAssets()
    {
        // Restarts the unload rather than running two at once.
        if (c_UnloadAssetsUnused != null) { StopCoroutine(c_UnloadAssetsUnused); }
        c_UnloadAssetsUnused = UnloadAssetsUnused();
        StartCoroutine(c_UnloadAssetsUnused);
    }

    private IEnumerator UnloadAssetsUnused()
    {
        // Resources.UnloadUnusedAssets is asynchronous; the loop only waits for it to finish.
        AsyncOperation l_unloader = Resources.UnloadUnusedAssets();        //descargamos los anteriores
        while (!l_unloader.isDone)
        {
            yield return null;
        }
    }


    //........UI Home................
    public void HideHomeUI()
    {
        // Disables both the canvas and the UI camera, and ShowHomeUI turns both back on.
        homeCanvas.enabled = false;
        camUI.gameObject.SetActive(false);
    }

    public void ShowHomeUI()
    {
        homeCanvas.enabled = true;
        camUI.gameObject.SetActive(true);
    }
    //................

    private IEnumerator AnimationEventInHome()
    {
        // Only waits one second.
        yield return new WaitForSeconds(1f);
    }

    #region CALLBACKS

    /// <summary>
    /// Change from menus to race screen
    /// </summary>
    public void GoToVs()
    {
        // Disabled first so repeated taps cannot start a second rival search.
        m_btnGo.interactable = false;
        rivalSearch_Ctrl.GoToVs();
        RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_GO);
    }

    private void OnOpenFirstEnvelope()
    {
        // The tutorial envelope's openId keys both the local lookup and the server request.
        Api4.UserEnvelop_smodel l_userEnvelope = CurrSession_persist.userData.userEnvelopes.tutorialEnvelope;
        int l_tutorialEnvelopOpenId = l_userEnvelope.openId;

        DDebug.Log("HomeCtrl: Obteniendo informacion del sobre", Color.red);

        EnvelopInfo_smodel l_tutorialEnvelopeInfo;
        // When the lookup fails, l_tutorialEnvelopeInfo still receives its out value, and it is
        // stored below either way.
        if (CurrSession_persist.GetTutorialEnvelopInfo(l_tutorialEnvelopOpenId, out l_tutorialEnvelopeInfo))
        {
            DDebug.Log("HomeCtrl: Guardado contenido del sobre en CurrTutorial", Color.red);
        }

        m_lastEnvelopeInfo = l_tutorialEnvelopeInfo;
        openEnvelopCtrl.ShowEnvelopContent();

        // The content is shown before the server replies; OnGetTutorialEnvelopeInfo reacts to the
        // result.
        APIDataBase_Ctrl.EnvelopOpen_Req(CurrSession_persist.userData.userEnvelopes.tutorialEnvelope.openId, Api4.EnvelopAction.Open, 0, OnGetTutorialEnvelopeInfo);
        openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
    }

    public void OnGetTutorialEnvelopeInfo(bool status, string message)
    {
        if (status == true)
        {
            DDebug.Log("HomeCtrl: Respuesta api abrir envelope tutorial completa", Color.red);
            openEnvelopCtrl.Init();
            powerupCtrl.UpdateViews();
            garageCtrl.UpdateViews();

            firstEnvelopeUI.HideFirstEnvelope();
            // Selects the first entry in userCharacters, so that list must be non-empty after a
            // successful open.
            CurrSession_persist.SelectCar(CurrSession_persist.userData.userCharacters[0].code);
            garageCtrl.UpdateSelectedCar();

            // Invoke looks the method up by name, so renaming UpdatePowerupList breaks this
            // delayed refresh half a second later.
            Invoke("UpdatePowerupList", 0.5f);
        }
        else
        {
            DDebug.Log("FailedServer: " + message);
            // Retries call OnOpenFirstEnvelope again, which repeats the local display and resends
            // the request.
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", OnOpenFirstEnvelope);
            }
        }
    }

    private void UpdatePowerupList()
    {
        powerupCtrl.UpdateViews();
    }

    public void EndWithoutSummary()
    {
        // Even with a delay of 0, WaitForSeconds yields, so UpdateAllViewsFromSummary below runs
        // before the camera and canvas come back.
        StartCoroutine(CameraOn(0f)); // <- Secuencia de salida de Summary



        UpdateAllViewsFromSummary();


        //Cambiar el Tag
        UI_persist.SetCurrentScreen(ScreenName.Menus);
    }

    private IEnumerator CameraOn(float delay)
    {
        yield return new WaitForSeconds(delay);

        camUI.gameObject.SetActive(true);
        homeCanvas.enabled = true;
        raycasterHomeUI.enabled = true;

        // The coroutine runs after UpdateAllViewsFromSummary selected pageGarage, so the scroller
        // ends on page 0.
        scrollHorizontalCtrl.UpdatePanelSelect(0);
        scrollHorizontalCtrl.ShowPanelsHome();

        

        camUI.GetComponent<AudioListener>().enabled = true;

        // Unloads the track of the race that just ended, after the home UI is visible again.
        level_manager.UnloadTrack(CurrSession_persist.currentLevel);
    }

    #endregion
}
