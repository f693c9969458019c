// Engine stand-in (not Unity's code): Animator and the legacy Animation as state: parameters set and
// read back, the state last played; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;

        public bool IsName(string name) { return m_name == name; }

        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        string m_state = "";
        float m_stateAt;

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        T Get<T>(string name) { return m_parameters.TryGetValue(name, out object v) && v is T t ? t : default(T); }

        public void SetBool(string name, bool value) { m_parameters[name] = value; }

        public bool GetBool(string name) { return Get<bool>(name); }

        public void SetFloat(string name, float value) { m_parameters[name] = value; }

        public float GetFloat(string name) { return Get<float>(name); }

        public void SetInteger(string name, int value) { m_parameters[name] = value; }

        public int GetInteger(string name) { return Get<int>(name); }

        /// <summary>Stays set (GetBool reads true) until reset: no transition consumes it here.</summary>
        public void SetTrigger(string name) { m_parameters[name] = true; }

        public void ResetTrigger(string name) { m_parameters[name] = false; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            m_state = stateName;
            m_stateAt = Time.time;
        }

        /// <summary>Back to the default state with the parameters cleared.</summary>
        public void Rebind()
        {
            m_parameters.Clear();
            m_state = "";
        }

        /// <summary>normalizedTime counts seconds since the Play, as if each state lasted one second.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, normalizedTime = (Time.time - m_stateAt) * speed };
        }
    }

    public class Animation : Behaviour
    {
        string m_playing;

        public bool isPlaying { get { return m_playing != null; } }

        public bool Play() { return Play("default"); }

        public bool Play(string animation)
        {
            m_playing = animation;
            return true;
        }

        public bool IsPlaying(string name) { return m_playing == name; }

        public void Stop() { m_playing = null; }
    }
}
