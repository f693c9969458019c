using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pops a menu element in: Reset puts its scale at the start, PlayForward grows it to the end
/// scale along the curve and then calls the callback. Runs on unscaled time, so it plays while the
/// game is paused.
/// </summary>
public class UITweenScale_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    [SerializeField] private Vector3 m_from = Vector3.zero;
    [SerializeField] private Vector3 m_to = Vector3.one;
    [SerializeField] private float m_duration = 0.3f;
    [SerializeField] private float m_delay = 0f;
    [SerializeField] private AnimationCurve m_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.7f, 1.1f), new Keyframe(1f, 1f));   // Sobrepasa la escala final y vuelve
    #endregion

    private IEnumerator c_tween;

    #region Tween
    /// <summary>
    /// Stops a tween in progress and puts the scale at the start (or at the end with toEnd).
    /// </summary>
    public void Reset(bool toEnd = false)
    {
        StopTween();
        transform.localScale = toEnd ? m_to : m_from;
    }

    /// <summary>
    /// Grows from the current scale's start to the end scale; onFinished runs once the end scale
    /// is reached. On an inactive object there is nothing to animate: the scale goes to the end at
    /// once.
    /// </summary>
    public void PlayForward(Action onFinished = null)
    {
        StopTween();
        if (!gameObject.activeInHierarchy)
        {
            transform.localScale = m_to;
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        c_tween = Tween(onFinished);
        StartCoroutine(c_tween);
    }

    private void StopTween()
    {
        if (c_tween != null)
        {
            StopCoroutine(c_tween);
            c_tween = null;
        }
    }

    private IEnumerator Tween(Action onFinished)
    {
        Vector3 from = transform.localScale;
        float waited = 0f;
        while (waited < m_delay)
        {
            yield return null;
            waited += Time.unscaledDeltaTime;
        }

        float t = 0f;
        while (t < m_duration)
        {
            transform.localScale = Vector3.LerpUnclamped(from, m_to, m_curve.Evaluate(t / m_duration));
            yield return null;
            t += Time.unscaledDeltaTime;
        }
        transform.localScale = m_to;
        c_tween = null;

        if (onFinished != null)
        {
            onFinished();
        }
    }
    #endregion

    private void OnDisable()
    {
        // A tween cut by hiding the object leaves it at its end scale.
        if (c_tween != null)
        {
            c_tween = null;
            transform.localScale = m_to;
        }
    }
}
