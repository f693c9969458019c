using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The driver of a lane-race car: each input update of the lane assist it asks the human input
/// (or, on autopilot, itself) for a lane change, and sets the speed that the car is to keep (its
/// standard speed while marching, plus any extra speed of turbos, crashes and slips) and the
/// drift of a slip.
/// </summary>
public class CarDriverLanes_ctrl : MonoBehaviour
{
    /// <summary>
    /// A human input's update: returns the lane change asked since the last call, -1 for the lane
    /// to the left, +1 for the lane to the right, 0 for none.
    /// </summary>
    public delegate int OnHuInputUpdate();

    #region Editor
    [SerializeField]
    private CarMoveAssistLanes_ctrl m_moveAssist;

    [Header("Autopilot")]
    [Tooltip("Seconds between two lane decisions of the autopilot.")]
    [SerializeField]
    private float m_refreshRateInput = 1f;

    [Tooltip("Seconds between two updates of the wanted speed.")]
    [SerializeField]
    private float m_refreshRateSpeed = 0f;

    [Tooltip("From 0 to 1: the chance that the autopilot keeps its lane at a decision.")]
    [SerializeField, Range(0f, 1f)]
    private float m_strictness = 1f;

    [Tooltip("From 0 to 1: how readily the autopilot overtakes.")]
    [SerializeField, Range(0f, 1f)]
    private float m_aggressiveness = 0f;

    [SerializeField]
    private bool m_p2pOn = true;

    [Tooltip("Km/h added to the standard speed to keep up with the player.")]
    [SerializeField]
    private float m_adaptativeSpeedKmh = 0f;

    [Header("Status")]
    [SerializeField, ReadOnly]
    private bool m_isAutoPilot;

    [SerializeField, ReadOnly]
    private bool m_isMarching;

    [SerializeField, ReadOnly]
    private float m_standardSpeedKmh;

    [SerializeField, ReadOnly]
    private float m_extraSpeedKmh;
    #endregion

    #region Variables
    private OnHuInputUpdate m_huInputUpdate;
    private float m_extraSpeedEndTime;
    private float m_nextDecisionTime;
    private float m_nextSpeedTime;

    private bool m_isSlipping;
    private float m_slipAmount;
    private float m_slipPeriod;
    private float m_slipStartTime;
    private float m_slipEndTime;

    private float m_laneSearchTime = -1f;
    private Coroutine m_stopMarchCoroutine;
    #endregion

    #region Properties
    public bool isAutoPilot
    {
        get { return m_isAutoPilot; }
    }
    #endregion

    #region Init
    public void InitDriver(float standardSpeedKmh)
    {
        m_standardSpeedKmh = standardSpeedKmh;
        m_isMarching = false;
        m_extraSpeedKmh = 0f;
        m_moveAssist.wantedSpeedKmh = 0f;
        m_moveAssist.SetAssistInputUpdate(DriverInputUpdate);
    }

    public void SetHumanInputUpdate(OnHuInputUpdate huInputUpdateMethod)
    {
        m_huInputUpdate = huInputUpdateMethod;
    }

    /// <summary>
    /// On autopilot the driver chooses the lanes itself and the human input is not read.
    /// </summary>
    public void SetAutoPilot(bool enable)
    {
        m_isAutoPilot = enable;
        m_nextDecisionTime = Time.time + m_refreshRateInput;
    }

    public void SetDriverSkills(float strictness, float aggressiveness, bool p2pOn = true, float adaptativeSpeed = 0)
    {
        m_strictness = Mathf.Clamp01(strictness);
        m_aggressiveness = Mathf.Clamp01(aggressiveness);
        m_p2pOn = p2pOn;
        m_adaptativeSpeedKmh = adaptativeSpeed;
    }

    public void SetDriverReaction(float refreshRateInput, float refreshRateSpeed)
    {
        m_refreshRateInput = Mathf.Max(refreshRateInput, 0f);
        m_refreshRateSpeed = Mathf.Max(refreshRateSpeed, 0f);
    }
    #endregion

    #region March
    /// <summary>
    /// Starts driving at the standard speed, with a burnout turbo of turboSpeedKmh times the
    /// burnout value for the duration.
    /// </summary>
    public void StartMarch(float burnoutValue, float turboSpeedKmh, float turboDuration)
    {
        if (m_stopMarchCoroutine != null)
            StopCoroutine(m_stopMarchCoroutine);
        m_stopMarchCoroutine = null;

        m_isMarching = true;
        m_nextSpeedTime = 0f;
        if (burnoutValue > 0f && turboDuration > 0f)
            ApplyExtraSpeed(turboSpeedKmh * burnoutValue, turboDuration);
    }

