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
    /// filled as the scene file would hold it. A part of an object (its trigger, position, number view)
    /// is the object's own; a game controller is the scene's one of that type; an engine part (text,
    /// image, button, transform, object) or a part the owner lacks is a new child named after the
    /// field; art and sound are blank placeholders; data assets come from the player's assets.
    /// </summary>
    public static class SceneFill
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>How many entries the scene gives a list of views ("Type.field").</summary>
        public static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        /// <summary>What a prefab field's prefab carries ("Type.field"); prefabs are kept under an
        /// inactive holder, out of play.</summary>
        public static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type>();

        /// <summary>References the scene leaves empty ("Type.field"): what lives in another scene.</summary>
        public static readonly HashSet<string> empty = new HashSet<string>();

        public static void Fill(IEnumerable<GameObject> roots)
        {
            List<GameObject> all = roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
            Queue<Component> work = new Queue<Component>(all.SelectMany(g => g.GetComponents<MonoBehaviour>()));
            while (work.Count > 0)
            {
                Component owner = work.Dequeue();
                FillObject(owner, owner, all, work, 0);
            }
        }

        /// <summary>The empty references of a component, or of a serializable value inside it
        /// (its children are made under the component's object).</summary>
        static void FillObject(Component owner, object target, List<GameObject> all, Queue<Component> work, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                bool emptyCounted = value is System.Collections.ICollection c && c.Count == 0 && counts.ContainsKey(field.DeclaringType.Name + "." + field.Name);
                if (value == null || (value is UnityEngine.Object o && o == null) || emptyCounted)
                {
                    if (empty.Contains(target.GetType().Name + "." + field.Name)) continue;
                    value = FillValue(owner, field, all, work);
                    if (value != null) field.SetValue(target, value);
                }
                if (depth < 4 && value != null && !(value is UnityEngine.Object) && value.GetType().IsClass && !(value is string)
                    && value.GetType().IsSerializable && !(value is System.Collections.IEnumerable) && !(value is UnityEventBase))
                    FillObject(owner, value, all, work, depth + 1);
            }
        }

        static object FillValue(Component owner, FieldInfo field, List<GameObject> all, Queue<Component> work)
        {
            Type type = field.FieldType;
            string key = field.DeclaringType.Name + "." + field.Name;
            if (prefabs.ContainsKey(key))
            {
                GameObject prefab = Prefab(prefabs[key], field.Name, all, work);
                return type == typeof(GameObject) ? (object)prefab : prefab.GetComponent(type);
            }
            if (IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                System.Collections.IList items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                int count;
                if (counts.TryGetValue(key, out count))
                    for (int i = 0; i < count; i++)
                    {
                        GameObject item = Child(owner, field).gameObject;
                        item.name += i;
                        all.Add(item);
                        items.Add(element == typeof(GameObject) ? (object)item : item.AddComponent(element));
                        foreach (MonoBehaviour mb in item.GetComponents<MonoBehaviour>()) work.Enqueue(mb);
                    }
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (type == typeof(string)) return "";
            if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(owner, field).gameObject;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Assets.Get(type);
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract && type.IsClass
                && type.IsSerializable && !typeof(System.Collections.IDictionary).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type, true);
            if (!typeof(Component).IsAssignableFrom(type))
            {
                bool art = typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract;
                return art ? Placeholder(type) : null;
            }
            bool gameType = type.Assembly != typeof(GameObject).Assembly && !IsPart(type);
            if (gameType || parts.Contains(type) || type.IsAbstract || type.IsInterface)
            {
                Component existing = Existing(owner, type, all);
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

        /// <summary>A part is the owner's own: on its object or a direct child, and held by none of its
        /// other fields. Only what is not a part is shared: the scene's one component of that type.</summary>
        static Component Existing(Component owner, Type type, List<GameObject> all)
        {
            List<object> held = SerializedFields(owner.GetType()).Select(f => f.GetValue(owner)).ToList();
            Component own = owner.transform.Cast<Transform>().Prepend(owner.transform).SelectMany(t => t.GetComponents<Component>())
                .FirstOrDefault(c => type.IsInstanceOfType(c) && !held.Contains(c));
            if (own != null || parts.Contains(type)) return own;
            List<Component> scene = all.SelectMany(g => g.GetComponents<Component>()).Where(c => type.IsInstanceOfType(c)).Take(2).ToList();
            return scene.Count == 1 && !held.Contains(scene[0]) ? scene[0] : null;
        }

        /// <summary>Game types made new for each field like engine parts: the engine's UI parts extended
        /// by the game (a UIButton_view is a Button), and the listed ones (a position, a trigger, a stop
        /// system, a grid, a number view), unless the owner holds one.</summary>
        public static readonly HashSet<Type> parts = new HashSet<Type> { typeof(PositionOverPath_model), typeof(TriggerRace_ctrl),
            typeof(TriggerStopSystem_ctrl), typeof(RaceStartingPositions_model), typeof(UIBouncingNumber_view) };

        static bool IsPart(Type type)
        {
            Type engine = type;
            while (engine.Assembly != typeof(GameObject).Assembly) engine = engine.BaseType;
            return parts.Contains(type) || engine != typeof(MonoBehaviour);
        }

        static bool IsList(Type type)
        {
            return type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
        }

        static GameObject s_prefabHolder;

        /// <summary>A blank prefab, out of play until instantiated.</summary>
        public static GameObject NewPrefab(string name)
        {
            if (s_prefabHolder == null)
            {
                s_prefabHolder = new GameObject("[Prefabs]");
                s_prefabHolder.SetActive(false);
                GameObject.DontDestroyOnLoad(s_prefabHolder);
            }
            GameObject prefab = new GameObject(name, typeof(RectTransform));
            prefab.transform.SetParent(s_prefabHolder.transform, false);
            return prefab;
        }

        /// <summary>A prefab carrying that component, its own references filled too.</summary>
        static GameObject Prefab(Type component, string name, List<GameObject> all, Queue<Component> work)
        {
            GameObject prefab = NewPrefab(name);
            all.Add(prefab);
            prefab.AddComponent(component);
            foreach (MonoBehaviour mb in prefab.GetComponents<MonoBehaviour>()) work.Enqueue(mb);
            return prefab;
        }

        /// <summary>A blank asset: made with its simplest constructor, empty arguments.</summary>
        static object Placeholder(Type type)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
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
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                        yield return f;
        }
    }
}
