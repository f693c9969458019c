/*
 * Drives a coin-reward panel. Init hides the loading and duplicate texts and enables the claim
 * button. HideClaimButton swaps the button for a loading text. ShowClaimButton brings the button
 * back together with the duplicate text, replaying both scale-in tweens. ClaimCoins counts the
 * amount down to zero, locks the button and raises onCoinsClaimed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UICoinsCollected_view : MonoBehaviour {
    public UnityEvent onCoinsClaimed;

    [Header("Parameters")]
    public string textBtnClaim;
    [Header("Components")]
    [SerializeField]
    UIBouncingNumber_view m_CoinsAmount;
    [SerializeField]
    UIButton_view m_btnClaimCoins;
    [SerializeField]
    Text m_textBtnClaimCoins;
    [SerializeField]
    Text m_duplicateCoins;
    [SerializeField]
    Text m_textLoading;

    private void Awake()
    {
        // Removing before adding keeps a single handler even if Awake's wiring runs again.
        m_btnClaimCoins.onClick.RemoveListener(ClaimCoins);
        m_btnClaimCoins.onClick.AddListener(ClaimCoins);

    }

    public void Init()
    {
        m_textLoading.gameObject.SetActive(false);
        m_duplicateCoins.gameObject.SetActive(false);
        m_textBtnClaimCoins.text = textBtnClaim;
        ActivateBtnClaimCoins();
    }

    public void ActivateBtnClaimCoins()
    {
        m_btnClaimCoins.interactable = true;
    }

    public void HideClaimButton()
    {
        m_btnClaimCoins.gameObject.SetActive(false);
        m_textLoading.gameObject.SetActive(true);
    }

    public void ShowClaimButton()
    {
        DDebug.Log("Mensaje Cambiado");
        m_textLoading.gameObject.SetActive(false);
        m_btnClaimCoins.gameObject.SetActive(true);
        m_duplicateCoins.gameObject.SetActive(true);
        // Resetting before PlayForward restarts each scale-in from its start state every time the
        // panel is shown.
        m_duplicateCoins.GetComponent<UITweenScale_view>().Reset(false);
        m_duplicateCoins.GetComponent<UITweenScale_view>().PlayForward();
        m_btnClaimCoins.GetComponent<UITweenScale_view>().Reset(false);
        m_btnClaimCoins.GetComponent<UITweenScale_view>().PlayForward();
    }

    public void SetCoinsCollected(int coins)
    {
        // Sets the number at once; SetCoinsDuplicated animates the new value instead.
        m_CoinsAmount.numberValue = coins;
    }

    public void SetCoinsDuplicated(int coins)
    {
        DDebug.Log("Monedas Duplicadas");
        m_CoinsAmount.SetValueAnimated(coins);
    }

    public void ClaimCoins()
    {
        m_CoinsAmount.SetValueAnimated(0f);
        // Locked until ActivateBtnClaimCoins or Init runs, so one claim raises the event only
        // once.
        m_btnClaimCoins.interactable = false;
        onCoinsClaimed.Invoke();
    }

    private void Update()
    {
    }
}
