/*
 * Validates the player with the backend API and moves the UI on according to the reply.
 * StartPlayServices picks the id to send: on a device it uses the hardware unique identifier, and
 * in the editor it uses the session's stored device id, or the serialized tester id when none is
 * stored. OnUpdatePersistFromApi handles every reply. On success it rebuilds the session and
 * switches to the Connect screen. "User not found" opens terms and conditions. Any other failure
 * shows an alert whose dismissal runs StartPlayServices again. The Play Games sign-in handlers
 * unsubscribe themselves and either show an alert that retries or validate with the Play Games
 * player id.
 */
using System;
using Api4;
using Prime31;
using UnityEngine;

public class Login_Ctrl : MonoBehaviour
{
    #region > PARAMETERS PRIVATE <
    #endregion

    #region > PARAMETERS PUBLIC <

	// Controles generales
    public Home_Ctrl home_Ctrl;
    public Tutorial_Ctrl tutorial_Ctrl;
    public Messages_Ctrl messages_Ctrl;
    public Register_Ctrl register_Ctrl;

    public Animator animatorRoot;
    public GameObject anim_TermyCond;
    public AudioManager audioManager;
    public AnalyticsManager analyticsManager;

    // Tester
    [SerializeField]
    private string m_TesterStoreId = "222";
    #endregion

    #region < MONOBEHAVIOUR Methods >
    /// <summary>
    /// Only Spanish is told apart; every other system language is logged as English.
    /// </summary>
    void Start()
    {
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            DDebug.Log("LENGUAJE: SPANISH");
        }
        else
        {
            DDebug.Log("LENGUAJE: ENGLISH");
        }
    }
    #endregion

    #region > GAME METHOD <
    /// <summary>
    /// Metodo de validacion de usuario
    /// </summary>
    public void StartPlayServices()
    {
        // The session keeps this flag because the retry inside OnUpdatePersistFromApi reads it
        // after this method has returned.
        CurrSession_persist.isRunningOnEditor = Application.isEditor;
        DDebug.Log("Login: RunningInEditor= " + CurrSession_persist.isRunningOnEditor);
        audioManager.playMenuMusic();

        // On a device the hardware id goes straight to the request and is not written to
        // CurrSession_persist.deviceId; in the editor the id always comes from that session field.
        if (!CurrSession_persist.isRunningOnEditor)
        {
            #region Enviar Petición Store Id a ApiRest
            APIDataBase_Ctrl.ValidateUser_Req(SystemInfo.deviceUniqueIdentifier, OnUpdatePersistFromApi);
            #endregion
        }
        else if (CurrSession_persist.deviceId == null || CurrSession_persist.deviceId == string.Empty)
        {
            #region Enviar info para crear un nuevo usuario
            // A null or empty session id is replaced by the serialized tester id, so a later
            // editor login with the id still set takes the resync branch below.
            CurrSession_persist.deviceId = m_TesterStoreId;

            string timeNow = DateTime.Now.ToString();
            DDebug.Log("Login: Editor login " + timeNow, this);
            APIDataBase_Ctrl.ValidateUser_Req(CurrSession_persist.deviceId, OnUpdatePersistFromApi);
            #endregion
        }
        else
        {
            #region Actualizar el jugador guardado en el dispositivo
            string timeNow = DateTime.Now.ToString();
            DDebug.Log("Login: Editor login resync" + timeNow, this);
            APIDataBase_Ctrl.ValidateUser_Req(CurrSession_persist.deviceId, OnUpdatePersistFromApi);
            #endregion
        }
        // The Login screen is set right after the request is sent, and the response callback later
        // switches to Connect on success.
        UI_persist.SetCurrentScreen(RSP.ScreenName.Login);
    }
    #endregion

    #region > INTERNAL_EVENTS <

    public void AuthenticationFail(string s)
    {
        DDebug.Log("Login: GoogleSignInFailure- " + s);
        // Both handlers are removed whatever the outcome, so one subscription handles exactly one
        // sign-in result.
        GPGManager.authenticationSucceededEvent -= AuthenticationSuccess;
        GPGManager.authenticationFailedEvent -= AuthenticationFail;
        DDebug.Log("Login: GoogleSignInFailure- " + s, this);
        messages_Ctrl.ShowAlertmessage("Es necesario iniciar sesión en Play Juegos ", StartPlayServices);
    }

    public void AuthenticationSuccess(string s)
    {
        DDebug.Log("Login: GoogleSignInSusses- " + s);
        GPGManager.authenticationSucceededEvent -= AuthenticationSuccess;
        GPGManager.authenticationFailedEvent -= AuthenticationFail;

        GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo();
        // The Play Games player id overwrites the session device id and becomes the id sent for
        // validation.
        CurrSession_persist.deviceId = playerInfo.playerId;

        DDebug.Log("Login: MyGooglePlayerId= " + playerInfo.playerId);
        APIDataBase_Ctrl.ValidateUser_Req(CurrSession_persist.deviceId, OnUpdatePersistFromApi);
    }

    public void AuthenticationFailIOS(string s)
    {

    }

    public void AuthenticationSuccessIOS()
    {

    }

    /// <summary>
    /// Callback for every ValidateUser_Req in this class; status true means the backend accepted
    /// the id, and message carries the server text on failure.
    /// </summary>
    public void OnUpdatePersistFromApi(bool status, string message)
    {
        if (status)
        {
            DDebug.Log("Login: Ready ApiResponse(message:" + message + " status:" + status + ")", this);
            // The session data is loaded and refreshed before the screen changes and
            // onLoginComplete fires, so anything reacting to login already sees the updated car
            // and power-up selection.
            CurrSession_persist.LoadSavedAppData();
            CurrSession_persist.UpdateSelectedCar();
            CurrSession_persist.UpdateSelectedPowerUps();

            // DESIGN EVENT
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_LOGIN);

            UI_persist.SetCurrentScreen(RSP.ScreenName.Connect);
            UI_persist.onLoginComplete();

            ResolvePendings();
        }
        else
        {
            DDebug.Log("Login: ApiResponse(message:" + message + " status:" + status + ")", this);
            // An exact string comparison: only this message starts registration, and any other
            // failure text goes to the connection alert.
            if (message == "User not found")
            {
                GoToTermsAndConditions();
            }
            else
            {
                messages_Ctrl.ShowAlertmessage("Verifica tu conexión a Internet e intenta de nuevo", () =>
                {
                    if (!CurrSession_persist.isRunningOnEditor)
                    {
                        // On a device the retry sends again the hardware id sent from
                        // StartPlayServices.
                        StartPlayServices();
                    }
                    else
                    {
                        StartPlayServices();
                    }
                });
            }
        }
    }

    private void ResolvePendings()
    {
        if (CurrSession_persist.appData.isPendingPowerUpUses)
        {
        }
    }


    public void GoToTermsAndConditions()
    {
        // The terms object is activated before the animator flag is set.
        anim_TermyCond.SetActive(true);
        animatorRoot.SetBool("boolToTyC", true);
    }
    public void AcceptTermsAndConditions()
    {
        // Registration starts only after the terms are accepted.
        register_Ctrl.GoToRegister();
    }

   
    #endregion
}
