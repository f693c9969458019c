/*
 * Drives the tutorial screen: GoToTutorial sets the animator flag and records the screen, the
 * animation event clears it, and accepting the tutorial's end hands over to registration.
 */
using UnityEngine;
using Api4;

public class tutorial_Ctrlv3 : MonoBehaviour {

    public Home_Ctrl home_Ctrl;
    public register_Ctrlv3 register_Ctrl;

    public AudioManager audioManager;
    public AnalyticsManager analyticsManager;
    
    public Animator animatorRoot;

    public APIUser_Ctrl_v4 apiUser;

	// Use this for initialization
	void Start () {
    }
    
    // Update is called once per frame
    void Update () {
		
	}

    public void GoToTutorial() {
        animatorRoot.SetBool("boolToTutorial", true);
        UI_persist.SetCurrentScreen(RSP.ScreenName.Tutorial);
    }

    public void AnimationEventsTutorialIn() {
        animatorRoot.SetBool("boolToTutorial", false);
    }
    


    public void AcceptEndTutorial() {

        register_Ctrl.GoToRegister();

    }



}
