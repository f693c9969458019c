/*
 * Fills one ranking row from the four public values, which must be set before Init is called. The
 * row shows either the coin amount with its icon or the challenge-win count, never both, plus an
 * optional marker on the local user's own row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPlayerRank_view : MonoBehaviour
{
	[Header("Parameters")]
	public int playerPosition;
	public string playerName;
	public int playerCoins;
	public int playerWons;

	[Header("Components")]
	[SerializeField]
	private Text m_position;
	[SerializeField]
	private Text m_userName;
	[SerializeField]
	private Text m_amountCoins;
	[SerializeField]
	private Text m_challengeWons;
	[SerializeField]
	private Image m_iconCoins;
	[SerializeField]
	private Image m_iconUserIndicator;

	public void Init()
	{
		this.m_position.text = playerPosition.ToString ();
		this.m_userName.text = playerName;
		this.m_amountCoins.text = playerCoins.ToString ();
		this.m_challengeWons.text = playerWons.ToString ();
	}
		
	/// <summary>
	/// true shows the coin icon and amount and hides the wins text, and false does the reverse, so
	/// one row prefab can serve both the coins list and the wins list.
	/// </summary>
	public void IconCoins(bool needIcon)
	{
		if (needIcon) 
		{
			this.m_iconCoins.gameObject.SetActive(true);
			this.m_amountCoins.gameObject.SetActive(true);
			this.m_challengeWons.gameObject.SetActive(false);
		} 
		else 
		{
			this.m_iconCoins.gameObject.SetActive(false);
			this.m_amountCoins.gameObject.SetActive(false);
			this.m_challengeWons.gameObject.SetActive(true);
		}
	}

	public void IconPlayerIndicator(bool isUser)
	{
		if (isUser) 
		{
			m_iconUserIndicator.gameObject.SetActive(true);
		} 
		else 
		{
			m_iconUserIndicator.gameObject.SetActive(false);
		}
	}
}
