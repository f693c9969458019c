/*
 * Keeps the player's place and writes it over the racers count on the HUD, so place 2 of 4 reads
 * "2/4"; a missing panel or text is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's place of the player in the race ("2/4").
/// </summary>
public class UIRacerPosition_view : MonoBehaviour
{
    #region Variables
    [SerializeField] private GameObject m_panelView;
    [SerializeField] private Text m_txtPosition;
    [SerializeField, ReadOnly] private int m_position;
    #endregion

    #region Properties
    public int position
    {
        get { return m_position; }
    }
    #endregion

    #region Methods
    public void EnableView(bool enable)
    {
        if (m_panelView != null)
            m_panelView.SetActive(enable);
    }

    public void SetPosition(int position, int racersCount)
    {
        // Stored before the text check, so position stays right even with no text set.
        m_position = position;
        if (m_txtPosition != null)
            m_txtPosition.text = position + "/" + racersCount;
    }
    #endregion
}
