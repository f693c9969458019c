/*
 * Persistent singleton that bridges request models and server calls. Each _Req method serializes
 * its model with JsonUtility and passes it to api.POST, with the matching _Res method as callback.
 * Each _Res runs the raw reply through GetErrorMessage. A non-null message goes out as an error
 * with a null result. Otherwise the message and status are set to success and the reply is parsed
 * into that endpoint's model. The result is raised through the endpoint's event, which needs a
 * subscriber by then, because Invoke is called on it directly.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Xml.Serialization;
namespace Api4
{
    public class APIUser_Ctrl_v4 : MonoBehaviour
    {
        /// <summary>
        /// Connector that sends the requests; it must be assigned before any _Req call, since
        /// serverUrl and POST are read from it.
        /// </summary>
        public APIConnector_v4 api;
        #region Singleton
        static APIUser_Ctrl_v4 m_instance = null;

        public static APIUser_Ctrl_v4 instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The first instance stays and survives scene loads; any later copy destroys its whole
        /// GameObject and stops there.
        /// </summary>
        void Awake()
        {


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
        /// Sorts a raw reply into three cases: null or empty, not JSON, and JSON. Only the JSON
        /// case can yield a null message, which callers treat as success.
        /// </summary>
        APIErrorMessageModel GetErrorMessage(string apiResult)
        {
            APIErrorMessageModel final = new APIErrorMessageModel();
            // A null or empty reply has no text to show, so it is reported as a network failure.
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
                // Parses the reply as an error model; a success body with no message key leaves
                // message null, which callers read as success. A reply that contains a message key
                // is routed to the error path even when its status is true.
                final = JsonUtility.FromJson<APIErrorMessageModel>(apiResult);
            }
            return final;
        }
        #endregion
        #region Api User Validate login
        public delegate void OnGetUserData
        (APIErrorMessageModel error, APIModelUserData_Res res);
        public event OnGetUserData onValidateUserData;

        /// <summary>
        /// Logs in by device id; the reply arrives later on APIUserCtrlValidateUser_Res.
        /// </summary>
        public void APIUserCtrlValidateUser_Req(APIModelUserValidateLogin_Req req)
        {

            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "user/login", jsonData, APIUserCtrlValidateUser_Res);
        }

        public void APIUserCtrlValidateUser_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);

            // Any message, whether network text, raw text or a JSON message field, counts as
            // failure, and no data model is parsed.
            if (apiErrorMsg.message != null)
            {
                onValidateUserData.Invoke(apiErrorMsg, null);

            }
            else
            {
                // On this branch the message is always null, so the success text and status true
                // are set before the full parse.
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                // The same reply string is parsed a second time, now as the full user-and-catalog
                // model.
                onValidateUserData.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelUserData_Res>(result));
            }
        }


        #endregion

        #region GetRankings

        public delegate void OnGetRanking(APIErrorMessageModel err, Ranking_Res res);
        public event OnGetRanking onGetRanking;

        /// <summary>
        /// Ranking takes no parameters, so an empty string is posted as the body.
        /// </summary>
        public void ADTAPIRanking_Req()
        {
            string jsonData = string.Empty;
            api.POST(api.serverUrl + "ranking/get-ranking", jsonData, ADTAPIRanking_Res);
        }

        public void ADTAPIRanking_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            if (apiErrorMsg.message != null)
            {
                onGetRanking.Invoke(apiErrorMsg, null);
            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onGetRanking.Invoke(apiErrorMsg, JsonUtility.FromJson<Ranking_Res>(result));
            }
        }


        #endregion

        #region Api User Create User
        public delegate void OnCreateUser
(APIErrorMessageModel err, APIModelUserData_Res res);
        public event OnCreateUser onCreateUser;

        /// <summary>
        /// Registers a new user; the reply has the same shape as login and is parsed as
        /// APIModelUserData_Res.
        /// </summary>
        public void APIUserCtrlCreateUser_Req(APIModelUserCreate_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "user/register", jsonData, APIUserCtrlCreateUser_Res);
        }

        public void APIUserCtrlCreateUser_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);

            if (apiErrorMsg.message != null)
            {
                onCreateUser.Invoke(apiErrorMsg, null);

            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onCreateUser.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelUserData_Res>(result));



            }

        }


        #endregion

        #region Api User Update Data User
        public delegate void OnUpdateUserData
(APIErrorMessageModel err, APIModelUpdateUser_Res res);
        public event OnUpdateUserData onUpdateUserData;

        /// <summary>
        /// Sends the new user name and image; the reply carries the updated profile.
        /// </summary>
        public void APIUserCtrlUpdateUserData_Req(APIModelUserUpdateData_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "user/update-profile", jsonData, APIUserCtrlUpdateUserData_Res);
        }

        public void APIUserCtrlUpdateUserData_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);

            if (apiErrorMsg.message != null)
            {
                onUpdateUserData.Invoke(apiErrorMsg, null);

            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onUpdateUserData.Invoke(apiErrorMsg, JsonUtility.FromJson<APIModelUpdateUser_Res>(result));


            }


        }


        #endregion

        #region Api Buy InApps
        public delegate void OnGetInApp
(APIErrorMessageModel err, APIInApps_Res res);
        public event OnGetInApp onGetInApp;

        /// <summary>
        /// Reports an in-app purchase; the reply's userStatus carries the new coin total.
        /// </summary>
        public void GetApiInApp_Req(APIInApps_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "store/buy-inapp", jsonData, GetApiInApp_Res);
        }

        public void GetApiInApp_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            if (apiErrorMsg.message != null)
            {
                onGetInApp.Invoke(apiErrorMsg, null);


            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onGetInApp.Invoke(apiErrorMsg, JsonUtility.FromJson<APIInApps_Res>(result));
            }
        }
        #endregion

        #region
        /// <summary>
        /// Power-up upgrade follows the same request, classify and parse pattern, with
        /// PowerUpUpgrade_res as the success model.
        /// </summary>
        public delegate void OnUpgradePowerUp(APIErrorMessageModel err, PowerUpUpgrade_res res);
        public event OnUpgradePowerUp onUpgradePowerUp;
        public void UpgradePowerUp_Req(PowerUpUpgrade_req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "powerup/upgrade", jsonData, UpgradePowerUp_Res);
        }


        public void UpgradePowerUp_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);
            if (apiErrorMsg.message != null)
            {
                onUpgradePowerUp.Invoke(apiErrorMsg, null);
            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onUpgradePowerUp.Invoke(apiErrorMsg, JsonUtility.FromJson<PowerUpUpgrade_res>(result));
            }
        }
        #endregion
        #region Api Get Videos Win Coins
        public delegate void OnGetVideoCoins
(APIErrorMessageModel err, APIInApps_Res res);
        public event OnGetVideoCoins onGetVideoCoins;

        /// <summary>
        /// Unlike the other requests, the body is passed as a ready string and is not serialized
        /// here.
        /// </summary>
        public void GetApiVideoCoins_Req(string req)
        {
            api.POST(api.serverUrl + "store/i_need_two_hundred_coins", req, GetApiVideoCoins_Res);
        }

        public void GetApiVideoCoins_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);

            if (apiErrorMsg.message != null)
            {
                onGetVideoCoins.Invoke(apiErrorMsg, null);


            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                // The reply is parsed with the in-app reply model, so subscribers read userStatus
                // from APIInApps_Res.
                onGetVideoCoins.Invoke(apiErrorMsg, JsonUtility.FromJson<APIInApps_Res>(result));


            }
        }


        #endregion

        #region Api Get Videos Win Coins Gameplay Race
        public delegate void OnGetVideoCoinsGameplay
(APIErrorMessageModel err, APICoinsVideoGameplay_Res res);
        public event OnGetVideoCoinsGameplay onGetVideoCoinsGameplay;

        /// <summary>
        /// Serializes the coins-per-ad amount and posts it; the reply parses as
        /// APICoinsVideoGameplay_Res.
        /// </summary>
        public void GetApiVideoCoinsGameplay_Req(APICoinsVideoGameplay_Req req)
        {
            string jsonData = JsonUtility.ToJson(req);
            api.POST(api.serverUrl + "store/add-coins-by-ad", jsonData, GetApiVideoCoinsGameplay_Res);
        }

        public void GetApiVideoCoinsGameplay_Res(string result)
        {
            APIErrorMessageModel apiErrorMsg = GetErrorMessage(result);

            if (apiErrorMsg.message != null)
            {
                onGetVideoCoinsGameplay.Invoke(apiErrorMsg, null);


            }
            else
            {
                if (apiErrorMsg.message == null)
                {
                    apiErrorMsg.message = "sussefull";
                    apiErrorMsg.status = true;
                }
                onGetVideoCoinsGameplay.Invoke(apiErrorMsg, JsonUtility.FromJson<APICoinsVideoGameplay_Res>(result));


            }
        }


        #endregion
    }
}
