// Engine stand-in (not Unity's code): a data asset; CreateInstance runs its Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            World.CallByName(so, "Awake", null);
            World.CallByName(so, "OnEnable", null);
            return so;
        }
    }
}
