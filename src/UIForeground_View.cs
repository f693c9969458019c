/*
 * Runs a full-screen foreground image that fades from m_color to transparent along a curve and can
 * act as a tap target forwarding presses to onTapForeground. EnableFade restarts the fade
 * coroutine, which calls ResetFade when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIForeground_view : MonoBehaviour
{
    [SerializeField]    [ReadOnly]      private bool m_fadeEnabled;
    [SerializeField]    [ReadOnly]      private bool m_tapEnabled;

    // Componentes
    [SerializeField]            private Image m_imgForeground;
    [SerializeField]            private Button m_btnForeground;

    // Fade a negro
    [SerializeField]                private Color m_color;        
    [SerializeField]                private AnimationCurve m_timeVsColor;
    private float m_duration;
    
    private IEnumerator c_fadeColor;

    public System.Action onTapForeground;

    public bool foregroundEnabled
    {
        get { return m_fadeEnabled; }
    }
    public bool tapEnabled
    {
        get { return m_tapEnabled; }
    }

    public void EnableFade(float fadeInTime)
    {
        m_fadeEnabled = true;
        m_duration = fadeInTime;

        if (c_fadeColor != null)
            StopCoroutine(c_fadeColor);

        c_fadeColor = FadeForegroundColor(m_color, m_timeVsColor, m_duration);
        StartCoroutine(c_fadeColor);
    }

    public void EnableTap(bool value)
    {
        m_tapEnabled = value;
        // Toggling the raycast target too lets clicks pass through to UI beneath while tapping is
        // off.
        m_btnForeground.interactable = value;
        m_imgForeground.raycastTarget = value;
    }

    public void ResetFade()
    {
        if (c_fadeColor != null)
            StopCoroutine(c_fadeColor);

        // Only clears the state; the image keeps whatever color the fade last set.
        m_fadeEnabled = false;
        m_duration = 0.0f;
    }

    public void OnTapForeground()
    {
        if (onTapForeground != null)
            onTapForeground();
    }

    IEnumerator FadeForegroundColor(Color color, AnimationCurve fadeCurve, float duration)
    {
        float timeRatio = 0.0f;
        float elapsedTime = 0.0f;

        while (timeRatio <= 1.0f + Time.deltaTime)
        {
            timeRatio = elapsedTime / duration;
            // Curve value 0 shows m_color and 1 shows fully clear.
            m_imgForeground.color = Color.Lerp(m_color, Color.clear, fadeCurve.Evaluate(timeRatio));

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        ResetFade();
    }
}
