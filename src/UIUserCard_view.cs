using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile card in the garage: name, category, coins, wins and losses, and the four
/// driving-performance values as bars (0 to 100). The controller fills the fields, then calls Init;
/// the close button hides the card.
/// </summary>
public class UIUserCard_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    public string userName;
    public int userCurrentCategory;         // Codigo de categoria, desde 1
    public int userCoins;
    public int userWins;
    public int userLoses;
    public int userEfficiency;
    public int userDriving;
    public int userReaction;
    public int userAgress;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private CategoryManager_scrObj m_categoriesSprites;
    [SerializeField] private GameObject m_parentCard;
    [SerializeField] private UIButton_view m_btnClose;
    [SerializeField] private Text m_txtName;
    [SerializeField] private Image m_imgCategory;
    [SerializeField] private Text m_txtCoins;
    [SerializeField] private Text m_txtWins;
    [SerializeField] private Text m_txtLoses;
    [SerializeField] private Image m_barEfficiency;
    [SerializeField] private Image m_barDriving;
    [SerializeField] private Image m_barReaction;
    [SerializeField] private Image m_barAgress;
    #endregion

    private void Awake()
    {
        m_btnClose.onClick.RemoveListener(HideUserCard);
        m_btnClose.onClick.AddListener(HideUserCard);
    }

    public void Init()
    {
        m_txtName.text = userName;
        m_txtCoins.text = userCoins.ToString();
        m_txtWins.text = userWins.ToString();
        m_txtLoses.text = userLoses.ToString();

        // Category codes start at 1; the sprite list at 0.
        int categoryIx = userCurrentCategory - 1;
        if (categoryIx >= 0 && categoryIx < m_categoriesSprites.categories.Count)
        {
            m_imgCategory.sprite = m_categoriesSprites.categories[categoryIx].categorySprites;
        }

        m_barEfficiency.fillAmount = userEfficiency / 100f;
        m_barDriving.fillAmount = userDriving / 100f;
        m_barReaction.fillAmount = userReaction / 100f;
        m_barAgress.fillAmount = userAgress / 100f;

        m_parentCard.SetActive(true);
    }

    private void HideUserCard()
    {
        m_parentCard.SetActive(false);
    }
}
