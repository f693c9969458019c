using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The home screen's horizontal pager: one panel per page side by side in a container, which
/// slides to snap the selected page into view. Panels off screen can be hidden to save drawing.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    [SerializeField] private int m_startingPage = 0;
    [SerializeField] private float m_pageWidth = 1080f;
    [SerializeField] private float m_snapDuration = 0.25f;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private RectTransform m_container;
    [SerializeField] private List<GameObject> m_panels = new List<GameObject>();
    #endregion

    private int m_currentPage;
    private IEnumerator c_snap;

    public int CurrentPage { get { return m_currentPage; } }

    private void Awake()
    {
        m_currentPage = Mathf.Clamp(m_startingPage, 0, Mathf.Max(0, m_panels.Count - 1));
        m_container.anchoredPosition = PagePosition(m_currentPage);
    }

    #region Pages
    /// <summary>
    /// Selects a page (kept within the panels) and slides the container to it.
    /// </summary>
    public void UpdatePanelSelect(int page)
    {
        m_currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, m_panels.Count - 1));
        if (c_snap != null)
        {
            StopCoroutine(c_snap);
            c_snap = null;
        }
        if (!gameObject.activeInHierarchy)
        {
            m_container.anchoredPosition = PagePosition(m_currentPage);
            return;
        }
        c_snap = Snap(PagePosition(m_currentPage));
        StartCoroutine(c_snap);
    }

    public void ShowPanelsHome()
    {
        for (int i = 0; i < m_panels.Count; i++)
        {
            m_panels[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides every panel but the one of the given page.
    /// </summary>
    public void HidePanelsHome(int visiblePage)
    {
        for (int i = 0; i < m_panels.Count; i++)
        {
            m_panels[i].SetActive(i == visiblePage);
        }
    }

    private Vector2 PagePosition(int page)
    {
        return new Vector2(-page * m_pageWidth, m_container.anchoredPosition.y);
    }

    private IEnumerator Snap(Vector2 target)
    {
        Vector2 from = m_container.anchoredPosition;
        for (float t = 0f; t < m_snapDuration; t += Time.unscaledDeltaTime)
        {
            m_container.anchoredPosition = Vector2.Lerp(from, target, Mathf.SmoothStep(0f, 1f, t / m_snapDuration));
            yield return null;
        }
        m_container.anchoredPosition = target;
        c_snap = null;
    }
    #endregion
}
