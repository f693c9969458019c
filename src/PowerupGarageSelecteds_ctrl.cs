using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's row of equipped power-up slots. Each slot shows the icon of the power-up in it
/// (empty slots hide it); tapping a slot opens the power-up list to change that slot.
/// </summary>
public class PowerupGarageSelecteds_ctrl : MonoBehaviour
{
    #region Components
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UIPowerupsListSelect_view m_powerupList;
    [SerializeField] private List<UIButton_view> m_slotButtons = new List<UIButton_view>();
    [SerializeField] private List<Image> m_slotIcons = new List<Image>();
    #endregion

    /// <summary>
    /// Wires the slots' buttons and shows the equipped power-ups.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < m_slotButtons.Count; i++)
        {
            int slot = i;
            m_slotButtons[i].onClick.RemoveAllListeners();
            m_slotButtons[i].onClick.AddListener(() => OnSelectSlot(slot));
        }
        UpdatePowerupsSelecteds();
    }

    public void UpdatePowerupsSelecteds()
    {
        List<RSP.PowerUpTag> selecteds = CurrSession_persist.currPowerupsSelected;
        for (int i = 0; i < m_slotIcons.Count; i++)
        {
            RSP.PowerUp_smodel powerup;
            if (i < selecteds.Count && m_powerupManager.GetPowerUp(selecteds[i], out powerup))
            {
                m_slotIcons[i].sprite = powerup.iconMini;
                m_slotIcons[i].gameObject.SetActive(true);
            }
            else
            {
                m_slotIcons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// After a power-up was chosen in the list: the slots are shown again and the slot now
    /// holding it pops.
    /// </summary>
    public void UpdatePowerupSelectedsFromList(int powerupId)
    {
        UpdatePowerupsSelecteds();
        int slot = CurrSession_persist.currPowerupsSelected.IndexOf((RSP.PowerUpTag)powerupId);
        if (slot >= 0 && slot < m_slotIcons.Count)
        {
            UITweenScale_view tween = m_slotIcons[slot].GetComponent<UITweenScale_view>();
            if (tween != null)
            {
                tween.Reset();
                tween.PlayForward();
            }
        }
    }

    private void OnSelectSlot(int slot)
    {
        List<RSP.PowerUpTag> selecteds = CurrSession_persist.currPowerupsSelected;
        m_powerupList.powerUpIndex = slot;
        m_powerupList.powerUpToChange = slot < selecteds.Count ? (int)selecteds[slot] : 0;
        m_powerupList.Init();

        if (UI_events.onChangePowerupGarage != null)
        {
            UI_events.onChangePowerupGarage();
        }
    }
}
