/*
 * Shows the end-of-race ranking. Each CreatePlayerStatistics call fills the next row in call
 * order. HideEndRaceSummary hides every row and resets the counter so the next race starts again
 * at row 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEndRaceStatistics_view : MonoBehaviour {

    [Header("Parameters")]
    [ReadOnly]
    public int indexPosition;

    [Header("Components")]
    [SerializeField]
    GameObject m_parentEndRace;
    [SerializeField]
    List<UIPlayerRacePosition_view> m_playersPositions;

    private void Awake()
    {
        m_parentEndRace.SetActive(false);
    }


    public void Init()
    {
        ShowEndRaceSummary();
    }

    /// <summary>
    /// indexPosition has to stay below the row count, so there can be no more calls than rows
    /// between hides.
    /// </summary>
    public void CreatePlayerStatistics(int pos, string nick, int points)
    {
        m_playersPositions[indexPosition].posPlayer = pos;
        m_playersPositions[indexPosition].pointsEarned = points;
        m_playersPositions[indexPosition].nickPlayer = nick;
        m_playersPositions[indexPosition].Init();
        indexPosition++;

    }

    public void ShowEndRaceSummary()
    {
        m_parentEndRace.SetActive(true);
    }

    public void HideEndRaceSummary()
    {
        for (int i = 0; i < m_playersPositions.Count; i++)
        {
            m_playersPositions[i].HidePlayerRaceList();
        }

        // Clearing the counter makes the next summary start filling from the first row.
        indexPosition = 0;
        m_parentEndRace.SetActive(false);
    }
}
