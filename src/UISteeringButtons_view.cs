using UnityEngine;

/// <summary>
/// HUD steering buttons of the race (left and right lane): a panel shown when the race starts.
/// </summary>
public class UISteeringButtons_view : MonoBehaviour
{
    [SerializeField]
    private GameObject m_panelView;

    public void ShowUI()
    {
        (m_panelView != null ? m_panelView : gameObject).SetActive(true);
    }
}
