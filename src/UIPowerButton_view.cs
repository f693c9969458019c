using System;
using UnityEngine;

/// <summary>
/// One power button of the HUD's power panel: shows the power's icon and uses left, its state
/// (available, cooling down, locked), and launches the power when tapped. (Only the members that
/// the power launcher calls.)
/// </summary>
public class UIPowerButton_view : MonoBehaviour
{
    #region Types
    public enum PowerBtnState
    {
        Available,
        Cooldown,
        Locked
    }
    #endregion

    #region Variables
    [SerializeField, ReadOnly] private int m_buttonIndex;
    [SerializeField, ReadOnly] private int m_usesLeft;
    [SerializeField, ReadOnly] private PowerBtnState m_state;
    [SerializeField, ReadOnly] private float m_cooldownFill;

    /// <summary>
    /// Called with the button's index when the button is tapped while available.
    /// </summary>
    public Action<int> onLaunchPower;
    #endregion

    #region Methods
    public void Init(int buttonIndex, Sprite icon, Sprite border, Color bgColor, int usesLeft, PowerBtnState state)
    {
        m_buttonIndex = buttonIndex;
        m_usesLeft = usesLeft;
        ChangeBtnState(state);
    }

    /// <summary>
    /// Shows how far the energy is towards the power's cost.
    /// </summary>
    public void SetCooldown(float currEnergy, float energyCost)
    {
        m_cooldownFill = energyCost > 0f ? Mathf.Clamp01(currEnergy / energyCost) : 1f;
    }

    public void SetUses(int usesLeft)
    {
        m_usesLeft = usesLeft;
    }

    public void ChangeBtnState(PowerBtnState state)
    {
        m_state = state;
    }

    /// <summary>
    /// The button's onClick.
    /// </summary>
    public void OnTapButton()
    {
        if (m_state == PowerBtnState.Available && onLaunchPower != null)
            onLaunchPower(m_buttonIndex);
    }
    #endregion
}
