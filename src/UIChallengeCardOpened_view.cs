/*
 * Shows a boss-challenge card from an opened envelope, and afterwards its race summary. Init fills
 * in the bet and the boss car's ID and shows the card. Accepting shows a loading overlay and fires
 * onAcceptChallenge, rejecting fires onRejectChallenge, and HideLoading removes the overlay.
 * ShowSummaryChallenge records the race result and sets the shine, materials, background and
 * message for a win or a loss. Leaving the summary unlocks the boss car in the garage only after a
 * win, hides everything, and fires onExitSummary.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RSP;

public class UIChallengeCardOpened_view : MonoBehaviour
{
    [Header("Parameters")]
    public GarageHome_ctrl garage_ctrl;
    public int carID;
    public float speedRotation;
    public int betCoins;
    public int coinsCollected;
    private int levelSpeed;
    private int levelAcce;
    private int levelTurbo;
    private bool m_raceWon;
    public string textWin;
    public string textLose;

    [Header("Components")]
    [SerializeField] private CharacterManager_scrObj m_characterManager;
    [SerializeField] private UIButton_view m_btnAcceptChall;
    [SerializeField] private UIButton_view m_btnRejectChall;
    [SerializeField] private GameObject m_parentChallenge;

    [SerializeField] private Text m_bet;
    [SerializeField] private UICardCarDetails_view m_cardBossDetails;
    [SerializeField] private GameObject m_summaryChall;
    [SerializeField] private GameObject m_loadingGameplay;
    [SerializeField] private Image m_bgSummary;
    [SerializeField] private Sprite m_win;
    [SerializeField] private Sprite m_lose;
    [SerializeField] private UIButton_view m_btnSummary;
    [SerializeField] private Text m_messageSummary;
    [SerializeField] private Text m_coinsCollected;

    [Space(10)]
    [SerializeField] private Image[] m_imgForLockEffect;
    [SerializeField] private Material m_lockedMaterial;
    [SerializeField] private Material m_unlockedMaterial;

    public UnityEvent onAcceptChallenge;
    public UnityEvent onRejectChallenge;
    public UnityEvent onExitSummary;

    private void Start()
    {
        // Each listener is removed before being added, so a button never triggers its handler
        // twice.
        m_btnAcceptChall.onClick.RemoveListener(OnAcceptChallenge);
        m_btnAcceptChall.onClick.AddListener(OnAcceptChallenge);

        m_btnRejectChall.onClick.RemoveListener(OnRejecttChallenge);
        m_btnRejectChall.onClick.AddListener(OnRejecttChallenge);

        m_btnSummary.onClick.RemoveListener(OnExitSummary);
        m_btnSummary.onClick.AddListener(OnExitSummary);
    }

    private void OnAcceptChallenge()
    {
        // The overlay stays up until HideLoading is called.
        m_loadingGameplay.SetActive(true);
        onAcceptChallenge.Invoke();
    }

    private void OnRejecttChallenge()
    {
        onRejectChallenge.Invoke();
    }

    public void Init()
    {
        m_bet.text = betCoins.ToString();

        m_cardBossDetails.carID = carID;

        ShowChallengeEnvelopOpened();
    }

    public void SetCarInfoChallenge(CarInfo_smodel carInfo)
    {
        m_cardBossDetails.SetCarInfo(carInfo);
    }

    public void ShowChallengeEnvelopOpened()
    {
        gameObject.SetActive(true);

        // Tilts the card randomly by up to 3 degrees either way each time it appears.
        m_parentChallenge.gameObject.GetComponent<RectTransform>().localRotation =
           Quaternion.Euler(0, 0, UnityEngine.Random.Range(-3f, 3f));

        m_cardBossDetails.InitViewOnly();
        m_cardBossDetails.ActivateShine(false);
    }

    public void HideChallengesEnvelopOpened()
    {
        m_cardBossDetails.ActivateShine(false);
        m_cardBossDetails.HideDetails();
        gameObject.SetActive(false);
    }

    public void HideLoading()
    {
        m_loadingGameplay.SetActive(false);
    }

    public void ShowSummaryChallenge(bool raceResult)
    {
        m_coinsCollected.text = coinsCollected.ToString();
        // Stored for OnExitSummary, which reads it when the summary button is pressed; it keeps
        // the last result until the next summary.
        m_raceWon = raceResult;

        m_cardBossDetails.ActivateShine(raceResult);

        // A won race gives the listed images the unlocked material; a lost race gives them the
        // locked material.
        ApplyLockEffect(raceResult);

        if (raceResult)
        {
            m_bgSummary.sprite = m_win;
            m_messageSummary.text = textWin;
        }
        else
        {
            m_bgSummary.sprite = m_lose;
            m_messageSummary.text = textLose;

        }

        m_summaryChall.SetActive(true);

        m_cardBossDetails.InitViewOnly();
    }

    private void OnExitSummary()
    {
        // The boss car is unlocked only when the race was won.
        if (m_raceWon)
        {
            garage_ctrl.UnlockCardCar(carID);
        }

        m_summaryChall.SetActive(false);

        // This turns the shine off, hides the card details and deactivates this object, so
        // onExitSummary fires with the card already hidden.
        HideChallengesEnvelopOpened();

        onExitSummary.Invoke();
    }

    private void ApplyLockEffect(bool isUnlocked)
    {        
        for (int i = 0; i < m_imgForLockEffect.Length; i++)
        {

            // Null slots in the array are skipped, so empty entries left in the Inspector cause no
            // error.
            if (m_imgForLockEffect[i] == null)
            {
                continue;
            }

            if (isUnlocked)
            {
                m_imgForLockEffect[i].material = m_unlockedMaterial;
            }
            else
            {
                m_imgForLockEffect[i].material = m_lockedMaterial;
            }
        }

    }

}
