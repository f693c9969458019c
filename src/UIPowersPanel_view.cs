using UnityEngine;

/// <summary>
/// The HUD panel of the player's power buttons: a car's power launcher binds its buttons; the race
/// shows the panel when driving starts and hides it at the end.
/// </summary>
public class UIPowersPanel_view : MonoBehaviour
{
    #region Variables
    [SerializeField] private GameObject m_panelView;
    public UIPowerButton_view[] powerButtons = new UIPowerButton_view[0];
    #endregion

    #region Methods
    public void ShowPowerPanel()
    {
        if (m_panelView != null)
            m_panelView.SetActive(true);
    }

    public void HidePowerPanel()
    {
        if (m_panelView != null)
            m_panelView.SetActive(false);
    }
    #endregion
}
