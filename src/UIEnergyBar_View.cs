/*
 * Shows an energy meter as an image filled by the exact energy, a bar sized to whole units, a
 * counter, and a glow over the last whole unit. InitUIEnergyBar and OnValidate paint the state
 * directly through SetGraphics. UpdateGraphics compares the new value with the stored continuous
 * and whole-unit values and starts the glow animation only when a whole unit is gained. The glow
 * fade runs on timed invokes sharing m_glowTime, and the show/hide slide reuses one coroutine
 * handle so a new slide stops the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEnergyBar_view : MonoBehaviour
{
    [Header("Required Components")]
    #region Graphic Elements
    [SerializeField]            private Image m_imgContinuousFill;
    [SerializeField]            private Image m_imgFillEnergyFull;
    [SerializeField]            private Image m_imgFillEnergyEmpty;
    [SerializeField]            private Image m_imgGlow;
    [SerializeField]            private Text  m_energyCounter;
    [SerializeField]            private RectTransform m_refBarRect;
    #endregion
    [Header("Parameters")]
    [SerializeField]            private float m_currContinuousEnergy;
    [SerializeField]            private int m_currDiscreteEnergy;
    [SerializeField]            private int m_maxEnergy;

    [Header("Glow Anim")]
    [SerializeField]            private Gradient m_glowGrad;
    [SerializeField]            private float m_glowDuration = 0.3f;

    private float m_glowTime;
    private const float GlowUpdatePeriod = 0.05f;

    [Header("Appear Tween")]
    [SerializeField]            private RectTransform m_panelPivot;    // Panel total pivot
    [SerializeField]            private Vector3 m_hidePosition;             // Posición inicial del panel cuando se esconde
    [SerializeField]            private Vector3 m_visiblePosition;          // Posición final del panel cuando se hace visible
    [SerializeField]            private float m_hideShowFadeTime = 0.2f;    // Duración de la animación de ocultar/aparecer
    [SerializeField]            private AnimationCurve m_tweenCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f, 1.499951f, 1.499951f), new Keyframe(1f, 1f, -1.201103f, -1.201103f));   // Curva de animación donde se aplica el "Ease-Out"

    private IEnumerator c_tweenFadeCorout;

    private void OnValidate(){
        if (Application.isPlaying){
            return;
        }

        // Editor-only preview, showing the glow at the midpoint of its gradient.
        SetGraphics(m_currContinuousEnergy, m_maxEnergy, 0.5f);

    }

    public void InitUIEnergyBar(float startEnergy, int maxEnergy){
        m_maxEnergy = maxEnergy;
        m_currContinuousEnergy = startEnergy;
        SetGraphics(m_currContinuousEnergy, m_maxEnergy, 0.0f);
    }

    private void SetGraphics(float currentEnergy, int maxEnergy, float glowTime){
        // Clamp energy
        currentEnergy = Mathf.Clamp(currentEnergy, 0.0f, (float)maxEnergy);

        // Update members
        m_currContinuousEnergy = currentEnergy;
        // Truncation counts only completed units: 3.7 becomes 3.
        m_currDiscreteEnergy = (int)currentEnergy;

        float messureOffset = 2.0f;
        // With max 5, energy 3.7 and a 200-wide bar: the bar is 120 - 2 = 118 wide, the continuous
        // fill is 0.74, the counter reads "3", and each unit is 40 wide, putting the glow at 20 +
        // 40*2 = 100, the center of the third unit. At 0 units the width stays 0 instead of going
        // negative, and the glow sits at -20.
        float minMessure = ((float)m_currDiscreteEnergy / (float)maxEnergy) * m_refBarRect.rect.width;        
        float filledBarWidth = (minMessure >= messureOffset ? minMessure - messureOffset : 0.0f);

        // Update graphics
        if (m_imgContinuousFill != null) {
            m_imgContinuousFill.fillAmount = m_currContinuousEnergy/maxEnergy;
        }

        if (m_imgFillEnergyFull != null) {            
            m_imgFillEnergyFull.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, filledBarWidth);
        }

        if (m_energyCounter != null) {
            m_energyCounter.text = m_currDiscreteEnergy.ToString();
        }

        if (m_imgGlow != null) {
            m_imgGlow.color = m_glowGrad.Evaluate(glowTime);
            // Actualizamos posición del glow
            float unitPos = m_refBarRect.rect.width / maxEnergy;
            float glowPos = (unitPos / 2.0f) + unitPos * (m_currDiscreteEnergy-1);
            m_imgGlow.rectTransform.anchoredPosition = new Vector2(glowPos, 0.0f);
        }
    }

    #region Funciones de UI
    // Toma una posición INDEXADA DESDE 1!!! la cual se refiere a una posición sobre la barra a partir de un factor [0,1] determinado
    private void StartGlow(int cellPos){
        // Same cell-center formula as in SetGraphics, using the max stored by the last update.
        float unitPos = m_refBarRect.rect.width / m_maxEnergy;
        float glowPos = (unitPos / 2.0f) + unitPos * (cellPos-1);
        m_imgGlow.rectTransform.anchoredPosition = new Vector2(glowPos, 0.0f);
        // Iniciamos fade
        StopGlow();

        // Stopping first keeps two repeating fades from stacking. Every 0.05 s the ratio advances,
        // so a 0.3 s glow takes about six steps to reach the gradient's end. StopGlow then resets
        // the color to the gradient start.
        InvokeRepeating("UpdateGlowFade", 0.0f, GlowUpdatePeriod);
        Invoke("StopGlow", m_glowDuration + 0.01f);
        m_glowTime = 0.0f;
    }

    private void StopGlow(){
        CancelInvoke("UpdateGlowFade");
        m_imgGlow.color = m_glowGrad.Evaluate(0.0f);
    }

    private void UpdateGlowFade(){
        m_glowTime += GlowUpdatePeriod;
        m_imgGlow.color = m_glowGrad.Evaluate(m_glowTime / m_glowDuration);
    }
    #endregion
    public void UpdateGraphics(float currentEnergy, int maxEnergy)
    {
        // Obtenemos la variación de energía
        currentEnergy = Mathf.Clamp(currentEnergy, 0.0f, (float)maxEnergy);
        // Deltas are taken against the stored values before they are overwritten, so the stored
        // values must reflect the last displayed state.
        float deltaContinuous = currentEnergy - m_currContinuousEnergy;
        int deltaDiscrete = (int)currentEnergy - m_currDiscreteEnergy;
        m_maxEnergy = maxEnergy;

        // Actualizamos las variables internas
        m_currContinuousEnergy = currentEnergy;
        m_currDiscreteEnergy = (int)currentEnergy;

        // Actualizamos energía continua
        m_imgContinuousFill.fillAmount = m_currContinuousEnergy / maxEnergy;

        // Actualizamos energía discreta (se llena a cada segundo que completa)
        float messureOffset = 2;
        float minMessure = ((float)m_currDiscreteEnergy / (float)maxEnergy) * m_refBarRect.rect.width;        
        float filledBarWidth = (minMessure >= messureOffset ? minMessure - messureOffset : 0.0f);
        
        m_imgFillEnergyFull.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, filledBarWidth);

        // From 2.9 to 3.1 the counter updates and cell 3 glows; from 3.1 to 2.8 only the counter
        // changes; a jump from 1 to 4 glows only cell 4.
        if (deltaDiscrete != 0) {
            // Actualizar el contador
            m_energyCounter.text = m_currDiscreteEnergy.ToString();
            if (deltaDiscrete >= 1) {
                // Agregamos un glow
                StartGlow(m_currDiscreteEnergy);
            }
        }


    }

    #region Funciones de Tween
    public void ShowUIEnergyBar(System.Action onComplete = null)
    {
        // Activated before sliding in so the panel is visible during the tween.
        m_panelPivot.gameObject.SetActive(true);

        if (c_tweenFadeCorout != null)
            StopCoroutine(c_tweenFadeCorout);

        c_tweenFadeCorout = TweenFade(m_hidePosition, m_visiblePosition, m_hideShowFadeTime, onComplete);
        StartCoroutine(c_tweenFadeCorout);
    }

    public void HideUIEnergyBar(System.Action onComplete = null)
    {
        if (c_tweenFadeCorout != null)
            StopCoroutine(c_tweenFadeCorout);

        c_tweenFadeCorout = TweenFade(m_visiblePosition, m_hidePosition, m_hideShowFadeTime,
            () => {
                // Deactivation waits for the slide-out; an interrupted hide never reaches it.
                m_panelPivot.gameObject.SetActive(false);
                if (onComplete != null)
                    onComplete();
            }
        );

        StartCoroutine(c_tweenFadeCorout);
    }

    private IEnumerator TweenFade(Vector3 fromPos, Vector3 toPos, float duration, System.Action onComplete = null)
    {
        float elapsedTime = 0.0f;
        float t = 0.0f;

        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            m_panelPivot.anchoredPosition = Vector3.LerpUnclamped(fromPos, toPos, m_tweenCurve.Evaluate(t));

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snaps exactly to the target after any overshoot from the curve.
        m_panelPivot.anchoredPosition = toPos;

        if (onComplete != null)
            onComplete();
    }
    #endregion
}
