using UnityEngine;

/// <summary>
/// The track's start line: its place over the road (with the start trigger on it) and the
/// starting grid behind it.
/// </summary>
public class TrackObjLineStart_ctrl : MonoBehaviour
{
    #region Variables
    [SerializeField] private PositionOverPath_model m_posOverPath;
    [SerializeField] private RaceStartingPositions_model m_raceStartingPositions;
    #endregion

    #region Properties
    public PositionOverPath_model posOverPath
    {
        get
        {
            if (m_posOverPath == null)
                m_posOverPath = GetComponentInChildren<PositionOverPath_model>();
            return m_posOverPath;
        }
    }

    public RaceStartingPositions_model raceStartingPositions
    {
        get
        {
            if (m_raceStartingPositions == null)
                m_raceStartingPositions = GetComponentInChildren<RaceStartingPositions_model>();
            return m_raceStartingPositions;
        }
    }
    #endregion
}
