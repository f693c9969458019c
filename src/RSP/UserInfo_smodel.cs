namespace RSP
{
    /// <summary>
    /// A racer's identity for the race: player id, profile and status (category, coins).
    /// </summary>
    [System.Serializable]
    public class UserInfo_smodel
    {
        public int playerId;
        public Api4.UserProfile_smodel userProfile;
        public Api4.UserStatus_smodel userStatus;
    }
}
