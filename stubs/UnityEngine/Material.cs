// Engine stand-in (not Unity's code): Material and Shader; a material keeps its named properties
// (colours, floats, textures, texture offsets) for the game to read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>A copy of the source's shader and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public bool HasProperty(string name) { return m_values.ContainsKey(name); }

        T Get<T>(string name, T fallback) { return m_values.TryGetValue(name, out object v) && v is T t ? t : fallback; }

        public void SetFloat(string name, float value) { m_values[name] = value; }

        public float GetFloat(string name) { return Get(name, 0f); }

        public void SetInt(string name, int value) { m_values[name] = value; }

        public int GetInt(string name) { return Get(name, 0); }

        public void SetColor(string name, Color value) { m_values[name] = value; }

        /// <summary>White when never set.</summary>
        public Color GetColor(string name) { return Get(name, Color.white); }

        public void SetTexture(string name, Texture value) { m_values[name] = value; }

        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        public void SetTextureOffset(string name, Vector2 value) { m_values[name + "_ST.offset"] = value; }

        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
    }
}
