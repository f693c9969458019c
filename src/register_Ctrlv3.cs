/*
 * Handles the sign-up screen. GoToRegister starts the animator transition and records the screen,
 * and the animation event clears the flag. When a push token arrives it is stored and account
 * creation is attempted with the typed username. CreateNewUserReqst validates the name, builds the
 * request and subscribes its callback, which unsubscribes itself and then either calls
 * home_Ctrl.GoToIdle or shows an error. CheckTimeoutReqToken waits up to WAIT_TIME seconds for
 * requestEnded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Api4;

public class register_Ctrlv3 : MonoBehaviour {
	
	public Text hwidUIText;
	public Text tokenUIText;
	public Text notificationUIText;
	public Text launchNotificationUIText;

	public GameObject AndroidSpecific;


	string hwidString = "null";
	/// <summary>
	/// Sent as the device token when no token has been received.
	/// </summary>
	string tokenString = "Unsubscribed";
	string notificationString = "{}";
	string launchNotificationString = "{}";

	bool tokenSent;
	public const int WAIT_TIME = 15;
	int timer = 0;
	bool requestEnded;

	public Home_Ctrl home_Ctrl;
	public Messages_Ctrl messages_Ctrl;
	public Text txt_input_username;

	public AudioManager audioManager;
	public AnalyticsManager analyticsManager;

	public Animator animatorRoot;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void GoToRegister(){
		animatorRoot.SetBool("boolToRegister", true);
		UI_persist.SetCurrentScreen(RSP.ScreenName.Register);
	}
	public void AnimationsEventsRegisterIn(){
		// Clearing the bool stops the transition from firing again.
		animatorRoot.SetBool("boolToRegister", false);
	}

	#region Notificaciones

	public void OnSubscribe()
	{
		if(!tokenSent)
		{
		}
	}

	public void OnUnsubscribe()
	{
        tokenString = "Unsubscribed";
    }

	void OnRegisteredForPushNotifications(string token) 
	{
		tokenString = token;

		// Creation starts as soon as a token arrives, so the name alerts can appear here without a
		// tap.
		CreateNewUserReqst();
	}

	public void CreateNewUserReqst (){

        // An empty name and names under 4 characters each show an alert, and no request is made.
        if (txt_input_username.text == string.Empty) {
            Debug.Log("empty");
            messages_Ctrl.ShowAlertmessage("Debes ingresar un nombre", null);

        }else if(txt_input_username.text.Length < 4){
            messages_Ctrl.ShowAlertmessage("Tu nombre debe tener mínimo 4 caracteres", null);
            Debug.Log("Tu nombre debe tener mínimo 4 caracteres");
        }
        else {
            
            APIModelUserCreate_Req userSend = new APIModelUserCreate_Req();
			// In the editor the username doubles as the device id, so each test name acts as a
			// separate device.
			if(!CurrSession_persist.isRunningOnEditor){
				userSend.deviceId			= CurrSession_persist.deviceId;
			}else{
				userSend.deviceId			= txt_input_username.text;
			}
			userSend.userName			= txt_input_username.text;
			// Any non-Android platform, the editor included, is reported as "IOS".
			if(Application.platform == RuntimePlatform.Android){
				userSend.deviceType			= "ANDROID";
			}else{
				userSend.deviceType			= "IOS";
			}
			userSend.deviceToken		= tokenString;
			CurrSession_persist.deviceId	= userSend.deviceId;

 			// tokenSent blocks a second create request while one is pending; it is cleared if the
 			// request fails, so a retry from this instance sends a new request.
 			if(!tokenSent)
			{
                tokenSent = true;
                APIUser_Ctrl_v4.instance.onCreateUser += GetUserInfoPosCreateResv3;
				APIUser_Ctrl_v4.instance.APIUserCtrlCreateUser_Req(userSend);
			}
        }

    }

    public void GetUserInfoPosCreateResv3(APIErrorMessageModel resErr, APIModelUserData_Res res){
        // Unsubscribing first means a later request does not run this handler twice.
        APIUser_Ctrl_v4.instance.onCreateUser -= GetUserInfoPosCreateResv3;

        if (resErr == null) {
            Debug.Log("ME REGISTRÉ");
            home_Ctrl.GoToIdle();
        }
        else {
            tokenSent = false;
            messages_Ctrl.ShowAlertmessage ("Ha ocurrido un error al crear tu usuario ", null);
        }
    }


    void OnFailedToRegisteredForPushNotifications(string error) 
	{
		tokenString = "Error ocurred while registering to push notifications: \n" + error;

		Debug.Log("PUSH WOOSH TOKEN ERROR");
		Debug.Log(error);
	}

	void OnPushNotificationsReceived(string payload) 
	{
		notificationString = payload;

		Debug.Log(notificationString);

	}

    public IEnumerator CheckTimeoutReqToken()
    {
        Debug.Log("GOING!");

        // Counts whole seconds; at WAIT_TIME with no result it marks the request ended.
        while (timer < WAIT_TIME && !requestEnded) 
        {
            timer++;
            yield return new WaitForSeconds(1);
        }

        if (!requestEnded) 
        {            
            Debug.Log("GOING END!");
            // Aca timeout:
            StopCoroutine("CheckTimeoutReqToken");
            requestEnded = true;
        }
        else
        {
            StopCoroutine("CheckTimeout");
        }            

    }

	#endregion
}
