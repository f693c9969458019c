/*
 * Wraps four game-server calls (challenge opponent, challenge result, tutorial result, envelope
 * opening) in one singleton that survives scene loads. Each call comes as a pair. The _Req method
 * turns its request model into JSON and hands the URL and body to the APIConnector_v4, passing its
 * matching _Res method as the callback. The _Res method sorts the raw reply through
 * GetErrorMessage. It then raises its event with either an error and a null model, or a success
 * and the parsed model.
 */
using UnityEngine;
using System;
namespace Api4
{
    public class APIChallenge_Ctrl_v4 : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector before any request is made; every URL is its serverUrl plus an
        /// endpoint path.
        /// </summary>
        public APIConnector_v4 api;
        #region Singleton
        static APIChallenge_Ctrl_v4 m_instance = null;

        public static APIChallenge_Ctrl_v4 Instance
        {
            get { return m_instance; }
        }

        void Awake()
        {
            // The first instance is kept. A later copy destroys its whole GameObject and returns
            // before reaching DontDestroyOnLoad.
            if (m_instance != null && m_instance != this)
            {
                Destroy(this.gameObject);
                return;
            }
            else
            {
                m_instance = this;
            }
            DontDestroyOnLoad(this.gameObject);
        }
        #endregion
        #region Error
        /// <summary>
        /// Sorts a raw reply into three cases: no reply, plain text, or JSON. Callers treat any
        /// non-null message as a failure.
        /// </summary>
        APIErrorMessageModel GetErrorMessage(string apiResult)
        {
            APIErrorMessageModel final = new APIErrorMessageModel();
            // An empty or null reply becomes a "Network Error" failure.
            if (apiResult == string.Empty || apiResult == null)
            {
                final.status = false;
                final.message = "Network Error";
            }
            else if (apiResult[0] != '{' && apiResult[0] != '[')
            {
                final.status = false;
                final.message = apiResult;
            }
            else
            {
                // A JSON reply is read as the error model. A success body must leave message null,
                // so the caller parses the same text again as the real response.
                final = JsonUtility.FromJson<APIErrorMessageModel>(apiResult);
            }
            return final;
        }
        #endregion

        #region Api Challenge Get Opponents
        public delegate void OnGetOpponent(APIErrorMessageModel err, APIModelChallengeGetOpponent_Res res);
        public event OnGetOpponent onGetOpponent;

        public void GetOpponentData_Req()
        {
            // This endpoint takes no request data, so an empty body is posted.
            string jsonData = string.Empty;
            api.POST(api.serverUrl + "challenge/get-opponent", jsonData, GetOpponentData_Res);
        }

        public void GetOpponentData_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            // Any message, even one read from a JSON body, goes to listeners with a null response.
            // The event is invoked directly, so a listener must be subscribed before the reply
            // arrives.
            if (apiErrorMsg.message != null)
            {
                onGetOpponent.Invoke(apiErrorMsg, null);
            }
            else
            {
                // Message is already null at this point, so the status and text are always set
                // before the reply is parsed as the response model.
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onGetOpponent.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelChallengeGetOpponent_Res>(result));
            }
        }
        #endregion

        #region Api Challenge After Race
        public delegate void OnResultAfterRace(APIErrorMessageModel err, APIModelChallengeResultAfterRace_Res res);
        public event OnResultAfterRace onResultAfterRace;

        public void AfterRace_Req(APIModelChallengeAfterRace_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "challenge/after-race", jsonData, AfterRace_Res);
        }

        public void AfterRace_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            // Same sorting as the opponent reply; only a reply whose message stays null is parsed
            // as a race result.
            if (apiErrorMsg.message != null)
            {
                onResultAfterRace.Invoke(apiErrorMsg, null);
            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onResultAfterRace.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelChallengeResultAfterRace_Res>(result));
            }
        }
        #endregion

        #region Api Challenge Tutorial After Race
        public delegate void OnTutorialResultAfterRace(APIErrorMessageModel err, APITutorialRaceResult_res res);
        public event OnTutorialResultAfterRace onTutorialResultAfterRace;

        public void TutorialAfterRace_Req(APITutorialRaceResult_req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "challenge/tutorial-after-race", jsonData, TutorialAfterRace_Res);
        }

        public void TutorialAfterRace_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            // Same sorting again; success gives the tutorial race result parsed from the reply.
            if (apiErrorMsg.message != null)
            {
                onTutorialResultAfterRace.Invoke(apiErrorMsg, null);
            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onTutorialResultAfterRace.Invoke(apiErrorMsg, JsonUtility.FromJson<APITutorialRaceResult_res>(result));
            }
        }
        #endregion

        #region Api Envelope Unlock / Open
        public delegate void OnEnvelopOpen(APIErrorMessageModel err, APIModelEnvelopContent_Res res);
        public event OnEnvelopOpen onEnvelopOpen;

        public void EnvelopOpen_Req(APIOpenEnvelop_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            // The request model is sent as JSON to envelope/open.
            api.POST(api.serverUrl + "envelope/open", jsonData, EnvelopOpen_Res);
        }

        public void EnvelopOpen_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            // A failure reaches listeners with a null content model; otherwise the reply is parsed
            // as the envelope's content.
            if (apiErrorMsg.message != null)
            {
                onEnvelopOpen.Invoke(apiErrorMsg, null);
            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onEnvelopOpen.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelEnvelopContent_Res>(result));
            }
        }
        #endregion
    }
}
