/*
 * Drives a projectile along the road spline ahead of the owning car while sweeping it side to side
 * across the road width. The sweep, its height and an optional ramp correction all come from
 * curves evaluated at a phase that repeats every m_frequency meters. StartPowerBhv records the
 * start distance and lateral offset. On the first frame after that, SetKinematicTransform shifts
 * the phase so the sweep begins near the launch offset, then places and rotates the transform on
 * every frame while running.
 */
using UnityEngine;
using LorbeNix;

public class PowerBhvMoveZigzag_ctrl : PowerBhvMove_ctrl
{
    #region private Fields
    [SerializeField]
    private Transform m_powerUpTransform;

    [SerializeField]
    private BWRoadPath3.RoadPath_model m_roadPath;
    [SerializeField]
    private AnimationCurve m_distanceVsOffset;
    [SerializeField]
    private float m_frequency;
    [SerializeField]
    [Tooltip( "Km/h" )]
    private float m_speedKmh;

    [SerializeField]
    private float m_raycastHeight = 10f;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private AnimationCurve m_distanceVsHeight;
    [SerializeField]
    private bool m_adaptToRamps;
    [SerializeField]
    private LayerMask m_roadLayers;
    [SerializeField]
    private bool m_lockYAxis;
    [SerializeField]
    private float m_initZOffset = 1f;
    [SerializeField]
    [ReadOnly]
    private RaceStatus_model m_raceStatus;
    [SerializeField]
    [ReadOnly]
    private CarMaster3_ctrl m_carOwner;
    [SerializeField]
    [ReadOnly]
    private bool m_powerBhv_On;

    // Cache memory for distance over spline computing:
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    #endregion

    #region public properties
    /// <summary>
    /// Reset on every start, so phase alignment runs once per launch.
    /// </summary>
    private bool m_linedUp;
    /// <summary>
    /// Phase shift in meters chosen by the alignment search.
    /// </summary>
    private float m_adaptCurveValue;
    /// <summary>
    /// Lateral offset in meters from the spline for the current frame.
    /// </summary>
    private float m_offsetValue;
    private float m_traveledDistance;

    public override bool isBhvRunning
    {
        get
        {
            return m_powerBhv_On;
        }
    }
    public override RSP.PowerUpType powerUpType
    {
        get
        {
            return RSP.PowerUpType.Ahead;
        }
    }
    public override bool isChaser
    {
        get
        {
            return false;
        }
    }
    public override float offsetValue
    {
        get
        {
            return m_offsetValue;
        }
    }
    public override float traveledDistance
    {
        get
        {
            return m_traveledDistance;
        }
    }
    public override CarMaster3_ctrl carTarget
    {
        get
        {
            return null;
        }
    }
    #endregion

    void Awake () {
        if( !m_powerUpTransform ) {
            // With no explicit target, this object moves itself.
            m_powerUpTransform = transform;
        }
        if( !m_roadPath ) {
            m_roadPath = GameObject.FindObjectOfType< BWRoadPath3.RoadPath_model >();
        }
    }

    // Use this for initialization
    void Start () {

	}

	// Update is called once per frame
	void Update () {
        if ( !m_powerUpTransform ) {
            return;
        }
        if ( !m_roadPath ) {
            return;
        }
        if ( m_powerBhv_On ) {
            SetKinematicTransform();
        }
	}

    void OnDrawGizmos()
    {
    }
    #region PowerMove implementation
    public override void Init()
    {
        m_roadPath = m_carOwner.carPos.roadPath;
    }
    /// <summary>
    /// The only code here that sets the speed besides the inspector; InitPowerBhv leaves it
    /// untouched.
    /// </summary>
    public void Init( CarMaster3_ctrl carOrigin, float moveSpeedKmh )
    {
        m_carOwner = carOrigin;
        m_roadPath = m_carOwner.carPos.roadPath;
        m_speedKmh = moveSpeedKmh;
    }

    public void InitPowerBhv( RaceStatus_model raceStatus, CarMaster3_ctrl carOwner )
    {
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
    }

