using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The category summary on a dealt category card: the points count up from the score before the
/// envelope to the total, the bar fills between the category's points to stay and the next
/// category's, and the badge changes (with its promotion effect) when the total reaches a new
/// category. Category codes start at 1.
/// </summary>
public class UICategoryStatus_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    public int userCurrentPoints;
    public int totalPoints;
    public int userOldCategory;
    public int userCurrentCategory;
    public List<int> minimalPointsCategory = new List<int>();     // Puntos para mantener cada categoria, por indice
    [SerializeField] private float m_fillDuration = 1.0f;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private CategoryManager_scrObj m_categoriesSprites;
    [SerializeField] private UIBouncingNumber_view m_points;
    [SerializeField] private Image m_barProgress;
    [SerializeField] private Image m_imgCategory;
    [SerializeField] private GameObject m_promotionEffect;
    #endregion

    private IEnumerator c_fillBar;

    public void InitSummary()
    {
        bool isPromoted = userCurrentCategory > userOldCategory;
        m_promotionEffect.SetActive(isPromoted);
        SetCategorySprite(userCurrentCategory);

        m_points.numberValue = userCurrentPoints;
        m_points.SetValueAnimated(totalPoints);

        if (c_fillBar != null)
        {
            StopCoroutine(c_fillBar);
        }
        float from = isPromoted ? BarFill(userCurrentCategory, MinimalPoints(userCurrentCategory - 1)) : BarFill(userCurrentCategory, userCurrentPoints);
        float to = BarFill(userCurrentCategory, totalPoints);
        m_barProgress.fillAmount = from;
        if (gameObject.activeInHierarchy)
        {
            c_fillBar = FillBar(from, to);
            StartCoroutine(c_fillBar);
        }
        else
        {
            m_barProgress.fillAmount = to;
        }
    }

    /// <summary>
    /// Fill of the bar of a category: 0 at its points to stay, 1 at the next category's (the last
    /// category is full once reached).
    /// </summary>
    private float BarFill(int category, int points)
    {
        int ix = category - 1;
        if (ix + 1 >= minimalPointsCategory.Count)
        {
            return 1f;
        }
        return Mathf.InverseLerp(MinimalPoints(ix), MinimalPoints(ix + 1), points);
    }

    private int MinimalPoints(int ix)
    {
        return ix >= 0 && ix < minimalPointsCategory.Count ? minimalPointsCategory[ix] : 0;
    }

    private void SetCategorySprite(int category)
    {
        int ix = category - 1;
        if (ix >= 0 && ix < m_categoriesSprites.categories.Count)
        {
            m_imgCategory.sprite = m_categoriesSprites.categories[ix].categorySprites;
        }
    }

    private IEnumerator FillBar(float from, float to)
    {
        for (float t = 0f; t < m_fillDuration; t += Time.deltaTime)
        {
            m_barProgress.fillAmount = Mathf.Lerp(from, to, t / m_fillDuration);
            yield return null;
        }
        m_barProgress.fillAmount = to;
        c_fillBar = null;
    }
}
