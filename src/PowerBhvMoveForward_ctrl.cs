/*
 * Moves a target transform along the origin car's main road path at a constant rate, weaving
 * sideways and lifted above the path. StartMove reads the path and the car's current distance from
 * the origin car, then places the target at that distance. Each Update advances the stored
 * distance, samples the path there, adds a curve-driven sideways offset scaled to half the road
 * width plus a ground offset, and can flatten the rotation. One of the Init overloads that takes a
 * car must run before StartMove, because StartMove reads from that car; StopMove halts the
 * updates.
 */
using UnityEngine;
using LorbeNix;

/// <summary>
/// Power behaviour move forward along the path
/// </summary>
public class PowerBhvMoveForward_ctrl : PowerBhvMove_ctrl
{
    #region Inspector
    /// <summary>
    /// Added to the path distance once per second of frame time in Update, so it is distance along
    /// the path per second.
    /// </summary>
    [SerializeField]
    private float m_moveSpeed = 150f;
    [Tooltip("Distance in meters for repeat the curve. The move curve scales along this distance.")]
    [SerializeField]
    private float m_curvePeriod = 20f; //Distance in meters for period the curve. The move curve scales along this distance.
    [ReadOnly][SerializeField]
    private bool m_isBehaviourRunning;
    [SerializeField]
    private float m_groundOffset = 1f;
    [SerializeField]
    private Transform m_target;
    [SerializeField]
    private AnimationCurve m_moveCurve;
    [SerializeField]
    private bool m_lockYAxis;
    #endregion

    #region Private Methods
    private DSpline3D m_path;
    [SerializeField]
    private CarMaster3_ctrl m_carOrigin;
    #endregion

    #region Private Attributes
    private float m_distanceOverPath;
    private LorbeNix.DVirtualTransform m_currPos;
    [ReadOnly][SerializeField]
    private bool m_isBhvRunning;
    #endregion

    #region Properties
    /// <summary>
    /// Reports m_isBehaviourRunning, which only StartMove and StopMove change.
    /// </summary>
    public override bool isBhvRunning { get { return m_isBehaviourRunning; } }
    public override RSP.PowerUpType powerUpType { get { return RSP.PowerUpType.None; } }
    public override bool isChaser { get { return false; } }
    public override float offsetValue { get { return 0f; } }
    public override float traveledDistance { get { return 0f; } }
    public override CarMaster3_ctrl carTarget { get { return null; } }
    #endregion

    #region Public Methods
    public override void Init()
    {
        
    }

    /// <summary>
    /// Overrides the inspector values so a spawner can set the source car and speed at runtime.
    /// </summary>
    public void Init(CarMaster3_ctrl carOrigin, float moveSpeed)
    {
        m_carOrigin = carOrigin;
        m_moveSpeed = moveSpeed;
    }

    public void Init(CarMaster3_ctrl carOrigin)
    {
        m_carOrigin = carOrigin;
    }
    #endregion

    #region interface iPowerBehaviour
    public override void StartMove(Vector3 iniPosition, Quaternion iniRotation)
    {
        // Path and distance are read from the car only here; later frames advance the stored
        // distance and never re-read the car.
        m_path = m_carOrigin.carPos.roadPath.mainPath;
        m_distanceOverPath = m_carOrigin.carPos.fromStartMeters;
        m_currPos = m_path.GetPosAndRotByDistance(m_distanceOverPath);

        m_currPos.CopyValuesToTransform(m_target);

        m_isBehaviourRunning = true;
    }

    public override void StopMove()
    {
        m_isBehaviourRunning = false;       
    }
    #endregion

    #region Private Methods
    private void Update()
    {
        if (!m_isBehaviourRunning) { return; }

        m_distanceOverPath += (m_moveSpeed * Time.deltaTime);
        m_currPos = m_path.GetPosAndRotByDistance(m_distanceOverPath);

        float curveOffset = 0f;
        if (m_curvePeriod > 0f)
        {
            // Half the width, so a curve value of 1 puts the target on the road edge.
            float roadWidth = m_carOrigin.carPos.roadPath.GetWidthAtDistance(m_distanceOverPath) / 2;
            // Example: period 20 and distance 45 give Repeat 5, so curve time 0.25; a curve value
            // of 0.5 with a road width of 8 gives an offset of 2 to the right.
            curveOffset = m_moveCurve.Evaluate(Mathf.Repeat(m_distanceOverPath, m_curvePeriod) / m_curvePeriod) * roadWidth;
        }
        
        // Offsets use the sampled path frame, so they follow banking and slopes of the road.
        m_currPos.position += (m_currPos.right * curveOffset) + (m_currPos.up * m_groundOffset);

        if (m_lockYAxis)
        {
            // Dropping the vertical part of forward and looking along it with world up keeps the
            // target level on slopes.
            Vector3 currForwardFlat = Vector3.ProjectOnPlane(m_currPos.forward, Vector3.up);
            m_currPos.rotation = Quaternion.LookRotation(currForwardFlat, Vector3.up);
        }

        m_currPos.CopyValuesToTransform(m_target);
    }

    private void GetInitFactor(float roadOffset, float roadWidth)
    {

    }
    #endregion
}
