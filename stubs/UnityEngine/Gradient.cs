// Engine stand-in (not Unity's code): Gradient with its colour and alpha keys, blended linearly.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>Copy of the colour keys, ordered by time (a new gradient is white to white).</summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value == null ? new GradientColorKey[0] : value.OrderBy(k => k.time).ToArray(); }
        }

        /// <summary>Copy of the alpha keys, ordered by time (a new gradient is opaque).</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value == null ? new GradientAlphaKey[0] : value.OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>Colour at time (clamped to 0..1): RGB from the colour keys, alpha from the alpha keys.</summary>
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color result = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                Locate(m_ColorKeys.Length, k => m_ColorKeys[k].time, time, out int i0, out int i1, out float t);
                result = Color.Lerp(m_ColorKeys[i0].color, m_ColorKeys[i1].color, t);
            }
            result.a = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                Locate(m_AlphaKeys.Length, k => m_AlphaKeys[k].time, time, out int i0, out int i1, out float t);
                result.a = Mathf.LerpUnclamped(m_AlphaKeys[i0].alpha, m_AlphaKeys[i1].alpha, t);
            }
            return result;
        }

        // The two keys around time (the same key before the first or after the last) and the 0..1 blend between them.
        private static void Locate(int count, Func<int, float> timeOf, float time, out int i0, out int i1, out float t)
        {
            i0 = 0;
            i1 = 0;
            t = 0f;
            if (time <= timeOf(0)) return;
            i0 = count - 1;
            i1 = count - 1;
            if (time >= timeOf(count - 1)) return;
            for (int i = 0; i < count - 1; i++)
            {
                float t1 = timeOf(i + 1);
                if (time <= t1)
                {
                    float t0 = timeOf(i);
                    i0 = i;
                    i1 = i + 1;
                    t = (time - t0) / (t1 - t0);
                    return;
                }
            }
        }
    }
}
