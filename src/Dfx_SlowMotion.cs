using UnityEngine;

/// <summary>
/// A slow-motion moment (a coin burst, the finish): while enabled it slows the game's clock, and
/// gives the normal pace back after its real-time duration or when stopped (the race summary stops
/// it).
/// </summary>
public class Dfx_SlowMotion : MonoBehaviour
{
    #region Members
    [SerializeField]
    private float m_timeScale = 0.3f;
    [SerializeField]
    private float m_realDuration = 1.5f;

    private bool m_running;
    private float m_endRealTime;
    #endregion

    #region Implementation
    private void OnEnable()
    {
        m_running = true;
        m_endRealTime = Time.realtimeSinceStartup + m_realDuration;
        Time.timeScale = m_timeScale;
    }

    private void Update()
    {
        if (m_running && Time.realtimeSinceStartup >= m_endRealTime)
            Stop();
    }

    private void OnDisable()
    {
        Stop();
    }

    public void Stop()
    {
        if (!m_running)
            return;

        m_running = false;
        Time.timeScale = 1f;
    }
    #endregion
}
