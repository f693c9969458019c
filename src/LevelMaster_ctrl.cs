using System;
using System.Collections.Generic;
using RSP;
using UnityEngine;

/// <summary>
/// The base of a level's master: the object that runs one level once it is built (start, pause,
/// finish) and tells the HUD, the summary and the scene manager about it. The lane masters share
/// their steps here.
/// </summary>
public abstract class LevelMaster_ctrl : MonoBehaviour
{
    #region Events
    /// <summary>
    /// Raised by any level master once it is initialized and ready to start; the gameplay UI
    /// listens to it to reach the master through Gameplay_persist.currlevelMaster.
    /// </summary>
    public static Action onInitilizationDoneGlobal;

    public Action onInitilizationDone;
    public Action onStartLevel;
    public Action onFinishLevel;
    public Action<bool> onPauseLevel;
    #endregion

    #region Variables
    private bool m_isAllInitialized;
    private bool m_isPaused;
    #endregion

    #region Properties
    public virtual bool IsAllInitialized
    {
        get { return m_isAllInitialized; }
    }

    public virtual bool IsPaused
    {
        get { return m_isPaused; }
    }
    #endregion

    #region Methods
    public abstract void StartLevel();

    public abstract void FinishLevel();

    /// <summary>
    /// Pauses or resumes the game's clock.
    /// </summary>
    public virtual void PauseLevel(bool pauseState)
    {
        m_isPaused = pauseState;
        Time.timeScale = pauseState ? 0f : 1f;
        if (onPauseLevel != null)
            onPauseLevel(pauseState);
        if (Gameplay_events.onPause != null)
            Gameplay_events.onPause(pauseState);
    }
    #endregion

    #region Lane levels
    /// <summary>
    /// The level is ready: it becomes the current level master and its listeners are told.
    /// </summary>
    protected void SetLevelReady()
    {
        m_isAllInitialized = true;
        Gameplay_persist.currlevelMaster = this;
        Gameplay_persist.isLevelLoadedAndReady = true;

        if (onInitilizationDone != null)
            onInitilizationDone();
        if (onInitilizationDoneGlobal != null)
            onInitilizationDoneGlobal();
    }

    /// <summary>
    /// On the master's destroy: a later scene no longer reaches it.
    /// </summary>
    protected void ForgetLevel()
    {
        if (Gameplay_persist.currlevelMaster == this)
        {
            Gameplay_persist.isLevelLoadedAndReady = false;
            Gameplay_persist.currlevelMaster = null;
        }
    }

    /// <summary>
    /// The level's end: the music stops, then the summary (onFinishLevel) and the epilogue's end
    /// are told.
    /// </summary>
    protected void EndLevel(AudioSource musicGameplay)
    {
        if (musicGameplay != null && musicGameplay.isPlaying)
            musicGameplay.Stop();
        if (onFinishLevel != null)
            onFinishLevel();
        if (Gameplay_events.onFinishEpilogue != null)
            Gameplay_events.onFinishEpilogue();
    }

    /// <summary>
    /// The cars wait on the grid with their engines running.
    /// </summary>
    protected static void StartBurnoutActions(CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals)
    {
        ForEachRacer(player, rivals, car =>
        {
            CarMaster3RacerLanes_ctrl laneCar = car as CarMaster3RacerLanes_ctrl;
            if (laneCar != null)
                laneCar.StartBurnoutAction();
        });
    }

    /// <summary>
    /// The player drives off with its burnout's value, the rivals with theirs; the race starts.
    /// </summary>
    protected static void StartDriveActions(CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals, float playerBurnout, float rivalsBurnout)
    {
        ForEachRacer(player, rivals, car =>
            car.GetComponent<ICarGameOrders>().StartDriveAction(car == player ? playerBurnout : rivalsBurnout));
        if (Gameplay_events.onStartRace != null)
            Gameplay_events.onStartRace();
    }

    /// <summary>
    /// A racer crossed the finish line: its place is registered and told, and the stop system
    /// stops it there. Returns the place.
    /// </summary>
    protected static int RegisterFinish(RaceStatus_model raceStatus, TriggerStopSystem_ctrl stopSystem,
        PositionOverPath_model racerPos, CarMaster3_ctrl racer)
    {
        int position = raceStatus.RegisterFinish(racerPos);
        if (Gameplay_events.onRacerCrossesFinishLine != null)
            Gameplay_events.onRacerCrossesFinishLine(racer);
        stopSystem.EnableSingleStopTrigger(true, racer, position);
        return position;
    }

    /// <summary>
    /// The racers' order for the summary: each racer's place into its game info, the infos into
    /// Gameplay_persist.lastRacersOrderAtEnd. Returns the cars in that order.
    /// </summary>
    protected static List<CarMaster3_ctrl> RecordRacersOrder(RaceStatus_model raceStatus)
    {
        List<CarMaster3_ctrl> order = new List<CarMaster3_ctrl>();
        Gameplay_persist.lastRacersOrderAtEnd = new List<UserGameplayInfo_smodel>();
        for (int i = 1; i <= raceStatus.racersCount; i++)
        {
            PositionOverPath_model racerPos = raceStatus.GetRacerStatus(i).racerPositionOverPath;
            order.Add(racerPos.GetComponent<CarMaster3_ctrl>());
            IPlayerStatus playerStatus = racerPos.GetComponent<IPlayerStatus>();
            if (playerStatus != null)
            {
                playerStatus.userGameInfo.racePosition = i;
                Gameplay_persist.lastRacersOrderAtEnd.Add(playerStatus.userGameInfo);
            }
        }
        return order;
    }

    private static void ForEachRacer(CarMaster3_ctrl player, List<CarMaster3_ctrl> rivals, Action<CarMaster3_ctrl> action)
    {
        action(player);
        for (int i = 0; i < rivals.Count; i++)
            action(rivals[i]);
    }
    #endregion
}