    public void StartPowerBhv( Vector3 initPosition, Quaternion initRotation )
    {
        m_powerBhv_On = true;

        m_powerUpTransform.position = initPosition;
        m_powerUpTransform.rotation = initRotation;
        m_initDistance = m_carOwner.carPos.fromStartMeters + m_initZOffset;
        m_duration = 0f;
        m_linedUp = false;

        DPointOverSpline3D point = m_roadPath.mainPath.GetPositionOverSpline( m_powerUpTransform );
        // Read after the launch pose is applied, so this is the launch position's offset from the
        // spline.
        m_initOffset = point.localOffset.x;
    }

    public void StopPowerBhv()
    {
        m_powerBhv_On = false;
    }

    public override void StartMove( Vector3 iniPosition, Quaternion iniRotation )
    {
        StartPowerBhv( iniPosition, iniRotation );
    }

    public override void StopMove()
    {
        StopPowerBhv();
    }
    #endregion

    private void SetKinematicTransform()
    {
        const float kph2mps = 1000f / 3600f;
        m_duration += Time.deltaTime;
        m_traveledDistance = m_initDistance + m_speedKmh * kph2mps * m_duration;

        // Road width at the current distance; the sweep spans half of it on each side.
        float currRoadWidth = m_roadPath.GetWidthAtDistance( m_traveledDistance );

        float bestPhase = 0f;
        if( !m_linedUp ) {
            // The launch offset is normalised to half-widths and curve samples are scanned every
            // 0.05. The best sample must beat the full road width, otherwise the phase stays 0.
            float minDistance = currRoadWidth;
            for ( float t = 0f; t <= 1f; t += 0.05f ) {
                if( Mathf.Abs( m_distanceVsOffset.Evaluate( t ) - m_initOffset * 2f / currRoadWidth ) < minDistance ) {
                    minDistance = Mathf.Abs( m_distanceVsOffset.Evaluate( t ) - m_initOffset * 2f / currRoadWidth );
                    bestPhase = t;
                }
            }
            // Example: width 10 and offset 2.5 give 0.5. If curve(0.25) = 0.5 and frequency is 40,
            // the shift is 10 m, so the first phase is 0.25 and the offset is 5 × 0.5 = 2.5,
            // matching the launch.
            m_adaptCurveValue = bestPhase * m_frequency;
            m_linedUp = true;
        }
        DVirtualTransform transf = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance( m_traveledDistance );

        // Distance beyond start plus the shift, in cycles, wrapped into [0, 1).
        float periodValue = Mathf.Repeat( ( m_traveledDistance - m_initDistance + m_adaptCurveValue ) / m_frequency, 1f );
        m_offsetValue = ( currRoadWidth / 2f ) * m_distanceVsOffset.Evaluate( periodValue );
        Vector3 offsetDir = m_offsetValue * ( transf.rotation * Vector3.right );
        Vector3 heightDir = Vector3.zero;

        // When locked, height and rotation use world up regardless of the road's tilt.
        if( m_lockYAxis ) {
            heightDir = Vector3.up;
        } else {
            heightDir = transf.rotation * Vector3.up;
        }
        
        if ( m_adaptToRamps ) {
            RaycastHit hit;
            if ( Physics.Raycast( transf.position + offsetDir + m_raycastHeight * heightDir, -heightDir, out hit, 100f, m_roadLayers, QueryTriggerInteraction.Ignore ) ) {
                // The surface's rise along up is added to the curve height; this matters only when
                // ramp adaptation is on.
                heightDir *= m_height * m_distanceVsHeight.Evaluate( periodValue ) + m_raycastHeight - hit.distance;
            } else {
                heightDir *= m_height * m_distanceVsHeight.Evaluate( periodValue );
            }
        } else {
            heightDir *= m_height * m_distanceVsHeight.Evaluate( periodValue );
        }

        if( m_lockYAxis ) {
            // The road forward is flattened onto the horizontal plane, so the projectile stays
            // level on slopes.
            m_powerUpTransform.rotation = Quaternion.LookRotation( Vector3.ProjectOnPlane( transf.forward, Vector3.up ), Vector3.up );
        } else {
            m_powerUpTransform.rotation = transf.rotation;
        }
        m_powerUpTransform.position = transf.position + heightDir + offsetDir;
    }
}
