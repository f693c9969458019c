/*
 * Holds references to the tutorial HUD views so other code can reach them through one component,
 * and on Start initialises the stages view and counter view, skipping whichever is not assigned.
 */
using UnityEngine;

public class UITutorialMaster_view : MonoBehaviour
{
    public UITutorialStages_view tutorialStagesView;
    public UITutorialSiblings_view siblingsView;
    public UITutorialCounter_view tutorialCounterView;
    public UISteeringSlide_View hudCarInputSlideView;
    public UIPowersPanel_view powersPanelView;
    public UIEnergyBar_view energyBarView;
    public UIRacerPosition_view racerPositionView;
    public UICoinsInGame_view coinsView;
    public UIForeground_view foregroundPanel;
    

	// Use this for initialization
	void Start()
    {
        if (tutorialStagesView != null)
            tutorialStagesView.Init();

        if (tutorialCounterView != null)
            tutorialCounterView.InitCounter();
    }
}
