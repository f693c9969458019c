/*
 * Runs the pre-race burnout. Init hooks the pedal's pointer down and up to a flag, and
 * StartBurnout launches a coroutine that counts down in one-second steps while the gauge, kept
 * between 0 and 1, rises while the pedal is held and falls while it is released. At the end it
 * raises the race counter's finish event and invokes onFinishBurnout with the result. The HUD and
 * counter are optional, and every use of them is null-checked.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The burnout before the start: a countdown during which the player holds the accelerator pedal
/// to bring the burnout gauge into its good zone. At GO it tells the result: 1 in the good zone,
/// 0 outside it.
/// </summary>
public class RaceBurnout_ctrl : MonoBehaviour
{
    #region Types
    [Serializable]
    public class BurnoutEvent : UnityEvent<float> { }
    #endregion

    #region Variables
    [Header("HUD")]
    public UIBurnout_view burnoutHUD;
    public UIStartCounter_view counterHUD;
    public EventTrigger m_accelInput;

    [Header("Parameters")]
    [SerializeField] private int m_countdown = 3;
    /// <summary>
    /// Seconds for the gauge to go from empty to full while held; m_fallTime is the seconds from
    /// full to empty while released.
    /// </summary>
    [SerializeField] private float m_riseTime = 1.5f;
    [SerializeField] private float m_fallTime = 1f;

    [SerializeField, ReadOnly] private bool m_isAccelerating;
    [SerializeField, ReadOnly] private float m_burnoutValue;
    [SerializeField, ReadOnly] private bool m_isRunning;
    /// <summary>
    /// Guards Init so that calling it again adds no second pair of trigger entries to the pedal.
    /// </summary>
    private bool m_isInputBound;

    public BurnoutEvent onFinishBurnout = new BurnoutEvent();
    #endregion

    #region Properties
    public float burnoutValue
    {
        get { return m_burnoutValue; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Binds the pedal's pointer down and up and hides the HUD until the burnout starts.
    /// </summary>
    public void Init()
    {
        if (m_accelInput != null && !m_isInputBound)
        {
            AddTrigger(EventTriggerType.PointerDown, true);
            AddTrigger(EventTriggerType.PointerUp, false);
            m_isInputBound = true;
        }
        if (burnoutHUD != null)
        {
            burnoutHUD.Init();
            burnoutHUD.gameObject.SetActive(false);
        }
        if (counterHUD != null)
            counterHUD.HideCounter();
    }

    public void StartBurnout()
    {
        // A call made while the coroutine is running is ignored, so only one countdown drives the
        // gauge.
        if (m_isRunning)
            return;
        StartCoroutine(RunBurnout());
    }

    private void AddTrigger(EventTriggerType type, bool accelerating)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener((data) => { m_isAccelerating = accelerating; });
        m_accelInput.triggers.Add(entry);
    }

    private IEnumerator RunBurnout()
    {
        m_isRunning = true;
        m_burnoutValue = 0f;
        if (burnoutHUD != null)
        {
            burnoutHUD.gameObject.SetActive(true);
            burnoutHUD.ShowUI();
        }
        if (Gameplay_events.onStartRaceCounter != null)
            Gameplay_events.onStartRaceCounter();

        for (int count = m_countdown; count > 0; count--)
        {
            if (counterHUD != null)
                counterHUD.ShowCount(count);
            float elapsed = 0f;
            // Each step lasts until at least one second of frame time has passed, so it may run
            // one frame longer; the gauge updates once per frame.
            while (elapsed < 1f)
            {
                UpdateGauge(Time.deltaTime);
                elapsed += Time.deltaTime;
                yield return null;
            }
        }

        if (counterHUD != null)
            counterHUD.ShowCount(0);
        // Read after the last frame's update: holding from zero through the final 1.2 s with the
        // default 1.5 s rise gives 0.8, inside the default 0.7 to 0.9 zone, so the result is 1.
        float result = IsInGoodZone() ? 1f : 0f;
        // Cleared before the events fire, so a listener may call StartBurnout again.
        m_isRunning = false;
        if (burnoutHUD != null)
            burnoutHUD.HideUI();
        if (Gameplay_events.onFinishRaceCounter != null)
            Gameplay_events.onFinishRaceCounter();
        onFinishBurnout.Invoke(result);
    }

    private void UpdateGauge(float deltaTime)
    {
        if (m_isAccelerating)
            m_burnoutValue += deltaTime / m_riseTime;
        else
            m_burnoutValue -= deltaTime / m_fallTime;
        m_burnoutValue = Mathf.Clamp01(m_burnoutValue);
        if (burnoutHUD != null)
        {
            burnoutHUD.burnoutValue = m_burnoutValue;
            burnoutHUD.UpdateNeedleGraphics();
        }
    }

    private bool IsInGoodZone()
    {
        // Without a HUD the good zone is 0.7 to 0.9, and both ends count as good.
        float good = burnoutHUD != null ? burnoutHUD.limitGood : 0.7f;
        float bad = burnoutHUD != null ? burnoutHUD.limitBad : 0.9f;
        return m_burnoutValue >= good && m_burnoutValue <= bad;
    }
    #endregion
}
