// Engine stand-in (not Unity's code): Invoke by name and coroutines, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Scheduler
    {
        sealed class Call
        {
            public MonoBehaviour target;
            public string method;
            public float time, rate;
        }

        enum Phase { Fixed, Frame, EndOfFrame }

        static readonly List<Call> s_calls = new List<Call>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();

        #region INVOKE
        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            s_calls.Add(new Call { target = target, method = method, time = Time.time + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_calls.RemoveAll(c => c.target == (object)target && (method == null || c.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_calls.Any(c => c.target == (object)target && c.method == method);
        }

        static void RunInvokes()
        {
            foreach (Call c in s_calls.Where(c => c.time <= Time.time).ToArray())
            {
                if (!s_calls.Contains(c)) continue;
                if (c.rate > 0) c.time += c.rate;
                else s_calls.Remove(c);
                if (c.target.m_destroyed) { s_calls.Remove(c); continue; }
                if (!World.CallByName(c.target, c.method, null))
                    Debug.LogError("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
            }
        }
        #endregion

        #region COROUTINES
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            if (routine == null || !owner.gameObject.activeInHierarchy)
            {
                if (routine != null)
                    Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            co.m_stack.Push(routine);
            s_routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_routines.Where(c => c.m_owner == (object)owner && which(c)).ToArray()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_stack.Clear();
            s_routines.Remove(co);
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) Finish(co);
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_waitOn = current;
                co.m_resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds w) co.m_resumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_waitOn;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Frame || Time.frameCount < co.m_resumeFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_resumeTime;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine other) return other.m_done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void Resume(Phase phase)
        {
            foreach (Coroutine co in s_routines.ToArray())
                if (!co.m_done && Ready(co, phase)) Advance(co);
        }
        #endregion

        internal static void AfterFixedUpdate() { Resume(Phase.Fixed); }

        internal static void AfterUpdate()
        {
            RunInvokes();
            Resume(Phase.Frame);
        }

        internal static void EndOfFrame() { Resume(Phase.EndOfFrame); }

        internal static void Clear()
        {
            s_calls.Clear();
            s_routines.Clear();
        }
    }
}
