using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A power-up card dealt from an opened envelope: the power-up's icon and name, the uses won, and
/// a "new" badge when the power-up was not owned before.
/// </summary>
public class UIPowerupCardOpened_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    public int powerupId;
    public int powerupUses;
    public bool isNew;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UITweenScale_view m_parentCard;
    [SerializeField] private Image m_imgPowerup;
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtUses;
    [SerializeField] private GameObject m_badgeNew;
    #endregion

    public void Init()
    {
        RSP.PowerUp_smodel powerup;
        if (m_powerupManager.GetPowerUp(powerupId, out powerup))
        {
            m_imgPowerup.sprite = powerup.iconLarge;
            m_txtName.text = powerup.visibleName;
        }
        m_txtUses.text = "x" + powerupUses;
        m_badgeNew.SetActive(isNew);

        gameObject.SetActive(true);
        m_parentCard.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-5f, 5f));
        m_parentCard.Reset();
        m_parentCard.PlayForward();
    }

    public void HidePowerupEnvelopOpened()
    {
        gameObject.SetActive(false);
    }
}
