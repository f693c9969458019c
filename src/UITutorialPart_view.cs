using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the home screen's tutorial views (UITutorialPart1..6_view): one panel per step of the
/// tutorial. Init shows the step's panel; its close button hides it and records the step as seen
/// in the saved app data, so Tutorial_Ctrl does not show it again.
/// </summary>
public abstract class UITutorialPart_view : MonoBehaviour
{
    #region Components
    [Header("Components")]
    [SerializeField] private List<GameObject> m_stepPanels = new List<GameObject>();
    [SerializeField] private UIButton_view m_btnClose;
    #endregion

    [SerializeField, ReadOnly] private int m_currentStep = -1;

    private void Awake()
    {
        m_btnClose.onClick.RemoveListener(CloseStep);
        m_btnClose.onClick.AddListener(CloseStep);
        ShowPanel(-1);
    }

    public void Init(int step = 0)
    {
        if (step < 0 || step >= m_stepPanels.Count)
        {
            DDebug.Log(GetType().Name + ": no step " + step);
            return;
        }
        m_currentStep = step;
        gameObject.SetActive(true);
        ShowPanel(step);
    }

    private void CloseStep()
    {
        if (m_currentStep < 0)
        {
            return;
        }
        ShowPanel(-1);
        gameObject.SetActive(false);
        RecordStepSeen(m_currentStep, CurrSession_persist.appData);
        m_currentStep = -1;
        CurrSession_persist.SaveAppData();
    }

    private void ShowPanel(int step)
    {
        for (int i = 0; i < m_stepPanels.Count; i++)
        {
            m_stepPanels[i].SetActive(i == step);
        }
    }

    /// <summary>
    /// Sets the app data's progress flags of a step the player has seen.
    /// </summary>
    protected abstract void RecordStepSeen(int step, RSP.AppData_smodel appData);
}
