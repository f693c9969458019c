/*
 * Shows a scale-in prompt for the first envelope. Pressing its button hides the prompt first and
 * then raises onOpenFirstEnvelope if a handler is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFirstEnvelopeTutorial_view : MonoBehaviour {
    
    [Header("Parameters")]

    [Header("Components")]
    [SerializeField]
    UITweenScale_view m_parentFirstEnvelope;
    [SerializeField]
    UIButton_view m_btnOpenFirstEnvelope;

    public System.Action onOpenFirstEnvelope;

    public void ShowFirstEnvelope()
    {
        m_parentFirstEnvelope.gameObject.SetActive(true);
        // Resetting before PlayForward replays the scale-in from its start state every time the
        // prompt is shown.
        m_parentFirstEnvelope.Reset(false);
        m_parentFirstEnvelope.PlayForward();
    }

    public void HideFirstEnvelope()
    {
        m_parentFirstEnvelope.gameObject.SetActive(false);
    }

    public void BtnInvokeOnOpenFirstEnvelope()
    {
        HideFirstEnvelope();

        if (onOpenFirstEnvelope != null)
            onOpenFirstEnvelope.Invoke();
    }
}
