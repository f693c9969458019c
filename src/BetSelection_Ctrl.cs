using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The versus screen's stakes: the category points that the duel gives the winner (first place)
/// and the loser (second place) in the player's category.
/// </summary>
public class BetSelection_Ctrl : MonoBehaviour
{
    #region Components
    [Header("Components")]
    [SerializeField] private Text m_txtPointsIfWin;
    [SerializeField] private Text m_txtPointsIfLose;
    #endregion

    public void SetBetTexts()
    {
        // Category codes start at 1.
        int categoryIx = CurrSession_persist.userData.status.categoryCode - 1;
        if (categoryIx < 0 || categoryIx >= CurrSession_persist.gameData.gameCategories.Count)
        {
            DDebug.Log("BetSelection: category " + (categoryIx + 1) + " not in the game data");
            return;
        }
        Api4.CategoryPoints_smodel points = CurrSession_persist.gameData.gameCategories[categoryIx].points;
        m_txtPointsIfWin.text = SignedPoints(points.pos1);
        m_txtPointsIfLose.text = SignedPoints(points.pos2);
    }

    private static string SignedPoints(int points)
    {
        return points > 0 ? "+" + points : points.ToString();
    }
}
