/*
 * Runs the power-up menu from CurrSession_persist data: one card row for every game power-up, and
 * one row for the power-ups placed in slots. A slotted card's onSelectPU starts a swap. A clone of
 * that power-up is shown, tap targets appear over the slotted cards, and accepting one stores the
 * choice before coroutines animate the clone and the list and the rows are rebuilt. Selection
 * state lives in UI_persist.primarySelected and secundarySelected, which the background buttons
 * and cards update through onCardActive. myPowerupCardsUI is only filled by UpdateViews, so the
 * slotted row, shaking and slot targets depend on it having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// PowerUp Menú Controlador.
/// </summary>

public class PowerUpHome_ctrl1 : MonoBehaviour
{
    #region MANAGERS

    /// <summary>
    /// Secondary background button; Init sends its onCardActive to OnCardPowerupDetailActive, so
    /// tapping it closes an open detail view.
    /// </summary>
    [Header("Managers")]
    public UIBgButton_view btnBgSecundary;

    /// <summary>
    /// Primary background button; its onCardActive goes to OnCardPowerupActive, where a Background
    /// tag ends the current selection.
    /// </summary>
    public UIBgButton_view btnBgPrimary;

    private bool cardIsSelected;

    public UICardPowerupDetails_view cardDetailsUI;

    public UICoinsBag_View coinsUI;

    public UIPopupStore_view popStoreUI;

    public GameObject cardPowerupPrefab;

    public Transform parentCards;

    public Transform parentmyCardsPU;

    public Transform parentSlotSelectable;

    public GameObject cardSlotSelectable;

    /// <summary>
    /// Set by OnSelectCardPU and read by OnAcceptCardPU to know which power-up goes into the chosen
    /// slot.
    /// </summary>
    private int idPowerupSelect; // ID de Powerup a cambiar

    private bool isCardCurrSelected; // Esta seleccionada una carta ?

    /// <summary>
    /// One card per entry of currPowerUpsInfoSelected; null until UpdateViews first builds it.
    /// </summary>
    private UICardPowerup_view[] myPowerupCardsUI; 
    
    /// <summary>
    /// Cards for every game power-up, replaced with a new list each time GetInfoGamePowerups runs.
    /// </summary>
    private List<UICardPowerup_view> powerupCardsUI;

    #endregion

    #region VARIABLES

    public Transform parentGamePU;

    public Transform parentPUSelected;

    public GameObject powerupCurrSelected;

    /// <summary>
    /// World position of the card picked when no card was selected; OnSelectCardPU spawns the clone
    /// there.
    /// </summary>
    public Vector3 posPUSelected;

    /// <summary>
    /// Position of the game power-up list just before it slides down, used to slide it back.
    /// </summary>
    public Vector3 startPosList;

    /// <summary>
    /// Local position of parentPUSelected cached in Start and restored after a swap.
    /// </summary>
    public Vector3 startPosPUSelected;

    /// <summary>
    /// Seconds per move coroutine; time is unscaled, so moves still run while timeScale is 0.
    /// </summary>
    [SerializeField]
    private float durationMove;

    [SerializeField]
    private float offsetPos;

    [SerializeField]
    private float offsetScale;

    [SerializeField]
    private Text m_textPowerupCurrSelected;

    /// <summary>
    /// Each Update* method stops the coroutine on its own handle before starting a new one, so one
    /// handle never drives two moves at once, and a stopped coroutine never calls its onComplete.
    /// </summary>
    private IEnumerator c_MoveToFrom;

    /// <summary>
    /// A second handle so the list slide in OnSelectCardPU runs alongside the clone's move on
    /// c_MoveToFrom.
    /// </summary>
    private IEnumerator c_MoveToFrom_2;

    private IEnumerator c_UpdateMoveScaleToFrom;

    #endregion

    #region METHODS

    #region INIT

    // Use this for initialization
    void Start()
    {
        // Cached before any swap moves parentPUSelected, so ChangePowerupSelected can put it back.
        this.startPosPUSelected = parentPUSelected.transform.localPosition;
    }

    /// <summary>
    /// Update PU Home view.
    /// </summary>
    public void Init()
    {
        // With the primary selection cleared, the next tapped card takes the first-time branch of
        // OnCardPowerupActive.
        UI_persist.primarySelected = null;

        CurrSession_persist.UpdateSelectedPowerUps();

        //Fondo de selección PRIMARY
        btnBgPrimary.onCardActive -= OnCardPowerupActive;
        // Removing before adding keeps a single subscription when Init runs more than once; the
        // same pattern is used for every event below.
        btnBgPrimary.onCardActive += OnCardPowerupActive;

        //Fondo de selección SECUNDARY
        btnBgSecundary.onCardActive -= OnCardPowerupDetailActive;
        btnBgSecundary.onCardActive += OnCardPowerupDetailActive;

        //UI Monedas

        coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins);

        this.coinsUI.onMoreCoins.RemoveListener(OnShowPopupStore);
        this.coinsUI.onMoreCoins.AddListener(OnShowPopupStore);
        
        // Only the game power-up row is built here; the slotted row comes from UpdateViews.
        GetInfoGamePowerups();
    }

    #endregion
    
    #region DEFINITIONS

    /// <summary>
    /// Obtener info de los powerups q ya colecionaste
    /// </summary>
    private void GetInfoMyPowerups()
    {
        // Sized to the selected list, so each slot index maps to one card.
        myPowerupCardsUI = new UICardPowerup_view[CurrSession_persist.currPowerUpsInfoSelected.Count];

        for (int i = 0; i < CurrSession_persist.currPowerUpsInfoSelected.Count; i++)
        {
            var powerupInfo = CurrSession_persist.currPowerUpsInfoSelected[i].userPowerUpInfo;

            myPowerupCardsUI[i] = CreateMyPowerupCard("myPowerUp_" + powerupInfo.code, parentmyCardsPU, powerupInfo);

            // Unlock state comes from the game power-up record, while the card is built from the
            // user's record.
            myPowerupCardsUI[i].isUnlocked = CurrSession_persist.IsPowerUpUnlocked(CurrSession_persist.currPowerUpsInfoSelected[i].gamePowerUpInfo);

            myPowerupCardsUI[i].isInteractable = false;

            myPowerupCardsUI[i].Init();
        }
    }

    /// <summary>
    /// Obtener info de todos los powerups de la base de datos
    /// </summary>
    private void GetInfoGamePowerups()
    {
        // A new list drops references to the previous cards; their GameObjects are destroyed
        // separately by UpdatePowerupsSelected.
        powerupCardsUI = new List<UICardPowerup_view>(0);

        // cardCounter rises once per pass, so it always equals i and indexes the card just added.
        var cardCounter = 0;

        for (int i = 0; i < CurrSession_persist.gameData.gamePowerUps.Count; i++)
        {
            var gamePowerupInfo = CurrSession_persist.gameData.gamePowerUps[i];

            string powerUpName = "PowerUp__" + gamePowerupInfo.code;

            RSP.PowerUpInfo_smodel userPowerupInfo;

            // GetPowerUpInfo fills userPowerupInfo by code, and its return value becomes the
            // card's unlocked flag.
            var isUpUnlocked = CurrSession_persist.GetPowerUpInfo(gamePowerupInfo.code, out userPowerupInfo);

            powerupCardsUI.Add(CreatePowerupCard(powerUpName, parentCards, userPowerupInfo));

            powerupCardsUI[cardCounter].isUnlocked = isUpUnlocked;

            powerupCardsUI[cardCounter].Init();

            cardCounter++;

        }
    }
    

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed while these index
    /// loops run, and the old cards still sit beside the new ones until then.
    /// </summary>
    private void UpdatePowerupsSelected()
    {
        for (int i = 0; i < parentmyCardsPU.childCount; i++)
        {
            Transform child = parentmyCardsPU.GetChild(i);
            Destroy(child.gameObject);

        }

        for (int i = 0; i < parentCards.childCount; i++)
        {
            Transform child = parentCards.GetChild(i);
            Destroy(child.gameObject);

        }
        
        GetInfoGamePowerups();
        UpdateSelectedPowerUp();
    }

    /// <summary>
    /// Crea una carta de Powerup
    /// </summary>
    /// <returns>UICardPowerup_view.</returns>
    private UICardPowerup_view CreatePowerupCard(string objName, Transform parentCard, RSP.PowerUpInfo_smodel powerupInfo)
    {
        GameObject powerupCard = Instantiate(cardPowerupPrefab);

        powerupCard.transform.SetParent(parentCard, false);
        // Random.Range(-1, 1) on ints returns -1 or 0, Mathf.Sign turns these into -1 or 1, and
        // Random.Range(2, 5) gives 2, 3 or 4; so each card tilts 2 to 4 degrees either way, e.g.
        // -1 and 3 give -3 degrees.
        powerupCard.gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, Mathf.Sign(Random.Range(-1, 1)) * Random.Range(2, 5));

        powerupCard.name = objName;

        UICardPowerup_view aux = powerupCard.GetComponent<UICardPowerup_view>();

        aux.powerupInfo = powerupInfo;
        // gamePowerUpInfo is read without a null check, so callers must pass an info object that
        // has it set.
        aux.powerupID = powerupInfo.gamePowerUpInfo.code;

        // With no user record, the amount keeps the prefab's value.
        if (powerupInfo.userPowerUpInfo != null)
            aux.powerupAmount = powerupInfo.userPowerUpInfo.availableUses;

        // Habilitar boton "lupa" del UiCardPowerup para mostrar la informacion del Powerup
        aux.ActivateButtonMyPowerup();

        //Asignacion de evento de seleccion de card
        aux.onCardActive -= OnCardPowerupDetailActive;
        // Game cards only open the detail flow; they are not wired to OnCardPowerupActive or
        // onSelectPU.
        aux.onCardActive += OnCardPowerupDetailActive;

        aux.onShowCardDetails.RemoveListener(OnShowCardDetails);
        aux.onShowCardDetails.AddListener(OnShowCardDetails);

        return aux;
    }

    /// <summary>
    /// Crea una carta de los Powerups seleccionados
    /// </summary>
    /// <param name="objName"></param>
    /// <param name="parentCard"></param>
    /// <param name="gamePowerupInfo"></param>
    /// <returns></returns>
    private UICardPowerup_view CreateMyPowerupCard(string objName, Transform parentCard, Api4.UserPowerUps_smodel gamePowerupInfo)
    {
        // Unlike CreatePowerupCard, it leaves the rotation untouched and wires the
        // primary-selection and swap events.
        GameObject powerupCard = Instantiate(cardPowerupPrefab);

        powerupCard.transform.SetParent(parentCard, false);


        powerupCard.name = objName;

        UICardPowerup_view aux = powerupCard.GetComponent<UICardPowerup_view>();

        aux.powerupID = gamePowerupInfo.code;
        aux.DisableButtonMyPowerup();
        aux.powerupAmount = gamePowerupInfo.availableUses;

        aux.SelectCar();

        //Asignacion de evento de seleccion de card
        aux.onCardActive -= OnCardPowerupActive;
        // Slotted cards drive both selection handlers and onSelectPU, which starts the swap in
        // OnSelectCardPU.
        aux.onCardActive += OnCardPowerupActive;

        aux.onCardDetailActive -= OnCardPowerupDetailActive;
        aux.onCardDetailActive += OnCardPowerupDetailActive;

        aux.onSelectPU.RemoveListener(OnSelectCardPU);
        aux.onSelectPU.AddListener(OnSelectCardPU);

        aux.onShowCardDetails.RemoveListener(OnShowCardDetails);
        aux.onShowCardDetails.AddListener(OnShowCardDetails);

        return aux;
    }

    /// <summary>
    /// Cuando seleccionas un Powerup 
    /// </summary>
    /// <param name="cardActive"> </param>

    private void OnCardPowerupActive(GameObject cardActive)
    {

        //Si entra y es null --> es la primera vez.
        if (UI_persist.primarySelected == null)
        {
            //Si carga por 1ra vez de su Portada PowerUp se activa los botones de PowerUps - Estrellas

            Debug.Log("PUHome_Ctrl: Primera vez en PU!");
            // With nothing selected, this starts a selection and shakes the slotted cards. A
            // second tap on the same card stops it. Any other tap ends the selection if it comes
            // from the background; otherwise the selection moves to the new card.
            UI_persist.primarySelected = cardActive.GetComponent<UISelectableObj_model>();
            btnBgPrimary.ShowBgButton();

            ShakePowerupCards(true);

            // Only this first-time branch records the position, so switching to another card keeps
            // the first card's position for the clone.
            posPUSelected = cardActive.transform.position;
        }
        else if (UI_persist.primarySelected == cardActive.GetComponent<UISelectableObj_model>())
        {
            //Si no es null --> ya se ha escogido
            Debug.Log("PUHome_Ctrl: Es el mismo!");

            ShakePowerupCards(false);

            UI_persist.primarySelected = null;

            btnBgPrimary.HideBgButton();
        }
        else
        {

            Debug.Log(cardActive.GetComponent<UISelectableObj_model>().uiObjectTag);
            if (cardActive.GetComponent<UISelectableObj_model>().uiObjectTag ==
                UISelectableObj_model.UIObjectTag.Background)
            {
                Debug.Log("Son Diferentes:1 " + cardActive.GetComponent<UISelectableObj_model>().uiObjectTag);

                UI_persist.primarySelected.GetComponent<UICardPowerup_view>().HideButtonsCards();

                btnBgPrimary.HideBgButton();
                ShakePowerupCards(false);

                // Also slides the list back to startPosList and destroys any clone made by
                // OnSelectCardPU.
                UnselectPowerupToChange();

                UI_persist.primarySelected = null;
                

            }
            else
            {
                Debug.Log("Son Diferentes:2 " + cardActive.GetComponent<UISelectableObj_model>().uiObjectTag);

                // The old card's buttons and shake stop first; ShakePowerupCards(true) then
                // restarts every slotted card, the new one included.
                UI_persist.primarySelected.GetComponent<UICardPowerup_view>().HideButtonsCards();
                UI_persist.primarySelected.GetComponent<UICardPowerup_view>().StopShake();
                UI_persist.primarySelected = cardActive.GetComponent<UISelectableObj_model>();
                ShakePowerupCards(true);

            }
        }

        // Runs after every branch, returning the screen state to Menus.
        UI_persist.SetCurrentScreen(RSP.ScreenName.Menus);
        Debug.Log(cardActive.name);
    }

    private void OnCardPowerupDetailActive(GameObject cardActive)
    {

        //Si entra y es null --> es la primera vez.
        if (UI_persist.secundarySelected == null)
        {
            // A toggle kept apart from the primary one: the first call opens it, and the next call
            // from any source closes the details and clears it.
            UI_persist.secundarySelected = cardActive.GetComponent<UISelectableObj_model>();
            btnBgSecundary.ShowBgButton();
        }
        else
        {
            //Si no es null --> ya se ha escogido
            btnBgSecundary.HideBgButton();
            cardDetailsUI.OnCloseDetails();

            UI_persist.secundarySelected = null;
        }
    }

    #region UPDATES

    public void UpdateViews()
    {
        // Rebuilds both rows; this is the path that fills myPowerupCardsUI.
        UpdatePowerupsSelected();
        //Monedas
        coinsUI.SetCoins(CurrSession_persist.userData.status.totalCoins);
      
    }

    private void UpdateSelectedPowerUp()
    {
        GetInfoMyPowerups();
    }

    private void OnSelectCardPU(int selectedPowerupID)
    {
        // The screen stays PowerupSelected until ActivateDragMenu sets Menus after a swap
        // finishes.
        UI_persist.SetCurrentScreen(RSP.ScreenName.PowerupSelected);

        idPowerupSelect = selectedPowerupID;

        // Slot targets are created only when none exist, because CreateDestroyChildSlotSelectable
        // destroys existing ones instead.
        if (parentSlotSelectable.childCount == 0)
        {
            CreateDestroyChildSlotSelectable();
        }

        //Clonar el Obj Powerup Seleccionado
        string powerUpName = "PowerUpSelected__" + idPowerupSelect;

        RSP.PowerUpInfo_smodel userPowerupInfo;
        var isUpUnlocked = CurrSession_persist.GetPowerUpInfo(idPowerupSelect, out userPowerupInfo);

        GameObject powerupCard = Instantiate(cardPowerupPrefab);
        powerupCard.transform.SetParent(parentPUSelected, false);
        powerupCard.transform.position = posPUSelected;
        Debug.Log("Posicion Inicial: " + powerupCard.transform.position);

        // Stored before the list starts moving, so it can slide back to exactly this place.
        startPosList = parentGamePU.position;

        // The clone moves to x and y zero while keeping its z, and the list drops by offsetPos on
        // the second handle; both take durationMove.
        UpdatePositionMoveToFrom(powerupCard.transform, powerupCard.transform.position, new Vector3(0, 0, powerupCard.transform.position.z), durationMove);
        Debug.Log("Ocultando lista de powerups...");
        UpdatePositionMoveToFrom_2(parentGamePU, parentGamePU.position, new Vector3(parentGamePU.position.x, parentGamePU.position.y - offsetPos, parentGamePU.position.z), durationMove);
        powerupCard.gameObject.GetComponent<RectTransform>().localScale = new Vector3(offsetScale, offsetScale, offsetScale);

        powerupCard.name = powerUpName;
        powerupCurrSelected = powerupCard;

        UICardPowerup_view powerupViewAux = powerupCard.GetComponent<UICardPowerup_view>();

        powerupViewAux.powerupInfo = userPowerupInfo;
        powerupViewAux.powerupID = userPowerupInfo.gamePowerUpInfo.code;

        if (userPowerupInfo.userPowerUpInfo != null)
            powerupViewAux.powerupAmount = userPowerupInfo.userPowerUpInfo.availableUses;

        //Inhabilitanto el Btn de ver Info
        powerupViewAux.DisableButtonMyPowerup();

        // The clone is always shown as unlocked, whatever GetPowerUpInfo returned.
        powerupViewAux.isUnlocked = true;
        powerupViewAux.Init();

        m_textPowerupCurrSelected.gameObject.SetActive(true);
    }

    private void ChangePowerupSelected(Transform powerupObj)
    {
        Debug.Log("SELECTED: " + parentPUSelected.transform.position);
        Debug.Log("PUTOCHANGE: " + powerupObj.position);

        Debug.Log("Moviendo el powerup seleccionado....");
        // The clone flies to the chosen slotted card while shrinking to scale 1. Only when that
        // ends does the callback destroy the clone, rebuild both rows, slide the list back and
        // reset the selected area.
        UpdatePosScaleToFrom(powerupCurrSelected.transform, new Vector3(1, 1, 1), powerupObj.position, durationMove, () =>
        {
            if (parentPUSelected.childCount > 0)
            {
                for (int i = 0; i < parentPUSelected.childCount; i++)
                {
                    Transform child = parentPUSelected.GetChild(i);
                    Destroy(child.gameObject);

                }
            }

            UpdatePowerupsSelected();

            // This slide reuses c_MoveToFrom, so another UpdatePositionMoveToFrom call before it
            // ends would cancel it and ActivateDragMenu would not run.
            UpdatePositionMoveToFrom(parentGamePU, parentGamePU.position, startPosList, durationMove, ActivateDragMenu);
            m_textPowerupCurrSelected.gameObject.SetActive(false);
            parentPUSelected.transform.localPosition = startPosPUSelected;
        });
    }

    private void ActivateDragMenu()
    {
        UI_persist.SetCurrentScreen(RSP.ScreenName.Menus);
    }

    private void HideGamePowerupList()
    {
        
    }

    /// <summary>
    /// Toggles the tap targets. If any exist, they are destroyed; otherwise one is made per slotted
    /// card at that card's anchored position, so a target's sibling index equals the card's index
    /// in myPowerupCardsUI.
    /// </summary>
    private void CreateDestroyChildSlotSelectable()
    {
        if (parentSlotSelectable.childCount > 0)
        {
            for (int i = 0; i < parentSlotSelectable.childCount; i++)
            {
                Transform child = parentSlotSelectable.GetChild(i);
                Destroy(child.gameObject);

            }
        }
        else if (parentSlotSelectable.childCount == 0)
        {
            //Crear los slot Seleccionables
            for (var i = 0; i < myPowerupCardsUI.Length; i++)
            {
                GameObject slot = Instantiate(cardSlotSelectable);
                slot.transform.SetParent(parentSlotSelectable, false);
                slot.GetComponent<RectTransform>().anchoredPosition = myPowerupCardsUI[i].GetComponent<RectTransform>().anchoredPosition;

                SelectableSlot_ctrl slotCtrl = slot.GetComponent<SelectableSlot_ctrl>();

                slotCtrl.acceptSelect -= OnAcceptCardPU;
                slotCtrl.acceptSelect += OnAcceptCardPU;
            }
        }
    }




    private void OnAcceptCardPU(GameObject selectedPowerup)
    {
        // Targets were created in slotted-card order, so the sibling index is the slot number;
        // e.g. tapping the third target gives 2 and picks the third child of parentmyCardsPU.
        int idSlot = selectedPowerup.transform.GetSiblingIndex();
        // Fetched before UpdateSelectedPowerUp adds new cards, so the fly-to target is the card
        // that already sat at that index.
        Transform slotAvailable = parentmyCardsPU.transform.GetChild(idSlot).transform;

        // The session stores idPowerupSelect in slot idSlot, and the cards built afterwards read
        // that new state.
        CurrSession_persist.SelectPowerUp(idPowerupSelect, idSlot);
        UpdateSelectedPowerUp();

        ShakePowerupCards(false);

        Debug.Log("OnAccept_SELECTABLE: " + selectedPowerup.transform.position);
        ChangePowerupSelected(slotAvailable);


        //Destruir Target
        for (var i = 0; i < parentSlotSelectable.childCount; i++)
        {
            Transform child = parentSlotSelectable.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Hace vibrar (true) o detiene (false) las cartas de los Powerups seleccionados.
    /// </summary>
    private void ShakePowerupCards(bool isShake)
    {
        // Needs myPowerupCardsUI from UpdateViews; before that it is null.
        for (int i = 0; i < myPowerupCardsUI.Length; i++)
        { 
            if (isShake)
            {
                myPowerupCardsUI[i].StartShake();
            }
            else
            {
                myPowerupCardsUI[i].StopShake();
            }
        }
    }

    #endregion

    #region UPDATE VIEWS

    #endregion

    #region OTHER ACTIONS

    private void OnShowPopupStore()
    {
        popStoreUI.Init();
    }

    private void OnShowCardDetails(int requestedPowerupID)
    {
        RSP.PowerUpInfo_smodel powerupInfo;

        // When the id is not found, the details view still opens, without new info set.
        if (CurrSession_persist.GetPowerUpInfo(requestedPowerupID, out powerupInfo))
        {
            cardDetailsUI.SetPowerupInfo(powerupInfo);
            cardDetailsUI.powerupID = requestedPowerupID;
        }

        cardDetailsUI.Init();
    }

    #endregion 

    private void OnDestroy()
    {
        // Only the background buttons are unsubscribed here.
        btnBgPrimary.onCardActive -= OnCardPowerupActive;
        btnBgSecundary.onCardActive -= OnCardPowerupDetailActive;
    }
    #endregion
    #endregion

    private void UnselectPowerupToChange()
    {
        UpdatePositionMoveToFrom(parentGamePU, parentGamePU.position, startPosList, durationMove);
        m_textPowerupCurrSelected.gameObject.SetActive(false);
        //Destruir Objeto PowerUp Seleccionado
        if (parentPUSelected.childCount > 0)
        {
            for (int i = 0; i < parentPUSelected.childCount; i++)
            {
                Transform child = parentPUSelected.GetChild(i);
                Destroy(child.gameObject);
            }
        }
    }

    #region MOVEMENTS

    /// <summary>
    /// Starts MoveToFrom on c_MoveToFrom after stopping any move already on it; the stopped object
    /// keeps the position it had reached.
    /// </summary>
    public void UpdatePositionMoveToFrom(Transform obj, Vector3 posFrom, Vector3 posTo, float duration, System.Action onComplete = null)
    {
        if (c_MoveToFrom != null)
            StopCoroutine(c_MoveToFrom);

        c_MoveToFrom = MoveToFrom(obj, posFrom, posTo, duration, onComplete);
        StartCoroutine(c_MoveToFrom);
    }

    public void UpdatePositionMoveToFrom_2(Transform obj, Vector3 posFrom, Vector3 posTo, float duration, System.Action onComplete = null)
    {
        if (c_MoveToFrom_2 != null)
            StopCoroutine(c_MoveToFrom_2);

        c_MoveToFrom_2 = MoveToFrom(obj, posFrom, posTo, duration, onComplete);
        StartCoroutine(c_MoveToFrom_2);
    }

    /// <summary>
    /// Mueve el objeto hasta la posicion destino.
    /// </summary>
    private IEnumerator MoveToFrom(Transform obj, Vector3 posFrom, Vector3 posTo, float duration, System.Action onComplete = null)
    {
        float elapsedTime = 0f;
        float t = 0f;

        // Each frame lerps from the current position toward posTo with t = elapsed/duration, so
        // the motion eases out; Vector3.Lerp clamps t at 1. For example, duration 0.5 with 0.1 s
        // frames gives t = 0, 0.2, 0.4, and so on, and the bound allows one more frame past
        // duration.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            obj.position = Vector3.Lerp(obj.position, posTo, t);
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        // Snaps to posTo so the end position is exact even if the last frame fell short.
        obj.position = posTo;
        Debug.Log("Posicion Final: " + obj.position);

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// A third handle, so only one move-and-scale runs at a time.
    /// </summary>
    public void UpdatePosScaleToFrom(Transform obj, Vector3 scaleTo, Vector3 posTo, float duration, System.Action onComplete = null)
    {
        if (c_UpdateMoveScaleToFrom != null)
            StopCoroutine(c_UpdateMoveScaleToFrom);

        c_UpdateMoveScaleToFrom = UpdateMoveScaleToFrom(obj, scaleTo, posTo, duration, onComplete);
        StartCoroutine(c_UpdateMoveScaleToFrom);
    }

    /// <summary>
    /// Mueve y escala el objeto hasta la posicion y escala destino.
    /// </summary>
    private IEnumerator UpdateMoveScaleToFrom(Transform obj, Vector3 scaleTo, Vector3 posTo, float duration, System.Action onComplete = null)
    {
        float elapsedTime = 0f;
        float t = 0f;

        // Same easing as MoveToFrom, applied to scale as well; no snap follows, so the last pass
        // sets the final values.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            obj.position = Vector3.Lerp(obj.position, posTo, t);
            obj.localScale = Vector3.Lerp(obj.localScale, scaleTo, t);
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if (onComplete != null)
            onComplete();
    }

    #endregion
}
