/*
 * Shows one countdown value at a time on its panel; a caller calls ShowCount for each step and
 * HideCounter at the end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's start countdown (3, 2, 1, GO) shown during the burnout.
/// </summary>
public class UIStartCounter_view : MonoBehaviour
{
    #region Variables
    [SerializeField] private GameObject m_panelView;
    [SerializeField] private Text m_txtCounter;
    [SerializeField] private string m_goText = "GO!";
    [SerializeField, ReadOnly] private int m_currCount;
    #endregion

    #region Methods
    public void ShowCount(int count)
    {
        m_currCount = count;
        if (m_panelView != null)
            m_panelView.SetActive(true);
        // Any count of 0 or below shows the go text instead of the number, so ShowCount(0) reads
        // "GO!" by default.
        if (m_txtCounter != null)
            m_txtCounter.text = count > 0 ? count.ToString() : m_goText;
    }

    public void HideCounter()
    {
        if (m_panelView != null)
            m_panelView.SetActive(false);
    }
    #endregion
}
