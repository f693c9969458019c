/*
 * Shows the category list popup, scrolled to the user's current category. Init reads the grid cell
 * height, offsets the container by that height times the session's category code, and activates
 * the panel. The close button destroys every child of the container and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICategoriesInfoList_view : MonoBehaviour
{
    [Header("Parameters")]
    public int offsetCat;

    [Header("Components")]
    [SerializeField] private UIButton_view m_btnClose;
    [SerializeField] private GridLayoutGroup m_gridCategoriesList;
    [SerializeField] private RectTransform m_parentCategories;   

    public void Init()
    {
        Debug.Log(m_parentCategories.anchoredPosition);
        // The cast drops any fractional cell height. With cells 120 high and category code 3, the
        // container's y becomes 360.
        offsetCat = (int)m_gridCategoriesList.cellSize.y;
        m_parentCategories.anchoredPosition = new Vector2(m_parentCategories.anchoredPosition.x, offsetCat * CurrSession_persist.userData.status.categoryCode);        
        Debug.Log(m_parentCategories.anchoredPosition);
        ShowCategoriesList();
    }

    private void Awake()
    {        
        m_btnClose.onClick.AddListener(HideCategoriesList);
    }

    private void Update()
    {
        
    }

    private void HideCategoriesList()
    {
        if (m_parentCategories.transform.childCount > 0) 
        {
            // Destroy is deferred until the end of the frame, so childCount stays constant and
            // indexing reaches every child.
            for (int i = 0; i < m_parentCategories.childCount; i++)
            {
                Destroy(m_parentCategories.GetChild(i).gameObject);
            }      
        }
        gameObject.SetActive(false);
    }

    private void ShowCategoriesList()
    {
        gameObject.SetActive(true);
    }
}
