using System.Collections;
using RSP;
using UnityEngine;

/// <summary>
/// The cartoon special moves of a lane-race car: stuns (spin, somersault, triumph), the ice cube,
/// the kinematic speed jump and the shield. For a stun, ice or jump the car's physics controller is
/// switched off and its body made kinematic; the move then places the car along the road frame by
/// frame, and at its end gives the car back to physics moving forward.
/// </summary>
public class CarSpecialMoveToon_ctrl : CarSpecialMove_ctrl
{
    private enum SpecialMove
    {
        None,
        Stun,
        IceCube,
        KinematicSpeed
    }

    #region Editor
    [Tooltip("The car that the effects tester drives.")]
    [SerializeField]
    private bool m_isTestCar;

    [Tooltip("Shown while the ice cube lasts.")]
    [SerializeField]
    private GameObject m_iceCubeObj;

    [Tooltip("Shown while the shield lasts.")]
    [SerializeField]
    private GameObject m_shieldObj;

    [Tooltip("Speed (km/h) at which the ice cube starts sliding; it slows to 0 by the end.")]
    [SerializeField]
    private float m_iceSlideSpeedKmh = 30f;

    [Tooltip("Length in seconds of each hop of a repeated kinematic jump.")]
    [SerializeField]
    private float m_repeatHopDuration = 1f;
    #endregion

    #region Variables
    private CarMove3_ctrl m_carMove;
    private ICarPhysics m_carPhysics;
    private Rigidbody m_carRigid;
    private PositionOverPath_model m_carPos;
    private float m_standardSpeedKmh;

    private SpecialMove m_currMove = SpecialMove.None;
    private Coroutine m_moveCoroutine;
    private Collider[] m_ghostColliders;
    private float m_endSpeedKmh;
    #endregion

    #region Properties
    public bool isTestCar
    {
        get { return m_isTestCar; }
    }

    /// <summary>
    /// True while a stun, ice cube or kinematic jump holds the car.
    /// </summary>
    public bool isUnderSpecialMove
    {
        get { return m_currMove != SpecialMove.None; }
    }
    #endregion

    #region Init
    public void InitCarSpecialMove(CarMove3_ctrl carMove, ICarPhysics carPhysics, float standardSpeedKmh)
    {
        m_carMove = carMove;
        m_carPhysics = carPhysics;
        m_standardSpeedKmh = standardSpeedKmh;
        m_carRigid = carMove.GetComponent<Rigidbody>();
        CarMaster3_ctrl carMaster = carMove.GetComponentInParent<CarMaster3_ctrl>();
        m_carPos = carMaster != null ? carMaster.carPos : carMove.GetComponent<PositionOverPath_model>();

        if (m_iceCubeObj != null)
            m_iceCubeObj.SetActive(false);
        if (m_shieldObj != null)
            m_shieldObj.SetActive(false);
    }
    #endregion

    #region Stun
    public void StartStun(StunType stunType, float stunTime, float turnsCount, float speedFactor, float maxHeight, bool ghost)
    {
        if (isUnderSpecialMove || stunTime <= 0f)
            return;

        RaiseSpeedChange(-1, stunTime);
        // A somersault turns about the car's right axis; the other stuns spin about its up axis.
        Vector3 spinAxis = stunType == StunType.Somersault ? Vector3.right : Vector3.up;
        BeginMove(SpecialMove.Stun, ghost, m_standardSpeedKmh * speedFactor);
        m_moveCoroutine = StartCoroutine(MoveAlongRoad(stunTime, m_standardSpeedKmh * speedFactor, 0f, maxHeight, 1, spinAxis, turnsCount * 360f));
    }

    public void StopStun()
    {
        StopMove(SpecialMove.Stun);
    }
    #endregion

