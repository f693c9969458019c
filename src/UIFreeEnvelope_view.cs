/*
 * Shows the free envelope's countdown and its open button. UpdateView, called with the current
 * Unix time, reads the free state and time left from envelopeInfo. A countdown disables the button
 * and hides the shine. Readiness enables them, shows textToOpen and raises
 * UI_events.onFreeEnvelopeReady once per change to ready. Pressing the button passes envelopeInfo
 * to onOpenFreeEnvelope.
 */
using UnityEngine;
using UnityEngine.UI;
using RSP;

public class UIFreeEnvelope_view : MonoBehaviour {

    [ReadOnly]
    public EnvelopInfo_smodel envelopeInfo;

    /// <summary>
    /// Latch that keeps the ready event from firing on every update. An Unlocking state clears it,
    /// and so does Awake.
    /// </summary>
    [SerializeField, ReadOnly]
    bool isFreeEnvelopeReady;
    [ReadOnly]
    EnvelopInfo_smodel.EnvelopeState m_envelopeState;

    [SerializeField]
    int code;
    [SerializeField]
    int openID;
    [SerializeField]
    float m_timeLeft;

    [Header("Parameters")]
    public string textToOpen = "OPEN NOW";

    [Header("Components")]
    [SerializeField]
    UIButton_view m_btnFreeEnvlope;
    [SerializeField]
    Image m_imgShineBorder;
    [SerializeField]
    Text m_txtTimeLeft;

    public System.Action<EnvelopInfo_smodel> onOpenFreeEnvelope;

    private void Awake()
    {
        isFreeEnvelopeReady = false;
    }

    public void UpdateView(int currUnixTime)
    {
        m_envelopeState = envelopeInfo.GetEnvelopeFreeState(currUnixTime);
        m_timeLeft = envelopeInfo.GetEnvelopeFreeTimeLeft(currUnixTime);
        // States other than Unlocking and ReadyForOpen keep this raw seconds text, with the button
        // disabled and no shine.
        m_txtTimeLeft.text = m_timeLeft.ToString();

        m_btnFreeEnvlope.interactable = false;
        m_imgShineBorder.gameObject.SetActive(false);

        if (m_envelopeState  == EnvelopInfo_smodel.EnvelopeState.Unlocking)
        {
            m_txtTimeLeft.text = LorbeNix.DTime.SecondsToWaitTimeText(m_timeLeft);

            isFreeEnvelopeReady = false;
        }
        else if (m_envelopeState  == EnvelopInfo_smodel.EnvelopeState.ReadyForOpen)
        {
            // Only the first update that finds the envelope ready raises the global event. Later
            // updates just keep the ready display.
            if (!isFreeEnvelopeReady)
            {
                isFreeEnvelopeReady = true;
                DDebug.Log("FreeEnvelope: Ready", Color.magenta);

                if (UI_events.onFreeEnvelopeReady != null)
                    UI_events.onFreeEnvelopeReady.Invoke();
            }
            m_txtTimeLeft.text = textToOpen;
            m_imgShineBorder.gameObject.SetActive(true);
            m_btnFreeEnvlope.interactable = true;
        }
    }

    public void BtnInvokeOnOpenFreeEnvelope()
    {
        DDebug.Log("UIFreeEnvelope: AbrirFreeEnvelope", LorbeNix.DHTMLColor.Green_Palegreen);
        // Does not check readiness itself. The button's interactable flag, set in UpdateView,
        // keeps it from being pressed early.
        if (onOpenFreeEnvelope != null)
            onOpenFreeEnvelope.Invoke(envelopeInfo);
    }

}
