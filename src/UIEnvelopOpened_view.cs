using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The opened envelope: its picture and name, and a button that deals the cards one tap at a
/// time. Each tap raises onNextCard with the card's number (from 1) and the cards left after it:
/// 2 cards (coins, category points) plus the won content. The tap after the last card gives a
/// negative count, which closes the envelope. While lockButton is set the screen cannot be hidden.
/// </summary>
public class UIEnvelopOpened_view : MonoBehaviour
{
    [Serializable]
    public class NextCardEvent : UnityEvent<int, int> { }

    #region Parameters
    [Header("Parameters")]
    public bool lockButton;
    [SerializeField, ReadOnly] private int m_numberCard;
    [SerializeField, ReadOnly] private int m_totalCards;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private EnvelopesManager_scrObj m_envelopesManager;
    [SerializeField] private UIButton_view m_btnNextCard;
    [SerializeField] private Image m_imgEnvelope;
    [SerializeField] private Text m_txtEnvelopeName;
    #endregion

    public NextCardEvent onNextCard = new NextCardEvent();

    private void Awake()
    {
        m_btnNextCard.onClick.RemoveListener(OnTapNextCard);
        m_btnNextCard.onClick.AddListener(OnTapNextCard);
    }

    /// <summary>
    /// Shows the closed envelope, ready to deal the content that the server sent.
    /// </summary>
    public void Init()
    {
        m_numberCard = 0;
        m_totalCards = 2 + CurrSession_persist.lastEnvelopContentWon.GetContentCount();
        gameObject.SetActive(true);
        m_btnNextCard.interactable = true;
    }

    public void SetEnvelopContentInfo(RSP.EnvelopInfo_smodel envelopInfo)
    {
        m_txtEnvelopeName.text = envelopInfo.gameEnvelopeInfo.name;
        RSP.Envelope_smodel envelope;
        // An envelope kind the manager does not know shows the manager's default picture.
        m_envelopesManager.GetEnvelopeProperties(envelopInfo.gameEnvelopeInfo.code, out envelope);
        if (envelope != null)
        {
            m_imgEnvelope.sprite = envelope.imgEnvelope;
        }
    }

    public void HideEnvelopOpened()
    {
        if (lockButton)
        {
            return;
        }
        gameObject.SetActive(false);
    }

    private void OnTapNextCard()
    {
        m_numberCard++;
        onNextCard.Invoke(m_numberCard, m_totalCards - m_numberCard);
    }
}