    /// <summary>
    /// Stops driving: the wanted speed drops to 0 (with brake the extra speeds go too) and
    /// onComplete runs after the delay.
    /// </summary>
    public void StopMarch(bool brake, float delay, Action onComplete)
    {
        m_isMarching = false;
        if (brake)
            StopExtraSpeed();

        if (m_stopMarchCoroutine != null)
            StopCoroutine(m_stopMarchCoroutine);
        m_stopMarchCoroutine = StartCoroutine(CompleteAfter(delay, onComplete));
    }

    private IEnumerator CompleteAfter(float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        m_stopMarchCoroutine = null;
        if (onComplete != null)
            onComplete();
    }
    #endregion

    #region Extra speed and slip
    /// <summary>
    /// Adds the speed (negative to slow down) for the duration; a new call replaces the last.
    /// </summary>
    public void ApplyExtraSpeed(float extraSpeedKmh, float duration)
    {
        m_extraSpeedKmh = extraSpeedKmh;
        m_extraSpeedEndTime = Time.time + duration;
        m_nextSpeedTime = 0f;
    }

    /// <summary>
    /// Adds the standard speed times the factor for the duration.
    /// </summary>
    public void ApplyExtraSpeedScaled(float speedFactor, float duration)
    {
        ApplyExtraSpeed(m_standardSpeedKmh * speedFactor, duration);
    }

    public void StopExtraSpeed()
    {
        m_extraSpeedKmh = 0f;
        m_extraSpeedEndTime = 0f;
        m_nextSpeedTime = 0f;
    }

    /// <summary>
    /// The car drifts from one side to the other, by driftAmount, changing side every period
    /// seconds, for the duration.
    /// </summary>
    public void ApplySlipping(float driftAmount, float period, float duration)
    {
        m_isSlipping = true;
        m_slipAmount = driftAmount;
        m_slipPeriod = Mathf.Max(period, 0.01f);
        m_slipStartTime = Time.time;
        m_slipEndTime = Time.time + duration;
    }

    public void StopSlipping()
    {
        m_isSlipping = false;
        m_moveAssist.extraDriftAmount = 0f;
    }

    /// <summary>
    /// After the delay the driver takes the lane closest to where the car is (after a stun or a
    /// jump moved it).
    /// </summary>
    public void StartAutoLaneSearch(float delay)
    {
        m_laneSearchTime = Time.time + delay;
    }
    #endregion

    #region Input update
    /// <summary>
    /// Runs from the lane assist's input update, once per fixed step of the car.
    /// </summary>
    private void DriverInputUpdate()
    {
        if (m_laneSearchTime >= 0f && Time.time >= m_laneSearchTime)
        {
            m_laneSearchTime = -1f;
            m_moveAssist.SetLaneAsClosets();
        }

        int laneChange = 0;
        if (m_isAutoPilot)
            laneChange = AutoPilotLaneChange();
        else if (m_huInputUpdate != null)
            laneChange = m_huInputUpdate();

        if (laneChange < 0)
            m_moveAssist.GoLeft();
        else if (laneChange > 0)
            m_moveAssist.GoRight();

        UpdateWantedSpeed();
        UpdateSlipping();
    }

    private int AutoPilotLaneChange()
    {
        if (!m_isMarching || Time.time < m_nextDecisionTime)
            return 0;
        m_nextDecisionTime = Time.time + m_refreshRateInput;

        // A strict driver keeps its lane; the others change lane to a random side.
        if (UnityEngine.Random.value < m_strictness)
            return 0;
        return UnityEngine.Random.value < 0.5f ? -1 : 1;
    }

    private void UpdateWantedSpeed()
    {
        if (m_extraSpeedKmh != 0f && Time.time >= m_extraSpeedEndTime)
            m_extraSpeedKmh = 0f;

        if (Time.time < m_nextSpeedTime)
            return;
        m_nextSpeedTime = Time.time + m_refreshRateSpeed;

        if (!m_isMarching)
        {
            m_moveAssist.wantedSpeedKmh = 0f;
            return;
        }
        m_moveAssist.wantedSpeedKmh = Mathf.Max(0f, m_standardSpeedKmh + m_adaptativeSpeedKmh + m_extraSpeedKmh);
    }

    private void UpdateSlipping()
    {
        if (!m_isSlipping)
            return;
        if (Time.time >= m_slipEndTime)
        {
            StopSlipping();
            return;
        }
        int halfPeriods = Mathf.FloorToInt((Time.time - m_slipStartTime) / m_slipPeriod);
        m_moveAssist.extraDriftAmount = (halfPeriods % 2 == 0 ? 1f : -1f) * m_slipAmount;
    }
    #endregion
}
