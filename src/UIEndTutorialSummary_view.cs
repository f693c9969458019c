/*
 * Shows or hides the end-of-tutorial screen. The exit action is passed on through
 * onFinishTutorial, which does nothing if no handler is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIEndTutorialSummary_view : MonoBehaviour {
    [Header("Components")]
    [SerializeField]
    GameObject m_parentEndTutorial;
    [SerializeField]
    UIButton_view m_btnExitTutorial;

    public System.Action onFinishTutorial;

    public void InitSummary()
    {
        ShowEndTutorialSummary();
    }

    public void ShowEndTutorialSummary()
    {
        m_parentEndTutorial.SetActive(true);
    }

    public void HideEndTutorialSummary()
    {
        m_parentEndTutorial.SetActive(false);
    }

    public void BtnInvokeOnFinishTutorial()
    {
        if (onFinishTutorial != null)
            onFinishTutorial.Invoke();
    }
}
