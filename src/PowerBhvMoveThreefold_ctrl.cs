/*
 * Carries a set of child trigger projectiles along the road spline ahead of the owning car. The
 * projectiles orbit the carrier until cars are sensed in front, then each one flies straight at
 * its own target. InitPowerBhv must run first: it sets the owner, speed, race status and overlap
 * buffer, and Update does nothing while the race status is unset. StartPowerBhv places the
 * carrier, records the owner's spline distance and lateral offset, and arms every trigger.
 * SetKinematicTransform then advances the carrier each frame, collects targets and moves the
 * projectiles; StopSinglePowerBhv parks one projectile after a hit, and StopPowerBhv pulls all of
 * them back.
 */
using System.Collections.Generic;
using UnityEngine;
using LorbeNix;

public class PowerBhvMoveThreefold_ctrl : PowerBhvMove_ctrl
{
	#region private Fields
    [SerializeField]
    private BWRoadPath3.RoadPath_model m_roadPath;
	public LayerMask detectableLayers;
    [SerializeField]
    private float m_sensorRadius;
    [SerializeField]
    [Tooltip( "Km/h" )]
    private float m_speed;

    [SerializeField]
    private LayerMask m_roadLayers;
    [SerializeField]
    private float m_raycastHeight = 10f;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private AnimationCurve m_distanceVsHeight;
    [SerializeField]
    private AnimationCurve m_distanceVsOffset;
    /// <summary>
    /// Meters over which the launch offset and hover height blend in. Both curves are evaluated at
    /// (distance beyond start / this value), clamped to 0..1.
    /// </summary>
    [SerializeField]
    private float m_adaptingDistance;

    [SerializeField]
    private float m_rotationTime;
    /// <summary>
    /// The orbit radius is this value scaled by m_timeVsRadius, evaluated at elapsed time over
    /// m_rotationTime; m_rotationTime is also the orbit period used to space the projectiles
    /// evenly.
    /// </summary>
    [SerializeField]
    private float m_rotationRadius;
    [SerializeField]
    private AnimationCurve m_timeVsRadius;
    [SerializeField]
    private AnimationCurve m_distanceVsLocalXOffset;
    [SerializeField]
    private AnimationCurve m_distanceVsLocalYOffset;
    
    // utility objects
    [SerializeField]
    [ReadOnly]
    private PowerThreefoldTrigger_ctrl[] m_powerUp;
    [SerializeField]
    [ReadOnly]
    private RaceStatus_model m_raceStatus;

    // current debug
    [SerializeField]
    [ReadOnly]
    private CarMaster3_ctrl m_carOwner;
    [SerializeField]
    [ReadOnly]
    private List<Transform> m_currentTargets;
    [SerializeField]
    [ReadOnly]
    private List<Transform> m_hitTargets;
    [SerializeField]
    [ReadOnly]
    private bool m_powerBhv_On;
    /// <summary>
    /// Allocated with six slots in InitPowerBhv, so at most six colliders are examined per frame.
    /// </summary>
    private Collider[] m_nearbyTargets;

    // Cache memory for distance over spline computing:
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    private float m_traveledDistance;
    #endregion

    #region public acess objects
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
            // Lateral offset measured at launch, not the blended offset applied while moving.
            return m_initOffset;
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

    #region Monobehaviour Callbacks
    void Awake () {
        if( !m_roadPath ) {
            m_roadPath = GameObject.FindObjectOfType<BWRoadPath3.RoadPath_model>();
        }
        // Collected once; the projectile count and each projectile's index stay fixed for this
        // object's lifetime.
        m_powerUp = GetComponentsInChildren<PowerThreefoldTrigger_ctrl>();
	}

    // Use this for initialization
    void Start () {

	}

	// Update is called once per frame
	void Update () {
        // One destroyed projectile reference halts the whole update, not just that projectile.
        for( int i = 0; i < m_powerUp.Length; i++ ) {
            if( !m_powerUp[i] ) {
                return;
            }
        }
        if ( !m_roadPath ) {
            return;
        }
        if ( !m_raceStatus ) {
            return;
        }
        if ( m_powerBhv_On ) {
            SetKinematicTransform();
        }
	}

