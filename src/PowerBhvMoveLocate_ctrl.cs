/*
 * Flies a power-up from a given pose to a spot on the road relative to its owner car over a set
 * time, then calls an optional callback once. InitPowerBhv stores the race status, owner and time.
 * StartPowerBhv records the owner's path distance and the power-up's starting sideways offset.
 * While running, Update calls SetKinematicTransform every frame. That method moves along the path
 * at an inherited speed, eases in a forward offset, and cross-fades the sideways offset toward a
 * fraction of half the road width. It adds a height from a curve and can snap position and
 * rotation to the road with a downward raycast. Update does nothing until InitPowerBhv has
 * supplied the race status.
 */
using UnityEngine;
using System;
using BWRoadPath3;
using LorbeNix;

/// <summary>
/// Power behaviour move to locate
/// </summary>
public class PowerBhvMoveLocate_ctrl : PowerBhvMove_ctrl
{
    #region Editor Params

    [SerializeField]
    private Transform m_powerUpTransform;
    [SerializeField]
    private RoadPath_model m_roadPath;
    [SerializeField]
    private LayerMask m_roadLayers;
    [SerializeField]
    private float m_raycastHeight = 10f;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private AnimationCurve m_timeVsHeight;
    [SerializeField]
    private bool m_adaptToRampsPos;
    [SerializeField]
    private bool m_adaptToRampsRot;
    [SerializeField]
    private bool m_xAxisInstantly;
    [SerializeField]
    private bool m_zAxisInstantly;
    [SerializeField]
    private AnimationCurve m_timeVsOffset;
    [ReadOnly]
    [SerializeField]
    private RaceStatus_model m_raceStatus;
    [ReadOnly]
    [SerializeField]
    private CarMaster3_ctrl m_carOwner;
    [ReadOnly]
    [SerializeField]
    private bool m_powerBhv_On;
    [ReadOnly]
    [SerializeField]
    private float m_zOffset;
    [ReadOnly]
    [SerializeField]
    private float m_xOffset;
    #endregion

    #region Private Attributes
    private DVirtualTransform m_nextPointOverPath;
    private float m_distanceLocation;
    private float m_timeToLocate;
    private float m_duration;
    private float m_initDistance;
    private float m_initOffset;
    private float m_inheritedSpeed;
    private float m_traveledDistance;
    private Action onCompleteLocation;
    #endregion

    #region Properties
    public override bool isBhvRunning { get { return m_powerBhv_On; } }
    public override RSP.PowerUpType powerUpType { get { return RSP.PowerUpType.Fixed; } }
    public override bool isChaser { get { return false; } }
    public override float offsetValue { get { return m_initOffset; } }
    public override float traveledDistance { get { return m_traveledDistance; } }
    public override CarMaster3_ctrl carTarget { get { return null; } }
    #endregion

    #region Public Methods
    void Awake()
    {
        // Falls back to this object's own transform and the first road path in the scene when none
        // are assigned.
        if (!m_powerUpTransform)
        {
            m_powerUpTransform = transform;
        }

        if (!m_roadPath)
        {
            m_roadPath = FindObjectOfType<RoadPath_model>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!m_powerUpTransform) { return; }
        if (!m_roadPath) { return; }
        // The race status is only set by InitPowerBhv, so the behaviour stays frozen until it
        // runs.
        if (!m_raceStatus) { return; }
        if (m_powerBhv_On)
        {
            SetKinematicTransform();
        }
    }

    void OnDrawGizmos()
    {
    }

    void OnDrawGizmosSelected()
    {
       
    }

    public override void Init()
    {

    }

    public void InitPowerBhv(RaceStatus_model raceStatus, CarMaster3_ctrl carOwner, float timeToLocate)
    {
        // The lower bound keeps the m_duration / m_timeToLocate ratios in SetKinematicTransform
        // finite when zero is passed.
        m_timeToLocate = Mathf.Max(0.0001f, timeToLocate);
        m_raceStatus = raceStatus;
        m_carOwner = carOwner;
    }

    public void StartPowerBhv(Vector3 initPosition, Quaternion initRotation, float inheritedSpeed = 0f, float zOffset = 0f, float xOffset = 0f, Action onComplete = null)
    {
        m_powerBhv_On = true;

        m_powerUpTransform.position = initPosition;
        m_powerUpTransform.rotation = initRotation;

        // Progress along the path is measured from the owner's distance at launch, not from the
        // power-up's own spot.
        m_initDistance = m_carOwner.carPos.fromStartMeters;
        m_duration = 0f;
        m_zOffset = zOffset;
        // Fraction of half the road width: -1 and 1 are the two edges.
        m_xOffset = Mathf.Clamp(xOffset, -1f, 1f);
        m_inheritedSpeed = inheritedSpeed;

        DPointOverSpline3D locationPointOverPath = m_roadPath.mainPath.GetPositionOverSpline(m_powerUpTransform);
        // The power-up's starting sideways offset on the path, faded out over the flight.
        m_initOffset = locationPointOverPath.localOffset.x;

        // A null argument leaves any callback stored earlier in place; only StopPowerBhv clears
        // it.
        if (onComplete != null)
        {
            onCompleteLocation = onComplete;
        }
    }

