using System;
using System.Collections;
using UnityEngine;

namespace BWGameUtilities
{
    /// <summary>
    /// Coroutine helpers that ignore the time scale.
    /// </summary>
    public static class CoroutineUtilities
    {
        /// <summary>
        /// Waits the given real seconds (unaffected by Time.timeScale), then calls onComplete.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float seconds, Action onComplete)
        {
            float endTime = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
