/*
 * Shows a loading panel and, on exit, fades a foreground image from m_emptyColor to m_fullColor
 * over durationFade seconds before running an optional callback. ExitLoadingPanel stops any fade
 * still running, so only one coroutine drives the color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UILoading_view : MonoBehaviour {

    #region Components
    [Header("Parameters")]
    public float durationFade = 0.2f;
    [Header("Components")]
    [SerializeField]
    private UITweenScale_view m_parentLoading;
    [SerializeField]
    private Image m_imgForeground;

    [Header("Colors")]
    [SerializeField]
    private Color m_fullColor;
    [SerializeField]
    private Color m_emptyColor;
    private IEnumerator c_FadeForeground;

    void Start() {
    }
    #endregion
    #region UI Methods
    public void ShowLoadingPanel() {
        m_parentLoading.gameObject.SetActive(true);
    }

    public void ExitLoadingPanel(Action onComplete = null) {
        if(c_FadeForeground != null) {
            StopCoroutine(c_FadeForeground);
        }
        c_FadeForeground = FadeForeground(durationFade, onComplete);
        StartCoroutine(c_FadeForeground);
    }
    private IEnumerator FadeForeground(float duration, Action onComplete = null) {
        float elapsedTime = 0f;
        float t = 0f;

        // Unscaled time keeps the fade running while Time.timeScale is 0. The extra frame in the
        // bound lets t reach or pass 1, and Color.Lerp clamps it. For example, duration 0.2 with
        // 0.05 s frames can end at t = 1.25, drawn as the full color.
        while (elapsedTime <= duration + Time.unscaledDeltaTime) {
            t = elapsedTime / duration;

            m_imgForeground.color = Color.Lerp(m_emptyColor, m_fullColor, t);

            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }
        m_imgForeground.color = m_fullColor;
        if (onComplete != null)
            onComplete();
    }
    #endregion
}
