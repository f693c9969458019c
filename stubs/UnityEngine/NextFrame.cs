// Engine stand-in (not Unity's code): the stand-ins of the ads service and of the plugins (which
// see it as a friend assembly) answer their callers in a later frame, as the real ones answer from
// the device; this runs those answers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Runs actions in a later frame, from a behaviour on an object that survives scene loads.</summary>
    internal sealed class NextFrame : MonoBehaviour
    {
        static NextFrame s_runner;
        readonly List<KeyValuePair<int, Action>> m_queue = new List<KeyValuePair<int, Action>>();

        internal static void Run(Action action)
        {
            if (s_runner == null)
            {
                GameObject go = new GameObject("Stand-ins (next frame)");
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
