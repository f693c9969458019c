using BWRoadPath3;
using LorbeNix;
using UnityEngine;

/// <summary>
/// Where an object (a car, a start or finish line) stands over the road path: its point over the
/// main spline, metres from the start and the road width there. It is worked out again each frame
/// and each fixed step.
/// </summary>
public class PositionOverPath_model : MonoBehaviour
{
    #region Editor
    [SerializeField]
    private RoadPath_model m_roadPath;
    #endregion

    #region Variables
    private DPointOverSpline3D m_pointOverPath = new DPointOverSpline3D();
    #endregion

    #region Properties
    public RoadPath_model roadPath
    {
        get { return m_roadPath; }
        set
        {
            m_roadPath = value;
            UpdatePosition();
        }
    }

    /// <summary>
    /// The object's point over the main path; not valid while there is no valid road.
    /// </summary>
    public DPointOverSpline3D pointOverPath
    {
        get { return m_pointOverPath; }
    }

    public float fromStartMeters
    {
        get { return m_pointOverPath.metersFromStart; }
    }

    /// <summary>
    /// The road's width at the object's distance, or 0 without a road.
    /// </summary>
    public float currRoadWidth
    {
        get
        {
            if (m_roadPath == null)
                return 0f;
            return m_roadPath.GetWidthAtDistance(fromStartMeters);
        }
    }
    #endregion

    #region Unity API
    private void Start()
    {
        if (m_roadPath == null)
            SearchPath();
        UpdatePosition();
    }

    private void FixedUpdate()
    {
        UpdatePosition();
    }

    private void Update()
    {
        UpdatePosition();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Takes the scene's road when none is set.
    /// </summary>
    public void SearchPath()
    {
        if (m_roadPath == null)
            m_roadPath = FindObjectOfType<RoadPath_model>();
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (m_roadPath == null || !m_roadPath.isValidRoadPath)
            return;

        // The search starts from the node nearest to the object, so a teleported object is found
        // at once.
        DPointOverSpline3D point = m_roadPath.mainPath.GetPositionOverSpline(transform);
        if (point.isValid)
            m_pointOverPath = point;
    }
    #endregion
}
