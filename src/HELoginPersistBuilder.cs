/*
 * Seeds the current session with power-up data from a bundled login JSON string, then sets the
 * gameplay mode to multiplayer duel. Awake uses the inspector's execution mode to decide whether
 * to run the static WritePersistence, which can also be called directly. The session's userData
 * must already exist, since only its power-up list is replaced.
 */
using UnityEngine;
using System.Collections.Generic;

public class HELoginPersistBuilder : MonoBehaviour
{
    public enum ExecutionMode { EditorOnly, EditorAndBuilds, Neither }

    [SerializeField] private bool        defaultValuesUsed;
    [SerializeField] private ExecutionMode executeIn;

    [SerializeField] private List<Api4.ChallengeOpponent_pRes> opponents;

    [SerializeField] private static RSP.PowerUpTag[]  workingPower = new RSP.PowerUpTag[]
    {
        RSP.PowerUpTag.Turbo            ,
        RSP.PowerUpTag.Shield           ,
        RSP.PowerUpTag.ExplosiveEggs    ,
        RSP.PowerUpTag.OilSplash        ,
        RSP.PowerUpTag.Bubble           ,
        RSP.PowerUpTag.Gum              ,
        RSP.PowerUpTag.Coconuts         ,
        RSP.PowerUpTag.Freeze           ,
        RSP.PowerUpTag.MegaRocket       ,
        RSP.PowerUpTag.Wave             ,
        RSP.PowerUpTag.Fireball         ,
        RSP.PowerUpTag.Spikes           ,
        RSP.PowerUpTag.GoldenFly        ,
        RSP.PowerUpTag.Twister          ,
        RSP.PowerUpTag.Flash            ,
        RSP.PowerUpTag.ThunderStorm     ,
        RSP.PowerUpTag.Grenada          ,
        RSP.PowerUpTag.PixelWave        , 
        RSP.PowerUpTag.Totem
    };

    /// <summary>
    /// Unity does not serialize static fields, so this list comes only from its initializer.
    /// Power-ups whose code equals a listed tag's integer value are stripped after loading.
    /// </summary>
    [SerializeField] private static RSP.PowerUpTag[]  bannedPower = new RSP.PowerUpTag[]
    {
    };

    private void Awake()
    {
        // EditorAndBuilds always writes here; EditorOnly writes only in the editor; Neither does nothing.
        if (executeIn == ExecutionMode.EditorAndBuilds)
            WritePersistence();
        else if (executeIn == ExecutionMode.EditorOnly)
        {
            if (Application.isEditor)
                WritePersistence();
        }
    }

    public static void WritePersistence()
    {
        {
            // The whole login response is parsed, but only the user's power-ups are kept; general
            // parameters and the rest of userData stay as they were in the session.
            Api4.APIModelUserData_Res neededData = JsonUtility.FromJson<Api4.APIModelUserData_Res>(HE_BurnedDataBaseJson.jsonLogin);
            // Replaces the session's list with the parsed one, so the removals below act on the
            // freshly loaded list.
            CurrSession_persist.userData.userPowerUps = neededData.userData.userPowerUps;

            for (int i = 0; i < bannedPower.Length; i++)
            {
                // Find returns the first match and Remove drops just that one, so if the list held
                // two entries with the same banned code, one would remain after this pass.
                var powerupToRemove = CurrSession_persist.userData.userPowerUps.Find((Api4.UserPowerUps_smodel f) => { return f.code == (int)bannedPower[i]; });
                if (powerupToRemove != null)
                {
                    CurrSession_persist.userData.userPowerUps.Remove(powerupToRemove);
                }
            }
        }
        CurrSession_persist.gameplayMode = RSP.GameplayMode.MultiplayerDuel;
    }
}
