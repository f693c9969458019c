using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coins card dealt from an opened envelope: the amount, popping in with a slight tilt.
/// </summary>
public class UICoinsCardOpened_view : MonoBehaviour
{
    [Header("Parameters")]
    public int coins;

    #region Components
    [Header("Components")]
    [SerializeField] private UITweenScale_view m_parentCard;
    [SerializeField] private Text m_txtCoins;
    #endregion

    public void Init()
    {
        m_txtCoins.text = coins.ToString();
        gameObject.SetActive(true);
        // Random tilt between -5 and 5 degrees, as the other dealt cards.
        m_parentCard.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-5f, 5f));
        m_parentCard.Reset();
        m_parentCard.PlayForward();
    }

    public void HideCoinsEnvelopOpened()
    {
        gameObject.SetActive(false);
    }
}
