using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A promotional envelope in the store: its picture, name and price in coins, and a buy button
/// that hands the envelope to onBuyEnvelopeProm. Until the store sets an envelope the button is
/// locked.
/// </summary>
public class UIStoreEnvelopeProm_view : MonoBehaviour
{
    #region Components
    [Header("Components")]
    [SerializeField] private EnvelopesManager_scrObj m_envelopesManager;
    [SerializeField] private UIButton_view m_btnBuy;
    [SerializeField] private Image m_imgEnvelope;
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtPrice;
    #endregion

    private RSP.EnvelopInfo_smodel m_envelopeInfo;

    public Action<RSP.EnvelopInfo_smodel> onBuyEnvelopeProm;

    /// <summary>
    /// Setting the envelope shows it and unlocks the buy button.
    /// </summary>
    public RSP.EnvelopInfo_smodel envelopeInfo
    {
        get { return m_envelopeInfo; }
        set
        {
            m_envelopeInfo = value;
            UpdateView();
        }
    }

    private void Awake()
    {
        m_btnBuy.onClick.RemoveListener(OnBuy);
        m_btnBuy.onClick.AddListener(OnBuy);
        UpdateView();
    }

    private void UpdateView()
    {
        bool hasEnvelope = m_envelopeInfo != null && m_envelopeInfo.gameEnvelopeInfo != null;
        m_btnBuy.interactable = hasEnvelope;
        if (!hasEnvelope)
        {
            return;
        }
        m_txtName.text = m_envelopeInfo.gameEnvelopeInfo.name;
        m_txtPrice.text = m_envelopeInfo.gameEnvelopeInfo.purchaseCost.ToString();
        RSP.Envelope_smodel envelope;
        m_envelopesManager.GetEnvelopeProperties(m_envelopeInfo.gameEnvelopeInfo.code, out envelope);
        if (envelope != null)
        {
            m_imgEnvelope.sprite = envelope.imgEnvelope;
        }
    }

    private void OnBuy()
    {
        if (m_envelopeInfo != null && onBuyEnvelopeProm != null)
        {
            onBuyEnvelopeProm(m_envelopeInfo);
        }
    }
}
