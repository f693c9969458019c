// Engine stand-in (not Unity's code): the base of the game's scripts; its messages (Awake, Start,
// Update, ...) are called by the world loop, Invoke by method name and coroutines by the scheduler.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        #region INVOKE
        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
        #endregion

        #region COROUTINES
        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = (IEnumerator)World.CallReturning(this, methodName, value);
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, c => c.m_routine == routine); }

        public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.m_methodName == methodName); }

        public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }
        #endregion

        public static void print(object message) { Debug.Log(message); }
    }
}
