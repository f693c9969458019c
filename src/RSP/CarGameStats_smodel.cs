namespace RSP
{
    /// <summary>
    /// The race's car speeds: cruising, burnout turbo and the slow-down after a crash.
    /// </summary>
    [System.Serializable]
    public class CarGameStats_smodel
    {
        public float standardSpeedKmh;
        public float burnoutTurboSpeedKmh;
        public float burnoutEffectDuration;
        public float crashDownSpeedKmh;
        public float crashDownSpeedDuration;
    }
}
