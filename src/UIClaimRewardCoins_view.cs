using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// After a garage race: the coins won, claimed as they are or doubled by watching a rewarded
/// video. onClaimCoins gets the amount claimed; the view hides itself.
/// </summary>
public class UIClaimRewardCoins_view : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    public int coins;
    public Chartboost_Ctrl chartboost_ctrl;
    #endregion

    #region Components
    [Header("Components")]
    [SerializeField] private GameObject m_parentClaim;
    [SerializeField] private Text m_txtCoins;
    [SerializeField] private Text m_txtDoubleCoins;
    [SerializeField] private UIButton_view m_btnClaim;
    [SerializeField] private UIButton_view m_btnDoubleByVideo;
    #endregion

    public Action<int> onClaimCoins;

    private void Awake()
    {
        m_btnClaim.onClick.RemoveListener(ClaimCoins);
        m_btnClaim.onClick.AddListener(ClaimCoins);
        m_btnDoubleByVideo.onClick.RemoveListener(ClaimDoubleByVideo);
        m_btnDoubleByVideo.onClick.AddListener(ClaimDoubleByVideo);
        m_parentClaim.SetActive(false);
    }

    /// <summary>
    /// Shows the coins; the x2 button waits for the video service to say a video is ready.
    /// </summary>
    public void Init()
    {
        m_txtCoins.text = coins.ToString();
        m_txtDoubleCoins.text = (coins * 2).ToString();
        m_parentClaim.SetActive(true);
        m_btnClaim.interactable = true;
        m_btnDoubleByVideo.interactable = false;

        if (chartboost_ctrl != null)
        {
            chartboost_ctrl.hasVideoLoaded -= OnVideoReady;
            chartboost_ctrl.hasVideoLoaded += OnVideoReady;
            chartboost_ctrl.videoFailed -= OnVideoFailed;
            chartboost_ctrl.videoFailed += OnVideoFailed;
            chartboost_ctrl.TryCacheVideoSummary();
        }
    }

    #region Callbacks
    private void OnVideoReady()
    {
        m_btnDoubleByVideo.interactable = true;
    }

    /// <summary>
    /// No video (or one that failed to play): only the plain claim is left.
    /// </summary>
    private void OnVideoFailed()
    {
        m_btnDoubleByVideo.interactable = false;
        m_btnClaim.interactable = true;
    }

    private void ClaimCoins()
    {
        Claim(coins);
    }

    private void ClaimDoubleByVideo()
    {
        // Both buttons stay locked while the video plays.
        m_btnClaim.interactable = false;
        m_btnDoubleByVideo.interactable = false;
        chartboost_ctrl.ShowRewardedVideo(() => Claim(coins * 2));
    }

    private void Claim(int amount)
    {
        m_parentClaim.SetActive(false);
        if (onClaimCoins != null)
        {
            onClaimCoins(amount);
        }
    }
    #endregion

    private void OnDestroy()
    {
        if (chartboost_ctrl != null)
        {
            chartboost_ctrl.hasVideoLoaded -= OnVideoReady;
            chartboost_ctrl.videoFailed -= OnVideoFailed;
        }
    }
}
