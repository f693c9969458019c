// Engine stand-in (not Unity's code): what a coroutine may yield.
using System;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal System.Collections.IEnumerator m_routine;
        internal string m_methodName;
        internal readonly System.Collections.Generic.Stack<System.Collections.IEnumerator> m_stack =
            new System.Collections.Generic.Stack<System.Collections.IEnumerator>();
        internal object m_waitOn;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;

        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return m_predicate(); } }
    }

    /// <summary>A scene load or unload under way; done in a later frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        bool m_allow = true;

        public bool isDone { get { return m_done; } }

        /// <summary>
        /// Progress is fixed at 0.9 until the operation is done, then becomes 1. Unity's progress
        /// rises from 0 while loading and stays at 0.9 only while allowSceneActivation holds the
        /// operation back.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0.9f; } }

        public bool allowSceneActivation { get { return m_allow; } set { m_allow = value; } }

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_done = true;
            completed?.Invoke(this);
        }
    }
}
