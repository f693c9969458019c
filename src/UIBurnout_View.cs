/*
 * Drives a radial burnout gauge, an accelerator pedal and a sliding panel. Init lays out three
 * zone fills across an arc from the good and bad limits. UpdateNeedleGraphics turns the needle and
 * tints the glow from m_currBurnoutValue, and nothing in this class calls it, so the caller must
 * invoke it when the value changes. Pointer down and up on the input trigger, wired once in
 * OnEnable, flip m_accelerating, which Update reads to ease the pedal in or out. ShowUI and HideUI
 * share one coroutine handle, so a new slide always stops the previous one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class UIBurnout_view : MonoBehaviour
{
    [System.Serializable]
    public class MyIntEvent: UnityEvent<int, float, Vector3> {}

    [Header("Graphic Parameters")]
    [Range(0.0f,1.0f), SerializeField]         private float m_currBurnoutValue;
    [SerializeField]                            private Gradient m_gradBurnoutGlow;
    [Range(-180, 180), SerializeField]          private float m_offsetPedalAngle = 0.0f;

    [Header("Appear Tween")]
    [SerializeField]                            private RectTransform m_pivot;      // Panel total pivot
    [SerializeField]                            private Vector3 m_hidePosition;             // Posición inicial del panel cuando se esconde
    [SerializeField]                            private Vector3 m_visiblePosition;          // Posición final del panel cuando se hace visible
    [SerializeField]                            private float m_hideShowFadeTime = 0.2f;    // Duración de la animación de ocultar/aparecer
    /// <summary>
    /// The keys end at 1 with a negative tangent, so the curve rises above 1 just before the end;
    /// LerpUnclamped in TweenFade keeps that overshoot, letting the panel pass its target slightly
    /// and settle back.
    /// </summary>
    [SerializeField]                            private AnimationCurve m_tweenCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f, 1.499951f, 1.499951f), new Keyframe(1f, 1f, -1.201103f, -1.201103f));   // Curva de animación donde se aplica el "Ease-Out"

    [Header("Components")][Space(10)]
    [SerializeField, Space(6)]                  private Image m_burnoutSlideBad;
    [SerializeField]                            private Image m_burnoutSlideMid;
    [SerializeField]                            private Image m_burnoutSlideGood;
    [SerializeField]                            private Image m_burnoutGlow;
    [SerializeField]                            private RectTransform m_burnoutNeedle;

    [SerializeField, Range(0,90)]               private float m_maxPedalAngle = 20.0f;
    [SerializeField]                            private Transform m_AccelPedal;
    [SerializeField]                            private EventTrigger m_accelInput;
    [SerializeField]                            private ParticleSystem m_tapIndicatorEffect;

    private bool m_accelerating = false;
    [ReadOnly, SerializeField]                  private float m_accelValue = 0.0f;

    [SerializeField, Range(0, 180)]             private float m_totalSlideAngle = 180.0f;
    [SerializeField, Range(0, 1)]               private float m_limitGood = 0.7f;
    [SerializeField, Range(0, 1)]               private float m_limitBad = 0.9f;

    private bool m_Initialized;

    private const float m_needleShakeFrequency = 7.0f;

    private RectTransform m_rectTransform;
    private IEnumerator c_tweenFadeCorout;


    private RectTransform rectTransform
    {
        get { 
            if (m_rectTransform == null) {
                m_rectTransform = transform.GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

    public float burnoutValue {
        get{ return m_currBurnoutValue;}
        // Allows [-1,1], wider than the Inspector's [0,1]; a negative value turns the needle past
        // the start of the arc (with a 180 arc, -0.5 gives 180 degrees).
        set{ m_currBurnoutValue = Mathf.Clamp(value, -1.0f, 1.0f);}
    }

    public float limitGood {
        get{ return m_limitGood;}
        set{ m_limitGood = Mathf.Clamp(value, 0.0f, 1.0f);}
    }

    /// <summary>
    /// Setters clamp only to [0,1]; the good-below-bad gap kept by OnValidate is not applied here,
    /// and Init must run again for new limits to show.
    /// </summary>
    public float limitBad {
        get{ return m_limitBad;}
        set{ m_limitBad = Mathf.Clamp(value, 0.0f, 1.0f);}
    }

    public EventTrigger accelInput {
        get {return m_accelInput;}
    }

    private void OnValidate(){
        // Only acts in the editor outside play mode. Keeps the limits at least 0.01 apart: good
        // 0.95 with bad 0.9 makes bad 0.96, and good stays 0.95.
        if (Application.isPlaying)
            return;

        m_limitBad = Mathf.Clamp(m_limitBad, m_limitGood + 0.01f, 1.0f);
        m_limitGood = Mathf.Clamp(m_limitGood, 0.0f, m_limitBad - 0.01f);
    }

    private void OnEnable(){
        // The flag keeps a re-enable from adding a second pair of pointer listeners.
        if (!m_Initialized){
            EventTrigger.Entry entryDown = new EventTrigger.Entry();
            entryDown.eventID = EventTriggerType.PointerDown;
            entryDown.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
            m_accelInput.triggers.Add(entryDown);

            EventTrigger.Entry entryUp = new EventTrigger.Entry();
            entryUp.eventID = EventTriggerType.PointerUp;
            entryUp.callback.AddListener((data) => { OnPointerUpDelegate((PointerEventData)data); });
            m_accelInput.triggers.Add(entryUp);
            
            m_Initialized = true;
        }
    }

    private void Start(){
	}

    private void Update() {
        // Unscaled time keeps the pedal moving when timeScale is 0. A press fills m_accelValue in
        // 0.1 s and a release drains it in 0.2 s; with offset 0 and max 20, half pressed gives an
        // x rotation of 10. Rotation is written only while the value is changing.
        if (m_accelerating && m_accelValue < 1.0f) {
            m_accelValue += Time.unscaledDeltaTime / 0.1f;
            m_accelValue = Mathf.Clamp01(m_accelValue);
            m_AccelPedal.rotation = Quaternion.Euler(m_offsetPedalAngle + m_accelValue * m_maxPedalAngle, 0.0f, 0.0f);
        }
        else if (!m_accelerating && m_accelValue > 0.0f) {
            m_accelValue -= Time.unscaledDeltaTime / 0.2f;
            m_accelValue = Mathf.Clamp01 (m_accelValue);
            m_AccelPedal.rotation = Quaternion.Euler(m_offsetPedalAngle + m_accelValue * m_maxPedalAngle, 0.0f, 0.0f);
        }
    }

    public void Init() {
        // Good Slider
        if (m_burnoutSlideGood != null) {
            // Each zone is rotated to its start angle and filled for its share of the arc, as a
            // fraction of 360. With arc 180, good 0.7 and bad 0.9: good sits at -36 with fill 0.1,
            // mid at 90 with fill 127/360, bad at -72 with fill 0.05.
            float halfAngle = m_totalSlideAngle / 2.0f;

            m_burnoutSlideGood.transform.rotation = Quaternion.Euler(0.0f, 0.0f, halfAngle - m_totalSlideAngle * m_limitGood);
            m_burnoutSlideGood.fillAmount = (m_totalSlideAngle * (m_limitBad-m_limitGood)) / 360.0f;
        }

        // Mid Slider
        if (m_burnoutSlideMid != null) {
            m_burnoutSlideMid.transform.rotation = Quaternion.Euler(0.0f, 0.0f, m_totalSlideAngle / 2.0f);
            // The +1 adds one degree to the mid arc, so it overlaps the start of the good zone.
            m_burnoutSlideMid.fillAmount = (m_totalSlideAngle * m_limitGood + 1) / 360.0f;
        }

        // Bad Slider
        if (m_burnoutSlideBad != null) {
            float halfAngle = m_totalSlideAngle / 2.0f;

            m_burnoutSlideBad.transform.rotation = Quaternion.Euler(0.0f, 0.0f, halfAngle - m_totalSlideAngle * m_limitBad);
            m_burnoutSlideBad.fillAmount = (m_totalSlideAngle * (1 - m_limitBad)) / 360.0f;
        }

        if(m_AccelPedal){
            m_AccelPedal.rotation = Quaternion.Euler(m_offsetPedalAngle, 0.0f, 0.0f);
        }
    }

    public void UpdateNeedleGraphics() {
        if (m_burnoutNeedle != null) {
            float halfAngle = m_totalSlideAngle / 2.0f;
            // Value 0 maps to +halfAngle and 1 to -halfAngle; with a 180 arc, 0.25 gives 45
            // degrees.
            float needleAngle = halfAngle - (m_totalSlideAngle * m_currBurnoutValue);
            
            // Agregamos vibración de la aguja cuando se acerca a las zonas de ruido / advertencia
            bool nearWarningZone = (m_currBurnoutValue < 0.01f || m_currBurnoutValue > 0.99f);
            // Shake applies at both ends, including any negative value, since the test is only
            // below 0.01 or above 0.99.
            if (nearWarningZone) {
                // Wobble runs at 7 Hz on unscaled time, with an amplitude swinging between 0.5 and
                // 2.5 degrees at 7/6.5, about 1.08 Hz.
                float shakeAmplitude = 1.5f + 1.0f * Mathf.Sin(Time.unscaledTime * 2.0f * Mathf.PI * m_needleShakeFrequency / 6.5f);
                needleAngle += shakeAmplitude * Mathf.Sin(Time.unscaledTime * 2.0f * Mathf.PI * m_needleShakeFrequency);
            }

            m_burnoutNeedle.transform.rotation = Quaternion.Euler(0.0f, 0.0f, needleAngle);
        }

        if (m_burnoutGlow != null) {
            // Mathf.Abs gives -0.5 and 0.5 the same glow color.
            m_burnoutGlow.color = m_gradBurnoutGlow.Evaluate(Mathf.Abs(m_currBurnoutValue));
        }
    }

    void OnPointerDownDelegate(PointerEventData data)
    {
        m_accelerating = true;
    }

    void OnPointerUpDelegate(PointerEventData data)
    {
        m_accelerating = false;
    }

    public void ShowTapIndicator(float duration) {
        if (m_tapIndicatorEffect != null){
            m_tapIndicatorEffect.Play();
            // Cancelling first makes a repeated call restart the hide timer, so an earlier timer
            // cannot stop the effect early.
            CancelInvoke("HideTapIndicator");
            Invoke("HideTapIndicator", duration);
        }
    }

    public void ShowTapIndicator() {
        if (m_tapIndicatorEffect != null){
            m_tapIndicatorEffect.Play();
        }
    }

    public void HideTapIndicator(){
        if (m_tapIndicatorEffect != null && m_tapIndicatorEffect.isPlaying){
            m_tapIndicatorEffect.Stop();
        }
    }

    #region Appear-Dissapear Tweening Functions

    public void ShowUI(UnityEngine.Events.UnityAction onComplete = null)
    {
        m_pivot.gameObject.SetActive(true);

        // A stopped tween never runs its onComplete, so a hide interrupted by ShowUI does not
        // deactivate the panel.
        if (c_tweenFadeCorout != null)
            StopCoroutine(c_tweenFadeCorout);

        c_tweenFadeCorout = TweenFade(m_hidePosition, m_visiblePosition, m_hideShowFadeTime, onComplete);
        StartCoroutine(c_tweenFadeCorout);
    }

    public void HideUI(UnityEngine.Events.UnityAction onComplete = null)
    {
        if (c_tweenFadeCorout != null)
            StopCoroutine(c_tweenFadeCorout);

        c_tweenFadeCorout = TweenFade(m_visiblePosition, m_hidePosition, m_hideShowFadeTime,
            () => {
                // Deactivation waits until the panel has fully slid out.
                m_pivot.gameObject.SetActive(false);
                if (onComplete!= null)
                    onComplete();
            }
        );

        HideTapIndicator();

        StartCoroutine(c_tweenFadeCorout);
    }

    private IEnumerator TweenFade(Vector3 fromPos, Vector3 toPos, float duration, UnityEngine.Events.UnityAction onComplete = null)
    {
        float elapsedTime = 0.0f;
        float t = 0.0f;

        // The loop runs one frame past the duration; the final assignment then snaps exactly to
        // toPos.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            m_pivot.anchoredPosition = Vector3.LerpUnclamped(fromPos, toPos, m_tweenCurve.Evaluate(t));

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        m_pivot.anchoredPosition = toPos;

        if (onComplete != null)
            onComplete();
    }
    #endregion
}
