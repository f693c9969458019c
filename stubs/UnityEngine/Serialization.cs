// Engine stand-in (not Unity's code): Unity's rules for what is serialized, shared by Instantiate
// and JsonUtility: public fields and [SerializeField] fields of serializable types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Type[] s_engineBases =
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform),
        };

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields a copy carries, base classes first: the engine's own parts keep all
        /// their state; the game's types only what Unity would save.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !s_engineBases.Contains(t); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (IsEngineType(t) ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
                        yield return f;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType()) && !t.GetElementType().IsArray;
            // A list of lists, or a list of arrays, is accepted here. Unity does not serialize
            // such nested containers, and in this stub only an array of arrays is refused, by the
            // line above.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsValueType && IsEngineType(t)) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t));
        }

        /// <summary>A deep copy of a serialized value; engine objects are passed through remap.</summary>
        internal static object Copy(object value, Func<Object, Object> remap, int depth)
        {
            // A null stays null in the copy. Unity would give a null field of a [Serializable]
            // class a new default instance.
            if (value == null) return null;
            if (value is Object o) return remap(o);
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), remap, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Copy(item, remap, depth + 1));
                return copy;
            }
            if (depth > 10) return t.IsValueType ? value : null;
            object result = t.IsValueType ? value : Activator.CreateInstance(t, true);
            CopyFields(value, result, remap, depth + 1);
            return result;
        }

        internal static void CopyFields(object from, object to, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), remap, depth));
        }
    }
}
