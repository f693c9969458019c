using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The label over a racer's car in the world: the racer's name and place in the race, shown
/// before the start and hidden for the player when driving starts.
/// </summary>
public class UIGRacerInfo_view : MonoBehaviour
{
    #region Variables
    [SerializeField] private GameObject m_panelView;
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtPosition;
    [SerializeField, ReadOnly] private int m_racePosition;
    #endregion

    #region Properties
    public int racePosition
    {
        get { return m_racePosition; }
    }
    #endregion

    #region Methods
    public void InitUIRacerInfo(string racerName, int racePosition)
    {
        if (m_txtName != null)
            m_txtName.text = racerName;
        UpdateRacePosition(racePosition);
    }

    public void UpdateRacePosition(int racePosition)
    {
        m_racePosition = racePosition;
        if (m_txtPosition != null)
            m_txtPosition.text = racePosition.ToString();
    }

    public void ShowUIRacerInfo()
    {
        if (m_panelView != null)
            m_panelView.SetActive(true);
    }

    public void HideUIRacerInfo()
    {
        if (m_panelView != null)
            m_panelView.SetActive(false);
    }
    #endregion
}
