/*
 * Shows a powerup's details panel. Init loads the large icon for powerupID from the powerup
 * manager and then opens the panel with a scale tween. SetPowerupInfo fills the remaining-uses
 * text. Closing hides the panel and clears the shared UI_persist.primarySelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardPowerupDetails_view : MonoBehaviour
{
    [Header("Parameters")]
    public int powerupID;

    [Header("Components")]
    [SerializeField] private PowerupManager_scrObj m_powerupManager;
    [SerializeField] private UITweenScale_view m_parentPowerupDetails;
    [SerializeField] private Image m_imagePowerup;
    [SerializeField] private Text m_namePowerup;
    [SerializeField] private Text m_usesPowerup;
    [SerializeField] private UIButton_view m_closePowerupDetails;
        
    private void Start()
    {        
        // Removing the listener before adding it keeps OnCloseDetails registered only once on the
        // close button.
        m_closePowerupDetails.onClick.RemoveListener(OnCloseDetails);
        m_closePowerupDetails.onClick.AddListener(OnCloseDetails);
    }

    public void Init()
    {
        // If the lookup fails, the sprite keeps whatever it showed before, and the panel still
        // opens.
        if (m_powerupManager.GetPowerUp(powerupID, out RSP.PowerUp_smodel powerup))
        {            
            m_imagePowerup.sprite = powerup.iconLarge;   
        }

        ShowPowerUpDetails();
    }

    public void ShowPowerUpDetails()
    {
        gameObject.SetActive(true);
        // Reset is called before PlayForward on every opening, so the tween restarts each time.
        m_parentPowerupDetails.GetComponent<UITweenScale_view>().Reset();
        m_parentPowerupDetails.GetComponent<UITweenScale_view>().PlayForward();
    }

    public void OnCloseDetails()
    {
        gameObject.SetActive(false);
        UI_persist.primarySelected = null;
    }

    public void SetPowerupInfo(RSP.PowerUpInfo_smodel powerupInfo) 
    {
        m_usesPowerup.text = powerupInfo.userPowerUpInfo.availableUses.ToString();
    }

    private void Update()
    {
    }
}
