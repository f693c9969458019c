using System;
using UnityEngine;

/// <summary>
/// The base of a level's master: the object that runs one level once it is built (start, pause,
/// finish) and tells the HUD, the summary and the scene manager about it.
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

    #region Properties
    public abstract bool IsAllInitialized { get; }

    public abstract bool IsPaused { get; }
    #endregion

    #region Methods
    public abstract void StartLevel();

    public abstract void FinishLevel();

    public abstract void PauseLevel(bool pauseState);
    #endregion
}