    #region Ice cube
    public void StartIceCube(float duration, Vector3 forceDir, bool ghost = false)
    {
        if (isUnderSpecialMove || duration <= 0f)
            return;

        RaiseSpeedChange(-1, duration);
        if (m_iceCubeObj != null)
            m_iceCubeObj.SetActive(true);

        // The cube slides the way of the force, given in the car's own axes: its forward part
        // along the road, its right part across it.
        Vector3 dir = forceDir.sqrMagnitude > 0f ? forceDir.normalized : Vector3.forward;
        BeginMove(SpecialMove.IceCube, ghost, 0f);
        m_moveCoroutine = StartCoroutine(MoveAlongRoad(duration, m_iceSlideSpeedKmh * dir.z, m_iceSlideSpeedKmh * dir.x, 0f, 0, Vector3.up, 0f, true));
    }

    public void StopIceCube()
    {
        if (m_currMove == SpecialMove.IceCube && m_iceCubeObj != null)
            m_iceCubeObj.SetActive(false);
        StopMove(SpecialMove.IceCube);
    }
    #endregion

    #region Kinematic speed
    /// <summary>
    /// The car flies along the road at its standard speed times speedFactor, in one arc of the
    /// height given or, with repeat, in hops of m_repeatHopDuration.
    /// </summary>
    public void StartKinematicSpeed(float duration, float speedFactor, float height, bool repeat = false, bool ghost = false)
    {
        if (isUnderSpecialMove || duration <= 0f)
            return;

        RaiseSpeedChange(speedFactor >= 1f ? 1 : -1, duration);
        int hops = repeat ? Mathf.Max(1, Mathf.RoundToInt(duration / m_repeatHopDuration)) : 1;
        float speedKmh = m_standardSpeedKmh * speedFactor;
        BeginMove(SpecialMove.KinematicSpeed, ghost, speedKmh);
        m_moveCoroutine = StartCoroutine(MoveAlongRoad(duration, speedKmh, 0f, height, hops, Vector3.up, 0f));
    }

    public void StopKinematicSpeed()
    {
        StopMove(SpecialMove.KinematicSpeed);
    }
    #endregion

    #region Shield
    public void StartShield(float duration)
    {
        if (m_shieldObj != null)
            m_shieldObj.SetActive(true);

        // A new shield restarts the time rather than being cut short by the earlier one.
        CancelInvoke(nameof(StopShield));
        Invoke(nameof(StopShield), duration);
    }

    public void StopShield()
    {
        CancelInvoke(nameof(StopShield));
        if (m_shieldObj != null)
            m_shieldObj.SetActive(false);
    }
    #endregion

    #region Move
    private void BeginMove(SpecialMove move, bool ghost, float endSpeedKmh)
    {
        m_currMove = move;
        m_endSpeedKmh = endSpeedKmh;

        // As the respawn does: the controller stops and the body goes kinematic, so physics does
        // not fight the scripted move.
        m_carMove.enabled = false;
        if (m_carRigid != null)
        {
            if (!m_carRigid.isKinematic)
            {
                m_carRigid.velocity = Vector3.zero;
                m_carRigid.angularVelocity = Vector3.zero;
            }
            m_carRigid.isKinematic = true;
        }

        // A ghost car goes through the others: its body colliders are triggers for the move, so
        // it still meets the track's triggers (the finish line, the pick-ups).
        m_ghostColliders = null;
        if (ghost)
        {
            m_ghostColliders = m_carMove.GetComponentsInChildren<Collider>();
            for (int i = 0; i < m_ghostColliders.Length; i++)
            {
                if (m_ghostColliders[i] is WheelCollider || m_ghostColliders[i].isTrigger)
                    m_ghostColliders[i] = null;
                else
                    m_ghostColliders[i].isTrigger = true;
            }
        }
    }

    private void StopMove(SpecialMove move)
    {
        if (m_currMove != move)
            return;

        if (m_moveCoroutine != null)
            StopCoroutine(m_moveCoroutine);
        m_moveCoroutine = null;
        EndMove();
    }

