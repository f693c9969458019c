/*
 * Shows the category card of an opened envelope, with its points and category sprite. It then
 * fills UICategoryStatus_view with the user's score before and after those points, and with
 * whether they move up one category.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UICategoryCardOpened_view : MonoBehaviour
{
    [Header("Parameters")]
    public int points;
    public int userCategory;
   

    [Header("Components")]
    [SerializeField] private CategoryManager_scrObj categoriesSprites;
    [SerializeField] private UICategoryStatus_view categoryUI;
    [SerializeField] private GameObject m_parentCategory;

    [SerializeField] private Image m_categoryImg;
    [SerializeField] private Text m_pointsCategory;

    
   
    public void Init()
    {
        m_pointsCategory.text = points.ToString();
        m_categoryImg.sprite = categoriesSprites.categories[userCategory].categorySprites;
        ShowCoinsEnvelopOpened();


    }

    public void ShowCoinsEnvelopOpened()
    {

        // The points are already included in categoryScore, so subtracting them gives the score
        // before the envelope: with score 1050 and points 100, it shows 950 before and 1050 total.
        categoryUI.userCurrentPoints = CurrSession_persist.userData.status.categoryScore - points;
        categoryUI.totalPoints = CurrSession_persist.userData.status.categoryScore;
        categoryUI.userOldCategory = CurrSession_persist.userData.status.categoryCode;

        // Below code 8, the total must exceed the next category's pointsCategoryWon. With code 2
        // and category 3 needing 1000, a total of 1050 moves up to 3, while exactly 1000 stays at
        // 2. At most one step up is shown.
        if (categoryUI.userOldCategory < 8)
        {
            if (categoryUI.totalPoints > CurrSession_persist.gameData.gameCategories[categoryUI.userOldCategory + 1].pointsCategoryWon)
            {
                categoryUI.userCurrentCategory = categoryUI.userOldCategory + 1;
            }
            else
            {
                categoryUI.userCurrentCategory = categoryUI.userOldCategory;
            }
        }
        else
        {
            categoryUI.userCurrentCategory = categoryUI.userOldCategory;
        }

		for (int i = 0; i < CurrSession_persist.gameData.gameCategories.Count; i++) {
			// minimalPointsCategory needs at least as many slots as there are gameCategories.
			categoryUI.minimalPointsCategory [i] = CurrSession_persist.gameData.gameCategories [i].pointsCategoryMaintain;
		}

        Debug.Log(categoryUI.userOldCategory);


        gameObject.SetActive(true);
        // Tilts the card randomly by up to 5 degrees either way, then resets and replays the scale
        // tween so it animates on every showing.
        m_parentCategory.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));
        m_parentCategory.GetComponent<UITweenScale_view>().Reset();
        m_parentCategory.GetComponent<UITweenScale_view>().PlayForward();
        categoryUI.InitSummary();
    }

    public void HideCoinsEnvelopOpened()
    {
        gameObject.SetActive(false);
    }
}
