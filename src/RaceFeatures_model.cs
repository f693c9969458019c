using UnityEngine;

/// <summary>
/// The race objects of one part of a track (the tutorial's stages): its start and finish triggers,
/// its stop system, its starting grid and where the player starts on it.
/// </summary>
public class RaceFeatures_model : MonoBehaviour
{
    #region Variables
    public PositionOverPath_model startTrigger;
    public PositionOverPath_model finishTrigger;
    public TriggerStopSystem_ctrl triggerStopSys;
    public RaceStartingPositions_model startPositions;
    public LevelBuilder_ctrl.GridPosition gridPosition;
    #endregion
}
