namespace LorbeNix
{
    /// <summary>
    /// Layer mask helpers.
    /// </summary>
    public static class DMask
    {
        /// <summary>
        /// True when the mask holds the layer's bit (layer 8 is bit 1 &lt;&lt; 8).
        /// </summary>
        public static bool CheckMask(this int layer, int mask)
        {
            return (mask & (1 << layer)) != 0;
        }
    }
}
