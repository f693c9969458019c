namespace LorbeNix
{
    /// <summary>
    /// A colour as hue, saturation and value, each from 0 to 1.
    /// </summary>
    [System.Serializable]
    public class DColorHSV
    {
        public float h;
        public float s;
        public float v;

        public DColorHSV(float h, float s, float v)
        {
            this.h = h;
            this.s = s;
            this.v = v;
        }
    }
}
