using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Tests of the static session: it starts empty (or from the game's built-in login) and is
    /// emptied again afterwards, with the devices' app data removed.
    /// </summary>
    public abstract class SessionTest : EngineTest, System.IDisposable
    {
        /// <summary>The server time written in HE_BurnedDataBaseJson.</summary>
        protected const int LoginTime = 1700000000;

        protected static string AppDataFile { get { return Path.Combine(Application.persistentDataPath, "AppData.json"); } }

        protected SessionTest()
        {
            ResetSession();
        }

        public new void Dispose()
        {
            ResetSession();
            base.Dispose();
        }

        /// <summary>Fills the session as a login answer does (APIDataBase_Ctrl.ValidateUser_Res).</summary>
        protected static void LoginFromBurnedJson()
        {
            Api4.APIModelUserData_Res res = JsonUtility.FromJson<Api4.APIModelUserData_Res>(HE_BurnedDataBaseJson.jsonLogin2);
            CurrSession_persist.gameData = res.generalParameters;
            CurrSession_persist.userData = res.userData;
            CurrSession_persist.currServerTime = res.serverCurrentTime;
        }

        static void ResetSession()
        {
            CurrSession_persist.userData = null;
            CurrSession_persist.gameData = null;
            CurrSession_persist.opponents = null;
            CurrSession_persist.newUserStatus = null;
            CurrSession_persist.userEnvelopeWon = null;
            CurrSession_persist.lastEnvelopContentWon = new Api4.EnvelopContent_smodel();
            CurrSession_persist.rankingInfo = new Api4.Ranking_Res();
            CurrSession_persist.currServerTime = 0;
            CurrSession_persist.appData = new RSP.AppData_smodel();
            CurrSession_persist.currentCharSelected = default(RSP.CharacterTag);
            CurrSession_persist.currCarInfoSelected = null;
            CurrSession_persist.currPowerupsSelected = new List<RSP.PowerUpTag>();
            CurrSession_persist.currPowerUpsInfoSelected = new List<RSP.PowerUpInfo_smodel>();
            CurrSession_persist.gameplayMode = default(RSP.GameplayMode);
            CurrSession_persist.deviceId = null;
            CurrSession_persist.deviceToken = null;
            // Every device's app data goes.
            Directory.Delete(Path.GetDirectoryName(Application.persistentDataPath), true);
        }
    }
}
