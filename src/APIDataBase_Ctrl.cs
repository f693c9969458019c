/*
 * Sends every game-to-server call through static Req/Res pairs that allow only one request at a
 * time. Each Req method returns early with a log line when m_isBusy is set. Otherwise it sets the
 * flag, builds a request model, subscribes its Res handler to an event on APIUser_Ctrl_v4 or
 * APIChallenge_Ctrl_v4, sends the request and stores the caller's callback in the shared
 * m_onComplete slot. Each Res handler unsubscribes itself. On success it copies the returned data
 * into CurrSession_persist and, for most calls, refreshes the server clock. It then clears
 * m_isBusy and invokes the callback with the status and message. StopAllRequests releases the busy
 * flag without waiting for a response.
 */
using System.Collections.Generic;
using UnityEngine;
using Api4;


public static class APIDataBase_Ctrl
{
    /// <summary>
    /// Colour passed to DDebug.Log for this class's trace lines.
    /// </summary>
    private static LorbeNix.DHTMLColor debugColor = LorbeNix.DHTMLColor.Red_Salmon;

    /// <summary>
    /// Set to true only after a successful create or validate response, and never cleared here.
    /// APIConnector_v4.POST reads it to decide whether to attach the bearer token.
    /// </summary>
    private static bool m_userIsLogged;

    public static bool userIsLogged
    {
        get
        {
            return m_userIsLogged;
        }
    }

    /// <summary>
    /// Gate shared by all Req methods. It is true from the moment a request is sent until its Res
    /// handler runs or StopAllRequests is called. While it is true, every Req call is dropped with
    /// only a log line, and that caller's callback is never invoked.
    /// </summary>
    private static bool m_isBusy;

    public static bool isBusy
    {
        get
        {
            return m_isBusy;
        }
    }


    private const string statusTrue = "true";
    private const string messageDone = "done";
    private const string messageBusy = "APIDataBase_ctrl: Now there are request in process.";


    //Callbacks
    public delegate void OnApiResponse(bool status, string message);
    /// <summary>
    /// Single callback slot shared by all requests. Each Req overwrites it, and whichever handler
    /// runs next invokes what is stored at that moment. Every handler null-checks it, so passing
    /// null as onComplete is allowed.
    /// </summary>
    private static OnApiResponse m_onComplete;

    /// <summary>
    /// Builds a diagnostic line with the busy flag and the methods in the stored callback's
    /// invocation list, or the text "null" when no callback is stored.
    /// </summary>
    public static string GetDelegateInfo()
    {
        string debugInfo = "ApiData isBusy=" + isBusy + " -ResponseDelegate: ";
        if (m_onComplete != null)
        {
            debugInfo += DDebug.DelegatesList(m_onComplete.GetInvocationList());
        }
        else
        {
            debugInfo += "null";
        }
        return debugInfo;
    }

    /// <summary>
    /// Stop all requests!
    /// </summary>
    public static void StopAllRequests()
    {
        // Stops the connector's waiting and timeout coroutines and drops its pending callback.
        // Clearing m_isBusy afterwards lets the next Req call go through.
        Api4.APIConnector_v4.instance.ForceRequestStop();
        m_isBusy = false;
    }

    #region UserControl

    /// <summary>
    /// Registers a new user for this device, then stores the returned session data through
    /// CreateUser_Res.
    /// </summary>
    public static void CreateUser_Req(string userName, string deviceToken, string deviceId, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        APIModelUserCreate_Req req = new APIModelUserCreate_Req();
        req.deviceId = deviceId;
        req.userName = userName;
        // Every platform other than Android, the editor and desktop included, reports "IOS".
        if (Application.platform == RuntimePlatform.Android)
        {
            req.deviceType = "ANDROID";
        }
        else
        {
            req.deviceType = "IOS";
        }
        req.deviceToken = deviceToken;

        // Subscribed once per request; CreateUser_Res removes the subscription as its first step,
        // so a later call does not stack handlers.
        APIUser_Ctrl_v4.instance.onCreateUser += CreateUser_Res;
        APIUser_Ctrl_v4.instance.APIUserCtrlCreateUser_Req(req);

        // The callback is stored only after the request call returns. The handler reads
        // m_onComplete, so this caller's callback is reached only if the response arrives after
        // this line.
        m_onComplete = onComplete;
    }

