using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The game's wrapper of its rewarded-video service (on Unity Ads). TryCacheVideoSummary tells the
/// listeners whether a video is ready (hasVideoLoaded) or not (videoFailed); ShowRewardedVideo
/// plays one and rewards only a video watched to the end. A video that fails to show is reported
/// through videoFailed.
/// </summary>
public class Chartboost_Ctrl : MonoBehaviour
{
    #region Parameters
    [Header("Parameters")]
    [SerializeField] private string m_placementId = "rewardedVideo";
    #endregion

    #region Events
    public event Action hasVideoLoaded;
    public event Action videoFailed;
    #endregion

    #region Video
    public void TryCacheVideoSummary()
    {
        if (Advertisement.IsReady(m_placementId))
        {
            if (hasVideoLoaded != null)
            {
                hasVideoLoaded();
            }
        }
        else
        {
            ReportFailed();
        }
    }

    /// <summary>
    /// onRewarded runs only when the video was watched to the end; a skipped video gives nothing.
    /// </summary>
    public void ShowRewardedVideo(Action onRewarded)
    {
        if (!Advertisement.IsReady(m_placementId))
        {
            ReportFailed();
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                if (onRewarded != null)
                {
                    onRewarded();
                }
            }
            else if (result == ShowResult.Failed)
            {
                ReportFailed();
            }
            else
            {
                DDebug.Log("Chartboost: video skipped, no reward");
            }
        };
        Advertisement.Show(m_placementId, options);
    }

    private void ReportFailed()
    {
        DDebug.Log("Chartboost: video not available");
        if (videoFailed != null)
        {
            videoFailed();
        }
    }
    #endregion
}
