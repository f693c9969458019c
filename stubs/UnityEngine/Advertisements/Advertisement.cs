// Engine stand-in (not Unity's code): the Unity Ads service. An ad is always ready; showing it
// shows nothing and reports Finished to the caller in the next frame.
using System;
using System.Collections.Generic;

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

    /// <summary>Runs actions in a later frame, from a behaviour on an object that survives scene loads.</summary>
    internal sealed class NextFrame : MonoBehaviour
    {
        static NextFrame s_runner;
        readonly List<KeyValuePair<int, Action>> m_queue = new List<KeyValuePair<int, Action>>();

        internal static void Run(Action action)
        {
            if (s_runner == null)
            {
                GameObject go = new GameObject("Advertisement (stand-in)");
                DontDestroyOnLoad(go);
                s_runner = go.AddComponent<NextFrame>();
            }
            s_runner.m_queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        void Update()
        {
            foreach (var due in m_queue.FindAll(p => p.Key < Time.frameCount))
            {
                m_queue.Remove(due);
                due.Value();
            }
        }
    }
}
