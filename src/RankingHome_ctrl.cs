using Api4;
using UnityEngine;

/// <summary>
/// The home's ranking: its button opens the ranking popup, which waits on its loading panel while
/// the ranking is asked of the server (once per home visit, then kept); each board is filled with
/// a row per player, a page at a time as the popup asks for more.
/// </summary>
public class RankingHome_ctrl : MonoBehaviour
{
    #region Components
    [Header("Parameters")]
    public int rowsPerPage = 20;

    [Header("Components")]
    [SerializeField] private UIPopupRanking_view m_rankingUI;
    [SerializeField] private UIButton_view m_btnRanking;
    [SerializeField] private GameObject m_playerRankPrefab;
    [SerializeField] private Transform m_parentListRankingCoins;
    [SerializeField] private Transform m_parentListRankingWons;
    #endregion

    private void Awake()
    {
        m_btnRanking.onClick.AddListener(OnShowRanking);
        m_rankingUI.onShowRankingCoins.AddListener(AddRowsCoins);
        m_rankingUI.onAddPlayersRankingCoins.AddListener(AddRowsCoins);
        m_rankingUI.onShowRankingChallWons.AddListener(AddRowsWons);
        m_rankingUI.onAddPlayersRankingWons.AddListener(AddRowsWons);
    }

    private void OnShowRanking()
    {
        m_rankingUI.Init();
        if (CurrSession_persist.isRankingUpdate)
        {
            m_rankingUI.ShowRanking();
            return;
        }
        APIUser_Ctrl_v4.instance.onGetRanking -= OnGetRanking;
        APIUser_Ctrl_v4.instance.onGetRanking += OnGetRanking;
        APIUser_Ctrl_v4.instance.ADTAPIRanking_Req();
    }

    private void OnGetRanking(APIErrorMessageModel err, Ranking_Res res)
    {
        APIUser_Ctrl_v4.instance.onGetRanking -= OnGetRanking;
        if (err.status)
        {
            CurrSession_persist.rankingInfo = res;
            CurrSession_persist.currServerTime = res.serverCurrentTime;
            CurrSession_persist.isRankingUpdate = true;
            m_rankingUI.ShowRanking();
        }
        else
        {
            m_rankingUI.HideRanking();
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", OnShowRanking);
            }
        }
    }

    /// <summary>
    /// The next page of the wealth board, after the rows already there.
    /// </summary>
    private void AddRowsCoins()
    {
        var ranking = CurrSession_persist.rankingInfo.userWealthRanking;
        int end = Mathf.Min(ranking.Count, m_parentListRankingCoins.childCount + rowsPerPage);
        for (int i = m_parentListRankingCoins.childCount; i < end; i++)
        {
            UIPlayerRank_view row = CreateRow(m_parentListRankingCoins, ranking[i].position, ranking[i].userName);
            row.playerCoins = ranking[i].coins;
            row.Init();
            row.IconCoins(true);
            row.IconPlayerIndicator(ranking[i].position == CurrSession_persist.rankingInfo.wealthPositionUser);
        }
    }

    /// <summary>
    /// The next page of the wins board, after the rows already there.
    /// </summary>
    private void AddRowsWons()
    {
        var ranking = CurrSession_persist.rankingInfo.rankingChallengesWon;
        int end = Mathf.Min(ranking.Count, m_parentListRankingWons.childCount + rowsPerPage);
        for (int i = m_parentListRankingWons.childCount; i < end; i++)
        {
            UIPlayerRank_view row = CreateRow(m_parentListRankingWons, ranking[i].position, ranking[i].userName);
            row.playerWons = ranking[i].challengeWin;
            row.Init();
            row.IconCoins(false);
            row.IconPlayerIndicator(ranking[i].position == CurrSession_persist.rankingInfo.userPositionChallenges);
        }
    }

    private UIPlayerRank_view CreateRow(Transform parent, int position, string userName)
    {
        GameObject rowGO = Instantiate(m_playerRankPrefab);
        rowGO.transform.SetParent(parent, false);
        rowGO.name = "Rank_" + position;
        UIPlayerRank_view row = rowGO.GetComponent<UIPlayerRank_view>();
        row.playerPosition = position;
        row.playerName = userName;
        return row;
    }
}
