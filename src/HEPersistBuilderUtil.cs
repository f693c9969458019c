/*
 * Adds fixed sets of characters and power-ups to the current session's data. Any code already
 * present is skipped, so each method can run repeatedly without making duplicates. Both methods
 * need CurrSession_persist's userData set beforehand, and AddPowerups also needs its gameData.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HEPersistBuilderUtil
{
    public static bool isCreatedPU = false;

    public static void UnlockCharacters()
    {
        int[] charactersIndexes = new int[]
        {
            1,2,3,9,16
        };

        for (int i = 0; i < charactersIndexes.Length; i++)
        {
            var newCar = new Api4.UserCharacter_smodel();
            newCar.code = charactersIndexes[i];
            newCar.isActive = false;
            newCar.levelId = 1;

            // A code the user already owns keeps its existing entry untouched; only absent codes
            // are added, inactive at level 1.
            if (CurrSession_persist.userData.userCharacters.Find((f) => { return f.code == newCar.code; }) == null)
            {
                CurrSession_persist.userData.userCharacters.Add(newCar);
            }

        }
    }

    public static void AddPowerups()
    {
        DDebug.Log("HEPersistBuilderUtil: AGREGANDO POWERUPS", LorbeNix.DHTMLColor.Blue_Powderblue);

        // indexes and names are read in pairs by position, so both arrays must stay the same
        // length. Code 13 gets the name Bubble, code 14 Gum, and so on through code 36.
        int[] indexes = new int[] { 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36 };
        string[] names = new string[] { "Bubble", "Gum", "Grenada", "Coins", "Fireball", "Oil", "Rockets", "Bomb", "SuperShield", "Superpower", "Punk", "Partyman", "Clay", "Turista", "Niche", "Tito", "Pro", "Luchador", "Conejo", "Mexicano", "Momia", "Gamer", "Loco", "Malito" };
        string type = "simple";

        for (int i = 0; i < indexes.Length; i++)
        {
            Api4.GamePowerUp_smodel newPowerup = new Api4.GamePowerUp_smodel();
            newPowerup.code     = indexes[i];
            newPowerup.tagName  = names[i];
            newPowerup.type     = type;

            // Each definition gets an empty level list rather than null.
            newPowerup.levels   = new List<Api4.PoweUpLevel_smodel>();
            newPowerup.levels.Clear();

            // Game definitions are added in this first pass and user entries in the second; a code
            // already defined in gameData is left as it is.
            if (CurrSession_persist.gameData.gamePowerUps.Find((f) => { return f.code == newPowerup.code; }) == null)
            {
                CurrSession_persist.gameData.gamePowerUps.Add(newPowerup);
            }
        }

        for (int i = 0; i < indexes.Length; i++)
        {
            // User copies start inactive at level 1 with 400 uses, and a code the user already
            // owns keeps its current values.
            var newUserPowerup = new Api4.UserPowerUps_smodel();
            newUserPowerup.code             = indexes[i];
            newUserPowerup.levelId          = 1;
            newUserPowerup.isActive         = false;
            newUserPowerup.availableUses    = 400;

            if (CurrSession_persist.userData.userPowerUps.Find((f) => { return f.code == newUserPowerup.code; }) == null)
            {
                CurrSession_persist.userData.userPowerUps.Add(newUserPowerup);
            }
        }
    }
}
