namespace RSP
{
    /// <summary>
    /// One racer's race as it runs and ends: who, position, coins, powers launched and race time.
    /// </summary>
    [System.Serializable]
    public class UserGameplayInfo_smodel
    {
        public UserInfo_smodel userInfo;
        public int racePosition;
        public int coinsCollected;
        public int powersLaunchedCount;
        public float timeOfRaceRecorded;
    }
}
