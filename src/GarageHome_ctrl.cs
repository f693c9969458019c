/*
 * Runs the garage page of the home menu. Init reads the player's category status and coins from
 * CurrSession_persist, fills the category bar, and builds one face card for each known, non-banned
 * character. UpdateViews later rebuilds those cards and refreshes coins, powerups and video
 * events. Card taps come back as events into OnCardCarActive and OnCardCarDetailActive, which keep
 * the opened card in the shared UI_persist selection fields and show or hide the background
 * buttons that close it. When UI_persist.rewardPending is set, an event chain plays the race
 * rewards: rewardUI reports points, the category bar animates, then the envelope reward is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Api4;
using RSP;
using UnityEngine.Advertisements;

public class GarageHome_ctrl : MonoBehaviour
{
    //-----------------------------------------------------------------------------------------------
    #region VARIABLES
    
    //....... Build ..........................................
    [Header("Build")]
    public string buildVersion;

    //....... Components Controllers ............................
    [Header("Controllers")]
    [SerializeField] private CharacterManager_scrObj       m_characterManager;
    public CarSelectionAnim_ctrl                           carAnim_ctrl;
    public EnvelopContent_ctrl                             openEnvelopCtrl;
    public Chartboost_Ctrl                                 chartboost_ctrl;
    public Home_Ctrl                                       home_ctrl;

    //....... UI Buttons .........................................
    [Header("UIButtons")]
    public UIBgButton_view                                 btnBgSecundary;                         //Ui Button
    public UIBgButton_view                                 btnBgPrimary;                           //Ui Button
    public UIButton_view                                   btnProfile;                             //Ui Button
    public UIButton_view                                    btnConfig;                              //Ui Button
    public UIButton_view                                   btnCategoriesInfo;                      //Ui Button
    public UIButton_view                                   btnMechanimInfo;

    //....... Components ........................................
    [Header("Components")]
    public RectTransform                                   scrollableRect;
    public AnimationCurve                                  restoreScrollTweenCurve;

    //....... UIVIEWS ...........................................
    [Header("UI Views")]
    public UISelectedCar_view                              selectedCarUI;              //Ui Controller
    public UICardCarDetails_view                           cardDetailsUI;              //Ui Controller
    public UICategoryBarStatus_view                        categoryBarUI;              //Ui Controller
    public UICoinsBag_View                                 coinsUI;                    //Ui Controller
    public UIUserCard_view                                 userUI;                     //Ui Controller
    public UIConfigPanel_view                               configUI;                   //Ui Controller
    public UIPopupStore_view                               popStoreUI;                 //Ui Controller
    public UICategoriesInfoList_view                       categoriesInfoListUI;       //Ui Controller
    public UICategoryMechanimInfo_view                     mechanismInfoUI;            //Ui Controller
    public UIPackRewards_view                              rewardUI;                 //Ui Controller
    public PowerupGarageSelecteds_ctrl                     currentPowerupsUI;          //Actual powerups to be used in the race

    //------ INFO CATEGORY ------------------------------------
    [Header("Category Info")]
    public GameObject                                      categoryInfoPrefab;             //prefab que contiene la info de cada categoria
    public Transform                                       parentCategoriesList;           //El contenedor donde estaran nuestros prefabs de infos

    //------ CARD CAR -----------------------------------------
    [Header("Car Card")]
    public GameObject                                      cardCarPrefab;                  //prefab donde se guardara la info de las cartas del auto
    public Transform                                       parentCards;                    //view scroll

    /// <summary>
    /// Resting anchored position of the scrollable content, captured in Awake; GoGarageUp tweens
    /// back to it.
    /// </summary>
    private Vector2                                        m_iniScrollableRect;          //Rebote scroll card cars
    private UICardCar_view[]                               carCardsUI;                   //Controladores de cada prefab card car
    /// <summary>
    /// Face cards in creation order, rebuilt on every CreateCharacters call; its positions skip
    /// characters that were not created.
    /// </summary>
    private List<UICardFaceCar_view>                       charFaceCardUI;
    /// <summary>
    /// Subset of charFaceCardUI that is unlocked, recomputed by UpdateCharactersOrder to place
    /// those cards first in the layout.
    /// </summary>
    private List<UICardFaceCar_view>                       charFaceUnlocked = new List<UICardFaceCar_view>(0);

    //........ Character Selection .............................
    public RectTransform                                   charSelectionParent;
    public Vector2                                         startPossCharSelect;

    /// <summary>
    /// Last car id passed to carAnim_ctrl, so the car animation is only replayed when the selection
    /// actually changes; starts at 0.
    /// </summary>
    private int                                            m_oldCarID;                             //Guarda auto en questión
    /// <summary>
    /// Handle to the running scroll tween, kept so a new tween can stop the previous one.
    /// </summary>
    private IEnumerator                                    c_tweenPosition;                        //regresa la vista del scroll a la posición origial
    #endregion
    //-----------------------------------------------------------------------------------------------

    private void Awake()
    {
        // FindObjectOfType returns null when the scene has no such component; UpdateViews checks
        // for null before subscribing to its events.
        chartboost_ctrl = (Chartboost_Ctrl)GameObject.FindObjectOfType(typeof(Chartboost_Ctrl));

        CurrSession_persist.isRankingUpdate = false;

        if (scrollableRect != null)
        {
            // Captured before any user scrolling, so this is the position the garage snaps back
            // to.
            m_iniScrollableRect = scrollableRect.anchoredPosition;          //contiene la posición original de mi scroll
        }

        //Add listeners
        btnProfile.onClick.AddListener(OnShowUserCard);       
        btnConfig.onClick.AddListener(OnShowConfig);
        btnCategoriesInfo.onClick.AddListener(OnShowCategoriesInfoList);

        // Stores where the character selection strip starts before anything moves it.
        startPossCharSelect = charSelectionParent.anchoredPosition;
    }

    public void Init()
    {
        //Inicializa informacion de la barra dentro de los views

        //------ INFO BAR --------------------------------------------------------------------------

        //recibo la información
        categoryBarUI.currentPoints = CurrSession_persist.userData.status.categoryScore;
        categoryBarUI.currentRace = CurrSession_persist.userData.status.categoryRaces;       
        // categoryCode is 1-based, so code 3 reads gameCategories[2]; every lookup in this block
        // depends on that offset.
        categoryBarUI.maximumRaces = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].races;
        categoryBarUI.userCurrentCategory = CurrSession_persist.userData.status.categoryCode;
        categoryBarUI.pointsForAscent = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].pointsCategoryWon;
        categoryBarUI.pointsForDecline = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].pointsCategoryMaintain;

        //recibo los puntos por posición a la categoria actual
        categoryBarUI.pointsPerPosition.Clear();
        // The list is cleared first because Init can run more than once. The six entries are the
        // points for finishing 1st to 6th, in that order.
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos1);
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos2);
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos3);
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos4);
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos5);
        categoryBarUI.pointsPerPosition.Add(CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].points.pos6);

        //inicia carga de los datos de la categoria recibidos
        if (UI_persist.rewardPending)
        {
            // Each handler is removed before it is added, so repeated Init calls leave a single
            // subscription. The reward chain runs: rewardUI raises onShowPointsWon,
            // ShowRewardPointsWon animates the bar, the bar raises onFinishUpdateCategoryBar, and
            // ShowRewardEnvelopeWon opens the envelope reward.
            rewardUI.onShowPointsWon -= ShowRewardPointsWon;
            rewardUI.onShowPointsWon += ShowRewardPointsWon;
            categoryBarUI.onFinishUpdateCategoryBar -= ShowRewardEnvelopeWon;
            categoryBarUI.onFinishUpdateCategoryBar += ShowRewardEnvelopeWon;
            categoryBarUI.InitGameplay();
        }
        else
        {


            // The session counter is only advanced on a normal home entry, not on a return with
            // race rewards, and it is saved straight away.
            CurrSession_persist.appData.isCurrentSessions++;
            CurrSession_persist.SaveAppData();
            categoryBarUI.InitHome();
        }


        //--------------------------------------------------------------------------
        
        //------ COINS INFO -------------------------------------------------------
        if (UI_persist.rewardPending)
        {
            // Shows the balance without this race's collected coins; for example, a total of 500
            // with 40 collected shows 460.
            coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins - UI_persist.rewardsEndRace.coinsCollected);
        }
        else
        {
            coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins);
        }

        // UnityEvent listeners also use remove-then-add so each is registered once.
        coinsUI.onMoreCoins.RemoveListener(OnShowPopupStore);
        coinsUI.onMoreCoins.AddListener(OnShowPopupStore);
        //-------------------------------------------------------------------------

        //------ LISTENERS BUTTONS ------------------------------------------------
        btnBgPrimary.onCardActive -= OnCardCarActive;                                   //listener fondo
        // Both background buttons forward to the same handlers as the cards, so a tap on the
        // background closes whatever card is open.
        btnBgPrimary.onCardActive += OnCardCarActive;

        btnBgSecundary.onCardActive -= OnCardCarDetailActive;                         //listener fondo2
        btnBgSecundary.onCardActive += OnCardCarDetailActive;
        //-------------------------------------------------------------------------

        //------ INFO CARDS CARS  -------------------------------------------------
        CreateCharacters();
        //--------------------------------------------------------------------------

        //------ CREATE INFO POWERUP SELECT  ----------------------------------
        currentPowerupsUI.Init();
        //-------------------------------------------------------------------------

        if (UI_persist.rewardPending)
        {
            // This must stay last because it clears rewardPending, which the earlier checks in
            // this method read.
            ShowRewardsFromGarage();
        }
    }


    /// <summary>
    /// Creates one face card for each entry in gameData.gameCharacters that the character manager
    /// knows and that is not banned. It then orders the cards and applies the current selection.
    /// </summary>
    private void CreateCharacters()
    {
        // Separate from i because skipped characters leave no card; it always equals
        // charFaceCardUI.Count before each Add.
        int index = 0;
        
        charFaceCardUI = new List<UICardFaceCar_view>(0);

        for (int i = 0; i < CurrSession_persist.gameData.gameCharacters.Count; i++)
        {
            GameCharacter_smodel l_gameCharacter = CurrSession_persist.gameData.gameCharacters[i];
            // The object name joins the prefab name, the tag name and the code, for example prefab
            // "Card", tag "A" and code 4 give "Card_A4".
            string l_name = cardCarPrefab.name + "_" + l_gameCharacter.tagName + l_gameCharacter.code;
            CarInfo_smodel l_carInfo;
            Character_smodel l_character;

            // isAvalaible is true only when the session has car info for this code; l_carInfo is
            // passed to the card either way.
            bool isAvalaible = CurrSession_persist.GetCarInfo(l_gameCharacter.code, out l_carInfo);

            if (m_characterManager.GetCharacter(l_gameCharacter.code, out l_character))
            {
                if (l_character.isBanned) { continue; }
                charFaceCardUI.Add(CreateCarFaceCard(l_name, l_carInfo));
                // Uses index rather than i: if the character at i=1 is banned, the character at
                // i=2 is stored at index 1.
                charFaceCardUI[index].isUnlocked = isAvalaible;
                charFaceCardUI[index].Init();
                index++;
            }
            //.....................................
      
        }

        // Sort
        UpdateCharactersOrder();

        //....... Character SELECTED ...............................
        UpdateSelectedCar();
        //.......................................
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays stable during this loop,
    /// and the old cards still exist alongside the new ones until the frame ends.
    /// </summary>
    private void UpdateCharacterList()
    {
        for (int i = 0; i < parentCards.childCount; i++)
        {
            Transform l_currentChild = parentCards.GetChild(i);
            Destroy(l_currentChild.gameObject);

        }

        CreateCharacters();
    }

    /// <summary>
    /// Moves unlocked cards to sibling indices 0..n-1 in list order, so they lay out ahead of
    /// locked cards, which keep their relative order behind them.
    /// </summary>
    private void UpdateCharactersOrder()
    {
        charFaceUnlocked.Clear();
        charFaceUnlocked = charFaceCardUI.FindAll(f => f.isUnlocked == true);
        for (int i = 0; i < charFaceUnlocked.Count; i++)
        {
            charFaceUnlocked[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// InverseLerp clamps to 0..1 and the int cast truncates. An x of -2158 gives 0.5, which
    /// becomes 0, so 1 is returned only at x &lt;= -4316.
    /// </summary>
    public int CalculeOffset()
    {
        return (int)Mathf.InverseLerp(0, -4316, charSelectionParent.anchoredPosition.x);
    }

    private UICardFaceCar_view CreateCarFaceCard(string objName, CarInfo_smodel carInfo)
    {
        GameObject l_cardCarGO = Instantiate(cardCarPrefab);
        l_cardCarGO.transform.SetParent(parentCards, false);
        // The int Random.Range(-1,1) returns -1 or 0, and Mathf.Sign(0) is 1, so the sign is ±1.
        // Random.Range(1,3) returns 1 or 2, which gives a tilt of ±1 or ±2 degrees.
        l_cardCarGO.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0,0, Mathf.Sign(Random.Range(-1, 1)) * Random.Range(1, 3));
        l_cardCarGO.name = objName;

        UICardFaceCar_view l_cardCarUI = l_cardCarGO.GetComponent<UICardFaceCar_view>();
        l_cardCarUI.carInfo = carInfo;

        // Each card is a new instance, so the removals only guard against a prefab that already
        // carries these handlers.
        l_cardCarUI.onCardActive -= OnCardCarActive;                                   //listener fondo
        l_cardCarUI.onCardActive += OnCardCarActive;

        l_cardCarUI.onCardDetailActive -= OnCardCarDetailActive;                        //listener fondo2
        l_cardCarUI.onCardDetailActive += OnCardCarDetailActive;

        l_cardCarUI.onSelectCar.RemoveListener(OnSelectCardCar);                        //listener seleccionar carro
        l_cardCarUI.onSelectCar.AddListener(OnSelectCardCar);

        l_cardCarUI.onShowCardDetails.RemoveListener(OnShowCardDetails);                //listener abrir detalles carro
        l_cardCarUI.onShowCardDetails.AddListener(OnShowCardDetails);

        return l_cardCarUI;
    }

    /// <summary>
    /// Moves target from fromPos to toPos over duration seconds, shaped by restoreScrollTweenCurve,
    /// advancing once per frame.
    /// </summary>
    private IEnumerator TweenPosition(RectTransform target, Vector2 fromPos, Vector2 toPos, float duration)
    {
        float l_initTime = 0f;
        float l_percent = 0f;

        // The extra deltaTime allows one more frame past the duration. With a duration of 0.3 and
        // about 0.016 s frames, the percent can reach about 1.05, and the curve's wrap mode
        // decides that frame's value.
        while (l_initTime <= duration + Time.deltaTime)
        {
            l_percent = l_initTime / duration;

            target.anchoredPosition = Vector2.Lerp(fromPos, toPos, restoreScrollTweenCurve.Evaluate(l_percent));

            l_initTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target whatever the curve returned on the last frame.
        target.anchoredPosition = toPos;
    }


    private void GoGarageUp()
    {
        // Without stopping the previous tween, two coroutines would write anchoredPosition on the
        // same frames.
        if (c_tweenPosition != null) { StopCoroutine(c_tweenPosition); }

        c_tweenPosition = TweenPosition(scrollableRect, scrollableRect.anchoredPosition, m_iniScrollableRect, 0.3f);
        StartCoroutine(c_tweenPosition);
    }

    /// <summary>
    /// Refreshes the garage after the player returns from another screen: coins, a full card
    /// rebuild (which reapplies the selection), the selected powerups and the video events.
    /// </summary>
    public void UpdateViews()
    {
        // While coinsUpdated is false, the race's collected coins are still held back from the
        // display, as in Init.
        if (UI_persist.coinsUpdated == false)
        {
            coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins - UI_persist.rewardsEndRace.coinsCollected);
        }
        else
        {
            coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins);
        }

        UpdateCharacterList();

        CurrSession_persist.UpdateSelectedPowerUps();
        currentPowerupsUI.UpdatePowerupsSelecteds();


        // Video events are only wired when Awake found the controller.
        if (chartboost_ctrl != null)
        {
            EnableEvents();
            chartboost_ctrl.TryCacheVideoSummary();
        }





    }

    /// <summary>
    /// A four-way state machine over the shared UI_persist.primarySelected. With nothing open, it
    /// opens the tapped card. Tapping the same card closes it. Tapping the background closes the
    /// open card. Tapping another card hides the open card's buttons and switches to the new one,
    /// and the background stays shown.
    /// </summary>
    private void OnCardCarActive(GameObject cardActive)
    {
        if (UI_persist.primarySelected == null)                                     //si no está seleccionado /ACTIVO
        {
            UI_persist.primarySelected = cardActive.GetComponent<UISelectableObj_model>();      //seleccionamos card 
            btnBgPrimary.ShowBgButton();                                        //llamamos a nuestro controlador de la card
        }
        else if (UI_persist.primarySelected == cardActive.GetComponent<UISelectableObj_model>())
        {
            UI_persist.primarySelected = null;
            btnBgPrimary.HideBgButton();
        }
        else if (cardActive.GetComponent<UISelectableObj_model>().uiObjectTag == UISelectableObj_model.UIObjectTag.Background)
        {
            // In the background case, primarySelected is still the old card here, so its buttons
            // are hidden before the reference is cleared.
            UI_persist.primarySelected.GetComponent<UICardCar_view>().HideButtonsCards();
            btnBgPrimary.HideBgButton();
            UI_persist.primarySelected = null;
        }
        else
        {
            UI_persist.primarySelected.GetComponent<UICardCar_view>().HideButtonsCards();
            UI_persist.primarySelected = cardActive.GetComponent<UISelectableObj_model>();
        }

        Debug.Log(cardActive.name);
    }

    /// <summary>
    /// A two-state toggle: the first call opens the detail layer, and any later call closes it and
    /// the details panel, whichever object was tapped.
    /// </summary>
    private void OnCardCarDetailActive(GameObject cardActive)
    {

        if (UI_persist.secundarySelected == null)
        {

            UI_persist.secundarySelected = cardActive.GetComponent<UISelectableObj_model>();
            btnBgSecundary.ShowBgButton();

        }
        else
        {
            btnBgSecundary.HideBgButton();
            cardDetailsUI.OnCloseDetails();
            UI_persist.secundarySelected = null;
        }

    }

    /// <summary>
    /// Marks exactly the cards whose car code equals currentCharSelected as selected and the rest
    /// as deselected, then updates the 3D car and the selected-car panel.
    /// </summary>
    public void UpdateSelectedCar()
    {
        for (int i = 0; i < charFaceCardUI.Count; i++)
        {
            if (charFaceCardUI[i].carInfo.gameCarInfo.code != (int)CurrSession_persist.currentCharSelected)
            {
                charFaceCardUI[i].DeselectCar();
            }

            else
            {
                charFaceCardUI[i].SelectCar();
                
            }
        }
        // Only replays the car animation on a real change; the selected-car panel below is
        // refreshed every time.
        if (m_oldCarID != (int)CurrSession_persist.currentCharSelected)
            carAnim_ctrl.SetSelected((int)CurrSession_persist.currentCharSelected);
        selectedCarUI.SetSelected((int)CurrSession_persist.currentCharSelected);
        m_oldCarID = (int)CurrSession_persist.currentCharSelected;

        // A card selection also returns the scroll view to its resting position.
        if (scrollableRect != null)
        {
            GoGarageUp();
        }
        
    }

    /// <summary>
    /// Only the first card with a matching carID is changed; an id with no card changes nothing,
    /// but the order is still recomputed.
    /// </summary>
    public void UnlockCardCar(int carID)
    {
        for (int i = 0; i < charFaceCardUI.Count; i++)
        {
            if (charFaceCardUI[i].carID == carID)
            {
                charFaceCardUI[i].isUnlocked = true;
                break;
            }
        }
        UpdateCharactersOrder();
    }

    #region CALLBACKS

    private void OnSelectCardCar(int selectedCarID)
    {
        
        CurrSession_persist.SelectCar(selectedCarID);
        UpdateSelectedCar();
    }

    /// <summary>
    /// Fills the details panel from session data. If the lookup fails, the panel keeps its previous
    /// car info and id but still opens.
    /// </summary>
    private void OnShowCardDetails(int requestedCarID)
    {
        CarInfo_smodel l_carInfo;

        if (CurrSession_persist.GetCarInfo(requestedCarID, out l_carInfo))
        {
            cardDetailsUI.SetCarInfo(l_carInfo);
            cardDetailsUI.carID = requestedCarID;
        }
        cardDetailsUI.Init();
    }

    private void OnShowPopupStore()
    {
        popStoreUI.Init();      
        
    }

    private void OnShowConfig()
    {
        configUI.SetTextBuild(buildVersion);
        configUI.Init();

    }

    public void ShowRewardsFromGarage()
    {
        // The flag is cleared before the reward panel opens, so later checks in Init or elsewhere
        // take the normal path.
        UI_persist.rewardPending = false;
        rewardUI.coinsCollected = UI_persist.rewardsEndRace.coinsCollected;
        rewardUI.pointsEarned = UI_persist.rewardsEndRace.pointsEarned;
        rewardUI.envelopeIndex = UI_persist.rewardsEndRace.envelopeIndex;
        rewardUI.envelopSlotFull = UI_persist.rewardsEndRace.envelopSlotFull;
        rewardUI.isEnvelopeWon = UI_persist.rewardsEndRace.isEnvelopeWon;
        rewardUI.isGarage = true;
        rewardUI.Init(true);
    }


    
    public void HideRewardsFromGarage()
    {
        rewardUI.HidePackRewards();
    }

    /// <summary>
    /// Handler for rewardUI.onShowPointsWon; it starts the bar animation, which later raises
    /// onFinishUpdateCategoryBar.
    /// </summary>
    public void ShowRewardPointsWon()
    {
        categoryBarUI.UpdateBarProgressCategory();
        
    }

    /// <summary>
    /// Final step of the reward chain, run when the category bar finishes animating.
    /// </summary>
    public void ShowRewardEnvelopeWon()
    {
        rewardUI.ShowEnvelopeRewards();
        
    }

    private void OnshowMechanimCategoryInfo()
    {
        mechanismInfoUI.Init();
    }


    /// <summary>
    /// Reads gameCategories[0..8], so gameData must hold at least nine categories. Each call
    /// instantiates nine more items under parentCategoriesList.
    /// </summary>
    private void OnShowCategoriesInfoList()
    {
        //Create infocategory
        for (int i = 0; i < 9; i++)
        {
            GameObject l_categoryInfoGO = Instantiate(categoryInfoPrefab);
            l_categoryInfoGO.transform.SetParent(parentCategoriesList, false);

            UICategoryInfo_view l_categoryInfoUI = l_categoryInfoGO.GetComponent<UICategoryInfo_view>();
 
            l_categoryInfoGO.name = "Category_" + i;
            l_categoryInfoUI.category = i;
            l_categoryInfoUI.pointsCategory = CurrSession_persist.gameData.gameCategories[i].pointsCategoryMaintain;
            l_categoryInfoUI.Init();

        }

        categoriesInfoListUI.Init();
    }
    #endregion


    private void OnShowUserCard()
    {
        //recibo los datos para el UserProfile
        userUI.userCurrentCategory = CurrSession_persist.userData.status.categoryCode;
        userUI.userName = CurrSession_persist.userData.profile.userName;
        userUI.userCoins = CurrSession_persist.userData.status.totalCoins;
        // Wins come from first-place arrivals, and losses come from the current lose streak value.
        userUI.userWins = CurrSession_persist.userData.statistics.arrives.pos1;
        userUI.userLoses = CurrSession_persist.userData.statistics.loseStreak;

        //mandar los datos drive performance
        userUI.userEfficiency = CurrSession_persist.userData.drivePerformance.efficiency;
        userUI.userDriving = CurrSession_persist.userData.drivePerformance.driving;
        userUI.userReaction = CurrSession_persist.userData.drivePerformance.reaction;
        userUI.userAgress = CurrSession_persist.userData.drivePerformance.aggressiveness;

        userUI.Init();
    }

    /// <summary>
    /// Unsubscribes from objects that can outlive this component. DisableEvents uses
    /// chartboost_ctrl directly.
    /// </summary>
    private void OnDestroy()
    {
        btnBgPrimary.onCardActive -= OnCardCarActive;
        btnBgSecundary.onCardActive -= OnCardCarDetailActive;
        rewardUI.onShowPointsWon -= ShowRewardPointsWon;
        categoryBarUI.onFinishUpdateCategoryBar -= ShowRewardEnvelopeWon;
        DisableEvents();
    }

    // Implement test function for the event
    public void VideoFailed()
    {
        DDebug.Log("GarageCtrl: Video No Avalaible");
    }

    public void ActiveVideo()
    {
        Debug.Log("GarageCtrl: Video Avalaible");
    }

    /// <summary>
    /// Remove-then-add keeps one subscription per event, since UpdateViews calls this on every
    /// refresh.
    /// </summary>
    public void EnableEvents()
    {
        chartboost_ctrl.videoFailed -= VideoFailed;
        chartboost_ctrl.videoFailed += VideoFailed;
        chartboost_ctrl.hasVideoLoaded -= ActiveVideo;
        chartboost_ctrl.hasVideoLoaded += ActiveVideo;
    }

    public void DisableEvents()
    {
        chartboost_ctrl.videoFailed -= VideoFailed;
        chartboost_ctrl.hasVideoLoaded -= ActiveVideo;
    }
}
