/*
 * Run the race in a fixed order: InitLevelMaster must come first, since it stores the builder's
 * objects, hooks the finish trigger, burnout, prologue and position events, and marks the level
 * ready. StartLevel then leads to OnFinishPrologue, either at once or through
 * Gameplay_events.onFinishPrologue. That starts the burnout, whose onFinishBurnout callback sets
 * the cars driving. Each racer that enters the finish trigger goes through
 * OnRacerCrossesFinishLine, and only the player's crossing calls RaceFinish, which schedules
 * FinishLevel. The m_isRaceFinished flag keeps the end from running twice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the lane race once the builder has put it together: the camera prologue, the burnout, the
/// race (cars driving, power panel shown), each racer's finish (stopped by the stop system), and
/// the end when the player crosses the line: the racers' order into Gameplay_persist, then
/// onFinishLevel for the summary.
/// </summary>
public class LevelMasterLanes_ctrl : LevelMaster_ctrl
{
    #region Variables
    [Header("Race Ctrl")]
    [SerializeField] private RaceStatus_model m_raceStatus;
    [SerializeField] private RaceBurnout_ctrl m_raceBurnout;
    [SerializeField] private CameraMaster_ctrl m_cameraMaster;
    [SerializeField] private AudioSource m_musicGameplay;

    [Header("Parameters")]
    [SerializeField] private bool m_jumpPrologue;
    [SerializeField] private float m_rivalsBurnoutValue = 0.5f;
    [SerializeField] private float m_finishDelay = 2f;

    [Header("Initialized (ReadOnly)")]
    [SerializeField, ReadOnly] private UIHudMaster_ctrl m_hudMaster;
    [SerializeField, ReadOnly] private UIPowersDetector_view m_powersDetectorView;
    [SerializeField, ReadOnly] private TriggerRace_ctrl m_triggerStart;
    [SerializeField, ReadOnly] private TriggerRace_ctrl m_triggerFinish;
    [SerializeField, ReadOnly] private TriggerStopSystem_ctrl m_triggerStopSystem;
    [SerializeField, ReadOnly] private CarMaster3_ctrl m_player;
    [SerializeField, ReadOnly] private List<CarMaster3_ctrl> m_rivals = new List<CarMaster3_ctrl>();

    [Header("Control flow (ReadOnly)")]
    [SerializeField, ReadOnly] private bool m_isRacing;
    [SerializeField, ReadOnly] private bool m_isRaceFinished;
    #endregion

    #region Unity API
    private void OnDestroy()
    {
        if (m_raceStatus != null)
            m_raceStatus.onPositionsChange -= OnPositionsChange;
        // Gameplay_events.onFinishPrologue is static and can outlive this object, so a destroyed
        // master must leave it here.
        Gameplay_events.onFinishPrologue -= OnFinishPrologue;
        ForgetLevel();
    }
    #endregion

    #region Init
    public void InitLevelMaster(UIHudMaster_ctrl hudMaster, UIPowersDetector_view powersDetectorView,
        TriggerRace_ctrl triggerStart, TriggerRace_ctrl triggerFinish, TriggerStopSystem_ctrl triggerStopSystem,
        CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals)
    {
        m_hudMaster = hudMaster;
        m_powersDetectorView = powersDetectorView;
        m_triggerStart = triggerStart;
        m_triggerFinish = triggerFinish;
        m_triggerStopSystem = triggerStopSystem;
        m_player = player;
        // A null rivals list becomes an empty one, so the burnout and drive helpers always get a
        // list.
        m_rivals = rivals != null ? rivals : new List<CarMaster3_ctrl>();

        // Removing before adding keeps a single subscription even if InitLevelMaster is called
        // more than once.
        m_triggerFinish.onRacerEnter -= OnRacerCrossesFinishLine;
        m_triggerFinish.onRacerEnter += OnRacerCrossesFinishLine;
        m_raceBurnout.onFinishBurnout.RemoveListener(OnFinishBurnout);
        m_raceBurnout.onFinishBurnout.AddListener(OnFinishBurnout);
        Gameplay_events.onFinishPrologue -= OnFinishPrologue;
        Gameplay_events.onFinishPrologue += OnFinishPrologue;
        if (m_raceStatus != null)
        {
            m_raceStatus.onPositionsChange -= OnPositionsChange;
            m_raceStatus.onPositionsChange += OnPositionsChange;
        }
        if (m_hudMaster != null && m_hudMaster.foregroundPanel != null)
            m_hudMaster.foregroundPanel.onTapForeground = m_cameraMaster.JumpPrologue;

        SetLevelReady();
    }
    #endregion

    #region Race flow
    /// <summary>
    /// Starts the level: the camera prologue over the track, or the burnout at once when the
    /// prologue is skipped.
    /// </summary>
    public override void StartLevel()
    {
        if (m_musicGameplay != null && !m_musicGameplay.isPlaying)
            m_musicGameplay.Play();
        if (m_jumpPrologue)
        {
            // Skipping the prologue calls the handler directly. The handler also unsubscribes, so
            // a later prologue event cannot start a second burnout.
            OnFinishPrologue();
            return;
        }
        m_cameraMaster.EnableRaceCamera(false);
        if (m_cameraMaster.allowJumpCamPrologue && m_hudMaster != null && m_hudMaster.foregroundPanel != null)
            m_hudMaster.foregroundPanel.EnableTap(true);
        m_cameraMaster.StartTrackPrologue();
    }

    private void OnFinishPrologue()
    {
        // Unsubscribing first makes this handler run at most once per level.
        Gameplay_events.onFinishPrologue -= OnFinishPrologue;
        if (m_hudMaster != null && m_hudMaster.foregroundPanel != null)
            m_hudMaster.foregroundPanel.EnableTap(false);
        m_cameraMaster.EnableRaceCamera(true);
        // The cars are put into their burnout state before the burnout itself starts.
        StartBurnoutActions(m_player, m_rivals);
        m_raceBurnout.StartBurnout();
        if (onStartLevel != null)
            onStartLevel();
    }

    private void OnFinishBurnout(float burnoutResult)
    {
        m_isRacing = true;
        if (m_hudMaster != null)
            m_hudMaster.ShowPowersPanel();
        if (m_powersDetectorView != null)
            m_powersDetectorView.EnableView(true);
        // The player drives with the burnout result it earned, while every rival uses the fixed
        // m_rivalsBurnoutValue (0.5 by default).
        StartDriveActions(m_player, m_rivals, burnoutResult, m_rivalsBurnoutValue);
    }

    private void OnRacerCrossesFinishLine(PositionOverPath_model racerPos)
    {
        CarMaster3_ctrl racer = racerPos.GetComponent<CarMaster3_ctrl>();
        if (racer == null)
            return;
        // Every racer with a CarMaster3_ctrl is registered and stopped, rivals included. Only the
        // player's crossing ends the race.
        int position = RegisterFinish(m_raceStatus, m_triggerStopSystem, racerPos, racer);
        if (racer == m_player)
            RaceFinish(position);
    }

    private void RaceFinish(int playerPosition)
    {
        // Guards against a repeated player crossing recording the order and raising the events
        // again.
        if (m_isRaceFinished)
            return;
        m_isRaceFinished = true;
        m_isRacing = false;

        List<CarMaster3_ctrl> order = RecordRacersOrder(m_raceStatus);
        if (m_hudMaster != null)
            m_hudMaster.HidePowersPanel();
        if (m_powersDetectorView != null)
            m_powersDetectorView.EnableView(false);
        if (Gameplay_events.onFinishRace != null)
            Gameplay_events.onFinishRace(order);
        if (Gameplay_events.onStartEpilogue != null)
            Gameplay_events.onStartEpilogue(playerPosition == 1);
        // Invoke finds FinishLevel by its name, so renaming the method stops the level from
        // ending. It runs m_finishDelay seconds later, 2 by default.
        Invoke("FinishLevel", m_finishDelay);
    }

    public override void FinishLevel()
    {
        EndLevel(m_musicGameplay);
    }
    #endregion

    #region Tools
    private void OnPositionsChange()
    {
        if (m_hudMaster == null || m_hudMaster.racerPosition == null || m_player == null)
            return;
        // The HUD shows the player's place out of all racers, for example position 3 of 6.
        m_hudMaster.racerPosition.SetPosition(m_raceStatus.GetPositionInTheRaceOf(m_player.carPos), m_raceStatus.racersCount);
    }
    #endregion
}
