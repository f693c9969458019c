/*
 * Opens and closes a category info panel: Init shows it, and the close button wired in Awake hides
 * it by deactivating the panel's object.
 */
using UnityEngine;

public class UICategoryMechanimInfo_view : MonoBehaviour
{
    [Header("Components")]
    [SerializeField] private UITweenScale_view m_parentCategoryBarInfo = null;
    [SerializeField] private UIButton_view m_btnClose = null;

    private void Awake()
    {
        m_btnClose.onClick.AddListener(HideCategoryBarInfo);
    }

    public void Init()
    {
        ShowCategoryBarInfo();
    }

    public void HideCategoryBarInfo()
    {
        m_parentCategoryBarInfo.gameObject.SetActive(false);
    }

    public void ShowCategoryBarInfo()
    {
        m_parentCategoryBarInfo.gameObject.SetActive(true);
    }
}
