/*
 * Presents a popup for opening an envelope either by watching a video or by paying coins. Init
 * looks up the envelope sprite by code and shows the video panel or the coin panel with its cost.
 * ShowOpenEnvelopeFullSlots then activates the popup and replays its scale tweens. The buttons
 * only raise the three Action fields, and the owner that subscribes does the actual opening and
 * closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class UIOpenEnvelopeFullSlots_view : MonoBehaviour {

    #region Parameters
    [Header("Parameters")]
    public bool isVideoAvailable;
    private int envelopeCode;
    [ReadOnly]
    public RSP.EnvelopInfo_smodel envelopeInfo;

    #endregion
    #region Components
    [Header("Components")]
    [SerializeField]
    private EnvelopesManager_scrObj m_envelopesManager;
    [SerializeField]
    private UITweenScale_view m_parentEnvelope;
    [SerializeField]
    private UITweenScale_view m_parentBuyCoins;
    [SerializeField]
    private UITweenScale_view m_parentOpenEnvelopeVideo;
    [SerializeField]
    private Text m_costCoins;
    [SerializeField]
    private Image m_imgEnevelope;

    public Action onShowVideoFullSlots;
    public Action onBuyEnvelopeCoins;
    public Action onClosePopupFullSlots;
    #endregion
    #region UI Methods
    public void Init() {
        // envelopeInfo must be set before Init. Entries are matched by casting envelopeTag to int
        // and comparing it with the envelope code, so the sprite line needs a matching entry.
        RSP.Envelope_smodel envelope = m_envelopesManager.envelopes.Find(f => (int)f.envelopeTag == envelopeInfo.gameEnvelopeInfo.code);

        m_imgEnevelope.sprite = envelope.imgEnvelope;

        // Video is offered only when the caller reports a video ready and the envelope allows
        // video purchase. Otherwise the coin panel shows purchaseCostGameplay.
        if (isVideoAvailable && envelopeInfo.gameEnvelopeInfo.canPurchaseWithVideoGameplay) {
            m_parentBuyCoins.gameObject.SetActive(false);
            m_parentOpenEnvelopeVideo.gameObject.SetActive(true);
        } else {
            m_parentBuyCoins.gameObject.SetActive(true);
            m_parentOpenEnvelopeVideo.gameObject.SetActive(false);
            m_costCoins.text = envelopeInfo.gameEnvelopeInfo.purchaseCostGameplay.ToString();
        }

        ShowOpenEnvelopeFullSlots();
    }


    public void ShowOpenEnvelopeFullSlots() {
        gameObject.SetActive(true);

        // This repeats Init's condition, so the tween that is reset and replayed belongs to the
        // panel Init left active.
        if (isVideoAvailable && envelopeInfo.gameEnvelopeInfo.canPurchaseWithVideoGameplay) {
            m_parentOpenEnvelopeVideo.Reset(false);
            m_parentOpenEnvelopeVideo.PlayForward(null);
        } else {
            m_parentBuyCoins.Reset(false);
            m_parentBuyCoins.PlayForward(null);
        }

        m_parentEnvelope.Reset(false);
        m_parentEnvelope.PlayForward(null);
    }

    public void HideOpenEnvelopeFullSlots() {
        gameObject.SetActive(false);
    }

    public void BtnInvokeOnShowVideoFullSlots() {
        if (onShowVideoFullSlots != null)
            onShowVideoFullSlots();
    }
    public void BtnInvokeOnBuyEnvelopeCoins() {
        if (onBuyEnvelopeCoins != null)
            onBuyEnvelopeCoins();
    }

    public void BtnInvokeOnClosePopup() {
        if (onClosePopupFullSlots != null)
            onClosePopupFullSlots();
    }
    #endregion
}
