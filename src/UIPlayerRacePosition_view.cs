/*
 * Displays one race result row (position, points earned and nick) inside a scale-tweened container
 * that Awake hides. Init writes the three texts and calls ShowPlayerRaceList, which activates the
 * container and resets and replays its tween. HidePlayerRaceList only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerRacePosition_view : MonoBehaviour {

    #region Parameters
    [Header("Parameters")]
    public int posPlayer;
    public int pointsEarned;
    public string nickPlayer;
    #endregion
    #region Components
    [Header("Components")]
    [SerializeField]
    private UITweenScale_view m_parentPlayerRace;
    [SerializeField]
    private Text m_txtPosPlayer;
    [SerializeField]
    private Text m_txtPointsEarned;
    [SerializeField]
    private Text m_txtNickPlayer;
    #endregion

    void Awake() {
        m_parentPlayerRace.gameObject.SetActive(false);
    }
    public void Init() {
        m_txtPosPlayer.text = posPlayer.ToString();
        m_txtPointsEarned.text = pointsEarned.ToString();
        m_txtNickPlayer.text = nickPlayer;

        ShowPlayerRaceList();
    }

    #region Public Methods
    public void ShowPlayerRaceList() {
        m_parentPlayerRace.gameObject.SetActive(true);
        m_parentPlayerRace.Reset(false);
        m_parentPlayerRace.PlayForward(null);
    }

    public void HidePlayerRaceList() {
        m_parentPlayerRace.gameObject.SetActive(false);
    }
    #endregion
}
