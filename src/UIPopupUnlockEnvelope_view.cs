/*
 * Shows the envelope unlock popup. The owner sets the read-only fields and calls InitEnvelopeCtrl,
 * which picks the message and cost text from the envelope state and opens the popup with its
 * tween. Accept passes the cost, state and isOtherUnlocking to onAcceptAccel, while reject calls
 * onRejectAccel and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPopupUnlockEnvelope_view : MonoBehaviour
{
	[Header("Parameters")]
	[ReadOnly]
	public int accelCost;
	
	[ReadOnly]
	public int timeOpen;
	
	[ReadOnly]
	public bool isOtherUnlocking;

	[ReadOnly]
	public RSP.EnvelopInfo_smodel.EnvelopeState envelopState;

	[Header("Messages")]
	[SerializeField]
	[TextArea(2, 4)]
	private string m_messageOpenEnvelope;
	[SerializeField]
	[TextArea(2, 4)]
	private string m_messageOtherUnlocking;
	[SerializeField]
	[TextArea(2, 4)]
	private string m_messageNotOtherUnlocking;

	[Header("Components")]
	[SerializeField]
	private UITweenScale_view m_parentPopupTween;
	[SerializeField]
	private UIButton_view m_btnAccept;
	[SerializeField]
	private UIButton_view m_btnReject;
	[SerializeField]
	private Image m_iconCoins;
	[SerializeField]
	private Text m_messageUnlock;
	[SerializeField]
	private Text m_txtCost;

	public System.Action<int, RSP.EnvelopInfo_smodel.EnvelopeState, bool> onAcceptAccel;
	public System.Action onRejectAccel;

	public void InitEnvelopeCtrl()
	{
		// A WaitingForUnlock envelope shows a coin cost to speed up while another envelope is
		// unlocking, and otherwise shows the wait time with no coin icon. Unlocking shows the coin
		// cost.
		if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock)
		{
			if(isOtherUnlocking)
			{
				Debug.Log("PopUpUnlockEnv: UI Acelerar Nuevo");
				m_iconCoins.gameObject.SetActive(true);
				m_messageUnlock.text = m_messageOtherUnlocking;
				m_txtCost.text = accelCost.ToString();
			}
			else
			{
				Debug.Log("PopUpUnlockEnv: UI Desbloquear");
				m_iconCoins.gameObject.SetActive(false);
				m_messageUnlock.text = m_messageOpenEnvelope;
				m_txtCost.text = LorbeNix.DTime.SecondsToWaitTimeText(timeOpen);
			}
		}
		else if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.Unlocking)
		{
			Debug.Log("PopUpUnlockEnv: UI Acelerar");
			m_iconCoins.gameObject.SetActive(true);
			m_messageUnlock.text = m_messageNotOtherUnlocking;
			m_txtCost.text = accelCost.ToString();
		}
		else if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.ReadyForOpen)
		{
			Debug.Log("PopUpUnlockEnv: UI Listo para abrirse");
		}

		ShowUnlockEnvelopeUpdate();
	}

	void ShowUnlockEnvelopeUpdate()
	{
		Debug.Log ("PopUpUnlockEnv: UI Mostrando Popup");
		this.gameObject.SetActive (true);
		this.m_parentPopupTween.Reset (false);
		this.m_parentPopupTween.PlayForward (null);
	}	
	
	public void HideUnlockEnvelopeUpdate()
	{
		Debug.Log ("PopUpUnlockEnv: UI Ocultando Popup");
		this.gameObject.SetActive (false);
	}

	public void BtnInvokeOnAcceptAccel()
	{
		Debug.Log ("PopUpUnlockEnv: UI Acceptar");
		// Accept does not hide the popup, so the listener must call HideUnlockEnvelopeUpdate.
		// Either callback may be unset, which is why each one is checked for null.
		if (onAcceptAccel != null) 
		{
			onAcceptAccel(accelCost, envelopState, isOtherUnlocking);
		}
	}

	public void BtnInvokeOnRejectAccel()
	{
		Debug.Log ("PopUpUnlockEnv: UI Cancelar");
		if (onRejectAccel != null) 
		{
			onRejectAccel();
		}

		// The popup hides even when no reject listener is set.
		HideUnlockEnvelopeUpdate ();
	}
}
