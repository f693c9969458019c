namespace RSP
{
    /// <summary>
    /// The tuning shared by every power-up: energy cost to launch, cooldown, and how long and how
    /// strongly it acts on the car it hits.
    /// </summary>
    [System.Serializable]
    public class PowerSharedStats_smodel
    {
        public float energyCost;
        public float cooldown;
        public float effectInCarDuration;
        public float effectIntensity;
    }
}
