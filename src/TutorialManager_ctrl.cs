/*
 * Runs a staged driving tutorial: each stage shows a start guide, starts the race when the player
 * taps, watches for the stage's goal, then shows a won or lost panel and either advances, repeats
 * the stage or ends the level. InitTutorialManager must run before anything else, since every
 * other method uses the HUD, player and trigger references it stores. The UI phase moves Start →
 * Middle → End, and OnTutorialTap picks its action from that phase. The flags m_stageStarted,
 * m_stageFinished and m_succeeded are shared by Update, the event handlers and the delayed Invoke
 * calls, and NextTutorialStage clears them between stages. While a stage runs, rival driver speeds
 * are adjusted at a fixed interval relative to the player's distance along the track.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager_ctrl : MonoBehaviour
{
    [Header("Required Components")]
    [SerializeField] [ReadOnly] private LevelMasterTutorial_ctrl m_tutorialMaster;
    [SerializeField] [ReadOnly] private UITutorialMaster_view m_hudTutorial;
    [SerializeField] [ReadOnly] private UIPowersDetector_view m_powersDetectorView;
    [SerializeField] [ReadOnly] private CarMaster3_ctrl m_player;
    [SerializeField] [ReadOnly] private List<CarMaster3_ctrl> m_rivals;
    [SerializeField] [ReadOnly] private PositionOverPath_model m_startReference;
    [SerializeField] [ReadOnly] private PositionOverPath_model m_finishReference;
    [SerializeField] private BWGameUtilities.Audio_smodel m_challengeWonAudio;
    [SerializeField] private BWGameUtilities.Audio_smodel m_challengeLostAudio;

    [Header("Tutorial stages parameters")]
    [SerializeField] private RaceStatus_model m_raceStatus;
    [SerializeField] private LayerMask m_carsLayers;
    /// <summary>
    /// Number of bag items the player must hold during stage 1 for that stage to count as won.
    /// </summary>
    [SerializeField] private int m_coinsToStageUp = 30;
    /// <summary>
    /// Stages 2 to 4 each copy one of these three counts into m_objectiveRequired in StartStage;
    /// OnStunRacer compares m_objectivesCounter against it.
    /// </summary>
    [SerializeField] private int m_aheadAttacksRequired = 3;
    [SerializeField] private int m_inhibitedAttacksRequired = 3;
    [SerializeField] private int m_areaAttacksRequired = 5;

    /// <summary>
    /// Divisor that turns a metre gap between the player and a rival into the last argument of
    /// SetDriverSkills; with 5, a 15 m gap gives 3.
    /// </summary>
    [SerializeField] private float m_distanceToHandleSpeed = 5.0f;
    /// <summary>
    /// Seconds between rival-speed updates; Update adds frame time to m_currRefreshTime and
    /// SetDriversIABehavior acts only once it reaches this.
    /// </summary>
    [SerializeField] private float m_refreshAISpeed = 1.0f;
    /// <summary>
    /// Evaluated on the player's race-completion fraction in stage 5, scaling both the target gap
    /// and the resulting speed value.
    /// </summary>
    [SerializeField] private AnimationCurve m_raceAmountVsAIcontrol;

    [Header("Tutorial Status")]
    [SerializeField] [ReadOnly] private int m_totalStages;
    /// <summary>
    /// Zero-based stage index: 0 burnout, 1 collect items, 2 hit rivals with Ahead, 3 block
    /// attacks, 4 hit rivals with Area, 5 finish the race in the top three.
    /// </summary>
    [SerializeField] [ReadOnly] private int m_tutorialStage;
    [SerializeField] [ReadOnly] private RSP.TutorialPhase m_tutorialPhase;


    private ItemsBag_model m_playerBag;


    private bool m_succeeded;
    /// <summary>
    /// Set by StartStage and cleared by NextTutorialStage; while false, Update does nothing, so no
    /// goal checks or rival speed changes happen.
    /// </summary>
    private bool m_stageStarted;
    /// <summary>
    /// Latch that lets FinishRaceStage act only once per stage.
    /// </summary>
    private bool m_stageFinished;

    /// <summary>
    /// Zero-based count of goals met this stage; it is also the index of the next counter icon to
    /// light up.
    /// </summary>
    private int m_objectivesCounter;
    private int m_objectiveRequired;

    private float m_currRefreshTime;


    private void Update()
    {
        // Between stages and before the first tap, neither the coin check nor the rival speed
        // logic may run.
        if (!m_stageStarted)
            return;

        // Coins tutorial condition
        if (m_tutorialStage == 1)
        {
            // The m_succeeded test stops this firing again on later frames, because the bag count
            // stays above the threshold.
            if (m_playerBag.itemsCount >= m_coinsToStageUp && !m_succeeded)
            {
                m_succeeded = true;
                FinishRaceStage();
            }
        }

        //handle IA drivers speed
        //-----------------------
        m_currRefreshTime += Time.deltaTime;
        // Called every frame, but it returns early until the refresh interval has passed.
        SetDriversIABehavior(m_raceStatus);
    }

    /// <summary>
    /// Stores scene references and subscribes to the stun and tutorial-view events. Each handler is
    /// removed before it is added, so calling this twice does not make it fire twice. The start and
    /// finish triggers give the track positions used to work out race completion.
    /// </summary>
    public void InitTutorialManager(LevelMaster_ctrl tutorialMaster, UITutorialMaster_view hudTutorial,
                                    UIPowersDetector_view powersDetectorView, CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals,
                                    int totalStages, TriggerRace_ctrl startTrigger, TriggerRace_ctrl finishTrigger)
    {
        //initialize components
        m_tutorialMaster = tutorialMaster.GetComponent<LevelMasterTutorial_ctrl>();
        m_hudTutorial = hudTutorial;
        m_powersDetectorView = powersDetectorView;
        m_player = player;
        m_rivals = rivals;
        m_totalStages = totalStages;

        m_startReference = startTrigger.GetComponent<PositionOverPath_model>();
        m_finishReference = finishTrigger.GetComponent<PositionOverPath_model>();

        m_playerBag = player.GetComponentInChildren<ItemsBag_model>();

        //subscribe to delegates
        Gameplay_events.onStunRacer -= OnStunRacer;
        Gameplay_events.onStunRacer += OnStunRacer;

        hudTutorial.tutorialStagesView.onTutorialContinue -= OnTutorialTap;
        hudTutorial.tutorialStagesView.onTutorialContinue += OnTutorialTap;

        hudTutorial.tutorialStagesView.onSkipTutorial -= OnSkipTutorial;
        hudTutorial.tutorialStagesView.onSkipTutorial += OnSkipTutorial;
    }

    /// <summary>
    /// Shows the Start-phase guide with the skip button; the next tap goes to StartStage through
    /// OnTutorialTap.
    /// </summary>
    public void StartGuideStage()
    {
        m_tutorialPhase = RSP.TutorialPhase.Start;

        m_hudTutorial.tutorialStagesView.EnableView(true, m_tutorialStage, m_tutorialPhase, true);
        m_hudTutorial.tutorialStagesView.ShowSkipBtn(true);
        m_hudTutorial.tutorialStagesView.SetMainBtnInteractable(true);
    }

    /// <summary>
    /// Called when a burnout ends. In stage 0 the result decides the stage: a value from 1.0 to 2.0
    /// inclusive wins (1.5 passes, 2.1 fails), and the stage is closed one second later. In other
    /// stages it only brings up the driving HUD, and the powers detector only for stage 5.
    /// </summary>
    public void BurnoutFinished(float burnoutResult)
    {
        if (m_tutorialStage == 0)
        {
            m_succeeded = burnoutResult >= 1.0f && burnoutResult <= 2.0f;
            // Invoke finds the method by its name string, so renaming FinishRaceStage would
            // quietly stop this call.
            Invoke("FinishRaceStage", 1.0f);
        }
        else
        {
            m_hudTutorial.hudCarInputSlideView.EnableView(true);
            m_hudTutorial.energyBarView.ShowUIEnergyBar(null);
            m_hudTutorial.powersPanelView.ShowPowerPanel();

            m_powersDetectorView.EnableView(m_tutorialStage == 5);
        }
    }

    /// <summary>
    /// Only stage 5 sets the result from finishing position (3rd wins, 4th loses); in every other
    /// stage, crossing the line ends the stage with whatever m_succeeded already holds.
    /// </summary>
    public void PlayerCrossedFinishLine(RacerStatus_smodel racerStatus)
    {
        if (m_tutorialStage == 5)
        {
            m_succeeded = racerStatus.racePosition <= 3;
        }

        FinishRaceStage();
    }

    public void EndTutorialManager()
    {
        //unsubscribe from delegate
        Gameplay_events.onStunRacer -= OnStunRacer;
        m_hudTutorial.tutorialStagesView.onTutorialContinue -= OnTutorialTap;
    }

    //-----------------------------
    //Tutorial UI sequence handlers
    //-----------------------------
    private void OnTutorialTap()
    {
        // Start starts the race, Middle resumes the level after OnTriggerMiddle paused it, and End
        // moves on to the next stage or finishes.
        switch (m_tutorialPhase)
        {
            case RSP.TutorialPhase.Start:
                StartStage();
                break;

            case RSP.TutorialPhase.Middle:
                m_tutorialMaster.PauseLevel(false);
                break;

            case RSP.TutorialPhase.End:
                FinishStage();
                break;
        }

        // Reset siblings
        m_hudTutorial.siblingsView.RestSiblingsUI();
    }

    /// <summary>
    /// Marks the tutorial as skipped in persistent data before ending the level, so later code can
    /// read the flag.
    /// </summary>
    private void OnSkipTutorial()
    {
        m_tutorialMaster.PauseLevel(true);

        //skip tutorial persistence
        Gameplay_persist.tutorialSkipped = true;

        //provide skip to tutorial master
        m_tutorialMaster.SkipTutorial();

        //go to game
        m_tutorialMaster.FinishLevel();
    }

    /// <summary>
    /// Reacts only to a collider on a car layer that has a CarMaster3_ctrl and the "Player" tag; it
    /// pauses the level and shows the Middle-phase guide for the current stage.
    /// </summary>
    private void OnTriggerMiddle(Collider racer)
    {
        if (!LorbeNix.DMask.CheckMask(racer.gameObject.layer, m_carsLayers.value))
            return;

        CarMaster3_ctrl carMaster = PowerUtil.GetComponentOptim<CarMaster3_ctrl>(racer);

        if (carMaster == null)
            return;

        if (!racer.CompareTag("Player"))
            return;

        m_tutorialMaster.PauseLevel(true);

        MiddleGuideStage();
    }

    //--------------------------------------------
    //Race Logic (checks if objective is achieved)
    //--------------------------------------------
    private void OnStunRacer(CarMaster3_ctrl carLauncher, CarMaster3_ctrl carTarget, PowerMaster_ctrl powerLaunched)
    {
        // Gets the target's status so the stage checks can tell whether the target was
        // invulnerable when hit.
        IPlayerStatus rivalPower = carTarget.GetComponent<IPlayerStatus>();
        RSP.PowerUpType powerType = powerLaunched.powerupType;

        // Check for power up conditions
        switch (m_tutorialStage)
        {
            case 2:
                //Check if player hits a rival (power uses: Ahead)
                if (carLauncher == m_player && carTarget != m_player && !rivalPower.isInvulnerable && powerType == RSP.PowerUpType.Ahead)
                {
                    // The icon is lit at the counter's current value before the increment, so the
                    // first goal lights icon 0.
                    m_hudTutorial.tutorialCounterView.EnableIcon(m_objectivesCounter);
                    m_objectivesCounter++;
                }

                break;

            case 3:
                //Check if player inhibits an attack against him (power uses: Area or Deffensive)
                bool playerAreaInhibited = carLauncher != m_player && carTarget == m_player && rivalPower.isInvulnerable && powerType == RSP.PowerUpType.Area;
                bool playerDefensiveInhibited = carLauncher != m_player && carTarget == m_player && powerType == RSP.PowerUpType.Defensive;

                if (playerAreaInhibited || playerDefensiveInhibited)
                {
                    m_hudTutorial.tutorialCounterView.EnableIcon(m_objectivesCounter);
                    m_objectivesCounter++;
                }

                break;

            case 4:
                //Check if player hits a rival (power uses: Area)
                if (carLauncher == m_player && carTarget != m_player && !rivalPower.isInvulnerable && powerType == RSP.PowerUpType.Area)
                {
                    m_hudTutorial.tutorialCounterView.EnableIcon(m_objectivesCounter);
                    m_objectivesCounter++;
                }

                break;
        }

        // Check race status
        if (m_objectivesCounter >= m_objectiveRequired && !m_stageFinished)
        {
            m_succeeded = true;
            FinishRaceStage();
        }
    }

    //-------------------------------
    //Tutorial Guide Meaning Functions
    //-------------------------------

    private void StartStage()
    {
        // Entering the Middle phase means a later tap, after OnTriggerMiddle pauses the level,
        // resumes play instead of restarting the stage.
        m_stageStarted = true;
        m_tutorialPhase = RSP.TutorialPhase.Middle;
        m_tutorialMaster.StartEngines();

        switch (m_tutorialStage)
        {
            case 0:
                m_tutorialMaster.StartBurnout();

                if (Gameplay_events.onStartRaceCounter != null)
                    Gameplay_events.onStartRaceCounter();

                break;

            case 5:
                m_tutorialMaster.StartCharacterPrologue();

                if (Gameplay_events.onStartRaceCounter != null)
                    Gameplay_events.onStartRaceCounter();

                break;

            default:
                // Stages 1 to 4 start driving at once; stages 0 and 5 go through burnout or the
                // prologue, and BurnoutFinished brings up their HUD later.
                m_tutorialMaster.StartDriving(1.0f);

                m_hudTutorial.hudCarInputSlideView.EnableView(true);

                if (m_tutorialStage >= 2)
                {
                    m_hudTutorial.powersPanelView.ShowPowerPanel();
                    m_hudTutorial.energyBarView.ShowUIEnergyBar(null);
                }

                // Stages 0, 1 and 5 leave m_objectiveRequired unchanged.
                if (m_tutorialStage == 2)
                    m_objectiveRequired = m_aheadAttacksRequired;
                else if (m_tutorialStage == 3)
                    m_objectiveRequired = m_inhibitedAttacksRequired;
                else if (m_tutorialStage == 4)
                    m_objectiveRequired = m_areaAttacksRequired;

                break;
        }

        m_powersDetectorView.EnableView(m_tutorialStage == 3);

        m_hudTutorial.coinsView.EnableView(m_tutorialStage == 1 || m_tutorialStage == 5);
        m_hudTutorial.racerPositionView.EnableView(m_tutorialStage == 5);

        // The counter bar appears only for stages 2 to 4, with one icon for each required goal.
        m_hudTutorial.tutorialCounterView.EnableView(m_tutorialStage >= 2 && m_tutorialStage <= 4, m_tutorialStage, m_objectiveRequired);

        Debug.Log("<color=blue>StartStage</color>");
    }

    /// <summary>
    /// Moves the HUD control the stage teaches to just before the foreground in sibling order, then
    /// shows the Middle guide with its skip button hidden and its main button not interactable.
    /// </summary>
    private void MiddleGuideStage()
    {
        // Set proper siblings
        switch (m_tutorialStage)
        {
            case 0:
                m_hudTutorial.siblingsView.SetAccelStartUI();
                break;

            case 1:
                m_hudTutorial.siblingsView.SetSteerUI();
                break;

            case 2:
                m_hudTutorial.siblingsView.SetPowerUpsUI(RSP.PowerUpType.Ahead);
                break;

            case 3:
                m_hudTutorial.siblingsView.SetPowerUpsUI(RSP.PowerUpType.Defensive);
                break;

            case 4:
                m_hudTutorial.siblingsView.SetPowerUpsUI(RSP.PowerUpType.Area);
                break;
        }

        m_hudTutorial.tutorialStagesView.EnableView(true, m_tutorialStage, m_tutorialPhase, true);
        m_hudTutorial.tutorialStagesView.ShowSkipBtn(false);
        m_hudTutorial.tutorialStagesView.SetMainBtnInteractable(false);
    }

    /// <summary>
    /// Ends the race part of a stage once. It shows the result panel after the level master's
    /// finishDelay, stops driver actions at 1 s and ends braking at 1.5 s, so the stop comes before
    /// the brake ends. It then reports the result and hides the driving HUD.
    /// </summary>
    private void FinishRaceStage()
    {
        if (m_stageFinished)
            return;

        if (m_succeeded)
        {
            Invoke("FinishGuideStage", m_tutorialMaster.finishDelay);
        }
        else
        {
            Invoke("FinishGuideStage", m_tutorialMaster.finishDelay);
        }

        Invoke("StopDriversAction", 1.0f);
        Invoke("DriftingStop", 1.5f);

        m_stageFinished = true;

        m_tutorialMaster.FinishRace(m_succeeded);

        m_hudTutorial.hudCarInputSlideView.EnableView(false);
        m_hudTutorial.powersPanelView.HidePowerPanel();
        m_hudTutorial.energyBarView.HideUIEnergyBar(null);
    }

    /// <summary>
    /// Plays the won or lost sound, switches to the End phase so the next tap goes to FinishStage,
    /// and clears and hides the stage HUD panels.
    /// </summary>
    private void FinishGuideStage()
    {
        if (m_succeeded)
        {
            BWGameUtilities.PlaySound.PlayOneShot(m_challengeWonAudio.GetAudio());
        }
        else
        {
            BWGameUtilities.PlaySound.PlayOneShot(m_challengeLostAudio.GetAudio());
        }

        m_tutorialPhase = RSP.TutorialPhase.End;

        m_hudTutorial.tutorialStagesView.EnableView(true, m_tutorialStage, m_tutorialPhase, m_succeeded);
        m_hudTutorial.tutorialStagesView.ShowSkipBtn(false);
        m_hudTutorial.tutorialStagesView.SetMainBtnInteractable(true);

        m_hudTutorial.coinsView.UpdateCoins(0);

        // Clean and disable HUD views
        m_hudTutorial.coinsView.EnableView(false);
        m_hudTutorial.racerPositionView.EnableView(false);

        m_powersDetectorView.EnableView(false);

        m_hudTutorial.tutorialCounterView.EnableView(false, 0, 5);
    }

    /// <summary>
    /// A lost stage keeps its index and is played again; a won stage moves the index on. For
    /// example, with 6 stages, winning stage 5 makes the index 6, which is not below 6, so the
    /// level finishes.
    /// </summary>
    private void FinishStage()
    {
        //get stage quest results
        if (m_succeeded)
            m_tutorialStage++;

        if (m_tutorialStage < m_totalStages)
        {
            NextTutorialStage();
        }
        else
        {
            //finish tutorial
            m_tutorialMaster.FinishLevel();
        }
    }

    /// <summary>
    /// Rebuilds the level for the stage index and clears the per-stage flags and counter before the
    /// Start guide is shown again.
    /// </summary>
    private void NextTutorialStage()
    {
        m_tutorialMaster.RebuildLevel(m_tutorialStage);

        //RESET STAGE
        m_succeeded = false;
        m_stageStarted = m_stageFinished = false;

        m_objectivesCounter = 0;

        m_hudTutorial.foregroundPanel.EnableFade(1.0f);

        StartGuideStage();

        Debug.Log("<color=blue>NextTutorialStage</color>");
    }

    /// <summary>
    /// At most once per refresh interval, sets a speed value for each non-player racer from its
    /// metre gap to the player, with rules that differ by stage; stages 0 and 1 change nothing.
    /// </summary>
    private void SetDriversIABehavior(RaceStatus_model raceStatus)
    {
        if (m_currRefreshTime < m_refreshAISpeed)
            return;

        m_currRefreshTime = 0;

        //get my racer position in the race
        RacerStatus_smodel myRacerStatus = raceStatus.GetRacerStatus(raceStatus.GetPositionInTheRaceOf(m_player.carPos));

        // Fraction of the track covered between the start and finish triggers: start 0 m, finish
        // 1000 m and player at 250 m give 0.25.
        float playerRaceCompletion = (myRacerStatus.fromStartMeters - m_startReference.fromStartMeters) / (m_finishReference.fromStartMeters - m_startReference.fromStartMeters);

        // Counts the non-player racers in stage 3, in race order from the leader, so each one gets
        // a different target gap.
        int diffFromPlayer = 1;

        switch (m_tutorialStage)
        {
            case 2:
                for (int i = 0; i < raceStatus.racersCount; i++)
                {
                    RacerStatus_smodel racerStatus = raceStatus.GetRacerStatus(i + 1);

                    if (racerStatus == myRacerStatus)
                        continue;

                    ICarGameOrders driver = racerStatus.racerTransform.GetComponent<ICarGameOrders>();

                    // Calculate distance of current player vs origin AI
                    float playerVsRacerOffset = myRacerStatus.fromStartMeters - (racerStatus.fromStartMeters - 10.0f);

                    driver.SetDriverSkills(0.0f, 0.0f, false, playerVsRacerOffset / m_distanceToHandleSpeed);
                }

                break;

            case 3:
                for (int i = 0; i < raceStatus.racersCount; i++)
                {
                    RacerStatus_smodel racerStatus = raceStatus.GetRacerStatus(i + 1);

                    if (racerStatus == myRacerStatus)
                        continue;

                    ICarGameOrders driver = racerStatus.racerTransform.GetComponent<ICarGameOrders>();

                    // Calculate distance of current player vs origin AI
                    float playerVsRacerOffset;

                    // The first rival in race order is offset by +20 m, the second by 0, and every
                    // later one by −20 m.
                    switch (diffFromPlayer)
                    {
                        case 1: playerVsRacerOffset = myRacerStatus.fromStartMeters - (racerStatus.fromStartMeters - 20.0f);
                            break;

                        case 2: playerVsRacerOffset = myRacerStatus.fromStartMeters - (racerStatus.fromStartMeters - 0.0f);
                            break;

                        default: playerVsRacerOffset = myRacerStatus.fromStartMeters - 20.0f - racerStatus.fromStartMeters;
                            break;
                    }

                    driver.SetDriverSkills(0.0f, 0.0f, false, playerVsRacerOffset / m_distanceToHandleSpeed);

                    diffFromPlayer++;
                }

                break;

            case 4:
                for (int i = 0; i < raceStatus.racersCount; i++)
                {
                    RacerStatus_smodel racerStatus = raceStatus.GetRacerStatus(i + 1);

                    if (racerStatus == myRacerStatus)
                        continue;

                    ICarGameOrders driver = racerStatus.racerTransform.GetComponent<ICarGameOrders>();
                    // In stage 4 every rival gets a fixed −1 whatever the distances are.
                    driver.SetDriverSkills(0.0f, 0.0f, false, -1.0f);
                }

                break;

            case 5:
                for (int i = 0; i < raceStatus.racersCount; i++)
                {
                    RacerStatus_smodel racerStatus = raceStatus.GetRacerStatus(i + 1);

                    if (racerStatus == myRacerStatus)
                        continue;

                    ICarGameOrders driver = racerStatus.racerTransform.GetComponent<ICarGameOrders>();

                    // Calculate distance of current player vs origin AI
                    float playerVsRacerOffset = myRacerStatus.fromStartMeters - 20.0f * m_raceAmountVsAIcontrol.Evaluate(playerRaceCompletion) - (racerStatus.fromStartMeters - 2 * i);
                    float ajustedSpeed = m_raceAmountVsAIcontrol.Evaluate(playerRaceCompletion) * (playerVsRacerOffset / m_distanceToHandleSpeed);

                    driver.SetDriverSkills(0.0f, 0.0f, false, ajustedSpeed);
                }

                break;
        }
    }

    /// <summary>
    /// Tells the player's car and then each rival to stop its drive action; it runs through Invoke
    /// one second after the race stage ends.
    /// </summary>
    private void StopDriversAction()
    {
        ICarGameOrders driver = m_player.GetComponent<ICarGameOrders>();
        driver.StopDriveAction();

        for (int i = 0; i < m_rivals.Count; i++)
        {
            driver = m_rivals[i].GetComponent<ICarGameOrders>();
            driver.StopDriveAction();
        }
    }

    /// <summary>
    /// Ends braking on the player and every rival; it is invoked half a second after
    /// StopDriversAction.
    /// </summary>
    private void DriftingStop()
    {
        ICarGameOrders driver = m_player.GetComponent<ICarGameOrders>();
        driver.FinishBrake(null);

        for (int i = 0; i < m_rivals.Count; i++)
        {
            driver = m_rivals[i].GetComponent<ICarGameOrders>();
            driver.FinishBrake(null);
        }
    }
}
