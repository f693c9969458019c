/*
 * Displays one envelope slot and its unlock timer. Init decides between the empty and filled
 * layouts and picks the envelope sprite. UpdateView, called with the current Unix time, recomputes
 * the state, time left and acceleration cost. It then picks which panels, texts and open-button
 * state to show. The open and accelerate buttons pass envelopeInfo out through UnityEvents and do
 * nothing on an empty slot. While isSelect is set, Update rocks the envelope image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RSP;

public class UIEnvelopes_view : MonoBehaviour
{
    /// <summary>
    /// UnityEvent with an argument needs a concrete serializable subclass to show in the inspector.
    /// </summary>
    [System.Serializable]
    public class MyUnityEventEnvelop : UnityEvent<EnvelopInfo_smodel> { };

    [Header("Parameters")]
    [ReadOnly]
    public EnvelopInfo_smodel envelopeInfo;

    public EnvelopeTag envelopeTag;
    public bool isSelect;
    public string textOpen;
    public string textUnlock;

    [SerializeField]
    EnvelopesManager_scrObj m_envelopesManager;

    [Header("Components")]
    [SerializeField]
    UIButton_view m_btnOpen;

    [SerializeField]
    UIButton_view m_btnAccelTime;

    [Space(4)]
    [SerializeField]
    RectTransform m_parentEmptySlot;
    [Space(4)]
    [SerializeField]
    RectTransform m_parentEnvelop;
    [SerializeField]
    Image m_imgEnvelopeType;

    [SerializeField]
    Image m_imgOpenShine;

    [SerializeField]
    Text m_txtCurrState;

    [SerializeField]
    RectTransform m_parentTotalCount;
    [SerializeField]
    Text m_txtTotalTime;
    [Space(4)]
    [SerializeField]
    Text m_txtAccelTimeCost;
    [SerializeField]
    RectTransform m_parentAccelTime;

    [ReadOnly]
    EnvelopInfo_smodel.EnvelopeState m_envelopeState;

    bool m_btnIsActive;
    float m_timeLeft;
    int m_currentCost;

    /// <summary>
    /// Starts true, so a slot counts as empty until a caller sets isEmptySlot to false.
    /// </summary>
    bool m_isEmptySlot = true;
    public bool isEmptySlot
    {
        get { return m_isEmptySlot; }
        set { m_isEmptySlot = value; }
    }

    public float timeLeft
    {
        get { return m_timeLeft; }
    }

    [Space(5)]
    [Tooltip("Use in order to know when user request a card details. onShowCardDetails(int requestedCarID)")]
    public MyUnityEventEnvelop onAccelTimeForOpen;
    [Tooltip("Use in order to know when user request a card details. onShowCardDetails(int requestedCarID)")]
    public MyUnityEventEnvelop onOpenEnvelop;

    private void Awake()
    {
        m_btnAccelTime.onClick.RemoveListener(OnAccelTimeForOpen);
        m_btnAccelTime.onClick.AddListener(OnAccelTimeForOpen);

        m_btnOpen.onClick.RemoveListener(OnOpenEnvelop);
        m_btnOpen.onClick.AddListener(OnOpenEnvelop);
    }

    public float shakeDuration = 5;
    public float shakeAmplitude = 10;

    public string timeDebug;

    /***Public Interface***/
    public void Init(int currUnixTime)
    {
        // Clearing the selection stops the rocking in Update. The image keeps whatever rotation it
        // last had.
        isSelect = false;

        if (m_isEmptySlot)
        {
            m_parentEnvelop.gameObject.SetActive(false);
            m_parentEmptySlot.gameObject.SetActive(true);
            // Only the layout is switched here. Labels and texts keep their old values until the
            // slot is filled.
            m_parentAccelTime.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_parentEnvelop.gameObject.SetActive(true);
            m_parentEmptySlot.gameObject.SetActive(false);

            Envelope_smodel envelopProperties;

            // The envelope's numeric code is cast to the tag that looks up its sprite.
            envelopeTag = (EnvelopeTag)envelopeInfo.gameEnvelopeInfo.code;

            // If no properties are found, the image keeps its previous sprite.
            if (m_envelopesManager.GetEnvelopeProperties(envelopeTag, out envelopProperties))
            {
                m_imgEnvelopeType.sprite = envelopProperties.imgEnvelope;
            }

            m_envelopeState = envelopeInfo.GetEnvelopeState(currUnixTime);
            m_timeLeft = envelopeInfo.GetTimeLeft(currUnixTime);
            m_currentCost = envelopeInfo.GetCurrentCost(currUnixTime);
            // Shows the raw seconds; UpdateView later replaces this with state-specific text.
            m_txtCurrState.text = m_timeLeft.ToString();
        }
    }

    public void UpdateView(int currUnixTime)
    {
        if (m_isEmptySlot)
        {
            m_parentAccelTime.gameObject.SetActive(false);
            return;
        }

        m_envelopeState = envelopeInfo.GetEnvelopeState(currUnixTime);
        m_timeLeft = envelopeInfo.GetTimeLeft(currUnixTime);
        m_currentCost = envelopeInfo.GetCurrentCost(currUnixTime);
        m_txtCurrState.text = m_timeLeft.ToString();



        // These defaults hold unless a state below overrides them: shine hidden, total-time panel
        // hidden, acceleration panel shown, open button disabled.
        m_imgOpenShine.gameObject.SetActive(false);
        m_parentTotalCount.gameObject.SetActive(false);
        m_parentAccelTime.gameObject.SetActive(true);

        m_txtAccelTimeCost.text = m_currentCost.ToString();

        m_btnOpen.interactable = false;

        // Waiting to start: the full unlock time is shown, acceleration is hidden, and Open is
        // enabled so the unlock can begin.
        if (m_envelopeState == EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock)
        {
            m_txtCurrState.text = textUnlock;

            m_parentTotalCount.gameObject.SetActive(true);
            m_parentAccelTime.gameObject.SetActive(false);

            m_txtTotalTime.text = LorbeNix.DTime.SecondsToWaitTimeText(m_timeLeft);

            m_btnOpen.interactable = true;
        }
        else if (m_envelopeState == EnvelopInfo_smodel.EnvelopeState.Unlocking)
        {
            m_txtCurrState.text = LorbeNix.DTime.SecondsToWaitTimeText(m_timeLeft);
        }
        else if (m_envelopeState == EnvelopInfo_smodel.EnvelopeState.ReadyForOpen)
        {
            m_txtCurrState.text = textOpen;

            m_parentAccelTime.gameObject.SetActive(false);

            m_imgOpenShine.gameObject.SetActive(true);
            m_btnOpen.interactable = true;
        }
        else
        {
            m_parentAccelTime.gameObject.SetActive(true);
            m_txtCurrState.text = string.Empty;
        }

    }


     void Update()
    {

        if (isSelect)
        {
            // The sine's period is shakeDuration seconds, and shakeAmplitude gives the peak angle
            // in degrees. Example: 5 and 10 swing the image between -10 and +10 degrees once every
            // 5 seconds.
            var rotation = shakeAmplitude * Mathf.Sin(Time.unscaledTime * 2f * Mathf.PI / Mathf.Max(shakeDuration, 0f));
            timeDebug = (Time.unscaledTime / Mathf.Max(shakeDuration, 0)).ToString();
            m_imgEnvelopeType.transform.rotation = Quaternion.Euler(0, 0, rotation);
        }
    }

    /********Private*********/

    private void OnOpenEnvelop()
    {
        if (m_isEmptySlot)
            return;

        // Handlers get envelopeInfo itself, not a copy made here.
        onOpenEnvelop.Invoke(envelopeInfo);
    }

    private void OnAccelTimeForOpen()
    {
        if (m_isEmptySlot)
            return;

        onAccelTimeForOpen.Invoke(envelopeInfo);
    }
    
    /// <summary>
    /// Only the open button is affected. The accelerate button stays clickable.
    /// </summary>
    public void DisableButtonsEnvelopes()
    {
        m_btnOpen.interactable = false;
    }

    public void ActiveButtonsEnvelopes()
    {
        m_btnOpen.interactable = true;
    }

    private void OnDestroy()
    {
        // Detaches from buttons that may be destroyed separately, matching the wiring in Awake.
        m_btnAccelTime.onClick.RemoveListener(OnAccelTimeForOpen);
        m_btnOpen.onClick.RemoveListener(OnOpenEnvelop);
    }
}
