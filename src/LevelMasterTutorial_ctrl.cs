using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial level that TutorialBuilder_ctrl builds one stage at a time: it hands each
/// stage's cars and triggers to the TutorialManager_ctrl, starts the engines, the burnout and the
/// driving as the manager asks, reports the burnout and the player's finish back to it, rebuilds
/// the level for the next stage, and ends the level (racers' order into Gameplay_persist, then
/// onFinishLevel for the summary) when the stages are done or skipped.
/// </summary>
public class LevelMasterTutorial_ctrl : LevelMaster_ctrl
{
    #region Variables
    [Header("Tutorial Ctrl")]
    [SerializeField] private TutorialManager_ctrl m_tutorialManager;
    [SerializeField] private RaceStatus_model m_raceStatus;
    [SerializeField] private RaceBurnout_ctrl m_raceBurnout;
    [SerializeField] private CameraMaster_ctrl m_cameraMaster;
    [SerializeField] private AudioSource m_musicGameplay;

    [Header("Parameters")]
    [SerializeField] private float m_rivalsBurnoutValue = 0.5f;
    [SerializeField] private float m_finishDelay = 2f;

    [Header("Initialized (ReadOnly)")]
    [SerializeField, ReadOnly] private UITutorialMaster_view m_hudTutorial;
    [SerializeField, ReadOnly] private TriggerRace_ctrl m_triggerFinish;
    [SerializeField, ReadOnly] private TriggerStopSystem_ctrl m_triggerStopSystem;
    [SerializeField, ReadOnly] private CarMaster3_ctrl m_player;
    [SerializeField, ReadOnly] private List<CarMaster3_ctrl> m_rivals = new List<CarMaster3_ctrl>();

    [Header("Control flow (ReadOnly)")]
    [SerializeField, ReadOnly] private bool m_isLevelFinished;

    /// <summary>Set by the builder: rebuilds the level for a stage.</summary>
    public Action<int> onRebuildLevel;
    #endregion

    #region Properties
    /// <summary>Seconds from a stage's end to its end message.</summary>
    public float finishDelay
    {
        get { return m_finishDelay; }
    }
    #endregion

    #region Unity API
    /// <summary>While the tutorial is loaded, its races are the tutorial's: the powers' uses are its own.</summary>
    private void Awake()
    {
        Gameplay_persist.isTutorial = true;
    }

    private void OnDestroy()
    {
        Gameplay_persist.isTutorial = false;
        if (m_raceBurnout != null)
            m_raceBurnout.onFinishBurnout.RemoveListener(OnFinishBurnout);
        ForgetLevel();
    }
    #endregion

    #region Init
    /// <summary>
    /// Called by the builder for every stage it builds; the first call makes the level ready.
    /// </summary>
    public void InitLevelMaster(UITutorialMaster_view hudTutorial, UIPowersDetector_view powersDetectorView,
        TriggerRace_ctrl triggerStart, TriggerRace_ctrl triggerFinish, TriggerStopSystem_ctrl triggerStopSystem,
        CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals, int totalStages)
    {
        m_hudTutorial = hudTutorial;
        m_player = player;
        m_rivals = rivals != null ? rivals : new List<CarMaster3_ctrl>();
        m_triggerStopSystem = triggerStopSystem;

        if (m_triggerFinish != null)
            m_triggerFinish.onRacerEnter -= OnRacerCrossesFinishLine;
        m_triggerFinish = triggerFinish;
        m_triggerFinish.onRacerEnter -= OnRacerCrossesFinishLine;
        m_triggerFinish.onRacerEnter += OnRacerCrossesFinishLine;
        m_raceBurnout.onFinishBurnout.RemoveListener(OnFinishBurnout);
        m_raceBurnout.onFinishBurnout.AddListener(OnFinishBurnout);

        m_tutorialManager.InitTutorialManager(this, hudTutorial, powersDetectorView, player, m_rivals, totalStages, triggerStart, triggerFinish);

        if (IsAllInitialized)
            return;
        Gameplay_persist.tutorialSkipped = false;
        SetLevelReady();
    }
    #endregion

    #region Level flow
    /// <summary>Starts the level with the first stage's guide.</summary>
    public override void StartLevel()
    {
        if (m_musicGameplay != null && !m_musicGameplay.isPlaying)
            m_musicGameplay.Play();
        m_cameraMaster.EnableRaceCamera(true);
        m_tutorialManager.StartGuideStage();
        if (onStartLevel != null)
            onStartLevel();
    }

    public void RebuildLevel(int levelStage)
    {
        if (onRebuildLevel != null)
            onRebuildLevel(levelStage);
    }

    /// <summary>The cars wait on the grid with their engines running.</summary>
    public void StartEngines()
    {
        StartBurnoutActions(m_player, m_rivals);
    }

    public void StartBurnout()
    {
        m_raceBurnout.StartBurnout();
    }

    /// <summary>The final race's start: the racers shown, then the burnout.</summary>
    public void StartCharacterPrologue()
    {
        StartBurnout();
    }

    public void StartDriving(float burnoutValue)
    {
        StartDriveActions(m_player, m_rivals, burnoutValue, m_rivalsBurnoutValue);
    }

    private void OnFinishBurnout(float burnoutResult)
    {
        StartDriving(burnoutResult);
        m_tutorialManager.BurnoutFinished(burnoutResult);
    }

    private void OnRacerCrossesFinishLine(PositionOverPath_model racerPos)
    {
        CarMaster3_ctrl racer = racerPos.GetComponent<CarMaster3_ctrl>();
        if (racer == null)
            return;
        int position = RegisterFinish(m_raceStatus, m_triggerStopSystem, racerPos, racer);
        if (racer == m_player)
            m_tutorialManager.PlayerCrossedFinishLine(m_raceStatus.GetRacerStatus(position));
    }

    /// <summary>A stage's race is over: the racers' order is kept for the summary.</summary>
    public void FinishRace(bool succeeded)
    {
        RecordRacersOrder(m_raceStatus);
        if (Gameplay_events.onStartEpilogue != null)
            Gameplay_events.onStartEpilogue(succeeded);
    }

    /// <summary>The player leaves the tutorial: the racers' order as it stands.</summary>
    public void SkipTutorial()
    {
        RecordRacersOrder(m_raceStatus);
    }

    /// <summary>Ends the level once: the clock runs again and the summary is asked for.</summary>
    public override void FinishLevel()
    {
        if (m_isLevelFinished)
            return;
        m_isLevelFinished = true;
        m_tutorialManager.EndTutorialManager();
        PauseLevel(false);
        EndLevel(m_musicGameplay);
    }
    #endregion
}
