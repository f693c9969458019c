namespace RSP
{
    /// <summary>
    /// A power-up as the session sees it: the game's definition and the user's copy (level, uses,
    /// experience) of the same code.
    /// </summary>
    [System.Serializable]
    public class PowerUpInfo_smodel
    {
        public Api4.GamePowerUp_smodel gamePowerUpInfo;
        public Api4.UserPowerUps_smodel userPowerUpInfo;
    }
}