    public void StopPowerBhv()
    {
        m_powerBhv_On = false;
        onCompleteLocation = null;
    }
    #endregion

    #region interface iPowerBehaviour
    public override void StartMove(Vector3 iniPosition, Quaternion iniRotation)
    {
        // The interface entry point launches with no inherited speed, no offsets and no callback.
        StartPowerBhv(iniPosition, iniRotation, 0f);
    }

    public override void StopMove()
    {
        StopPowerBhv();
    }
    #endregion

    #region Private Methods
    private void SetKinematicTransform()
    {
        // Completion is detected on the first frame after time runs out; the callback is cleared
        // so it fires once, and the pose stays as last set.
        if (m_duration > m_timeToLocate)
        {
            if (onCompleteLocation != null)
            {
                onCompleteLocation();
                onCompleteLocation = null;
            }
            return;
        }
        else
        {
            m_duration += Time.deltaTime;
        }

        // Example: start 100, inherited speed 20 and 0.5 s elapsed give 110; a zOffset of 10 with
        // a curve value of 0.5 adds 5, for 115.
        m_traveledDistance = m_initDistance + (m_inheritedSpeed * m_duration);

        if (!m_zAxisInstantly)
        {
            m_traveledDistance += m_zOffset * m_timeVsOffset.Evaluate(Mathf.Clamp01(m_duration / m_timeToLocate));
        }
        else
        {
            m_traveledDistance += m_zOffset;
        }

        m_nextPointOverPath = m_carOwner.carPos.roadPath.mainPath.GetPosAndRotByDistance(m_traveledDistance);

        Vector3 offsetDir = m_nextPointOverPath.rotation * Vector3.right;

        if (!m_xAxisInstantly)
        {
            // The start offset is weighted by the curve at 1 - t and the target offset by the
            // curve at t. With a linear curve, initOffset 3, xOffset 0.5, width 10 and t 0.25,
            // this gives 2.25 + 0.625 = 2.875 to the right.
            float initOffsetFactor = m_initOffset * m_timeVsOffset.Evaluate(Mathf.Clamp01(1f - (m_duration / m_timeToLocate)));
            float targetOffsetFactor = m_xOffset * (m_roadPath.GetWidthAtDistance(m_traveledDistance) / 2f) * m_timeVsOffset.Evaluate(Mathf.Clamp01(m_duration / m_timeToLocate));
            offsetDir *= (initOffsetFactor + targetOffsetFactor);
        }
        else
        {
            offsetDir *= (m_xOffset * (m_roadPath.GetWidthAtDistance(m_traveledDistance) / 2f));
        }

        Quaternion rot = m_nextPointOverPath.rotation;

        Vector3 upVector = m_nextPointOverPath.rotation * Vector3.up;
        RaycastHit hit;
        // Casts from m_raycastHeight above the offset point straight down along the path's up, up
        // to 100 units, against road layers only, ignoring triggers.
        if (Physics.Raycast(m_nextPointOverPath.position + offsetDir + (m_raycastHeight * upVector), -upVector, out hit, 100f, m_roadLayers, QueryTriggerInteraction.Ignore))
        {
            if (m_adaptToRampsPos)
            {
                // m_raycastHeight - hit.distance is how far the road surface lies above the path
                // point. Example: 10 - 9.2 raises the power-up by 0.8 so it rides up ramps.
                upVector *= (m_height * m_timeVsHeight.Evaluate(m_duration / m_timeToLocate)) + (m_raycastHeight - hit.distance);
            }
            else
            {
                upVector *= (m_height * m_timeVsHeight.Evaluate(m_duration / m_timeToLocate));
            }

            if (m_adaptToRampsRot)
            {
                // Keeps the path's forward direction but tilts it into the hit surface, so the
                // power-up lies along the ramp.
                rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(m_nextPointOverPath.forward, hit.normal), hit.normal);
            }
        }
        else
        {
            // Without a hit, height comes only from the curve over the bare path point.
            upVector *= (m_height * m_timeVsHeight.Evaluate(m_duration / m_timeToLocate));
        }

        m_powerUpTransform.rotation = rot;
        m_powerUpTransform.position = m_nextPointOverPath.position + upVector + offsetDir;

        if (m_xAxisInstantly && m_zAxisInstantly)
        {
            // With both axes instant, the pose is final after one frame, so time is pushed past
            // the limit and the callback fires next frame.
            m_duration = m_timeToLocate + 1f;
        }
    }
    #endregion
}
