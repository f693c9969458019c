/*
 * Raises one tutorial HUD element at a time to just before a foreground panel in sibling order,
 * and can put each one back where it started. Awake records the starting sibling indices, so the
 * reset methods are correct only if the hierarchy keeps that layout. For power-up guides, the
 * guide element is reparented into the left or right power panel, and the reset puts it back under
 * the foreground's parent.
 */
using UnityEngine;

public class UITutorialSiblings_view : MonoBehaviour
{
    [System.Serializable]
    public class UIPowerUpsHierarchy
    {
        public RectTransform parent;
        public RectTransform rightPanel;
        public RectTransform leftPanel;

        public RectTransform offensivePup;
        public RectTransform deffensivePup;
        public RectTransform fixedPup;
        public RectTransform areaPup;
    }

    // Components
    [SerializeField] private RectTransform m_uiTutorialGuide;
    [SerializeField] private RectTransform m_uiAccelStart;
    [SerializeField] private RectTransform m_uiSteerBtns;
    [SerializeField] private UIPowerUpsHierarchy m_uiPowerUps;
    [SerializeField] private RectTransform m_uiForeground;

    // Original siblings
    [SerializeField] [ReadOnly] private int m_tutorialGuideIndex;
    [SerializeField] [ReadOnly] private int m_accelStartIndex;
    [SerializeField] [ReadOnly] private int m_steerBtnsIndex;
    [SerializeField] [ReadOnly] private int m_powerUpsIndex;

    void Awake()
    {
        m_tutorialGuideIndex = m_uiTutorialGuide.GetSiblingIndex();
        m_accelStartIndex = m_uiAccelStart.GetSiblingIndex();
        m_steerBtnsIndex = m_uiSteerBtns.GetSiblingIndex();
        m_powerUpsIndex = m_uiPowerUps.parent.GetSiblingIndex();
    }

    public void ResetTutorialGuideUI()
    {
        m_uiTutorialGuide.SetParent(m_uiForeground.parent);
        m_uiTutorialGuide.SetSiblingIndex(m_tutorialGuideIndex);
    }

    public void SetAccelStartUI()
    {
        // Placing the element at the foreground's index minus one puts it directly before the
        // foreground among the siblings.
        m_uiAccelStart.SetSiblingIndex(m_uiForeground.GetSiblingIndex() - 1);
    }

    public void ResetAccelStartUI()
    {
        m_uiAccelStart.SetSiblingIndex(m_accelStartIndex);
    }

    public void SetSteerUI()
    {
        m_uiSteerBtns.SetSiblingIndex(m_uiForeground.GetSiblingIndex() - 1);
    }

    public void ResetSteerUI()
    {
        m_uiSteerBtns.SetSiblingIndex(m_steerBtnsIndex);
    }

    /// <summary>
    /// Moves the power-ups group next to the foreground. Ahead and Defensive use the left panel,
    /// Fixed and Area the right one. Within that panel, the guide is made the last child first and
    /// the chosen power-up button after it, so the button ends up last.
    /// </summary>
    public void SetPowerUpsUI(RSP.PowerUpType powerUpType)
    {
        m_uiPowerUps.parent.SetSiblingIndex(m_uiForeground.GetSiblingIndex() - 1);

        switch(powerUpType)
        {
            case RSP.PowerUpType.Ahead:
                m_uiPowerUps.leftPanel.SetAsLastSibling();
                m_uiTutorialGuide.SetParent(m_uiPowerUps.leftPanel);
                m_uiTutorialGuide.SetAsLastSibling();
                m_uiPowerUps.offensivePup.SetAsLastSibling();
            break;

            case RSP.PowerUpType.Defensive:
                m_uiPowerUps.leftPanel.SetAsLastSibling();
                m_uiTutorialGuide.SetParent(m_uiPowerUps.leftPanel);
                m_uiTutorialGuide.SetAsLastSibling();
                m_uiPowerUps.deffensivePup.SetAsLastSibling();
                break;

            case RSP.PowerUpType.Fixed:
                m_uiPowerUps.rightPanel.SetAsLastSibling();
                m_uiTutorialGuide.SetParent(m_uiPowerUps.rightPanel);
                m_uiTutorialGuide.SetAsLastSibling();
                m_uiPowerUps.fixedPup.SetAsLastSibling();
                break;

            case RSP.PowerUpType.Area:
                m_uiPowerUps.rightPanel.SetAsLastSibling();
                m_uiTutorialGuide.SetParent(m_uiPowerUps.rightPanel);
                m_uiTutorialGuide.SetAsLastSibling();
                m_uiPowerUps.areaPup.SetAsLastSibling();
                break;
        }
    }

    public void ResetPowerUpsUI()
    {
        m_uiPowerUps.parent.SetSiblingIndex(m_powerUpsIndex);
    }

    /// <summary>
    /// The guide is reset last, after the power-ups group, so it leaves the power panel it may have
    /// been moved into and goes back to its original parent and index.
    /// </summary>
    public void RestSiblingsUI()
    {
        ResetAccelStartUI();
        ResetSteerUI();
        ResetPowerUpsUI();
        ResetTutorialGuideUI();
    }
}
