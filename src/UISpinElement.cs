using UnityEngine;

/// <summary>
/// Turns a menu element (a shine behind a category badge) round its own axis while it is shown.
/// </summary>
public class UISpinElement : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private float m_degreesPerSecond = 45f;     // Positivo: sentido antihorario

    private void Update()
    {
        transform.Rotate(0f, 0f, m_degreesPerSecond * Time.unscaledDeltaTime);
    }
}
