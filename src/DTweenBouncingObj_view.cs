using System.Collections;
using UnityEngine;

/// <summary>
/// Makes an object bounce once: its scale swells by bounceScale and comes back to its rest scale
/// over the given duration. A new bounce restarts from the rest scale.
/// </summary>
public class DTweenBouncingObj_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    [SerializeField] private float m_bounceScale = 0.3f;     // Crecimiento maximo (0.3 = 30%)
    #endregion

    private Vector3 m_restScale;
    private IEnumerator c_bounce;

    private void Awake()
    {
        m_restScale = transform.localScale;
    }

    #region Bounce
    public void PlayBounceOneShot(float duration)
    {
        if (c_bounce != null)
        {
            StopCoroutine(c_bounce);
        }
        transform.localScale = m_restScale;
        if (!gameObject.activeInHierarchy || duration <= 0f)
        {
            return;
        }
        c_bounce = Bounce(duration);
        StartCoroutine(c_bounce);
    }

    private IEnumerator Bounce(float duration)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            transform.localScale = m_restScale * (1f + m_bounceScale * Mathf.Sin(Mathf.PI * t / duration));
            yield return null;
        }
        transform.localScale = m_restScale;
        c_bounce = null;
    }
    #endregion

    private void OnDisable()
    {
        if (c_bounce != null)
        {
            c_bounce = null;
            transform.localScale = m_restScale;
        }
    }
}
