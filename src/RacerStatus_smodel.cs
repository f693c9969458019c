using System;
using UnityEngine;

/// <summary>
/// One racer's line in the race standings: the racer, its place (1 for the leader) and how far it
/// is along the road.
/// </summary>
[Serializable]
public class RacerStatus_smodel
{
    #region Variables
    public PositionOverPath_model racerPositionOverPath;
    public int racePosition;
    #endregion

    #region Properties
    public Transform racerTransform
    {
        get { return racerPositionOverPath != null ? racerPositionOverPath.transform : null; }
    }

    public float fromStartMeters
    {
        get { return racerPositionOverPath != null ? racerPositionOverPath.fromStartMeters : 0f; }
    }
    #endregion

    public RacerStatus_smodel(PositionOverPath_model racerPositionOverPath, int racePosition)
    {
        this.racerPositionOverPath = racerPositionOverPath;
        this.racePosition = racePosition;
    }
}
