/*
 * Shows one experience card from an opened envelope: Init looks up powerupId in the power-up
 * manager, writes the gained points, then shows the card and pops it in with a random tilt;
 * powerupId and powerupExp must be set before Init.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An experience card dealt from an opened envelope: the power-up's icon and name and the level
/// points it gains.
/// </summary>
public class UIPowerupCardOpenExperience_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    public int powerupId;
    public int powerupExp;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UITweenScale_view m_parentCard;
    [SerializeField] private Image m_imgPowerup;
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtExperience;
    #endregion

    public void Init()
    {
        RSP.PowerUp_smodel powerup;
        // An id the manager does not know keeps the previous icon and name, but the points still
        // show.
        if (m_powerupManager.GetPowerUp(powerupId, out powerup))
        {
            m_imgPowerup.sprite = powerup.iconLarge;
            m_txtName.text = powerup.visibleName;
        }
        // For example, 30 points read "+30".
        m_txtExperience.text = "+" + powerupExp;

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