    private void EndMove()
    {
        if (m_currMove == SpecialMove.IceCube && m_iceCubeObj != null)
            m_iceCubeObj.SetActive(false);
        m_currMove = SpecialMove.None;

        if (m_ghostColliders != null)
        {
            for (int i = 0; i < m_ghostColliders.Length; i++)
            {
                if (m_ghostColliders[i] != null)
                    m_ghostColliders[i].isTrigger = false;
            }
            m_ghostColliders = null;
        }

        // The car stays where the move left it, heading along the road (or level, without one),
        // moving forward at the move's end speed.
        Transform car = m_carMove.transform;
        if (HasRoad())
        {
            car.rotation = m_carPos.roadPath.mainPath.GetRotationByDistance(m_carPos.fromStartMeters);
        }
        else
        {
            Vector3 flatForward = Vector3.ProjectOnPlane(car.forward, Vector3.up);
            car.rotation = Quaternion.LookRotation(flatForward.sqrMagnitude > 0f ? flatForward : Vector3.forward, Vector3.up);
        }

        m_carMove.enabled = true;
        if (m_carRigid != null)
        {
            m_carRigid.isKinematic = false;
            m_carRigid.velocity = car.forward * (m_endSpeedKmh / 3.6f);
            m_carRigid.angularVelocity = Vector3.zero;
        }
    }

    private bool HasRoad()
    {
        return m_carPos != null && m_carPos.roadPath != null && m_carPos.roadPath.isValidRoadPath && m_carPos.pointOverPath.isValid;
    }

    /// <summary>
    /// Moves the car for the duration: forwardKmh along the road (or the car's heading without a
    /// road), sideKmh across it, hops arcs of the height given, and turns by spinDegrees about the
    /// car's local axis. With slowDown the speeds fall linearly to 0 by the end.
    /// </summary>
    private IEnumerator MoveAlongRoad(float duration, float forwardKmh, float sideKmh, float height, int hops, Vector3 spinAxis, float spinDegrees, bool slowDown = false)
    {
        Transform car = m_carMove.transform;
        bool onRoad = HasRoad();
        float startDist = onRoad ? m_carPos.fromStartMeters : 0f;
        float startOffset = onRoad ? m_carPos.pointOverPath.localOffset.x : 0f;
        float baseHeight = onRoad ? m_carPos.pointOverPath.localOffset.y : 0f;
        Vector3 startPos = car.position;
        Quaternion startRot = car.rotation;

        float elapsed = 0f;
        float forwardMeters = 0f;
        float sideMeters = 0f;
        while (elapsed < duration)
        {
            float dt = Time.deltaTime;
            elapsed = Mathf.Min(elapsed + dt, duration);
            float t = elapsed / duration;
            float speedScale = slowDown ? 1f - t : 1f;
            forwardMeters += forwardKmh / 3.6f * speedScale * dt;
            sideMeters += sideKmh / 3.6f * speedScale * dt;

            // Each hop is a parabola: 0 at its start and end, the full height half way.
            float hopT = (t * Mathf.Max(hops, 1)) % 1f;
            if (elapsed >= duration)
                hopT = 0f;
            float up = hops > 0 ? height * 4f * hopT * (1f - hopT) : 0f;

            Quaternion heading;
            Vector3 pos;
            if (onRoad)
            {
                float dist = startDist + forwardMeters;
                heading = m_carPos.roadPath.mainPath.GetRotationByDistance(dist);
                pos = m_carPos.roadPath.mainPath.GetPositionByDistance(dist, new Vector2(startOffset + sideMeters, baseHeight)) + heading * Vector3.up * up;
            }
            else
            {
                heading = startRot;
                pos = startPos + startRot * new Vector3(sideMeters, up, forwardMeters);
            }

            car.position = pos;
            car.rotation = heading * Quaternion.AngleAxis(spinDegrees * t, spinAxis);
            yield return null;
        }

        m_moveCoroutine = null;
        EndMove();
    }
    #endregion
}
