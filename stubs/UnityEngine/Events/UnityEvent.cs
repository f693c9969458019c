// Engine stand-in (not Unity's code): events whose listeners are added in code and called in the
// order they were added. Listeners live in a delegate field, so Instantiate does not copy them
// (like Unity's runtime listeners).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        protected Delegate m_calls;

        protected void Add(Delegate call) { m_calls = Delegate.Combine(m_calls, call); }

        /// <summary>Every registration of that listener goes.</summary>
        protected void Remove(Delegate call) { m_calls = Delegate.RemoveAll(m_calls, call); }

        public void RemoveAllListeners() { m_calls = null; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke() { (m_calls as UnityAction)?.Invoke(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0) { (m_calls as UnityAction<T0>)?.Invoke(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1) { (m_calls as UnityAction<T0, T1>)?.Invoke(arg0, arg1); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { (m_calls as UnityAction<T0, T1, T2>)?.Invoke(arg0, arg1, arg2); }
    }
}
