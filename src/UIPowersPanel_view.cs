using UnityEngine;

/// <summary>
/// The HUD panel of the player's power buttons, one button per power carried in the race; a car
/// passes it on to its power launcher, which sets the buttons up. Hidden, only its panel goes: the
/// builders find the view on the HUD between stages.
/// </summary>
public class UIPowersPanel_view : MonoBehaviour
{
    #region Members
    [SerializeField]
    private GameObject m_panelView;
    [SerializeField]
    private UIPowerButton_view[] m_powerButtons = new UIPowerButton_view[0];
    #endregion

    #region Properties
    public UIPowerButton_view[] powerButtons { get { return m_powerButtons; } }
    #endregion

    #region Show / hide
    public void ShowPowerPanel()
    {
        m_panelView.SetActive(true);
    }

    public void HidePowerPanel()
    {
        m_panelView.SetActive(false);
    }
    #endregion
}
