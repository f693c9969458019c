/*
 * Drives the versus screen, from the opponent search to the start of a race, in two separate
 * MonoBehaviours. In Rival_Search_Ctrl, GoToVs asks the API for opponents, and the callback fills
 * the rival card from CurrSession_persist.opponents at CurrSession_persist.oponentSelected.
 * Accepting the card waits two seconds, loads a random track and sets a flag; Update then polls
 * Gameplay_persist.isLevelLoadedAndReady to hide the home UI and start the level. Animator bools
 * are set true to trigger a transition, and animation-event methods set them back to false.
 * RivalSearch_ctrl skips the card: on success it saves the player's category state into
 * UI_persist.oldInfoCategory and fires Gameplay_persist.onGoToGameplay.
 */
using RSP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Rival_Search_Ctrl : MonoBehaviour
{
    /// <summary>
    /// Sprite table indexed directly by an opponent's status.categoryCode in OnUpdateOponent, with
    /// no offset.
    /// </summary>
    public CategoryManager_scrObj categoriesSprites;
    public UIPlayerCard_view rivalUI;
    public AudioManager audioManager;
    public Messages_Ctrl messages_Ctrl;
    public LevelManager_scrObj levelManager;
    public BetSelection_Ctrl betSelection_Ctrl;
    public Animator animatorVs_Ctrl;

    // Camera
    public Camera cam_ui;
    public Canvas canvasHome;

    /// <summary>
    /// Set by SceneLoadComplete and cleared by InactivateHomeUI; while it is true, Update checks
    /// level readiness every frame.
    /// </summary>
    bool waitingForGameplay = false;

    private void Start()
    {
        // Resets the selection so the first opponent of the next fetched list is shown first.
        CurrSession_persist.oponentSelected = 0;
    }
    private void Update()
    {
        // Polling ends because InactivateHomeUI clears the flag, so the home UI is switched off
        // once per track load.
        if (waitingForGameplay)
        {
            Debug.Log("waiting for gameplay true");
            if (Gameplay_persist.isLevelLoadedAndReady)
            {
                Debug.Log("is level loaded and ready");
                InactivateHomeUI();
            }
        }
    }

    #region Vs Events
    /// <summary>
    /// Switches the music, triggers the search animation and sends the asynchronous opponent
    /// request; the card is only filled when OnUpdatePersistFromApi runs.
    /// </summary>
    public void GoToVs()
    {
        audioManager.stopMenuMusic();
        audioManager.playVsMusic();
        animatorVs_Ctrl.SetBool("boolToSearchRival", true);
        Debug.Log("Petición de Oponentes");
        APIDataBase_Ctrl.GetOpponent_Req(OnUpdatePersistFromApi);
        betSelection_Ctrl.SetBetTexts();
        UI_persist.SetCurrentScreen(ScreenName.Vs);
    }
    public void GoToVsIdle()
    {
        animatorVs_Ctrl.SetBool("boolToIdleVs", true);
        levelManager.UnloadTrack(CurrSession_persist.currentLevel);

    }
    /// <summary>
    /// Steps through the fetched list and fetches a new one past its end. With 3 opponents, clicks
    /// move the index 0→1→2 and redraw the card; the next click makes it 3, which is ≥ Count, so it
    /// wraps to 0, hides the card, plays the search-again animation and requests a fresh list.
    /// </summary>
    public void OnClickSkipOpponent()
    {
        CurrSession_persist.oponentSelected++;
        Debug.Log("Arreglo de Rivales: " + CurrSession_persist.oponentSelected);
        if (CurrSession_persist.oponentSelected >= CurrSession_persist.opponents.Count)
        {
            CurrSession_persist.oponentSelected = 0;
            animatorVs_Ctrl.SetBool("boolToRivalCard", false);
            animatorVs_Ctrl.SetBool("boolToSearchAgain", true);
            APIDataBase_Ctrl.GetOpponent_Req(OnUpdatePersistFromApi);
        }
        else
        {
            OnUpdateOponent(CurrSession_persist.oponentSelected);
        }
    }

    // Actualiza el Persistencia con lo recibido por la Api
    public void OnUpdatePersistFromApi(bool status, string message)
    {
        // On success the list is assumed non-empty, because indexing at oponentSelected (0 after
        // Start or a wrap) would throw on an empty list. The player's current status is stored as
        // userOldPoints so that later screens can compare the points from before the race.
        if (status)
        {
            Api4.ChallengeOpponent_pRes _UserOponent = CurrSession_persist.opponents[CurrSession_persist.oponentSelected];
            OnUpdateOponent(CurrSession_persist.oponentSelected);

            // Guardamos la info de los puntos del jugador.
            UI_persist.userOldPoints = CurrSession_persist.userData.status;

            Debug.Log(APIDataBase_Ctrl.GetDelegateInfo());
            Debug.Log("Mensaje ResponseLogin: " + message);
        }
        else
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Copies the name, coins, category sprite, streaks and driving stats of the opponent at
    /// indexOp into the card view; indexOp must be within the opponents list.
    /// </summary>
    public void OnUpdateOponent(int indexOp)
    {
        rivalUI.playerName = CurrSession_persist.opponents[indexOp].profile.userName;
        rivalUI.playerCoins = CurrSession_persist.opponents[indexOp].status.totalCoins;
        rivalUI.categorySpr = categoriesSprites.categories[CurrSession_persist.opponents[indexOp].status.categoryCode].categorySprites;
        Debug.Log("Categoria: " + CurrSession_persist.opponents[indexOp].status.categoryCode);
        rivalUI.playerWins = CurrSession_persist.opponents[indexOp].statistics.winStreak;
        rivalUI.playerLoses = CurrSession_persist.opponents[indexOp].statistics.loseStreak;
        rivalUI.playerEfficiency = CurrSession_persist.opponents[indexOp].drivePerformance.efficiency;
        rivalUI.playerDriving = CurrSession_persist.opponents[indexOp].drivePerformance.driving;
        rivalUI.playerReaction = CurrSession_persist.opponents[indexOp].drivePerformance.reaction;
        rivalUI.playerAgress = CurrSession_persist.opponents[indexOp].drivePerformance.aggressiveness;
        // Init runs after every field is assigned, so the card redraws from a complete set of
        // values.
        rivalUI.Init();
    }
    // Animaciones
    public void ShowRivalCard()
    {
        animatorVs_Ctrl.SetBool("boolToRivalCard", true);
    }
    /// <summary>
    /// Follows the same loading path as GoToLoading, but without registering analytics events.
    /// </summary>
    public void AcceptRivalCard()
    {
        animatorVs_Ctrl.SetBool("boolToLoadingLevel", true);
        StartCoroutine(OpenGameplayScene());
    }

    /// <summary>
    /// Shaped like an API callback, but status and message are not read; the loading transition
    /// always starts.
    /// </summary>
    public void GoToLoading(bool status, string message)
    {

        Debug.Log(APIDataBase_Ctrl.GetDelegateInfo());
        Debug.Log("Rival - OldPoints: " + UI_persist.userOldPoints.categoryScore);
        animatorVs_Ctrl.SetBool("boolToLoadingLevel", true);
        
        RSPGameAnalytics_EventNames.RegisterGoToGameplayEvents();

        StartCoroutine(OpenGameplayScene());
    }

    // Events
    public void AnimationEventsVsIn()
    {
        // These handlers are called from animation events and set the trigger bool back to false
        // once its state is entered. A bool left true would keep its transition condition met.
        animatorVs_Ctrl.SetBool("boolToSearchRival", false);
    }
    public void AnimationEventsVsSearchAgainIn()
    {
        animatorVs_Ctrl.SetBool("boolToSearchAgain", false);
    }
    public void AnimationEventsRivalCardIn()
    {
        animatorVs_Ctrl.SetBool("boolToRivalCard", false);
    }
    public void AnimationEventsBetIn()
    {
        animatorVs_Ctrl.SetBool("boolToBetSelection", false);
    }
    public void AnimationEventsGameplayIn()
    {
        animatorVs_Ctrl.SetBool("boolToGameplay", false);
    }
    public void AnimEventsToLoadingVsOnFinish()
    {
        animatorVs_Ctrl.SetBool("boolToLoadingLevel", false);
    }

    #endregion

    /// <summary>
    /// Picks the track only after the two-second wait. Random.Range with ints excludes the upper
    /// bound, so currentLevel is 1 to 9. SceneLoadComplete is passed as the completion callback.
    /// </summary>
    IEnumerator OpenGameplayScene()
    {
        yield return new WaitForSeconds(2);
        CurrSession_persist.currentLevel = UnityEngine.Random.Range(1, 10);
        levelManager.LoadTrack(CurrSession_persist.currentLevel, SceneLoadComplete);

    }

    /// <summary>
    /// Track loading being done is not enough to show gameplay; this only starts the Update
    /// polling, which waits for isLevelLoadedAndReady.
    /// </summary>
    public void SceneLoadComplete() {
        waitingForGameplay=true;

        Debug.Log("Loading complete");
        audioManager.stopVsMusic();

    }

    /// <summary>
    /// Clears the flag first so that Update does not call this again. It then hides the UI camera,
    /// the canvas and the camera's AudioListener before starting the level.
    /// </summary>
    public void InactivateHomeUI()
    {
        Debug.Log("inactivateUI");
        waitingForGameplay=false;
        cam_ui.gameObject.SetActive(false);
        canvasHome.enabled = false;
        cam_ui.GetComponent<AudioListener>().enabled = false;

        animatorVs_Ctrl.SetBool("boolToGameplay", true);
        UI_persist.SetCurrentScreen(ScreenName.Gameplay);

        Gameplay_persist.currlevelMaster.StartLevel();
    }

}

/// <summary>
/// Panel-based variant: it does not show the rival card and passes scene switching to whichever
/// handlers are subscribed to Gameplay_persist.onGoToGameplay.
/// </summary>
public class RivalSearch_ctrl : MonoBehaviour
{
    #region Components

    [Header ("Components")]
    [SerializeField]
    UITweenScale_view m_parentRivalSearch;
    public Home_Ctrl home_ctrl;
    public AudioManager audioManager;
    #endregion

    #region UI Views 

    [Header("UI Views")]
    [SerializeField]
    Text m_txtLoading;

    #endregion

    #region Parameters

    [Header("Parameters")]
    Api4.ChallengeOpponent_pRes currOpponent;

    #endregion


    #region Initialize
    private void Awake()
    {
        // Hides the panel so it only appears through GoToVs, and resets the opponent index.
        m_parentRivalSearch.gameObject.SetActive(false);
        CurrSession_persist.oponentSelected = 0;
    }

    #endregion

    #region Vs Events
    public void GoToVs()
    {
        audioManager.stopMenuMusic();
        audioManager.playVsMusic();
        m_txtLoading.text = "Searching rivals ...";
        Debug.Log("RivalSearch: Iniciando busquedad de oponentes...");

        // The panel is activated before the tween, and Reset(false) comes before PlayForward, so
        // the scale animation restarts from its start state on each visit.
        m_parentRivalSearch.gameObject.SetActive(true);
        m_parentRivalSearch.Reset(false);
        m_parentRivalSearch.PlayForward();
        SearchRivals();
        UI_persist.SetCurrentScreen(ScreenName.Vs);
    }

    /// <summary>
    /// Also passed as the retry action of the failure alert, so a retry sends the same request
    /// again.
    /// </summary>
    void SearchRivals()
    {
        APIDataBase_Ctrl.GetOpponent_Req(OnSearchRivalsAPI);
    }
    void PayBet()
    {

    }

    /// <summary>
    /// On success it records the player's old status and goes straight to loading, without showing
    /// an opponent. On failure the alert is shown only if a handler is subscribed to
    /// onAlertMessage; otherwise only the log line remains.
    /// </summary>
    public void OnSearchRivalsAPI(bool status, string message)
    {
        if (status)
        {
            // Guardamos la info de los puntos del jugador.
            UI_persist.userOldPoints = CurrSession_persist.userData.status;

            Debug.Log(APIDataBase_Ctrl.GetDelegateInfo());
            Debug.Log("Mensaje ResponseLogin: " + message);

            GoToLoading(true, string.Empty);
        }
        else
        {
            Debug.Log(message);

            // Mostramos el mensaje de SORRY con RETRY.
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", SearchRivals);
            }
        }
        
    }

    /// <summary>
    /// Saves the player's category state from before the race into a new oldInfoCategory.
    /// </summary>
    public void GoToLoading(bool status, string message)
    {
        if (status)
        {
           
            Debug.Log(APIDataBase_Ctrl.GetDelegateInfo());
            Debug.Log("Rival - OldPoints: " + UI_persist.userOldPoints.categoryScore);
            UI_persist.oldInfoCategory = new CategoryInfoBar_smodel();
            UI_persist.oldInfoCategory.points = CurrSession_persist.userData.status.categoryScore;
            UI_persist.oldInfoCategory.CurrRace = CurrSession_persist.userData.status.categoryRaces;
            UI_persist.oldInfoCategory.userCategory = CurrSession_persist.userData.status.categoryCode;
            // categoryCode is 1-based for gameCategories: code 1 reads gameCategories[0] and code
            // 3 reads gameCategories[2].
            UI_persist.oldInfoCategory.maximumRaces = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].races;
            UI_persist.oldInfoCategory.pointsForAscent = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].pointsCategoryWon;
            UI_persist.oldInfoCategory.pointsForDecline = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].pointsCategoryMaintain;
            // The list is cleared and refilled from pos1 to pos6 in order, so index 0 holds the
            // points for first place and index 5 the points for sixth.
            UI_persist.oldInfoCategory.pointsPerPosition.Clear();
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos1);
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos2);
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos3);
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos4);
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos5);
            UI_persist.oldInfoCategory.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos6);

            #region Update Categor y UI
            // SceneManager_Ctrl subscribes LoadLoadingScene to this event, so invoking it starts
            // the additive loading scene that leads into gameplay.
            Gameplay_persist.onGoToGameplay.Invoke();
            #endregion

            RSPGameAnalytics_EventNames.RegisterGoToGameplayEvents();

        }
        else
        {
            Debug.Log(message);

            // Mostramos el mensaje de SORRY con RETRY.
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", PayBet);
            }
        }
    }

    #endregion
}
