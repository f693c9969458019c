using UnityEngine;

/// <summary>
/// The HUD panel of the player's power buttons, one button per power carried in the race; a car
/// passes it on to its power launcher, which sets the buttons up.
/// </summary>
public class UIPowersPanel_view : MonoBehaviour
{
    #region Members
    [SerializeField]
    private UIPowerButton_view[] m_powerButtons = new UIPowerButton_view[0];
    #endregion

    #region Properties
    public UIPowerButton_view[] powerButtons { get { return m_powerButtons; } }
    #endregion

    #region Show / hide
    public void ShowPowerPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePowerPanel()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
