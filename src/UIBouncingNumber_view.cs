/*
 * Shows a float in a UI Text and, when the value changes, counts the displayed number from the old
 * value to the new one over a set duration while pulsing the text's scale up for increases or down
 * for decreases. SetValueAnimated starts the ChangeText coroutine, which steps the text at most
 * changeRate times per second and calls StartScaleTween whenever the shown string changes.
 * SetValueInmediatly writes the final text at once and pulses once. Both paths share m_oldValue as
 * the start point of the next change, and each keeps one coroutine handle so a new call stops the
 * previous run. Each scale pulse starts from, and returns to, the scale captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(UnityEngine.UI.Text))]
public class UIBouncingNumber_view : MonoBehaviour
{
    [Header("Update")]
    [SerializeField]
    [Tooltip("Text updates per second when the number value increment or decrement.")]
    private float m_changeRate = 10f;
    [SerializeField]
    private float m_updateDuration = 1f;
    [SerializeField]
    private float m_numberValue;
    [SerializeField]
    private int m_decimalCount;
    [Header("Bounce")]
    [SerializeField]
    private bool m_bounceEnable = true;
    [SerializeField]
    private Vector3 m_normalScale = Vector3.one;
    [SerializeField]
    private Vector3 m_incrementScale = new Vector3(1.1f, 1.3f, 1f);
    [SerializeField]
    private Vector3 m_decrementScale = new Vector3(0.9f, 0.9f, 1f);
    /// <summary>
    /// Evaluated over normalized time 0..1 as the blend factor from the initial scale toward the
    /// increment or decrement scale; it starts and ends at 0 and holds 1 between 0.02 and 0.3.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_bounceCurve = new AnimationCurve(new Keyframe[]
    {
        new Keyframe(0,0,50,50),
        new Keyframe(0.02f,1,9.793964f,-0.02387369f),
        new Keyframe(0.3f,1,0,0),
        new Keyframe(1,0,0,0),
    });

    private Text m_targetText;
    private Vector3 m_iniScale;
    /// <summary>
    /// Value the text was last sent toward: the start of the next ChangeText and the reference that
    /// decides whether a new value is a change and whether it is an increase.
    /// </summary>
    private float m_oldValue;
    /// <summary>
    /// Compared with the requested decimal count in TextNumberFormat; -1 matches no clamped count,
    /// so the format string is rebuilt on the next call.
    /// </summary>
    private int m_oldDecimalCount = -1;
    private string m_textFormat = "0";

    private IEnumerator c_changeTextCorout;
    private IEnumerator c_scaleTweenCorout;

    #region PROPERTIES
    public Text targetText {
        get {
            if (m_targetText == null) {
                m_targetText = transform.GetComponent<Text>();
            }
            return m_targetText;
        }
    }

    public float numberValue {
        get { return m_numberValue; }
        // Sets the value with no count or bounce and also moves m_oldValue, so a later
        // SetValueAnimated counts from this value.
        set {
            m_numberValue = value;
            m_oldValue = m_numberValue;
            targetText.text = m_numberValue.ToString(TextNumberFormat(m_decimalCount));
        }
    }

    /// <summary>
    /// Rounded and clamped to 0..10 decimal places; for example 2.6 becomes 3.
    /// </summary>
    public float decimalCount { get { return m_decimalCount; } set { m_decimalCount = Mathf.Clamp(Mathf.RoundToInt(value), 0, 10); } }
    public float changeRate { get { return m_changeRate; } set { m_changeRate = Mathf.Max(value, 1); } }
    public float updateDuration { get { return m_updateDuration; } set { m_updateDuration = Mathf.Max(value, 0); } }
    public Vector3 normalScale { get { return m_normalScale; } set { m_normalScale = value; } }
    public Vector3 incrementScale { get { return m_incrementScale; } set { m_incrementScale = value; } }
    public Vector3 decrementScale { get { return m_decrementScale; } set { m_decrementScale = value; } }
    #endregion

    //Check possible mistage values
    void OnValidate()
    {
        m_decimalCount = Mathf.Clamp(m_decimalCount, 0, 10);
        m_changeRate = Mathf.Max(m_changeRate, 1);
        m_updateDuration = Mathf.Max(m_updateDuration, 0);
        if (Application.isPlaying) return;
        // In edit mode, assigning through the property refreshes the Text preview whenever an
        // inspector field changes.
        numberValue = m_numberValue;
    }

    void OnEnable()
    {
        // Shows the current value immediately, so the text matches m_numberValue when the
        // component becomes enabled.
        m_oldDecimalCount = -1;
        m_oldValue = m_numberValue;
        targetText.text = m_numberValue.ToString(TextNumberFormat(m_decimalCount));
    }

    void Awake()
    {
        // Captured once; every scale pulse lerps from this scale and is reset to it.
        m_iniScale = targetText.rectTransform.localScale;
    }

    IEnumerator ChangeText(float fromValue, float toValue, float duration, System.Action onComplete = null)
    {
        float elapsedTime = 0;
        float t = 0;
        int updateCounter = 0;
        // For m_changeRate 10 the period is 0.1 s: the text is refreshed at most at elapsed 0,
        // 0.1, 0.2 and so on, and each bounce lasts one period.
        var period = 1f / m_changeRate;
        var isIncrement = (toValue - fromValue) > 0;

        if (duration <= 0) {
            targetText.text = toValue.ToString(TextNumberFormat(m_decimalCount));
            StartScaleTween(period, isIncrement);
            yield break;
        }

        // Runs one frame past duration so t can reach 1; unscaled time keeps the count going while
        // Time.timeScale is 0.
        while (elapsedTime <= duration + Time.unscaledDeltaTime) {
            t = elapsedTime / duration;
            if (elapsedTime >= updateCounter * period) {
                updateCounter += 1;
                // t can slightly exceed 1 on the last frame, but Mathf.Lerp clamps it, so the
                // shown number never passes toValue.
                var newText = Mathf.Lerp(fromValue, toValue, t).ToString(TextNumberFormat(m_decimalCount));
                // Bounces only when the formatted string changes, so steps that round to the same
                // text, such as 1.04 and 1.06 with zero decimals, do not pulse.
                if (targetText.text != newText) {
                    targetText.text = newText;
                    StartScaleTween(period, isIncrement);
                }
            }
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }
        // The last stepped update may have fallen before the end, so the exact target is written
        // after the loop.
        var lastNumber = toValue.ToString(TextNumberFormat(m_decimalCount));
        if (targetText.text != lastNumber) {
            targetText.text = lastNumber;
            StartScaleTween(period, isIncrement);
        }
        if (onComplete != null) {
            onComplete();
        }
    }

    IEnumerator ScaleTween(Vector3 fromScale, Vector3 toScale, float duration, System.Action onComplete = null)
    {
        if (duration <= 0) {
            targetText.rectTransform.localScale = fromScale;
            yield break;
        }

        var elapsedTime = 0f;
        var t = 0f;
        while (elapsedTime <= duration + Time.unscaledDeltaTime) {
            t = elapsedTime / duration;
            // LerpUnclamped lets curve values outside 0..1 overshoot the target scale; clamping t
            // holds the curve at its end value during the extra frame.
            targetText.rectTransform.localScale = Vector3.LerpUnclamped(fromScale, toScale, m_bounceCurve.Evaluate(Mathf.Clamp01(t)));
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }
        // Resets to the starting scale regardless of where the curve ended.
        targetText.rectTransform.localScale = fromScale;

        if (onComplete != null) {
            onComplete();
        }
    }

    private void StartScaleTween(float duration, bool isIncrement)
    {
        // Skipped when bouncing is off or the object is inactive, since StartCoroutine cannot run
        // on an inactive object.
        if (!m_bounceEnable || !isActiveAndEnabled) return;

        // Stopping the previous pulse keeps two tweens from writing the scale at once; the new
        // pulse restarts from the initial scale, not the current one.
        if (c_scaleTweenCorout != null)
            StopCoroutine(c_scaleTweenCorout);
        if (isIncrement) {
            c_scaleTweenCorout = ScaleTween(m_iniScale, m_incrementScale, duration);
        }
        else {
            c_scaleTweenCorout = ScaleTween(m_iniScale, m_decrementScale, duration);
        }
        StartCoroutine(c_scaleTweenCorout);
    }

    private string TextNumberFormat(int decimals)
    {
        // Builds "0" for zero decimals, or "0." plus one zero per decimal, so 3 gives "0.000", a
        // custom numeric format that rounds to that many places; otherwise the cached string is
        // returned.
        if (m_oldDecimalCount != decimals) {
            var textFormat = "0";
            if (decimals > 0) {
                decimals = Mathf.Clamp(decimals, 0, 10);
                textFormat += ".";
                for (int i = 0; i < decimals; i++) {
                    textFormat += "0";
                }
            }
            m_textFormat = textFormat;
        }
        return m_textFormat;
    }

    //Interface
    public void SetValueAnimated(float newValue)
    {
        m_numberValue = newValue;
        if (!m_bounceEnable && !isActiveAndEnabled) return;

        // Starts a count only for a real change; the new run begins at m_oldValue, the previous
        // target, even if the earlier count had not reached it.
        if (m_numberValue != m_oldValue) {
            if (c_changeTextCorout != null)
                StopCoroutine(c_changeTextCorout);

            c_changeTextCorout = ChangeText(m_oldValue, m_numberValue, m_updateDuration);
            StartCoroutine(c_changeTextCorout);
            m_oldValue = m_numberValue;
        }
    }

    /// <summary>
    /// Same as the single-argument overload, but onComplete runs when the count finishes; it is not
    /// called if the value is unchanged or a later call stops this count.
    /// </summary>
    public void SetValueAnimated(float newValue, System.Action onComplete = null)
    {
        m_numberValue = newValue;
        if (!m_bounceEnable && !isActiveAndEnabled) return;

        if (m_numberValue != m_oldValue) {
            if (c_changeTextCorout != null)
                StopCoroutine(c_changeTextCorout);

            c_changeTextCorout = ChangeText(m_oldValue, m_numberValue, m_updateDuration, onComplete);
            StartCoroutine(c_changeTextCorout);
            m_oldValue = m_numberValue;
        }
    }

    /// <summary>
    /// Stops any running count, shows the new value at once and pulses once for bounceDuration
    /// seconds; StartScaleTween still skips the pulse when the object is inactive.
    /// </summary>
    public void SetValueInmediatly(float newValue, float bounceDuration)
    {
        m_numberValue = newValue;

        if (m_numberValue != m_oldValue) {
            if (c_changeTextCorout != null)
                StopCoroutine(c_changeTextCorout);
            targetText.text = newValue.ToString(TextNumberFormat(m_decimalCount));
            var isIncrement = (m_numberValue - m_oldValue) > 0;
            StartScaleTween(bounceDuration, isIncrement);
            m_oldValue = m_numberValue;
        }
    }

    void OnDisable()
    {
        if (c_scaleTweenCorout != null)
            StopCoroutine(c_scaleTweenCorout);
    }
}