    /// <summary>
    /// On success it marks the user as logged in, which turns on the Authorization header in
    /// APIConnector_v4.POST. It also replaces the session's game parameters and user data.
    /// </summary>
    private static void CreateUser_Res(APIErrorMessageModel resErr, APIModelUserData_Res res)
    {
        APIUser_Ctrl_v4.instance.onCreateUser -= CreateUser_Res;

        // resErr.status alone decides success; res is read only in this branch.
        if (resErr.status)
        {
            m_userIsLogged = true;
            CurrSession_persist.gameData = res.generalParameters;
            CurrSession_persist.userData = res.userData;
            UpdateCurrentUnixTime(res.serverCurrentTime);
            // Busy is cleared before the callback so the callback can start another request
            // straight away without being rejected.
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: CreateUser_Res", debugColor);
    }

    #endregion



    #region LoginControl

    /// <summary>
    /// Logs an existing device back in by its id; the response is handled exactly like account
    /// creation.
    /// </summary>
    public static void ValidateUser_Req(string deviceId, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        APIModelUserValidateLogin_Req req = new APIModelUserValidateLogin_Req();
        req.deviceId = deviceId;

        // Removing before adding keeps at most one ValidateUser_Res subscription even if an
        // earlier validate was never answered, because removing a handler that is not attached
        // does nothing.
        APIUser_Ctrl_v4.instance.onValidateUserData -= ValidateUser_Res;
        APIUser_Ctrl_v4.instance.onValidateUserData += ValidateUser_Res;
        APIUser_Ctrl_v4.instance.APIUserCtrlValidateUser_Req(req);

        m_onComplete = onComplete;
    }

    /// <summary>
    /// Same success path as CreateUser_Res: logged-in flag, game parameters, user data and server
    /// time, then the callback.
    /// </summary>
    private static void ValidateUser_Res(APIErrorMessageModel resErr, APIModelUserData_Res res)
    {
        APIUser_Ctrl_v4.instance.onValidateUserData -= ValidateUser_Res;
        if (resErr.status)
        {
            m_userIsLogged = true;
            CurrSession_persist.gameData = res.generalParameters;
            CurrSession_persist.userData = res.userData;
            UpdateCurrentUnixTime(res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: ValidateUser_Res", debugColor);
    }

    #endregion

    #region OpponentControl

    public static bool trampaEnable = true;

    /// <summary>
    /// For trampa
    /// </summary>
    public static bool trampaUnlockChar = false;
    /// <summary>
    /// for trampa
    /// </summary>
    public static bool trampaAddPowerups = false;

    /// <summary>
    /// Requests opponent data; no request model is needed, so only the handler and callback are set
    /// up.
    /// </summary>
    public static void GetOpponent_Req(OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        APIChallenge_Ctrl_v4.Instance.onGetOpponent += GetOpponent_Res;
        APIChallenge_Ctrl_v4.Instance.GetOpponentData_Req();

        m_onComplete = onComplete;
        DDebug.Log("APIDataBase_ctrl: ValidateUser_Res", debugColor);
    }

    private static void GetOpponent_Res(APIErrorMessageModel resErr, APIModelChallengeGetOpponent_Res res)
    {
        APIChallenge_Ctrl_v4.Instance.onGetOpponent -= GetOpponent_Res;

        if (resErr.status)
        {
            // The opponent list is replaced as a whole with the server's array.
            CurrSession_persist.opponents = res.opponentsArray;

            //TRAMPA
            if (trampaUnlockChar)
            {
                // Runs only when trampaUnlockChar is set, after the opponents are stored and
                // before the callback, so the callback sees whatever it changes.
                HEPersistBuilderUtil.UnlockCharacters();
            }
            //TRAMPA
            if (trampaAddPowerups)
            {
                // Runs only when trampaAddPowerups is set, at the same point in the order as the
                // character unlock.
                HEPersistBuilderUtil.AddPowerups();
            }


            UpdateCurrentUnixTime(res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: GetOpponent_Res", debugColor);
    }

    #endregion


    #region UpdateUser


    /// <summary>
    /// Sends a new user name and optional picture; only the profile part of the session user data
    /// is updated.
    /// </summary>
    public static void UpdateUser_Req(string userName, Texture2D image, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;


        APIModelUserUpdateData_Req req = new APIModelUserUpdateData_Req();
        req.userName = userName;
        // A null image sends an empty string in the image field rather than omitting it.
        if (image != null)
        {
            req.image = System.Text.Encoding.UTF8.GetString(image.EncodeToPNG());
        }
        else
        {
            req.image = string.Empty;
        }

        APIUser_Ctrl_v4.instance.onUpdateUserData += UpdateUser_Res;
        APIUser_Ctrl_v4.instance.APIUserCtrlUpdateUserData_Req(req);

        m_onComplete = onComplete;
    }

    /// <summary>
    /// Requires CurrSession_persist.userData to be set by an earlier create or validate, since only
    /// its profile member is assigned here.
    /// </summary>
    private static void UpdateUser_Res(APIErrorMessageModel resErr, APIModelUpdateUser_Res res)
    {
        APIUser_Ctrl_v4.instance.onUpdateUserData -= UpdateUser_Res;

        if (resErr.status)
        {
            CurrSession_persist.userData.profile = res.userProfile;
            UpdateCurrentUnixTime(res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: UpdateUser_Res", debugColor);
    }

    #endregion









    #region PostRace


    /// <summary>
    /// The request carries the race result, the selected power-ups and the selected character.
    /// </summary>
    public static void AfterRace_Req(ChallengeRaceResult_smodel raceResult,
                                            DrivePerformance_smodel drivePerformance,
                                            List<UserPowerUps_smodel> userPowerUpsSelected,
                                            UserCharacter_smodel carUserSelected,
                                            OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;


        APIModelChallengeAfterRace_Req req = new APIModelChallengeAfterRace_Req();
        req.raceResult = raceResult;
        req.userPowerUps = userPowerUpsSelected;
        req.character = carUserSelected;

        APIChallenge_Ctrl_v4.Instance.onResultAfterRace += AfterRace_Res;
        APIChallenge_Ctrl_v4.Instance.AfterRace_Req(req);


        m_onComplete = onComplete;
    }

    /// <summary>
    /// Applies the post-race state. Power-ups are merged by code, while characters, statistics and
    /// envelopes are replaced outright.
    /// </summary>
    private static void AfterRace_Res(APIErrorMessageModel resErr, APIModelChallengeResultAfterRace_Res res)
    {
        APIChallenge_Ctrl_v4.Instance.onResultAfterRace -= AfterRace_Res;

        if (resErr.status)
        {
            CurrSession_persist.userData.status = res.userStatus;
            // Only power-ups already in the local list are updated. Example: local codes [1, 2, 3]
            // and response codes [2, 5] leave 1 and 3 untouched, replace 2, and drop 5.
            for (int i = 0; i < res.userPowerUps.Count; i++)
            {
                int index = CurrSession_persist.userData.userPowerUps.FindIndex(f => f.code == res.userPowerUps[i].code);
                if (index >= 0)
                {
                    CurrSession_persist.userData.userPowerUps[index] = res.userPowerUps[i];
                }
            }
            CurrSession_persist.userData.userCharacters = res.userCharacters;
            CurrSession_persist.userData.statistics = res.userStatistics;
            CurrSession_persist.userData.userEnvelopes = res.userEnvelopes;
            // The single envelope won in this race goes to a session-level field, separate from
            // the user's envelope list assigned just above.
            CurrSession_persist.userEnvelopeWon = res.envelopeWon.envelope;

            UpdateCurrentUnixTime(res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: AfterRace_Res", debugColor);
    }

    /// <summary>
    /// Tutorial variant of the post-race call. Only the collected coin count is sent, and only
    /// status and statistics come back.
    /// </summary>
    public static void TutorialAfterRace_Req(int collectedCoins, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;


        APITutorialRaceResult_req req = new APITutorialRaceResult_req();
        req.collectedCoins = collectedCoins;

        APIChallenge_Ctrl_v4.Instance.onTutorialResultAfterRace += TutorialAfterRace_Res;
        APIChallenge_Ctrl_v4.Instance.TutorialAfterRace_Req(req);

        m_onComplete = onComplete;
    }

    private static void TutorialAfterRace_Res(APIErrorMessageModel resErr, APITutorialRaceResult_res res)
    {
        APIChallenge_Ctrl_v4.Instance.onTutorialResultAfterRace -= TutorialAfterRace_Res;

        if (resErr.status)
        {
            CurrSession_persist.userData.status = res.status;
            CurrSession_persist.userData.statistics = res.statistics;

            UpdateCurrentUnixTime(res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: TutorialAfterRace_Res", debugColor);
    }


    #endregion



    #region OpenEnvelope



    /// <summary>
    /// Builds the envelope request from the open id, the chosen action and the cost sent to the
    /// server.
    /// </summary>
    public static void EnvelopOpen_Req(int openId, EnvelopAction envelopeAction, int envelopOpenCost, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;


        APIOpenEnvelop_Req req = new APIOpenEnvelop_Req();
        req.userEnvelope = new UserEnvelopForOpen_smodel();
        req.userEnvelope.openId = openId;
        // isOpen is true only for EnvelopAction.Open; any other action value sends false.
        req.userEnvelope.isOpen = (envelopeAction == Api4.EnvelopAction.Open);
        req.userEnvelope.envelopeCost = envelopOpenCost;

        APIChallenge_Ctrl_v4.Instance.onEnvelopOpen += EnvelopOpen_Res;
        APIChallenge_Ctrl_v4.Instance.EnvelopOpen_Req(req);


        m_onComplete = onComplete;
    }

    /// <summary>
    /// Replaces five user collections and rebuilds lastEnvelopContentWon from scratch, so nothing
    /// from a previously opened envelope carries over.
    /// </summary>
    private static void EnvelopOpen_Res(APIErrorMessageModel resErr, APIModelEnvelopContent_Res res)
    {
        APIChallenge_Ctrl_v4.Instance.onEnvelopOpen -= EnvelopOpen_Res;

        if (resErr.status)
        {
            CurrSession_persist.userData.userEnvelopes = res.userEnvelopes;
            CurrSession_persist.userData.userPowerUps = res.userPowerUps;
            CurrSession_persist.userData.userCharacters = res.userCharacters;
            CurrSession_persist.userData.status = res.status;
            CurrSession_persist.userData.statistics = res.statistics;

            CurrSession_persist.lastEnvelopContentWon = new EnvelopContent_smodel();

            CurrSession_persist.lastEnvelopContentWon.powerUps = res.powerUps;
            CurrSession_persist.lastEnvelopContentWon.powerUpsXp = res.powerUpsXp;
            CurrSession_persist.lastEnvelopContentWon.newPowerUps = res.newPowerUps;
            CurrSession_persist.lastEnvelopContentWon.newCharacters = res.newCharacters;

            UpdateCurrentUnixTime(res.serverCurrentTime);
            Debug.Log("serverCurrentTime=" + res.serverCurrentTime);
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        DDebug.Log("APIDataBase_ctrl: EnvelopOpen_Req", debugColor);
    }


    #endregion





    #region In-App Purchases 


    /// <summary>
    /// Reports a purchased product id to the server as inAppAcquired.
    /// </summary>
    public static void GetApiInApp_Req(int product_id, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        APIInApps_Req req = new APIInApps_Req();
        req.inAppAcquired = product_id;

        APIUser_Ctrl_v4.instance.onGetInApp += GetApiInApp_Res;
        APIUser_Ctrl_v4.instance.GetApiInApp_Req(req);

        m_onComplete = onComplete;

    }


    /// <summary>
    /// Unlike the other handlers, the returned status goes into CurrSession_persist.newUserStatus
    /// rather than userData.status, and the server time is not refreshed.
    /// </summary>
    public static void GetApiInApp_Res(APIErrorMessageModel resErr, APIInApps_Res res)
    {
        APIUser_Ctrl_v4.instance.onGetInApp -= GetApiInApp_Res;

        if (resErr.status)
        {

            CurrSession_persist.newUserStatus = res.userStatus;
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: GetInApp");

    }


    #endregion





    #region PowerUpsControl



    /// <summary>
    /// Asks the server to upgrade the power-up with the given code.
    /// </summary>
    public static void UpgradePowerUp_Req(int powerUpCode, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        PowerUpUpgrade_req req = new PowerUpUpgrade_req();
        req.code = powerUpCode;

        APIUser_Ctrl_v4.instance.onUpgradePowerUp += UpgradePowerUp_Res;
        APIUser_Ctrl_v4.instance.UpgradePowerUp_Req(req);

        m_onComplete = onComplete;
    }

    public static void UpgradePowerUp_Res(APIErrorMessageModel resErr, PowerUpUpgrade_res res)
    {
        APIUser_Ctrl_v4.instance.onUpgradePowerUp -= UpgradePowerUp_Res;

        if (resErr.status)
        {
            // The whole power-up list is replaced, not merged by code as in AfterRace_Res. The
            // server time is not refreshed here.
            CurrSession_persist.userData.status = res.status;
            CurrSession_persist.userData.userPowerUps = res.userPowerUps;
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }

        DDebug.Log("APIDataBase_ctrl: UpgradePowerup", debugColor);
    }

    #endregion


    #region Coins 



    /// <summary>
    /// Sends the coin amount earned for a watched video as coinsPerViewAds. Only the user status
    /// comes back.
    /// </summary>
    public static void GetApiVideoCoinsGameplay_Req(int reqCoins, OnApiResponse onComplete)
    {
        if (m_isBusy)
        {
            Debug.Log(messageBusy);
            return;
        }
        m_isBusy = true;

        APICoinsVideoGameplay_Req req = new APICoinsVideoGameplay_Req();
        req.coinsPerViewAds = reqCoins;


        APIUser_Ctrl_v4.instance.onGetVideoCoinsGameplay += GetApiVideoCoinsGameplay_Res;
        APIUser_Ctrl_v4.instance.GetApiVideoCoinsGameplay_Req(req);

        m_onComplete = onComplete;
    }


    public static void GetApiVideoCoinsGameplay_Res(APIErrorMessageModel resErr, APICoinsVideoGameplay_Res res)
    {
        APIUser_Ctrl_v4.instance.onGetVideoCoinsGameplay -= GetApiVideoCoinsGameplay_Res;

        if (resErr.status)
        {
            CurrSession_persist.userData.status = res.userStatus;
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        else
        {
            m_isBusy = false;
            if (m_onComplete != null)
            {
                m_onComplete(resErr.status, resErr.message);
            }
        }
        DDebug.Log("APIDataBase_ctrl: GetVideoCoinsGameplay", debugColor);
    }





    #endregion


    #region helpers

    /// <summary>
    /// Lower bound for a believable server timestamp. Any value at or below it, such as 0, is
    /// treated as absent.
    /// </summary>
    const int minUnixDate = 1475096400;

    /// <summary>
    /// Example: a response with serverCurrentTime 0 fails the comparison, so currServerTime keeps
    /// its previous value and an error is logged. Any larger value is stored and logged as readable
    /// time text.
    /// </summary>
    private static void UpdateCurrentUnixTime(int serverCurrentTime)
    {
        if (serverCurrentTime > minUnixDate)
        {
            CurrSession_persist.currServerTime = serverCurrentTime;
            DDebug.Log("APIDataBase_ctrl: SeverTime " + LorbeNix.DTime.UnixSecondsToTimeText(serverCurrentTime), debugColor);
        }
        else
        {
            DebugNoTimeFromServer();
        }
    }

    /// <summary>
    /// Error-level log so a missing server time stands out from the normal trace lines.
    /// </summary>
    private static void DebugNoTimeFromServer()
    {
        Debug.LogError("APIDataBase_ctrl: No time from Server");
    }

    #endregion


}