    void OnDrawGizmos()
    {

    }

    void OnDrawGizmosSelected()
    {

    }
    #endregion

    public override void Init()
    {
        // Reads the path from m_carOwner, so an owner must already have been assigned through
        // InitPowerBhv.
        m_roadPath = m_carOwner.carPos.roadPath;
    }

    public void InitPowerBhv( RaceStatus_model raceStatus, CarMaster3_ctrl carOwner, float moveSpeedKmh )
    {
        m_nearbyTargets = new Collider[ 6 ];
        m_speed = moveSpeedKmh;
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
        
        m_roadPath = carOwner.carPos.roadPath;
    }

    public void StartPowerBhv( Vector3 initPosition, Quaternion initRotation )
    {
        m_powerBhv_On = true;

        transform.position = initPosition;
        transform.rotation = initRotation;
        // Progress starts from the owner's distance along the path, not from the carrier's own
        // position.
        m_initDistance = m_carOwner.carPos.fromStartMeters;
        m_duration = 0f;

        // Must follow the position assignment so that the lateral offset is measured at the launch
        // pose.
        DPointOverSpline3D point = m_roadPath.mainPath.GetPositionOverSpline( transform );
        m_initOffset = point.localOffset.x;

        for( int i = 0; i < m_powerUp.Length; i++ ) {
            m_powerUp[i].EnableTrigger();
        }
    }

    public void StopPowerBhv()
    {
        m_powerBhv_On = false;

        m_currentTargets.Clear();
        m_hitTargets.Clear();
        for( int i = 0; i < m_powerUp.Length; i++ ) {
            // Reattaching at local zero undoes the reparenting done while homing, ready for the
            // next launch.
            m_powerUp[i].transform.parent = transform;
            m_powerUp[i].transform.localPosition = Vector3.zero;
        }
    }

    public void StopSinglePowerBhv( Transform projectile, Transform targetHit )
    {
        m_hitTargets.Add( targetHit );
        // Parked at the carrier's centre; because its target is now in m_hitTargets, later frames
        // skip this projectile entirely.
        projectile.position = transform.position;
        projectile.parent = transform;
    }

    public override void StartMove( Vector3 iniPosition, Quaternion iniRotation )
    {
        StartPowerBhv( iniPosition, iniRotation );
    }

    public override void StopMove()
    {
        StopPowerBhv();
    }

