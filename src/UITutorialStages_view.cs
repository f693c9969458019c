using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's guide: the stage's title, its chat messages one tap at a time and the guide's
/// face, from the tutorial stages asset. Once the last message of a phase is read, the main button
/// hides the guide and raises onTutorialContinue; the skip button raises onSkipTutorial.
/// </summary>
public class UITutorialStages_view : MonoBehaviour
{
    #region Variables
    [Header("Setup")]
    [SerializeField] private TutorialStages_scrObj m_tutorialStages;

    [Header("Components")]
    [SerializeField] private GameObject m_parentView;
    [SerializeField] private Text m_txtTitle;
    [SerializeField] private Text m_txtChat;
    [SerializeField] private Image m_imgCharacter;
    [SerializeField] private UIButton_view m_btnMain;
    [SerializeField] private UIButton_view m_btnSkip;

    [Header("Status (ReadOnly)")]
    [SerializeField, ReadOnly] private int m_stage;
    [SerializeField, ReadOnly] private RSP.TutorialPhase m_phase;
    [SerializeField, ReadOnly] private bool m_right;
    [SerializeField, ReadOnly] private int m_msgNumber;

    public Action onTutorialContinue;
    public Action onSkipTutorial;
    #endregion

    #region Init
    public void Init()
    {
        m_btnMain.onClick.RemoveListener(OnMainTap);
        m_btnMain.onClick.AddListener(OnMainTap);
        m_btnSkip.onClick.RemoveListener(OnSkipTap);
        m_btnSkip.onClick.AddListener(OnSkipTap);
        m_parentView.SetActive(false);
    }
    #endregion

    #region View
    /// <summary>Shows the guide at the first message of a stage's phase, or hides it.</summary>
    public void EnableView(bool enable, int stage, RSP.TutorialPhase phase, bool right)
    {
        m_stage = stage;
        m_phase = phase;
        m_right = right;
        m_msgNumber = 0;
        m_parentView.SetActive(enable);
        if (enable)
            ShowMessage();
    }

    public void ShowSkipBtn(bool show)
    {
        m_btnSkip.gameObject.SetActive(show);
    }

    public void SetMainBtnInteractable(bool interactable)
    {
        m_btnMain.interactable = interactable;
    }

    private void ShowMessage()
    {
        m_txtTitle.text = m_tutorialStages.GetStageTitle(m_stage, m_phase, m_msgNumber, m_right);
        m_txtChat.text = m_tutorialStages.GetStageChat(m_stage, m_phase, m_msgNumber, m_right);
        if (m_phase == RSP.TutorialPhase.End)
            m_imgCharacter.sprite = m_right ? m_tutorialStages.charWinner : m_tutorialStages.charLoser;
        else
            m_imgCharacter.sprite = m_phase == RSP.TutorialPhase.Start ? m_tutorialStages.charChallenging : m_tutorialStages.charIdle;
    }
    #endregion

    #region Callbacks
    private void OnMainTap()
    {
        m_msgNumber++;
        if (m_msgNumber < m_tutorialStages.currActiveMsgs)
        {
            ShowMessage();
            return;
        }
        m_parentView.SetActive(false);
        if (onTutorialContinue != null)
            onTutorialContinue();
    }

    private void OnSkipTap()
    {
        m_parentView.SetActive(false);
        if (onSkipTutorial != null)
            onSkipTutorial();
    }
    #endregion
}
