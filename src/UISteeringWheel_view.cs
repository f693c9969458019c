using UnityEngine;

/// <summary>
/// HUD steering wheel: shown while the wheel input is on, its graphic turned by the steering angle
/// and placed where the finger holds it.
/// </summary>
public class UISteeringWheel_view : MonoBehaviour
{
    [SerializeField]
    private GameObject m_panelView;

    [SerializeField]
    private RectTransform m_wheelGraphic;

    public void ShowUI()
    {
        (m_panelView != null ? m_panelView : gameObject).SetActive(true);
    }

    public void HideUI()
    {
        (m_panelView != null ? m_panelView : gameObject).SetActive(false);
    }

    /// <summary>
    /// Turns the wheel by the angle (degrees, positive to the right) and centres it on the
    /// reference position, given as a share of the screen.
    /// </summary>
    public void UpdateGraphicSteeringWheel(float steerAngle, Vector3 refScreenPos)
    {
        if (m_wheelGraphic == null)
            return;
        m_wheelGraphic.localRotation = Quaternion.Euler(0f, 0f, -steerAngle);
        m_wheelGraphic.position = new Vector3(refScreenPos.x * Screen.width, refScreenPos.y * Screen.height, 0f);
    }
}