    private void SetKinematicTransform()
    {
        const float kph2mps = 1000f / 3600f;
        m_duration += Time.deltaTime;
        // Speed is converted from km/h to m/s. For example, at 72 km/h (20 m/s) after 1.5 s, the
        // distance is the start distance plus 30 m.
        m_traveledDistance = m_initDistance + m_speed * kph2mps * m_duration;

        DVirtualTransform transf = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance( m_traveledDistance );

        // Example: with m_adaptingDistance 20 and 10 m covered, the curve is read at 0.5. Past 20
        // m it is always read at 1.
        float currentOffset = m_initOffset * m_distanceVsOffset.Evaluate( Mathf.Clamp01( ( m_traveledDistance - m_initDistance ) / m_adaptingDistance ) );
        Vector3 offsetDir = currentOffset * ( transf.rotation * Vector3.right );
        Vector3 heightDir = transf.rotation * Vector3.up;
        
        // check height using raycast ( road surface slope effect )
        RaycastHit hit;
        if ( Physics.Raycast( transf.position + offsetDir + m_raycastHeight * heightDir, -heightDir, out hit, 100f, m_roadLayers, QueryTriggerInteraction.Ignore ) ) {
            // The ray starts m_raycastHeight above the spline point, so (m_raycastHeight -
            // hit.distance) is the road surface's rise along up. A 10 m start with a 9.2 m hit
            // adds 0.8 to the curve height. With no hit within 100 m, only the curve height is
            // used.
            heightDir *= m_height * m_distanceVsHeight.Evaluate( Mathf.Clamp01( ( m_traveledDistance - m_initDistance ) / m_adaptingDistance ) ) + m_raycastHeight - hit.distance;
        } else {
            heightDir *= m_height * m_distanceVsHeight.Evaluate( Mathf.Clamp01( ( m_traveledDistance - m_initDistance ) / m_adaptingDistance ) );
        }

        // check nearby targets
        int nearby = UnityEngine.Physics.OverlapSphereNonAlloc( transform.position, m_sensorRadius, m_nearbyTargets, detectableLayers, QueryTriggerInteraction.Collide );
        Vector3 rayOrigin = transform.position + 0.5f * transform.forward;
        for( int i = 0; i < nearby; i++ ) {
            MainObjectsAccess mAccess = m_nearbyTargets[ i ].GetComponent< MainObjectsAccess >();
            if( !mAccess ) {
                continue;
            }
            CarMaster3_ctrl carCtrl = mAccess.GetComponentOptim< CarMaster3_ctrl >();
            // Skips colliders that are not cars and skips the owner's own car.
            if ( carCtrl == null || carCtrl == m_carOwner ) {
                continue;
            }
            IPlayerStatus carStatus = carCtrl.GetComponent< IPlayerStatus >();
            // Cars in a special move are ignored, but cars already in the list stay there.
            if( carStatus != null && carStatus.isUnderSpecialMove ) {
                continue;
            }
            float distance = ( m_nearbyTargets[ i ].transform.position - rayOrigin ).magnitude;
            float angle = Vector3.Angle( transform.forward, m_nearbyTargets[ i ].transform.position - rayOrigin );
            // Angles under 90° keep only cars in the front half-space. Each transform is added
            // once, and the list only grows until StopPowerBhv clears it.
            if ( angle < 90f && distance < m_sensorRadius ) {
                if ( m_currentTargets.Contains( m_nearbyTargets[ i ].transform ) ) {
                    continue;
                }
                m_currentTargets.Add( m_nearbyTargets[ i ].transform );
            }
        }

        // update transform
        transform.rotation = transf.rotation;
        transform.position = transf.position + heightDir + offsetDir;

        // update threefold local position
        float orbitRadius = m_rotationRadius * m_timeVsRadius.Evaluate( m_duration / m_rotationTime );
        for( int i = 0; i < m_powerUp.Length; i++ ) {
            // move towards target
            if( m_currentTargets.Count > i ) {
                if ( m_currentTargets[ i ] != null ) {
                    if( m_hitTargets.Contains( m_currentTargets[ i ] ) ) {
                        continue;
                    }
                    
                    // adapt parent to guarantee that the bullet will not follow the car anymore
                    if ( m_powerUp[ i ].transform.parent != transform.parent ) {
                        m_powerUp[ i ].transform.parent = transform.parent;
                    }

                    m_powerUp[ i ].transform.LookAt( m_currentTargets[ i ] );
                    // The homing projectile moves at the carrier's speed along its own forward
                    // axis, in world space.
                    m_powerUp[ i ].transform.Translate( m_powerUp[ i ].transform.forward * Time.deltaTime * m_speed * kph2mps, Space.World );
                    continue;
                } else {
                    if ( m_hitTargets.Contains( m_currentTargets[ i ] ) ) {
                        continue;
                    }
                }
            }
            // Phases are spaced rotationTime/count apart and wrapped into [0, rotationTime). With
            // a 3 s period and three projectiles, the offsets are 0, 1 and 2 s; at 2.5 s,
            // projectile 2 reads 4.5 → 1.5 s.
            float dtime = Mathf.Repeat( m_duration + ( m_rotationTime / m_powerUp.Length ) * i, m_rotationTime );
            Vector3 offX = orbitRadius * m_distanceVsLocalXOffset.Evaluate( dtime / m_rotationTime ) * Vector3.right;
            Vector3 offY = orbitRadius * m_distanceVsLocalYOffset.Evaluate( dtime / m_rotationTime ) * Vector3.up;
            // Set in the carrier's local space, so orbiting projectiles follow the carrier's pose
            // from above.
            m_powerUp[ i ].transform.localPosition = offX + offY;
        } 
    }
}
