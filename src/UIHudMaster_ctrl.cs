using UnityEngine;

/// <summary>
/// The race's HUD: the energy bar, the power buttons panel, the coins, the player's place and the
/// foreground (fades, tap to skip the prologue). Its views are found among its children when not
/// set. It is the level's HUD (Gameplay_persist.currLevelHUD) from its Awake.
/// </summary>
public class UIHudMaster_ctrl : MonoBehaviour
{
    #region Variables
    public UIForeground_view foregroundPanel;
    public UIEnergyBar_view hudEnergyBar;
    [SerializeField] private UIPowersPanel_view m_powersPanel;
    [SerializeField] private UIRacerPosition_view m_racerPosition;
    #endregion

    #region Properties
    public UIRacerPosition_view racerPosition
    {
        get { return m_racerPosition; }
    }
    #endregion

    #region Unity API
    private void Awake()
    {
        Gameplay_persist.currLevelHUD = this;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Finds the views not set; the powers panel stays hidden until driving starts.
    /// </summary>
    public void InitHudMaster()
    {
        if (foregroundPanel == null)
            foregroundPanel = GetComponentInChildren<UIForeground_view>();
        if (hudEnergyBar == null)
            hudEnergyBar = GetComponentInChildren<UIEnergyBar_view>();
        if (m_powersPanel == null)
            m_powersPanel = GetComponentInChildren<UIPowersPanel_view>();
        if (m_racerPosition == null)
            m_racerPosition = GetComponentInChildren<UIRacerPosition_view>();

        if (m_powersPanel != null)
            m_powersPanel.HidePowerPanel();
    }

    public void ShowPowersPanel()
    {
        if (m_powersPanel != null)
            m_powersPanel.ShowPowerPanel();
    }

    public void HidePowersPanel()
    {
        if (m_powersPanel != null)
            m_powersPanel.HidePowerPanel();
    }
    #endregion
}
