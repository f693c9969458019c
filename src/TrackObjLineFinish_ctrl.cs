using UnityEngine;

/// <summary>
/// The track's finish line: its place over the road (with the finish trigger on it) and the stop
/// system that brakes the racers after it.
/// </summary>
public class TrackObjLineFinish_ctrl : MonoBehaviour
{
    #region Variables
    [SerializeField] private PositionOverPath_model m_posOverPath;
    [SerializeField] private TriggerStopSystem_ctrl m_stopSystem;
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

    public TriggerStopSystem_ctrl stopSystem
    {
        get
        {
            if (m_stopSystem == null)
                m_stopSystem = GetComponentInChildren<TriggerStopSystem_ctrl>();
            return m_stopSystem;
        }
    }
    #endregion
}
