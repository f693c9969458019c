using UnityEngine;

/// <summary>
/// Measures frames per second over half-second windows of real time; the last measure is readable
/// from anywhere.
/// </summary>
public class FPSMeter_optim : MonoBehaviour
{
    private const float Window = 0.5f;

    public static float currentFPS;

    private int m_frames;
    private float m_windowStart;

    private void OnEnable()
    {
        m_frames = 0;
        m_windowStart = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        m_frames++;
        float elapsed = Time.realtimeSinceStartup - m_windowStart;
        if (elapsed >= Window)
        {
            currentFPS = m_frames / elapsed;
            m_frames = 0;
            m_windowStart = Time.realtimeSinceStartup;
        }
    }
}
