/*
 * Shows a two-button prompt about buying coins. Init or ShowPopupNoCoins activates the object and
 * replays its scale tween from the start. Either button raises its matching UnityEvent and then
 * deactivates the popup.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIPopupNoEnoughtCoins_view : MonoBehaviour
{
	[Header("Parameters")]
	[Header("Components")]
	[SerializeField]
	private UIButton_view m_btnAcceptBuyCoins;
	[SerializeField]
	private UIButton_view m_btnRejectBuyCoins;
	[SerializeField]
	private UITweenScale_view m_parentPopup;

	public UnityEvent onAcceptBuyCoins;
	public UnityEvent onRejectBuyCoins;

	public void Init()
	{
		ShowPopupNoCoins ();
	}

	// Use this for initialization
	void Start ()
	{
		// Removing before adding means neither handler is ever registered twice on its button.
		m_btnAcceptBuyCoins.onClick.RemoveListener (OnAcceptBuyCoins);
		m_btnAcceptBuyCoins.onClick.AddListener (OnAcceptBuyCoins);

		m_btnRejectBuyCoins.onClick.RemoveListener (OnRejecttBuyCoins);
		m_btnRejectBuyCoins.onClick.AddListener (OnRejecttBuyCoins);
	}

	void OnAcceptBuyCoins()
	{
		onAcceptBuyCoins.Invoke();
		HidePopupNoCoins ();
	}

	void OnRejecttBuyCoins()
	{
		onRejectBuyCoins.Invoke();
		HidePopupNoCoins ();
	}

	public void ShowPopupNoCoins()
	{
		gameObject.SetActive (true);
		m_parentPopup.Reset (false);
		m_parentPopup.PlayForward (null);
	}

	public void HidePopupNoCoins()
	{
		gameObject.SetActive (false);
	}
}
