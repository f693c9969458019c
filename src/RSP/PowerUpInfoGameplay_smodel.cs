using UnityEngine;

namespace RSP
{
    /// <summary>
    /// A power-up as a car carries it into a race: uses left, the stats of the user's level, the
    /// race prefab and the button's art.
    /// </summary>
    [System.Serializable]
    public class PowerUpInfoGameplay_smodel
    {
        public PowerUpTag powerUpTag;
        public int availableUses;
        public PowerSharedStats_smodel powerStats = new PowerSharedStats_smodel();

        public GameObject gameplayPrefab;
        public Sprite iconMini;
        public Sprite btnBorder;
        public Color iconBgColor = Color.white;

        /// <summary>
        /// Stats come from the game definition's level matching the user's level (energy cost,
        /// cooldown, effect time and strength); with no such level they stay 0, which keeps the
        /// prefab's own values. Prefab and art come from the data asset (its default power-up when
        /// the code is unknown).
        /// </summary>
        public PowerUpInfoGameplay_smodel(PowerUpInfo_smodel powerUpInfo, PowerupManager_scrObj powerupManager)
        {
            Api4.UserPowerUps_smodel userPowerUp = powerUpInfo.userPowerUpInfo;
            powerUpTag = (PowerUpTag)userPowerUp.code;
            availableUses = userPowerUp.availableUses;

            if (powerUpInfo.gamePowerUpInfo != null && powerUpInfo.gamePowerUpInfo.levels != null)
            {
                Api4.PoweUpLevel_smodel level = powerUpInfo.gamePowerUpInfo.levels.Find((Api4.PoweUpLevel_smodel f) => { return f.code == userPowerUp.levelId; });
                if (level != null)
                {
                    powerStats.energyCost = level.costInRays;
                    powerStats.cooldown = level.cooldown;
                    powerStats.effectInCarDuration = level.effectDuration;
                    powerStats.effectIntensity = level.damageOnSpeed;
                }
            }

            PowerUp_smodel powerUp;
            powerupManager.GetPowerUp(userPowerUp.code, out powerUp);
            if (powerUp != null)
            {
                gameplayPrefab = powerUp.gameplayPrefab;
                iconMini = powerUp.iconMini;
                btnBorder = powerUp.borderType;
                iconBgColor = powerUp.bgPowerupColor;
            }
        }
    }
}
