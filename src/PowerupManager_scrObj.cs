/*
 * Holds power-up models and rarity setups, with lookups by id, by tag and by rarity code. Power-up
 * lookups fall back to defaultPowerUp on a miss, but the rarity lookup has no default.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewPowerUpsManager", menuName = "GameSetup/PowerUps Manager", order = 13)]
public class PowerupManager_scrObj : ScriptableObject
{
    public List<RSP.PowerUpRarity_smodel> raritySetupPowerup;

    public RSP.PowerUp_smodel              defaultPowerUp;
    public List<RSP.PowerUp_smodel>        powerups;

    //=================================================================

    public bool Exists(int powerupId)
    {
        int index = powerups.FindIndex((RSP.PowerUp_smodel f) => { return f.id == powerupId; });
        return (index >= 0);
    }

    public bool GetPowerUp(int powerupId, out RSP.PowerUp_smodel powerup)
    {
        // Returns true with the first match by id; otherwise it returns false and hands back
        // defaultPowerUp.
        powerup = powerups.Find((RSP.PowerUp_smodel f) => { return f.id == powerupId; });
        if (powerup != null)
            return true;

        powerup = defaultPowerUp;
        return false;
    }

    public bool GetPowerUp(RSP.PowerUpTag powerupTag, out RSP.PowerUp_smodel powerup)
    {
        // Matches on powerUpTag with the same fallback; if two entries share a tag, the earlier
        // one wins.
        powerup = powerups.Find((RSP.PowerUp_smodel f) => { return f.powerUpTag == powerupTag; });
        if (powerup != null)
            return true;

        powerup = defaultPowerUp;
        return false;
    }

    public bool GetRarityPowerUp(int rarityCode, out RSP.PowerUpRarity_smodel raritySetup)
    {
        // Compares against the rarity enum's integer value. Unlike the power-up lookups, a miss
        // leaves the out value null, so callers must check the result before using it.
        raritySetup = raritySetupPowerup.Find((RSP.PowerUpRarity_smodel f) => { return (int)f.powerupRarity == rarityCode; });
        if (raritySetup != null)
            return true;

        return false;
    }
}
