/*
 * Shows a flip-card panel when EnvelopContent_ctrl raises onFlipCardEnvelope and hides it on
 * request, setting the Animator's isFlip flag to match. Hiding also asks the envelope controller
 * for its next card, and the subscription is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFlipCardAnim_Ctrl : MonoBehaviour { 

	[SerializeField] private EnvelopContent_ctrl m_UIFlipCard;
	[SerializeField] private GameObject m_parentFlipCard;
	[SerializeField] private Animator m_animFlipCard;
	

	void Start()
	{
		m_parentFlipCard.gameObject.SetActive(false);

		m_UIFlipCard.onFlipCardEnvelope -= ShowFlipCard;
		m_UIFlipCard.onFlipCardEnvelope += ShowFlipCard;
	}


	public void ShowFlipCard()
	{
		Debug.Log("ShowFlipCard: Mostrando cartas");

		m_parentFlipCard.SetActive(true);

		m_animFlipCard.SetBool("isFlip", true);
	}

	public void HideFlipCard()
	{

		m_parentFlipCard.SetActive(false);

		m_animFlipCard.SetBool("isFlip", false);

		m_UIFlipCard.OnShowNextCard();
	}

	void OnDestroy()
	{
		m_UIFlipCard.onFlipCardEnvelope -= ShowFlipCard;
	}

}
