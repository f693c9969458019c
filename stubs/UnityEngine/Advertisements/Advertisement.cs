// Engine stand-in (not Unity's code): the Unity Ads service. An ad is always ready; showing it
// shows nothing and reports Finished to the caller in the next frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static string gameId { get; } = "";

        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement.Show " + placementId + ": nothing is shown");
            Action<ShowResult> callback = showOptions?.resultCallback;
            if (callback != null) NextFrame.Run(() => callback(ShowResult.Finished));
        }
    }
}
