/*
 * Sends HTTP POST requests through Unity's WWW class from one scene-persistent MonoBehaviour and
 * reports each finished request to its caller as a single string. POST builds the headers: JSON or
 * form, plus a bearer token once APIDataBase_Ctrl reports a login. It then creates the WWW and
 * starts two coroutines that share requestEnded and requestTimer. WaitForRequest waits for the
 * download and passes on the body or error text, while CheckTimeout counts seconds and passes
 * "timeout" if the download is still running at m_requestTimeOut. Whichever finishes first stops
 * the other. Only one request is tracked, so starting another detaches the previous one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;



namespace Api4
{
    public class APIConnector_v4 : MonoBehaviour
    {

        /// <summary>
        /// Seconds counted by CheckTimeout for the current request, reset to 0 by POST.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        private int requestTimer;
        /// <summary>
        /// False from POST until the download finishes, the timeout fires or ForceRequestStop runs.
        /// CheckTimeout checks it once per second.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        private bool requestEnded;


        [SerializeField]
        [TextArea(2, 10)]
        private string m_lastStringSended;
        [SerializeField]
        [TextArea(2, 10)]
        private string m_lastErrorResived;
        [SerializeField]
        [TextArea(2, 10)]
        private string m_lastStringResived;

        /// <summary>
        /// Length threshold that picks which success log label WaitForRequest uses.
        /// </summary>
        private const int c_editorGUIStringLimit = 12000;


        public string serverUrl = "http://api.example/api/";


        //Timeout
        [SerializeField]
        private int m_requestTimeOut = 30;



        /// <summary>
        /// Assigned by the first instance to run Awake.
        /// </summary>
        private static APIConnector_v4 m_instance;
        public static APIConnector_v4 instance
        {
            get
            {
                return m_instance;
            }
        }



        /// <summary>
        /// Coroutine handles are kept so they can be passed to StopCoroutine from POST, the timeout
        /// and ForceRequestStop.
        /// </summary>
        private IEnumerator c_checkTimeoutCorout;
        private IEnumerator c_waitForRequestCorout;
        /// <summary>
        /// The in-flight request and its callback, cleared when it completes, times out or is
        /// force-stopped. POST detaches the previous request only while this callback is non-null.
        /// </summary>
        private WWW m_pendingWww;
        private Action<string> m_pendingOnComplete;

        /// <summary>
        /// The first instance becomes the singleton and survives scene loads; any later copy
        /// destroys its own GameObject.
        /// </summary>
        private void Awake()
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




        /// <summary>
        /// The cancelled request's callback is never called. Clearing m_pendingOnComplete also
        /// keeps the next POST from detaching and finishing it.
        /// </summary>
        public void ForceRequestStop()
        {
            if (c_waitForRequestCorout != null)
            {
                StopCoroutine(c_waitForRequestCorout);
            }
            if (c_checkTimeoutCorout != null)
            {
                StopCoroutine(c_checkTimeoutCorout);
            }
            requestEnded = true;
            m_pendingOnComplete = null;
            Debug.Log("apiconnector forced to stop");
        }

        /// <summary>
        /// Wraps the bytes as one binary form field and sends it through the form branch of POST,
        /// which takes its headers from the form.
        /// </summary>
        public WWW POSTMultipart(string url, string fieldName, byte[] contents, string fileName, Action<string> onComplete)
        {
            WWWForm formData = new WWWForm();
            formData.AddBinaryData(fieldName, contents, fileName, "multipart/form-data");
            Debug.Log("APIConnector.POSTMultipart : " + fieldName + " - " + contents);
            return POST(url, string.Empty, onComplete, true, formData);
        }

        /// <summary>
        /// When onComplete=="timeout" the server has timed out
        /// </summary>
        public WWW POST(string url, string req, Action<string> onComplete)
        {
            return POST(url, req, onComplete, false, null);
        }

        /// <summary>
        /// When onComplete=="timeout" the server has timed out
        /// </summary>
        private WWW POST(string url, string req, Action<string> onComplete, bool isForm, WWWForm formData)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (isForm)
            {
                // Form requests use the form's own headers in place of the JSON content type.
                headers = formData.headers;
            }
            else
            {
                headers.Add("Content-Type", "application/json");
            }

            // If the login flag is set but user data or its token is missing, an error is logged
            // and the request goes out without an Authorization header.
            if (APIDataBase_Ctrl.userIsLogged)
            {
                if (CurrSession_persist.userData == null)
                {
                    Debug.LogError("APIConnector.POST error: APIDataBase_Ctrl.userIsLogged is true but CurrSession_persist.userData is null");
                }
                else if (CurrSession_persist.userData.accesToken == string.Empty)
                {
                    Debug.LogError("APIConnector.POST error: APIDataBase_Ctrl.userIsLogged is true but CurrSession_persist.userData.account is empty (no security token)");
                }
                else
                {
                    headers["Authorization"] = "Bearer " + CurrSession_persist.userData.accesToken;
                }
            }


            WWW www;
            if (!isForm)
            {
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(req);
                Debug_InspectorLogRequest(req);
                // An empty body string sends null data instead of a zero-length array.
                if (req == string.Empty)
                {
                    www = new WWW(url, null, headers);
                }
                else
                {
                    www = new WWW(url, postData, headers);
                }
            }
            else
            {
                byte[] postData = formData.data;
                Debug.Log("APIConnector.POST : headers " + headers.Count + " - rawData count= " + postData.Length);
                www = new WWW(url, postData, headers);
            }


            // Reset before the new coroutines start so the fresh timeout watcher does not see the
            // previous request's ended flag or count.
            requestEnded = false;
            requestTimer = 0;

            if (c_checkTimeoutCorout != null)
            {
                StopCoroutine(c_checkTimeoutCorout);
            }
            c_checkTimeoutCorout = CheckTimeout(onComplete);
            StartCoroutine(c_checkTimeoutCorout);

            // Example: if request A is still pending when B is posted, A's wait coroutine is
            // stopped and FinishDetachedRequest delivers A's result to A's callback. A no longer
            // has a timeout, and B becomes the tracked request.
            if (c_waitForRequestCorout != null)
            {
                StopCoroutine(c_waitForRequestCorout);
                if (m_pendingOnComplete != null)
                {
                    StartCoroutine(FinishDetachedRequest(m_pendingWww, m_pendingOnComplete));
                }
            }
            m_pendingWww = www;
            m_pendingOnComplete = onComplete;
            c_waitForRequestCorout = WaitForRequest(www, onComplete);
            StartCoroutine(c_waitForRequestCorout);


            return www;
        }



        /// <summary>
        /// With m_requestTimeOut at 30, the loop runs 30 one-second steps. If the request still has
        /// not ended, the wait coroutine is stopped, the pending callback is cleared and onComplete
        /// receives "timeout".
        /// </summary>
        private IEnumerator CheckTimeout(Action<string> onComplete)
        {
            Debug.Log("GOING!");
            while (requestTimer < m_requestTimeOut && !requestEnded)
            {
                requestTimer++;
                Debug.Log("GOING ITERATION! " + requestTimer);
                yield return new WaitForSeconds(1);
            }

            if (!requestEnded)
            {
                Debug.Log("GOING END!");

                if (c_waitForRequestCorout != null)
                {
                    StopCoroutine(c_waitForRequestCorout);
                }
                if (c_checkTimeoutCorout != null)
                {
                    StopCoroutine(c_checkTimeoutCorout);
                }
                m_pendingOnComplete = null;
                onComplete("timeout");
                requestEnded = true;
            }
            else
            {
                if (c_checkTimeoutCorout != null)
                {
                    StopCoroutine(c_checkTimeoutCorout);
                }
            }
        }




        /// <summary>
        /// Waits for the download, marks the request as ended and stops the timeout watcher before
        /// reporting.
        /// </summary>
        private IEnumerator WaitForRequest(WWW www, Action<string> onComplete)
        {
            DDebug.Log("GOING FIRST!");
            yield return www;

            Debug.Log("STOP GOING!");
            // Cleared before the callback runs, so a POST issued from inside onComplete does not
            // detach this already finished request.
            m_pendingOnComplete = null;
            requestEnded = true;

            if (c_checkTimeoutCorout != null)
            {
                StopCoroutine(c_checkTimeoutCorout);
            }

            Debug_InspectorLog(www.text, www.error);
            // Callers get either the response body or the error text through the same string
            // parameter.
            if (www.error == null)
            {
                if (www.text.Length < c_editorGUIStringLimit)
                {
                    Debug.Log("success apiconnector " + www.text);
                }
                else
                {
                    Debug.Log("success apiconnector part1 " + www.text);
                }
                onComplete(www.text);
            }
            else
            {
                Debug.Log("error apiconnector " + www.error);
                onComplete(www.error);
            }
        }



        /// <summary>
        /// Delivers a detached request's body or error text. It has no timeout and changes no
        /// shared state.
        /// </summary>
        private IEnumerator FinishDetachedRequest(WWW www, Action<string> onComplete)
        {
            yield return www;
            onComplete(www.error == null ? www.text : www.error);
        }

        #region DEBUG UTILS

        private void Debug_InspectorLogRequest(string requestBody)
        {
        }

        private void Debug_InspectorLog(string wwwtext, string wwwerror)
        {
        }



        #endregion





    }
}
