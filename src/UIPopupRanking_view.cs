/*
 * Drives the two-tab leaderboard popup for coins and challenge wins. Init resets paging state and
 * shows a loading panel, and ShowRanking later hides the loader, opens the coins tab and fills the
 * refresh countdown. The tab buttons swap which list is visible and raise events so listeners can
 * fill it. While the popup is active, Update watches each list's scroll offset and pages in more
 * rows until the list holds every ranking entry. HideRanking stops that polling and destroys the
 * rows unless isRankingUpdate is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPopupRanking_view : MonoBehaviour
{
	[Header("Parameters")]
	bool isRankingActive = false;
	public int scrollRangeCoins = 0;
	private int initScrollRangeCoins = 0;
	public int scrollRangeWons = 0;
	private int initScrollRangeWons = 0;
	private int timeleft = 0;
	/// <summary>
	/// Counts the pages added so far to each list and scales the next scroll threshold.
	/// </summary>
	int multiplyCoins = 0;
	int multiplyWons = 0;
	/// <summary>
	/// Set once a list already holds every ranking entry, which stops any further paging for that
	/// list.
	/// </summary>
	bool limitListCoins = false;
	bool limitListWons = false;

	public UnityEvent onShowRankingCoins;
	public UnityEvent onShowRankingChallWons;
	public UnityEvent onAddPlayersRankingCoins;
	public UnityEvent onAddPlayersRankingWons;

	[Header("Components")]
	[SerializeField]
	private Sprite m_btnCoinsPress;
	[SerializeField]
	private Sprite m_btnCoinsNormal;
	[SerializeField]
	private Sprite m_btnWonsPress;
	[SerializeField]
	private Sprite m_btnWonsNormal;

	[SerializeField]
	private Image m_ImgBtnCoins;
	[SerializeField]
	private Image m_ImgBtnWons;
	[SerializeField]
	private Text m_timeToRefresh;
	[SerializeField]
	private Text m_titleFortuneWins;
	[Space(15)]
	[SerializeField]
	private UIButton_view m_btnClose;
	[SerializeField]
	private UIButton_view m_btnRankCoins;
	[SerializeField]
	private UIButton_view m_btnRankWons;
	[SerializeField]
	private UITweenScale_view m_parentRanking;
	[SerializeField]
	private GameObject m_parentLoading;
	[SerializeField]
	private Transform m_parentRankingCoins;
	[SerializeField]
	private Transform m_parentRankingWons;
	[SerializeField]
	private RectTransform m_scrollRankingCoins;
	[SerializeField]
	private RectTransform m_scrollRankingWons;
	[SerializeField]
	private Transform m_parentListRankingCoins;
	[SerializeField]
	private Transform m_parentListRankingWons;
	
	void Awake()
	{
		m_btnClose.onClick.AddListener (HideRanking);
		m_btnRankCoins.onClick.AddListener (OnShowRankCoins);
		m_btnRankWons.onClick.AddListener (OnShowRankChallengeWons);
	}
	
	void Update()
	{
		if (isRankingActive) 
		{
			// Only one list can page per frame, because the wons check runs only when the coins
			// condition is false.
			if (m_scrollRankingCoins.anchoredPosition.y > scrollRangeCoins && !limitListCoins) 
			{
				Debug.Log ("ListRanking Coins: " + m_parentListRankingCoins.childCount);
				if (m_parentListRankingCoins.childCount < CurrSession_persist.rankingInfo.userWealthRanking.Count) 
				{
					multiplyCoins++;
					// With initScrollRangeCoins at 718, the first page moves the threshold to 718
					// + 1436*1 = 2154 and the second page moves it to 3590. Each page also pushes
					// the content's bottom edge 1500 units further down.
					scrollRangeCoins = initScrollRangeCoins + (initScrollRangeCoins * 2) * multiplyCoins;
					m_scrollRankingCoins.offsetMin = new Vector2 (m_scrollRankingCoins.offsetMin.x, m_scrollRankingCoins.offsetMin.y - 1500);
					onAddPlayersRankingCoins.Invoke();
				} 
				else 
				{
					limitListCoins = true;
				}
			} 
			else if (m_scrollRankingWons.anchoredPosition.y > scrollRangeWons && !limitListWons) 
			{
				Debug.Log ("ListRanking Wons: " + m_parentListRankingWons.childCount);
				if (m_parentListRankingWons.childCount < CurrSession_persist.rankingInfo.rankingChallengesWon.Count) 
				{
					multiplyWons++;
					scrollRangeWons = initScrollRangeWons + (initScrollRangeWons * 2) * multiplyWons;
					m_scrollRankingWons.offsetMin = new Vector2 (m_scrollRankingWons.offsetMin.x, m_scrollRankingWons.offsetMin.y - 1500);
					onAddPlayersRankingWons.Invoke();
				} 
				else 
				{
					limitListWons = true;
				}
			}
		}
	}

	public void Init()
	{
		multiplyCoins = 0;
		multiplyWons = 0;
		limitListCoins = false;
		limitListWons = false;

		// When isRankingUpdate is set, HideRanking kept the lists, so scroll position, content
		// size and thresholds keep their earlier values.
		if (!CurrSession_persist.isRankingUpdate) 
		{
			m_scrollRankingCoins.anchoredPosition = Vector3.zero;
			m_scrollRankingWons.anchoredPosition = Vector3.zero;

			m_scrollRankingCoins.offsetMin = new Vector2 (m_scrollRankingCoins.offsetMin.x, -1496);
			m_scrollRankingWons.offsetMin = new Vector2 (m_scrollRankingWons.offsetMin.x, -1496);

			// The threshold is half the content height minus 30, so an offsetMin.y of -1496 gives
			// 748 - 30 = 718.
			initScrollRangeCoins = (int)(m_scrollRankingCoins.offsetMin.y * (-0.5f)) - 30;
			scrollRangeCoins = initScrollRangeCoins;
			initScrollRangeWons = (int)(m_scrollRankingWons.offsetMin.y * (-0.5f)) - 30;
			scrollRangeWons = initScrollRangeWons;
		}
		isRankingActive = true;

		// Both lists stay hidden and the refresh label shows a placeholder until ShowRanking opens
		// the coins tab.
		m_parentRankingWons.gameObject.SetActive (false);
		m_parentRankingCoins.gameObject.SetActive (false);
		m_timeToRefresh.text = "--  --  --"; 

		ShowLoadingRanking ();
	}
	
	public void HideRanking()
	{
		isRankingActive = false;
		if (!CurrSession_persist.isRankingUpdate) 
		{
			DestroyRankings ();
		}
		gameObject.SetActive (false);
	}
	
	public void ShowLoadingRanking()
	{
		gameObject.SetActive (true);
		m_parentLoading.SetActive (true);
	}

	public void ShowRanking()
	{
		OnShowRankCoins ();
		m_parentLoading.SetActive (false);

		m_parentRanking.Reset (false);
		m_parentRanking.PlayForward (null);

		timeleft = GetTimeRankingLeft (CurrSession_persist.currServerTime);
		m_timeToRefresh.text = LorbeNix.DTime.SecondsToTimeTextDays (timeleft);

		RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.PAGE_RANKING_FORTUNE);
	}

	void OnShowRankCoins()
	{
		m_titleFortuneWins.text = "FORTUNA";
		m_ImgBtnCoins.sprite = m_btnCoinsPress;
		m_ImgBtnWons.sprite = m_btnWonsNormal;
		m_parentRankingCoins.gameObject.SetActive (true);
		m_parentRankingWons.gameObject.SetActive (false);
		onShowRankingCoins.Invoke ();
	}

	void OnShowRankChallengeWons()
	{
		m_titleFortuneWins.text = "VICTORIAS";
		m_ImgBtnCoins.sprite = m_btnCoinsNormal;
		m_ImgBtnWons.sprite = m_btnWonsPress;
		m_parentRankingCoins.gameObject.SetActive (false);
		m_parentRankingWons.gameObject.SetActive (true);
		onShowRankingChallWons.Invoke ();

		RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.PAGE_RANKING_CHALLENGES);
	}

	public void DestroyRankings()
	{
		if (m_parentListRankingCoins.transform.childCount > 0) 
		{
			// Destroy takes effect at the end of the frame, so childCount stays fixed while this
			// loop runs and every row is removed.
			for (int i = 0; i < m_parentListRankingCoins.childCount; i++)
			{
				Transform child = m_parentListRankingCoins.GetChild (i);
				Destroy (child.gameObject);
			}
		}

		if (m_parentListRankingWons.transform.childCount > 0) 
		{
			for (int i = 0; i < m_parentListRankingWons.childCount; i++)
			{
				Transform child = m_parentListRankingWons.GetChild (i);
				Destroy (child.gameObject);
			}
		}
	}

	/// <summary>
	/// Returns the seconds until the ranking refreshes, clamped to 0..endTime, and returns endTime
	/// unchanged when there is no generate date. For example, a ranking generated at 1000 with the
	/// current time at 1600 and endTime at 3600 gives 600 seconds passed and 3000 left. A current
	/// time of 5000 clamps the result to 0.
	/// </summary>
	public int GetTimeRankingLeft(int currUnixTime)
	{
		if (CurrSession_persist.rankingInfo.rankingGenerateDate > 0) 
		{
			int passedTime = currUnixTime - CurrSession_persist.rankingInfo.rankingGenerateDate;

			// A negative passed time means the server time is earlier than the generate date. It
			// is logged, and the clamp caps the result at endTime.
			if(passedTime < 0)
			{
				Debug.LogError("BackendErrorDetected: userEnvelopeInfo.startTime < currentTime");
			}

			return Mathf.Clamp(CurrSession_persist.rankingInfo.endTime - passedTime, 0, CurrSession_persist.rankingInfo.endTime);
		}
		else return CurrSession_persist.rankingInfo.endTime;
	}
}
