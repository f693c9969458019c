/*
 * Shows one category's sprite and its minimum-points label when Init is called. Unlike the bar
 * view, category here indexes the sprite list directly, starting from zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICategoryInfo_view : MonoBehaviour
{
    [Header("Parameters")]
    public int category;
    public int pointsCategory;

    [Header("Components")]
    [SerializeField] private CategoryManager_scrObj categoriesSprites = null;
    [SerializeField] private Text m_minimalPoints = null;
    [SerializeField] private Image m_categoryImg = null;
    public void Init()
    {
        m_categoryImg.sprite = categoriesSprites.categories[category].categorySprites;
        m_minimalPoints.text = pointsCategory.ToString()+" points";
    }
    void Update()
    {
        
    }
}
