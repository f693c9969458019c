/*
 * Registers the player with the game server and finishes login. StartPlayServices sends a
 * create-user request with the typed name, a device token and an id: the tester id inside the
 * editor, and the device's unique identifier elsewhere. The Play Games callbacks send the same
 * request with the signed-in player's id. Every reply lands in OnUpdatePersistFromApi, which loads
 * session data on success, validates an existing user with the same id, and offers a retry
 * otherwise.
 */
using UnityEngine;
using GameAnalyticsSDK;
using Prime31;

/// <summary>
/// Controller Register of the user.
/// </summary>
public class Register_Ctrl : MonoBehaviour
{
    /// Atributos
    /// 
    public string m_TesterStoreId;
    public Home_Ctrl home_Ctrl;
    public Messages_Ctrl messages_Ctrl;
    public UIInputField_view inputFieldUI;
    public AudioManager audioManager;

    public Animator animatorRoot;

    #region METODOS
    #region PLAY SERVICES
    /// <summary>
    /// Starts the registration of the user on the server.
    /// </summary>
    public void StartPlayServices()
    {
        // This flag decides which id the create, retry and validate requests use.
        CurrSession_persist.isRunningOnEditor = Application.isEditor;
        DDebug.Log("Register: RunningInEditor= "+ CurrSession_persist.isRunningOnEditor);

        audioManager.playMenuMusic();



        // On a device only the token goes into the session; the id comes straight from SystemInfo,
        // which is why validation reads SystemInfo again instead of deviceId.
        if (!CurrSession_persist.isRunningOnEditor)
        {
            CurrSession_persist.deviceToken = "myDeviceToken";
            APIDataBase_Ctrl.CreateUser_Req(inputFieldUI.GetInputText(),
                CurrSession_persist.deviceToken, SystemInfo.deviceUniqueIdentifier,
                OnUpdatePersistFromApi);
        }
        else
        {
            //Version de Tester
            CurrSession_persist.deviceId = m_TesterStoreId;
            CurrSession_persist.deviceToken = "<TESTER_DEVICE_TOKEN>";
            APIDataBase_Ctrl.CreateUser_Req(inputFieldUI.GetInputText(), 
                CurrSession_persist.deviceToken, CurrSession_persist.deviceId,
                                            OnUpdatePersistFromApi);
        }

        // The screen is set right after sending, before any reply arrives.
        UI_persist.SetCurrentScreen(RSP.ScreenName.Login);
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// Runs when the google login interaction fails.
    /// </summary>
    public void AuthenticationFail(string s)
    {
        //Borrando Suscripcion.
        GPGManager.authenticationSucceededEvent -= AuthenticationSuccess;
        // Both handlers unsubscribe, so neither runs again; the alert's action restarts
        // StartPlayServices.
        GPGManager.authenticationFailedEvent -= AuthenticationFail;
        DDebug.Log("Register: GoogleSignInFailure- " + s, this);
        messages_Ctrl.ShowAlertmessage("Es necesario iniciar sesión en Play Juegos ", StartPlayServices);
    }
    /// <summary>
    /// Runs when the google login interaction completes.
    /// </summary>
    /// this callback will not trigger again.
    public void AuthenticationSuccess(string s)
    {
        //Borrando Suscripcion.
        GPGManager.authenticationSucceededEvent -= AuthenticationSuccess;
        GPGManager.authenticationFailedEvent -= AuthenticationFail;

        DDebug.Log("Register: GoogleSignInSusses-" + s, this);
        GPGPlayerInfo mgpPlayerInfos = PlayGameServices.getLocalPlayerInfo();
        // The Play Games player id becomes the session's deviceId and is the id sent to the
        // server.
        CurrSession_persist.deviceId = mgpPlayerInfos.playerId;

        DDebug.Log("MyGooglePlayerId:" + mgpPlayerInfos.playerId);
        CurrSession_persist.deviceToken = "<DEVICE_TOKEN>";
        APIDataBase_Ctrl.CreateUser_Req(inputFieldUI.GetInputText(), CurrSession_persist.deviceToken, CurrSession_persist.deviceId, OnUpdatePersistFromApi);

    }

    #endregion

    /// <summary>
    /// Process from the server.
    /// </summary>
    /// <param name="status"> The code.</param>
    /// <param name="message">What is happen.</param>
    public void OnUpdatePersistFromApi(bool status, string message)
    {
        if (status)
        {
            DDebug.Log("Register: Ready ApiResponse(message:" + message + " status:" + status + ")", this);
            // Session data is loaded first, then the selected car and power-ups are refreshed, and
            // only then is the UI told that login finished.
            CurrSession_persist.LoadSavedAppData();
            CurrSession_persist.UpdateSelectedCar();
            CurrSession_persist.UpdateSelectedPowerUps();
            GameAnalytics.NewDesignEvent(RSPGameAnalytics_EventNames.PAGE_REGISTER);
            inputFieldUI.HideLoading();
            UI_persist.SetCurrentScreen(RSP.ScreenName.Register);
            UI_persist.onLoginComplete();
        }
        else
        {
            DDebug.Log("Register: ApiResponse(message:" + message + " status:" + status + ")", this);
            // An "already exists" reply signs in the user that this device made, with the id that
            // the create request sent.
            if (message != "User already exists")
            //En caso de error se vuelve a interntar hasta que exista conecion o se cancele.
            {

                inputFieldUI.HideLoading();
                // The retry sends the same request StartPlayServices would, and its reply comes
                // back here, so each failure shows the alert again.
                messages_Ctrl.ShowAlertmessage("Verifica tu coneccion a Internet", () =>
                {
                    if (!CurrSession_persist.isRunningOnEditor)
                    {
                        CurrSession_persist.deviceToken = "myDeviceToken";
                        APIDataBase_Ctrl.CreateUser_Req(inputFieldUI.GetInputText(),
                            CurrSession_persist.deviceToken, SystemInfo.deviceUniqueIdentifier,
                            OnUpdatePersistFromApi);
                    }
                    else
                    {
                        //Version de Tester
                        CurrSession_persist.deviceId = m_TesterStoreId;
                        CurrSession_persist.deviceToken = "<TESTER_DEVICE_TOKEN>";
                        APIDataBase_Ctrl.CreateUser_Req(inputFieldUI.GetInputText(), CurrSession_persist.deviceToken,
                                                        CurrSession_persist.deviceId, OnUpdatePersistFromApi);
                    }
                }
                );
            }
            else
            {
                // The validate reply also returns here, so a success finishes login the same way
                // as a new account.
                APIDataBase_Ctrl.ValidateUser_Req(CurrSession_persist.isRunningOnEditor ? CurrSession_persist.deviceId : SystemInfo.deviceUniqueIdentifier, OnUpdatePersistFromApi);
            }
        }
    }

    public void GoToRegister()
    {


        animatorRoot.SetBool("boolToRegister", true);

        UI_persist.SetCurrentScreen(RSP.ScreenName.Register);
    }

    #endregion
}
