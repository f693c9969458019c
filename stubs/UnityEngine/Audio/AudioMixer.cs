// Engine stand-in (not Unity's code): a mixer asset keeping its exposed parameters; nothing is
// played. Create one with Activator.CreateInstance(typeof(AudioMixer), true), as the asset loader would.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        protected AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            m_values[name] = value;
            return true;
        }

        /// <summary>False for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
    }
}
