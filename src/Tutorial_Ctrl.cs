/*
 * Runs the six tutorial sequences by subscribing step handlers to UI_events according to
 * completion flags in CurrSession_persist.appData. Awake first applies the Inspector test toggles
 * that clear those flags, then registers only the handlers whose flags are still false. When an
 * event fires, its handler checks its conditions and calls Init on the matching tutorial view with
 * a step index; some handlers also move the home scroll to a panel first. The flags are read only
 * once at subscription time, so several handlers check them again before showing anything.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controlador Tutorial: 6 Steps iniciales 
/// </summary>
public class Tutorial_Ctrl : MonoBehaviour
{
    [Header("UI Tutorials")]
    [SerializeField] private ScrollSnapRect mainScrollHome;

    [Header("UI Tutorials")]
    [SerializeField] private UITutorialPart1_view tutorial_1_UI;
    [SerializeField] private UITutorialPart2_view tutorial_2_UI;
    [SerializeField] private UITutorialPart3_view tutorial_3_UI;
    [SerializeField] private UITutorialPart4_view tutorial_4_UI;
    [SerializeField] private UITutorialPart5_view tutorial_5_UI;
    [SerializeField] private UITutorialPart6_view tutorial_6_UI;

    [Header("Test")]
    public bool eraseAppDataTutorial;
    [Space(2)]
    public bool eraseTutorialChangePowerup;
    [Space(2)]
    public bool eraseATutorialFreeEnvelope;
    
    void Awake()
    {
        // Test toggle that clears and saves the flags of tutorials 2 to 6. It also sets the
        // session count back to 1, so tutorial 4 waits until the count reaches 2 again.
        if (eraseAppDataTutorial)
        {
            CurrSession_persist.appData.isExistPowerupToUpgrade = false;
            CurrSession_persist.appData.isShowPowerupCard = false;
            CurrSession_persist.appData.isUpgradingPowerup = false; 
            CurrSession_persist.appData.isTutorial3Complete = false;            
            CurrSession_persist.appData.isCeroUsesPowerup = false;
            CurrSession_persist.appData.isTutorial4Complete = false;            
            CurrSession_persist.appData.isCurrentSessions = 1;               
            CurrSession_persist.appData.isTutorial5Complete = false;   
            CurrSession_persist.appData.isEnvelopeAvalaible = false;
            CurrSession_persist.appData.isEnvelopeOpened = false;
            CurrSession_persist.appData.isTutorial6Complete = false;                  

            CurrSession_persist.SaveAppData();
        }

        if (eraseTutorialChangePowerup)
        {
            CurrSession_persist.appData.isTutorial1Complete = false;
            CurrSession_persist.appData.isChangePowerup = false;
            CurrSession_persist.appData.isAcceptChangePowerup = false;
        }

        if(eraseATutorialFreeEnvelope) {
            CurrSession_persist.appData.isTutorial6Complete = false;
            CurrSession_persist.SaveAppData();
        }

        // The toggles run before these checks, so any flag they cleared causes its handler to be
        // registered in this same Awake.
        if (!CurrSession_persist.appData.isTutorial1Complete)
        {
            if (!CurrSession_persist.appData.isChangePowerup)
            {
                // Each remove-then-add pair ensures this instance never holds the same handler
                // twice on an event.
                UI_events.onHomeFromGameplay -= ShowTutorial_1_Part1;
                UI_events.onHomeFromGameplay += ShowTutorial_1_Part1;
            }

            // Parts 2 and 3 are both gated on isAcceptChangePowerup; isChangePowerup only gates
            // part 1.
            if (!CurrSession_persist.appData.isAcceptChangePowerup)
            {
                UI_events.onChangePowerupGarage -= ShowTutorial_1_Part2;
                UI_events.onChangePowerupGarage += ShowTutorial_1_Part2;
            }

            if (!CurrSession_persist.appData.isAcceptChangePowerup)
            {
                UI_events.onAcceptChangePowerupGarage -= ShowTutorial_1_Part3;
                UI_events.onAcceptChangePowerupGarage += ShowTutorial_1_Part3;
            }

        }


        // Tutorial 2 is subscribed step by step, each step gated on its own flag rather than on an
        // overall completion flag.
        if (!CurrSession_persist.appData.isExistPowerupToUpgrade)
        {
            UI_events.onEndOpenEnvelopes -= ShowTutorial_2_Part1;
            UI_events.onEndOpenEnvelopes += ShowTutorial_2_Part1;
        }

        if (!CurrSession_persist.appData.isShowPowerupCard)
        {
            UI_events.onShowCardDetailsPowerup -= ShowTutorial_2_Part2;
            UI_events.onShowCardDetailsPowerup += ShowTutorial_2_Part2;
        }

        if (!CurrSession_persist.appData.isUpgradingPowerup)
        {
            UI_events.onUpgradingePowerup -= ShowTutorial_2_Part3;
            UI_events.onUpgradingePowerup += ShowTutorial_2_Part3;
        }

        if (!CurrSession_persist.appData.isCeroUsesPowerup)
        {
            // onHomeFromGameplay can carry up to three handlers (tutorial 1 part 1, this search,
            // and tutorial 5 part 1), which run in the order they were added.
            UI_events.onHomeFromGameplay -= SearchCeroUsesPowerups;
            UI_events.onHomeFromGameplay += SearchCeroUsesPowerups;
        }

        if (!CurrSession_persist.appData.isTutorial4Complete)
        {
            UI_events.onEmptyEnvelopes -= ShowTutorial_4;
            UI_events.onEmptyEnvelopes += ShowTutorial_4;
        }

        if (!CurrSession_persist.appData.isTutorial5Complete)
        {
            if (!CurrSession_persist.appData.isEnvelopeAvalaible)
            {
                UI_events.onHomeFromGameplay -= ShowTutorial_5_Part1;
                UI_events.onHomeFromGameplay += ShowTutorial_5_Part1;
            }

            if (!CurrSession_persist.appData.isEnvelopeOpened)
            {
                UI_events.onEnvelopeReadyForOpen -= ShowTutorial_5_Part2;
                UI_events.onEnvelopeReadyForOpen += ShowTutorial_5_Part2;
            }

            if (!CurrSession_persist.appData.isEnvelopeOpened)
            {
                UI_events.onUnlockingEnvelopeTime -= ShowTutorial_5_Part3;
                UI_events.onUnlockingEnvelopeTime += ShowTutorial_5_Part3;
            }
        } 

        if(!CurrSession_persist.appData.isTutorial6Complete)
        {
            UI_events.onFreeEnvelopeReady -= ShowTutorial_6;
            UI_events.onFreeEnvelopeReady += ShowTutorial_6;
        }       
    }

    void ShowTutorial_1_Part1()
    {
        // The flag is checked again here because Awake read it only once when subscribing.
        if (!CurrSession_persist.appData.isTutorial1Complete)
        {
            DDebug.Log("TutorialCtrl 1: Part 1", Color.cyan);
            tutorial_1_UI.Init(0);
        }

    }

    void ShowTutorial_1_Part2()
    {
        DDebug.Log("TutorialCtrl 1: Part 2", Color.cyan);
        tutorial_1_UI.Init(1);
    }

    void ShowTutorial_1_Part3()
    {
        DDebug.Log("TutorialCtrl 1: Part 3", Color.cyan);
        tutorial_1_UI.Init(2);
    }

    void ShowTutorial_2_Part1()
    {
        DDebug.Log("TutorialCtrl 2: Part 1", Color.cyan);

        // Shown only when UI_persist reports a powerup already upgraded and the step flag is still
        // false; otherwise only the log line runs.
        if (UI_persist.isPowerupAlreadyUpgrade && !CurrSession_persist.appData.isExistPowerupToUpgrade)
        {
            mainScrollHome.UpdatePanelSelect(3);

            tutorial_2_UI.Init(0);

        }
        else
        {
            DDebug.Log("TutorialCtrl 2: Ya Realizado", Color.cyan);
        }

    }

    void ShowTutorial_2_Part2()
    {
        DDebug.Log("TutorialCtrl 2: Part 2", Color.cyan);

        tutorial_2_UI.Init(1);
    }

    void ShowTutorial_2_Part3()
    {
        DDebug.Log("TutorialCtrl 2: Part 3", Color.cyan);

        tutorial_2_UI.Init(2);
    }

    void SearchCeroUsesPowerups()
    {
        if (!CurrSession_persist.appData.isTutorial3Complete)
        {
            DDebug.Log("TutorialCtrl 3:", Color.cyan);

            // Exists stops at the first powerup with availableUses == 0, and one such powerup is
            // enough to open tutorial 3.
            if (CurrSession_persist.userData.userPowerUps.Exists(f => f.availableUses == 0))
            {
                DDebug.Log("TutorialCtrl 3: Existe un powerup con 0 usos", Color.cyan);

                tutorial_3_UI.Init();
            }
            else
            {
                DDebug.Log("TutorialCtrl 3: No existe powerup con cero usos", Color.cyan);
            }
        }
    }

    void ShowTutorial_4()
    {
        // Example: with isCurrentSessions at 1 nothing happens; once it reaches 2 or more and the
        // flag is still false, the scroll moves to panel 2 and tutorial 4 opens.
        if (CurrSession_persist.appData.isCurrentSessions >= 2 && !CurrSession_persist.appData.isTutorial4Complete)
        {
            DDebug.Log("TutorialCtrl 4", Color.cyan);
            mainScrollHome.UpdatePanelSelect(2);

            tutorial_4_UI.Init();
        }
    }

    void ShowTutorial_5_Part1()
    {
        // Every tutorial 5 part waits for tutorial 1 to be complete; part 1 also needs
        // UI_persist.isEnvelopeWon.
        if (CurrSession_persist.appData.isTutorial1Complete && UI_persist.isEnvelopeWon)
        {
            DDebug.Log("TutorialCtrl 5: Part1", Color.cyan);

            mainScrollHome.UpdatePanelSelect(2);

            tutorial_5_UI.Init(0);
        }
    }

    void ShowTutorial_5_Part2()
    {
        if (CurrSession_persist.appData.isTutorial1Complete)
        {
            DDebug.Log("TutorialCtrl 5: Part2", Color.cyan);

            tutorial_5_UI.Init(1);
        }
    }

    void ShowTutorial_5_Part3()
    {
        if (CurrSession_persist.appData.isTutorial1Complete)
        {

            DDebug.Log("TutorialCtrl 5: Part3", Color.cyan);

            tutorial_5_UI.Init(2);
        }
    }

    // Tutorial de Free Envelope
    void ShowTutorial_6()
    {
        // The flag is checked again here because Awake read it only once when subscribing.
        if(!CurrSession_persist.appData.isTutorial6Complete) {
            DDebug.Log("TutorialCtrl 6", Color.cyan);
            tutorial_6_UI.Init();
        }
    }

    void OnDestroy()
    {
        // Removes every handler unconditionally; removing one that was never added leaves the
        // event unchanged.
        UI_events.onHomeFromGameplay -= ShowTutorial_1_Part1;
        UI_events.onChangePowerupGarage -= ShowTutorial_1_Part2;
        UI_events.onAcceptChangePowerupGarage -= ShowTutorial_1_Part3;

        UI_events.onEndOpenEnvelopes -= ShowTutorial_2_Part1;
        UI_events.onShowCardDetailsPowerup -= ShowTutorial_2_Part2;
        UI_events.onUpgradingePowerup -= ShowTutorial_2_Part3;

        UI_events.onHomeFromGameplay -= SearchCeroUsesPowerups;

        UI_events.onEmptyEnvelopes -= ShowTutorial_4;

        UI_events.onHomeFromGameplay -= ShowTutorial_5_Part1;
        UI_events.onEnvelopeReadyForOpen -= ShowTutorial_5_Part2;
        UI_events.onUnlockingEnvelopeTime -= ShowTutorial_5_Part3;

        UI_events.onFreeEnvelopeReady -= ShowTutorial_6;
    }
}
