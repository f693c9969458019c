using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Player
{
    /// <summary>
    /// The one generic step of a scene build: every serialized reference the scene left empty is
    /// filled as the scene file would hold it. A game controller is the scene's existing one of that
    /// type; an engine part (text, image, button, transform, object) is a new child named after the
    /// field; art and sound are blank placeholders; data assets come from the player's assets.
    /// </summary>
    public static class SceneFill
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Fill(IEnumerable<GameObject> roots)
        {
            List<GameObject> all = roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
            Queue<Component> work = new Queue<Component>(all.SelectMany(g => g.GetComponents<MonoBehaviour>()));
            while (work.Count > 0)
            {
                Component owner = work.Dequeue();
                foreach (FieldInfo field in SerializedFields(owner.GetType()))
                {
                    object value = field.GetValue(owner);
                    if (value != null && !(value is UnityEngine.Object o && o == null)) continue;
                    object filled = FillValue(owner, field, all, work);
                    if (filled != null) field.SetValue(owner, filled);
                }
            }
        }

        static object FillValue(Component owner, FieldInfo field, List<GameObject> all, Queue<Component> work)
        {
            Type type = field.FieldType;
            if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(owner, field).gameObject;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Assets.Get(type);
            if (!typeof(Component).IsAssignableFrom(type))
            {
                bool art = typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract;
                return art ? Activator.CreateInstance(type, true) : null;
            }
            bool gameType = type.Assembly != typeof(GameObject).Assembly;
            if (gameType || type.IsAbstract || type.IsInterface)
            {
                Component existing = all.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c));
                if (existing != null || type.IsAbstract || type.IsInterface) return existing;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                Transform t = Child(owner, field);
                return type == typeof(RectTransform) ? t.gameObject.AddComponent<RectTransform>() : t;
            }
            GameObject child = Child(owner, field).gameObject;
            all.Add(child);
            Component added = child.AddComponent(type);
            foreach (MonoBehaviour mb in child.GetComponents<MonoBehaviour>()) work.Enqueue(mb);
            return added;
        }

        /// <summary>A new child of the owner named after the field ("m_btnGo" gives "btnGo").</summary>
        static Transform Child(Component owner, FieldInfo field)
        {
            string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child.transform;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                        yield return f;
        }
    }
}
