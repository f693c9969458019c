namespace LorbeNix
{
    /// <summary>
    /// Number helpers: km/h to m/s, a smoothing filter and a sign comparison.
    /// </summary>
    public static class DMathf
    {
        /// <summary>
        /// Multiply km/h by this to get m/s.
        /// </summary>
        public const float KmhToMs = 1f / 3.6f;

        /// <summary>
        /// Puts the value in the ring buffer at bufferIx, moves the index on and returns the mean
        /// of the buffer.
        /// </summary>
        public static float LowPassFilter(float value, ref float[] buffer, ref int bufferIx)
        {
            buffer[bufferIx] = value;
            bufferIx = (bufferIx + 1) % buffer.Length;
            float sum = 0f;
            for (int i = 0; i < buffer.Length; i++)
            {
                sum += buffer[i];
            }
            return sum / buffer.Length;
        }

        /// <summary>
        /// True when both are positive or zero, or both negative.
        /// </summary>
        public static bool SameSign(float a, float b)
        {
            return (a >= 0f) == (b >= 0f);
        }
    }
}
