/*
 * Fills a fixed list of power-up card views and handles card details and upgrades. Init clears the
 * primary selection, refreshes the session's selected power-ups, subscribes to upgrade requests
 * from the details view and fills the cards. The user's owned power-ups fill the first cards, and
 * then each game power-up the user lacks fills the next one, in list order. An upgrade request is
 * checked against the player's coins: with enough, an API request is sent, and its success
 * refreshes this view and the garage and opens the upgrading view. A failed request raises an
 * alert that retries. The code and info of the upgrade in progress stay in fields between request
 * and response.
 */
using System;
using System.Collections.Generic;
using Api4;
using LorbeNix;
using RSP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerUpHome_ctrl : MonoBehaviour
{
    // INTERNAL EVENTS
    #region > INTERNAL_EVENTS <
    #endregion//INTERNAL_EVENTS

    #region > PARAMETERS PRIVATE <

    [Header("Parameters")]
    bool cardIsSelected;

    /// <summary>
    /// One shared placeholder user entry for power-ups the user does not own; it is attached to
    /// cards and to the details view, and OnShowCardDetails overwrites its code each time.
    /// </summary>
    [Header("Components")]
    [SerializeField]
    private UserPowerUps_smodel m_userPowerupInfoLocked;
    #endregion

    #region > PARAMETERS PUBLIC <
    public GameObject cardPowerupPrefab;
    public Transform parentCards;
    [Header("UI Views")]
    public GarageHome_ctrl garageCtrl;
    public UIPowerupCardDetails_view powerupDetailsUI;
    public UIPowerupUpgrading_view upgradePowerupUI;
    public UIPopupNoEnoughtCoins_view noCoinsUI;

    private UICardPowerup_view[] myPowerupCardsUI;
    [SerializeField]
    private List<UICardPowerup_view> powerupCardsUI;
    #endregion

    # region For Upgrading
    [Header("For Upgrading")]
    [SerializeField]
    private int codeUpgradingPU;
    [SerializeField]
    private PowerUpInfo_smodel m_powerupInfoUpgrade;
    #endregion

    // UPDATE
    #region > PARAMETERS PRIVATE <

    #endregion

    #region >GAME_METHOD<

    public void Init()
    {
        // Clears the current primary selection and refreshes the session's selected power-ups
        // before the cards are filled.
        UI_persist.primarySelected = null;
        CurrSession_persist.UpdateSelectedPowerUps();

        powerupDetailsUI.onUpgradePowerup -= OnGoToUpgradePowerup;
        powerupDetailsUI.onUpgradePowerup += OnGoToUpgradePowerup;

        GetInfoGamePowerups();
    }

    private void GetInfoGamePowerups()
    {
        #region Intento v2
        /*Si le powerup que viene de la consulta a Api existe en el juego en relacion con el ID*/
        DDebug.Log("PowerupCtrl: Actualizando info powerup", DHTMLColor.Cyan_Teal);
        // count is the next free card slot and is shared by both loops. With 3 owned power-ups and
        // 5 game power-ups, slots 0 to 2 get the owned ones, slots 3 and 4 the 2 unowned ones, and
        // later cards are left untouched.
        int count = 0;
        DDebug.Log("PowerupCtrl: User powerups" + CurrSession_persist.userData.userPowerUps.Count);
        for (int i = 0; i < CurrSession_persist.userData.userPowerUps.Count; i++)
        {
            UserPowerUps_smodel currUserPU = CurrSession_persist.userData.userPowerUps[i];

            /*Obtengo la info correspondiente para llenar la informacion de la tarjeta*/
            PowerUpInfo_smodel powerupInfo;
            // The returned flag becomes the card's isUnlocked, and powerupInfo is read right away
            // for the card name.
            bool isUnlocked = CurrSession_persist.GetPowerUpInfo(currUserPU.code, out powerupInfo);

            powerupCardsUI[count].name = "myPowerUp_" + powerupInfo.userPowerUpInfo.code;
            powerupCardsUI[count] = CreatePowerupCard(powerupCardsUI[count], powerupInfo);

            powerupCardsUI[count].isUnlocked = isUnlocked;
            powerupCardsUI[count].isShowBar = true;
            powerupCardsUI[count].Init();
            count++;
        }

        for (int i = 0; i < CurrSession_persist.gameData.gamePowerUps.Count; i++)
        {
            GamePowerUp_smodel currGamePowerup = CurrSession_persist.gameData.gamePowerUps[i];

            // A game power-up whose code matches any owned power-up is skipped because the first
            // loop already gave it a card.
            if (!CurrSession_persist.userData.userPowerUps.Exists((UserPowerUps_smodel powerup) => { return powerup.code == currGamePowerup.code; }))
            {
                powerupCardsUI[count].name = "PowerUp__" + currGamePowerup.code;
                PowerUpInfo_smodel powerupInfo;
                bool isUnlocked = CurrSession_persist.GetPowerUpInfo(currGamePowerup.code, out powerupInfo);
                powerupCardsUI[count] = CreatePowerupCard(powerupCardsUI[count], powerupInfo);

                powerupCardsUI[count].isUnlocked = isUnlocked;
                powerupCardsUI[count].isShowBar = true;
                powerupCardsUI[count].Init();
                count++;
            }
        }
        #endregion
    }

    /// <summary>
    /// Metodo para crear las cartas de poderes, resiviendo la informacion del PowerUpInfo del juego 
    /// </summary>
    private UICardPowerup_view CreatePowerupCard(UICardPowerup_view powerupCard, PowerUpInfo_smodel powerupInfo)
    {
        powerupCard.powerupInfo = powerupInfo;

        // When the user has no entry for this power-up, the shared placeholder is put on the
        // card's info so the card still gets a user entry.
        if (powerupInfo.userPowerUpInfo == null)
        {
            powerupCard.powerupInfo.userPowerUpInfo = m_userPowerupInfoLocked;
        }

        powerupCard.powerupID = powerupInfo.gamePowerUpInfo.code;

        if (powerupInfo.userPowerUpInfo != null)
        {
            powerupCard.powerupAmount = powerupInfo.userPowerUpInfo.availableUses;
        }

        powerupCard.ActivateButtonMyPowerup();
        // Removing before adding keeps one listener per card when the views are refilled through
        // UpdateViews.
        powerupCard.onShowCardDetails.RemoveListener(OnShowCardDetails);
        powerupCard.onShowCardDetails.AddListener(OnShowCardDetails);
        return powerupCard;
    }

    /// <summary>
    /// Metodo para actualizar vista de los power ups del juego.
    /// Se obtiene lista desde CurrSession_persist
    /// </summary>
    public void UpdateViews()
    {
        DDebug.Log("HomeCtrl: Actualizando lista powerups", Color.red);
        GetInfoGamePowerups();
    }

    private void ActivateDragMenu()
    {
        UI_persist.SetCurrentScreen(ScreenName.Menus);
    }

    private void HideGamePowerupList()
    {

    }

    private void ShakePowerupCards(bool isShake)
    {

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

    void OnShowCardDetails(int requestedPowerupID)
    {
        PowerUpInfo_smodel powerupInfo;
        // The flag from GetPowerUpInfo decides the mode. An owned power-up shows its own info.
        // Otherwise the placeholder takes the requested game code and is attached before the view
        // receives the info.
        if (CurrSession_persist.GetPowerUpInfo(requestedPowerupID, out powerupInfo))
        {
            powerupDetailsUI.SetPowerupInfo(powerupInfo);
            powerupDetailsUI.isUserPowerup = true;
        }
        else
        {
            // blocked
            m_userPowerupInfoLocked.code = powerupInfo.gamePowerUpInfo.code;
            powerupInfo.userPowerUpInfo = m_userPowerupInfoLocked;
            powerupDetailsUI.SetPowerupInfo(powerupInfo);
            powerupDetailsUI.isUserPowerup = false;
        }
        #region Events
        // Raised only when something is subscribed, before the details view initializes.
        if (UI_events.onShowCardDetailsPowerup != null)
        {
            UI_events.onShowCardDetailsPowerup();
        }
        #endregion
        powerupDetailsUI.Init();
    }

    void OnGoToUpgradePowerup(int code, int costCoins, PowerUpInfo_smodel powerupInfo)
    {
        #region Events
        // Raised before the funds check, so listeners see every upgrade attempt, including ones
        // refused for lack of coins.
        if (UI_events.onUpgradingePowerup != null)
        {
            UI_events.onUpgradingePowerup();
        }
        #endregion

        // Stored before any request so APIUpgradePowerup and its response read the same power-up.
        codeUpgradingPU = code;
        m_powerupInfoUpgrade = powerupInfo;

        if (CurrSession_persist.HaveEnoughFunds(costCoins))
        {
            APIUpgradePowerup();
        }
        else
        {
            // Without enough coins no request is sent; the no-coins popup opens and the details of
            // the same power-up are shown again.
            noCoinsUI.Init();
            OnShowCardDetails(codeUpgradingPU);
        }
    }

    void APIUpgradePowerup()
    {
        APIDataBase_Ctrl.UpgradePowerUp_Req(codeUpgradingPU, APIUpgradePowerupResponse);
    }

    void APIUpgradePowerupResponse(bool status, string message)
    {
        if (status)
        {
            // Order on success: this view and the garage refresh from the session, the details
            // reload for the upgraded code, and then the upgrading view shows the info stored when
            // the request began.
            UpdateViews();
            garageCtrl.UpdateViews();
            OnShowCardDetails(codeUpgradingPU);
            upgradePowerupUI.SetPowerupInfo(m_powerupInfoUpgrade);
            upgradePowerupUI.Init();
        }
        else
        {
            // Only raised when something listens; the retry passes APIUpgradePowerup, which reuses
            // codeUpgradingPU, so dismissing the alert resends the same upgrade.
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage.Invoke("Failed to connect to server. Verify your connection.", this.APIUpgradePowerup);
            }
        }
    }

    void OnDestroy()
    {
        // Drops the subscription made in Init so the details view does not call back into a
        // destroyed controller.
        powerupDetailsUI.onUpgradePowerup -= OnGoToUpgradePowerup;
    }
    #endregion
}
