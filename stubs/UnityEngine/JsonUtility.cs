// Engine stand-in (not Unity's code): JSON by Unity's rules (public and [SerializeField] fields of
// [Serializable] types; properties and dictionaries left out), handed on to Newtonsoft.Json. Reading
// is lenient like Unity's: a field whose JSON value has another shape keeps its default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object result = Activator.CreateInstance(type, true);
            Populate(JObject.Parse(json), result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Populate(JObject.Parse(json), objectToOverwrite);
        }

        static void Populate(JObject json, object target)
        {
            foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
            {
                JToken token;
                object value;
                if (json.TryGetValue(f.Name, out token) && TryRead(token, f.FieldType, out value)) f.SetValue(target, value);
            }
        }

        static bool TryRead(JToken token, Type type, out object value)
        {
            value = null;
            if (token.Type == JTokenType.Null) return !type.IsValueType;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (!(token is JArray array)) return false;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JToken item in array)
                {
                    object v;
                    list.Add(TryRead(item, element, out v) ? v : (element.IsValueType ? Activator.CreateInstance(element) : null));
                }
                if (type.IsArray)
                {
                    Array copy = Array.CreateInstance(element, list.Count);
                    list.CopyTo(copy, 0);
                    value = copy;
                }
                else value = list;
                return true;
            }
            if (token is JObject obj)
            {
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum) return false;
                value = Activator.CreateInstance(type, true);
                Populate(obj, value);
                return true;
            }
            if (token is JArray) return false;
            try
            {
                value = token.ToObject(type);
                return true;
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
