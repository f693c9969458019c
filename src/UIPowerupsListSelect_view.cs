using Api4;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script logic para vista de la lista de Powerups para seleccionar en el garage
/// </summary>
public class UIPowerupsListSelect_view : MonoBehaviour
{
    [Header("Parameters")]
    public int powerUpToChange;
    public int powerUpIndex; //indice del Powerup a cambiar
    public string messageNoPowerups;
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UITweenScale_view m_parentPUList;
    [SerializeField] private UIButton_view m_closeList;
    [SerializeField] private Text m_textNoPowerups;
    [SerializeField] private PowerupGarageSelecteds_ctrl m_powerupSelecteds;
    [Header("For Powerups")]
    public GameObject cardPowerupPrefab;
    public Transform parentCards; //Parent donde se muestran
    private List<UICardPowerup_view> powerupCardsUI;
    [SerializeField] private BWGameUtilities.Audio_smodel audioPowerup;

    private void Start()
    {
         //Boton para cerrar la lista
        m_closeList.onClick.RemoveListener(HidePowerupList);
        m_closeList.onClick.AddListener(HidePowerupList);
        m_textNoPowerups.gameObject.SetActive(false);

        m_textNoPowerups.text = messageNoPowerups;
    }

    public void Init()
    {
        ShowPowerupList();
        m_textNoPowerups.gameObject.SetActive(false);

        CreatePowerupListAvaiable();
    }

    /// <summary>
    /// Crear card de los powerups disponibles en la lista para elegir el powerup a Cambiar
    /// </summary>
    public void CreatePowerupListAvaiable()
    {
        powerupCardsUI = new List<UICardPowerup_view>(0);

        int indexPowerUpCard = 0;
        // The list is built when the user owns any power-up. If no card is created, only the
        // empty message is shown.
        if (CurrSession_persist.userData.userPowerUps.Count > 0)
        {
            for (int i = 0; i < CurrSession_persist.gameData.gamePowerUps.Count; i++)
            {
                GamePowerUp_smodel currPowerupInfo = CurrSession_persist.gameData.gamePowerUps[i];

                //1- Chequear que ese powerup no este en la lista de los ya seleccionados
                if (!CurrSession_persist.currPowerupsSelected.Exists(f => (int)f == currPowerupInfo.code))
                {
                    //2- Brincar cuando el powerup no esta desbloqueado
                    string parentName = "PowerUp__" + currPowerupInfo.code;
                    RSP.PowerUpInfo_smodel powerupInfo;
                    bool isUnlocked = CurrSession_persist.GetPowerUpInfo(currPowerupInfo.code, out powerupInfo);

                    if (isUnlocked)
                    {
                        powerupCardsUI.Add(CreatePowerupCard(parentName, parentCards, powerupInfo));
                        // indexPowerUpCard counts only the cards actually added, so it always
                        // points at the card just created.
                        var cPUI = powerupCardsUI[indexPowerUpCard];
                        cPUI.isShowBar = false;
                        cPUI.isUnlocked = isUnlocked;
                        cPUI.Init();

                        indexPowerUpCard++;
                    }
                }
            }
            m_textNoPowerups.gameObject.SetActive(powerupCardsUI.Count == 0);
        }
        else
        {
            m_textNoPowerups.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Creando una carta por desbloqueado o bloqueado
    /// </summary>
    /// <param name="objName">name del objeto</param>
    /// <param name="parentCard">Parent donde sera instanciado</param>
    /// <param name="powerupInfo">Info del powerup del usuario</param>
    /// <returns></returns>
    private UICardPowerup_view CreatePowerupCard(string objName, Transform parentCard, RSP.PowerUpInfo_smodel powerupInfo)
    {
        //Creando Card cuando el powerup esta desbloqueado
        GameObject cardPowerupGO = Instantiate(cardPowerupPrefab);
        cardPowerupGO.transform.SetParent(parentCard, false);
        cardPowerupGO.name = objName;

        var powerupCardUI = cardPowerupGO.GetComponent<UICardPowerup_view>();
        powerupCardUI.powerupInfo = powerupInfo;
        powerupCardUI.powerupID = powerupInfo.gamePowerUpInfo.code;
        // userPowerUpInfo may be null here, and then the amount keeps the prefab's value.
        if (powerupInfo.userPowerUpInfo != null)
        {
            powerupCardUI.powerupAmount = powerupInfo.userPowerUpInfo.availableUses;
        }
        powerupCardUI.ActivateButtonMyPowerup();

        // Removing the listener before adding it keeps a single subscription if the same card is
        // set up again.
        powerupCardUI.onShowCardDetails.RemoveListener(OnAcceptCardPU);
        powerupCardUI.onShowCardDetails.AddListener(OnAcceptCardPU);

        return powerupCardUI;
    }

    /// <summary>
    /// Accion para aceptar en la carta del powerup seleccionado
    /// </summary>
    /// <param name="idPowerup"></param>
    private void OnAcceptCardPU(int idPowerup)
    {
        // The choice is stored for slot powerUpIndex before the events fire, so listeners see the
        // new selection.
        CurrSession_persist.SelectPowerUp(idPowerup, powerUpIndex);

        RSP.PowerUp_smodel powerupInfo;
        if (m_powerupManager.GetPowerUp(idPowerup, out powerupInfo))
        {
            audioPowerup = powerupInfo.audioSetPowerup;
            if (audioPowerup.IsAvalible())
            {
                BWGameUtilities.PlaySound.PlayOneShot(audioPowerup.GetAudio());
            }
        }

        if (UI_events.onAcceptChangePowerupGarage != null)
        {
            UI_events.onAcceptChangePowerupGarage();
        }

        //Actualizar los UIs de los powerup
        m_powerupSelecteds.UpdatePowerupSelectedsFromList(idPowerup);

        // Hiding also destroys the instantiated cards. Init rebuilds them every time the list is
        // opened.
        HidePowerupList();
    }

    /// <summary>
    /// Mostrar Dialog BOX con la lista de opciones de los Powerups
    /// </summary>
    public void ShowPowerupList()
    {
        m_parentPUList.gameObject.SetActive(true);
        m_parentPUList.Reset();
        m_parentPUList.PlayForward();
    }

    /// <summary>
    /// Ocultar Dialog de la Lista de Powerups
    /// </summary>
    public void HidePowerupList()
    {
        m_parentPUList.gameObject.SetActive(false);
        //Eliminar las cartas instanciadas
        for (int i = 0; i < parentCards.childCount; i++)
        {
            Transform cardPUChild = parentCards.GetChild(i);
            Destroy(cardPUChild.gameObject);
        }
    }
}
