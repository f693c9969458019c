using System.Collections;
using UnityEngine;

/// <summary>
/// A HUD object that bounces once: its scale grows and comes back over the duration. (Only the
/// member that the coins HUD calls.)
/// </summary>
public class DTweenBouncingObj_view : MonoBehaviour
{
    [SerializeField]
    private float m_bounceScale = 1.3f;

    private Vector3 m_baseScale = Vector3.one;
    private Coroutine m_bounce;

    private void Awake()
    {
        m_baseScale = transform.localScale;
    }

    public void PlayBounceOneShot(float duration)
    {
        if (m_bounce != null)
            StopCoroutine(m_bounce);
        m_bounce = StartCoroutine(Bounce(duration));
    }

    private IEnumerator Bounce(float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Up and back down: the peak half way through.
            float t = Mathf.Clamp01(elapsed / duration);
            transform.localScale = m_baseScale * Mathf.Lerp(1f, m_bounceScale, 1f - Mathf.Abs(2f * t - 1f));
            yield return null;
        }
        transform.localScale = m_baseScale;
        m_bounce = null;
    }
}
