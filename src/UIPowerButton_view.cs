using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One power button of the HUD: the power's icon, its uses left and its charge (the energy against
/// the power's cost). A press launches the power through the launcher, only while the button is
/// available.
/// </summary>
public class UIPowerButton_view : MonoBehaviour
{
    #region Models
    public enum PowerBtnState
    {
        Available,
        Cooldown,
        Locked
    }
    #endregion

    #region Members
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private Image m_imgIcon;
    [SerializeField]
    private Image m_imgBorder;
    [SerializeField]
    private Image m_imgIconBg;
    [SerializeField]
    private Image m_imgCooldownFill;
    [SerializeField]
    private Text m_txtUses;

    [SerializeField]
    [ReadOnly]
    private int m_powerIndex;
    [SerializeField]
    [ReadOnly]
    private PowerBtnState m_state = PowerBtnState.Locked;

    public Action<int> onLaunchPower;
    #endregion

    #region Properties
    public PowerBtnState state { get { return m_state; } }
    #endregion

    #region Implementation
    private void Awake()
    {
        if (m_button == null)
            m_button = GetComponent<Button>();
        if (m_button != null)
            m_button.onClick.AddListener(OnPress);
    }

    public void Init(int powerIndex, Sprite icon, Sprite border, Color iconBgColor, int uses, PowerBtnState state)
    {
        m_powerIndex = powerIndex;
        if (m_imgIcon != null) { m_imgIcon.sprite = icon; }
        if (m_imgBorder != null) { m_imgBorder.sprite = border; }
        if (m_imgIconBg != null) { m_imgIconBg.color = iconBgColor; }
        SetUses(uses);
        ChangeBtnState(state);
    }

    public void ChangeBtnState(PowerBtnState state)
    {
        m_state = state;
        if (m_button != null)
            m_button.interactable = state == PowerBtnState.Available;
        if (m_imgCooldownFill != null && state == PowerBtnState.Available)
            m_imgCooldownFill.fillAmount = 0f;
        if (m_imgCooldownFill != null && state == PowerBtnState.Locked)
            m_imgCooldownFill.fillAmount = 1f;
    }

    /// <summary>
    /// The part of the cost still missing darkens the button: 1 with no energy, 0 once affordable.
    /// </summary>
    public void SetCooldown(float currEnergy, float energyCost)
    {
        if (m_imgCooldownFill != null)
            m_imgCooldownFill.fillAmount = energyCost > 0f ? 1f - Mathf.Clamp01(currEnergy / energyCost) : 0f;
    }

    public void SetUses(int uses)
    {
        if (m_txtUses != null)
            m_txtUses.text = uses.ToString();
    }

    public void OnPress()
    {
        if (m_state != PowerBtnState.Available)
            return;

        if (onLaunchPower != null)
            onLaunchPower(m_powerIndex);
    }
    #endregion
}
