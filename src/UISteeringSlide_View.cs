using UnityEngine;

/// <summary>
/// HUD hint of the slide steering: a panel shown or hidden.
/// </summary>
public class UISteeringSlide_View : MonoBehaviour
{
    [SerializeField]
    private GameObject m_panelView;

    public void EnableView(bool enable)
    {
        (m_panelView != null ? m_panelView : gameObject).SetActive(enable);
    }
}
