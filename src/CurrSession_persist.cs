using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Api4;
using RSP;

/// <summary>
/// The signed-in session that every screen reads: the server's user and game data, the server
/// clock, the car and power-ups selected, the envelopes, the race's rivals, and the app data kept
/// on the device.
/// </summary>
public static class CurrSession_persist
{
    #region Device and login
    public static string        deviceId;
    public static string        deviceToken;
    public static bool          isRunningOnEditor;
    public static GameplayMode  gameplayMode;
    #endregion

    #region Server data
    public static UserData_pObjRes                  userData;
    public static GeneralData_pObjRes               gameData;
    public static UserStatus_smodel                 newUserStatus;

    public static List<ChallengeOpponent_pRes>      opponents;
    public static int                               oponentSelected;
    public static int                               currentLevel;

    public static Ranking_Res                       rankingInfo = new Ranking_Res();
    public static bool                              isRankingUpdate;

    /// <summary>
    /// The envelope won in the last race, and the content of the last envelope opened.
    /// </summary>
    public static UserEnvelop_smodel                userEnvelopeWon;
    public static EnvelopContent_smodel             lastEnvelopContentWon = new EnvelopContent_smodel();
    #endregion

    #region Server clock
    private static int   m_serverTime;
    private static float m_serverTimeSetAt;

    /// <summary>
    /// The server's Unix time as the last answer gave it; setting it restarts the clock from it.
    /// </summary>
    public static int currServerTime
    {
        get { return m_serverTime; }
        set
        {
            m_serverTime = value;
            m_serverTimeSetAt = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// The one clock of the session: the last server time plus the whole seconds run since it was
    /// set.
    /// </summary>
    public static int currentUnixTime
    {
        get { return m_serverTime + Mathf.FloorToInt(Mathf.Max(0f, Time.realtimeSinceStartup - m_serverTimeSetAt)); }
    }
    #endregion

    #region App data (device)
    private const string AppDataFileName = "AppData.json";

    public static AppData_smodel appData = new AppData_smodel();

    /// <summary>
    /// The app data file, in the app's folder on the device.
    /// </summary>
    private static string appDataPath
    {
        get { return Path.Combine(Application.persistentDataPath, AppDataFileName); }
    }

    public static void SaveAppData()
    {
        File.WriteAllText(appDataPath, JsonUtility.ToJson(appData, true));
    }

    /// <summary>
    /// Reads the saved app data; with no saved file (or an unreadable one) the current data stays.
    /// </summary>
    public static void LoadSavedAppData()
    {
        if (!File.Exists(appDataPath))
        {
            return;
        }
        try
        {
            AppData_smodel loaded = JsonUtility.FromJson<AppData_smodel>(File.ReadAllText(appDataPath));
            if (loaded != null)
            {
                appData = loaded;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("CurrSession: app data not readable: " + e.Message);
        }
    }
    #endregion

    #region Funds
    public static bool HaveEnoughFunds(int cost)
    {
        return userData != null && userData.status != null && userData.status.totalCoins >= cost;
    }
    #endregion

    #region Car selection
    public static CharacterTag      currentCharSelected;
    public static CarInfo_smodel    currCarInfoSelected;

    /// <summary>
    /// Fills the car's info from the game and user data; true only when the game defines the code
    /// and the user owns it. The info is filled either way (userCarInfo null when not owned).
    /// </summary>
    public static bool GetCarInfo(int code, out CarInfo_smodel carInfo)
    {
        carInfo = new CarInfo_smodel();
        carInfo.characterTag = (CharacterTag)code;
        carInfo.gameCarInfo = FindGameCharacter(code);
        carInfo.userCarInfo = FindUserCharacter(code);
        return carInfo.gameCarInfo != null && carInfo.userCarInfo != null;
    }

    /// <summary>
    /// Makes the user's car of that code the only active one; a code the user does not own
    /// changes nothing.
    /// </summary>
    public static void SelectCar(int code)
    {
        if (userData == null || FindUserCharacter(code) == null)
        {
            Debug.Log("CurrSession: car " + code + " not owned, selection kept.");
            return;
        }
        for (int i = 0; i < userData.userCharacters.Count; i++)
        {
            userData.userCharacters[i].isActive = (userData.userCharacters[i].code == code);
        }
        UpdateSelectedCar();
    }

    /// <summary>
    /// Reads the selected car back from the user data: the active car, else the first owned one
    /// (which becomes active).
    /// </summary>
    public static void UpdateSelectedCar()
    {
        currCarInfoSelected = null;
        if (userData == null || userData.userCharacters == null || userData.userCharacters.Count == 0)
        {
            return;
        }
        UserCharacter_smodel selected = userData.userCharacters.Find((UserCharacter_smodel f) => { return f.isActive; });
        if (selected == null)
        {
            selected = userData.userCharacters[0];
            selected.isActive = true;
        }
        currentCharSelected = (CharacterTag)selected.code;
        GetCarInfo(selected.code, out currCarInfoSelected);
    }
    #endregion

    #region Power-up selection
    /// <summary>
    /// The power-ups equipped, by slot.
    /// </summary>
    public static List<PowerUpTag>              currPowerupsSelected = new List<PowerUpTag>();
    public static List<PowerUpInfo_smodel>      currPowerUpsInfoSelected = new List<PowerUpInfo_smodel>();

    /// <summary>
    /// Fills the power-up's info from the game and user data. True (unlocked) only when the game
    /// defines the code and the user owns it; when not owned, userPowerUpInfo is a copy of that
    /// code with no level and no uses.
    /// </summary>
    public static bool GetPowerUpInfo(int code, out PowerUpInfo_smodel powerUpInfo)
    {
        UserPowerUps_smodel owned = FindUserPowerUp(code);
        powerUpInfo = new PowerUpInfo_smodel();
        powerUpInfo.gamePowerUpInfo = FindGamePowerUp(code);
        powerUpInfo.userPowerUpInfo = owned;
        if (owned == null)
        {
            powerUpInfo.userPowerUpInfo = new UserPowerUps_smodel();
            powerUpInfo.userPowerUpInfo.code = code;
        }
        return owned != null && powerUpInfo.gamePowerUpInfo != null;
    }

    public static bool GetGamePowerUpInfo(int code, out GamePowerUp_smodel gamePowerUp)
    {
        gamePowerUp = FindGamePowerUp(code);
        return gamePowerUp != null;
    }

    /// <summary>
    /// True when the user owns that game power-up.
    /// </summary>
    public static bool IsPowerUpUnlocked(GamePowerUp_smodel gamePowerUp)
    {
        return gamePowerUp != null && FindUserPowerUp(gamePowerUp.code) != null;
    }

    /// <summary>
    /// The levels (experience and coins needed) of a rarity code.
    /// </summary>
    public static bool GetPowerupInfoExperience(int rarityCode, out GamePoweUpRarity_smodel rarity)
    {
        rarity = null;
        if (gameData != null && gameData.gamePowerUpRarities != null)
        {
            rarity = gameData.gamePowerUpRarities.Find((GamePoweUpRarity_smodel f) => { return f.code == rarityCode; });
        }
        return rarity != null;
    }

    /// <summary>
    /// Equips an owned power-up in a slot (a slot past the last one adds a slot). The power-up
    /// that was in the slot is unequipped, unless the new one came from another slot: then the two
    /// swap slots. A power-up the user does not own changes nothing.
    /// </summary>
    public static void SelectPowerUp(int code, int slot)
    {
        UserPowerUps_smodel owned = FindUserPowerUp(code);
        if (owned == null || slot < 0)
        {
            Debug.Log("CurrSession: power-up " + code + " not owned, selection kept.");
            return;
        }
        PowerUpTag tag = (PowerUpTag)code;
        int fromSlot = currPowerupsSelected.IndexOf(tag);
        if (slot >= currPowerupsSelected.Count)
        {
            if (fromSlot >= 0)
            {
                currPowerupsSelected.RemoveAt(fromSlot);
            }
            currPowerupsSelected.Add(tag);
        }
        else
        {
            PowerUpTag previous = currPowerupsSelected[slot];
            if (fromSlot >= 0)
            {
                currPowerupsSelected[fromSlot] = previous;
            }
            else
            {
                UserPowerUps_smodel previousOwned = FindUserPowerUp((int)previous);
                if (previousOwned != null)
                {
                    previousOwned.isActive = false;
                }
            }
            currPowerupsSelected[slot] = tag;
        }
        owned.isActive = true;
        UpdateSelectedPowerUps();
    }

    /// <summary>
    /// Reads the equipped power-ups back from the user data: slots keep their order while their
    /// power-up is still owned and active; other active power-ups fill the following slots.
    /// </summary>
    public static void UpdateSelectedPowerUps()
    {
        List<PowerUpTag> selected = new List<PowerUpTag>();
        if (userData != null && userData.userPowerUps != null)
        {
            for (int i = 0; i < currPowerupsSelected.Count; i++)
            {
                UserPowerUps_smodel owned = FindUserPowerUp((int)currPowerupsSelected[i]);
                if (owned != null && owned.isActive && !selected.Contains(currPowerupsSelected[i]))
                {
                    selected.Add(currPowerupsSelected[i]);
                }
            }
            for (int i = 0; i < userData.userPowerUps.Count; i++)
            {
                PowerUpTag tag = (PowerUpTag)userData.userPowerUps[i].code;
                if (userData.userPowerUps[i].isActive && !selected.Contains(tag))
                {
                    selected.Add(tag);
                }
            }
        }

        currPowerupsSelected = selected;
        currPowerUpsInfoSelected = new List<PowerUpInfo_smodel>(selected.Count);
        for (int i = 0; i < selected.Count; i++)
        {
            PowerUpInfo_smodel info;
            GetPowerUpInfo((int)selected[i], out info);
            currPowerUpsInfoSelected.Add(info);
        }
    }

    /// <summary>
    /// The user's copies of the equipped power-ups (uses left after the race), as sent to the
    /// server after a race.
    /// </summary>
    public static List<UserPowerUps_smodel> GetUserPowerUpInfoUsed()
    {
        List<UserPowerUps_smodel> used = new List<UserPowerUps_smodel>(currPowerUpsInfoSelected.Count);
        for (int i = 0; i < currPowerUpsInfoSelected.Count; i++)
        {
            used.Add(currPowerUpsInfoSelected[i].userPowerUpInfo);
        }
        return used;
    }
    #endregion

    #region Envelopes
    /// <summary>
    /// A race envelope by its open id: in a garage slot, or won while every slot was full.
    /// </summary>
    public static bool GetEnvelopInfo(int openId, out EnvelopInfo_smodel envelopInfo)
    {
        UserEnvelop_smodel found = null;
        if (userData != null && userData.userEnvelopes != null)
        {
            found = FindInSlots(userData.userEnvelopes.raceEnvelopes, openId) ?? MatchOpenId(userData.userEnvelopes.auxRaceEnvelope, openId);
        }
        return BuildEnvelopInfo(found, out envelopInfo);
    }

    public static bool GetFreeEnvelopInfo(int openId, out EnvelopInfo_smodel envelopInfo)
    {
        return BuildEnvelopInfo(MatchOpenId(userData != null && userData.userEnvelopes != null ? userData.userEnvelopes.freeEnvelope : null, openId), out envelopInfo);
    }

    public static bool GetTutorialEnvelopInfo(int openId, out EnvelopInfo_smodel envelopInfo)
    {
        return BuildEnvelopInfo(MatchOpenId(userData != null && userData.userEnvelopes != null ? userData.userEnvelopes.tutorialEnvelope : null, openId), out envelopInfo);
    }

    /// <summary>
    /// The envelope won while every garage slot was full.
    /// </summary>
    public static bool GetAuxEnvelopInfo(int openId, out EnvelopInfo_smodel envelopInfo)
    {
        return BuildEnvelopInfo(MatchOpenId(userData != null && userData.userEnvelopes != null ? userData.userEnvelopes.auxRaceEnvelope : null, openId), out envelopInfo);
    }

    /// <summary>
    /// A store promotion envelope by its open id.
    /// </summary>
    public static bool GetStoreEnvelopInfo(int openId, out EnvelopInfo_smodel envelopInfo)
    {
        UserEnvelop_smodel found = null;
        if (userData != null && userData.userStore != null)
        {
            found = FindInSlots(userData.userStore.promotionEnvelopes, openId);
        }
        return BuildEnvelopInfo(found, out envelopInfo);
    }

    /// <summary>
    /// Forgets the won envelope and the opened content once it has all been shown.
    /// </summary>
    public static void CleanWonEnvelop()
    {
        lastEnvelopContentWon = new EnvelopContent_smodel();
        userEnvelopeWon = null;
    }

    private static UserEnvelop_smodel FindInSlots(List<UserEnvelopSlot_smodel> slots, int openId)
    {
        if (slots == null)
        {
            return null;
        }
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] != null && MatchOpenId(slots[i].envelope, openId) != null)
            {
                return slots[i].envelope;
            }
        }
        return null;
    }

    private static UserEnvelop_smodel MatchOpenId(UserEnvelop_smodel envelope, int openId)
    {
        return (envelope != null && envelope.openId == openId) ? envelope : null;
    }

    /// <summary>
    /// Pairs the user's envelope with the game's definition of its code; null and false when
    /// either is missing.
    /// </summary>
    private static bool BuildEnvelopInfo(UserEnvelop_smodel userEnvelope, out EnvelopInfo_smodel envelopInfo)
    {
        envelopInfo = null;
        if (userEnvelope == null || gameData == null || gameData.gameEnvelopes == null)
        {
            return false;
        }
        GameEnvelop_smodel gameEnvelope = gameData.gameEnvelopes.Find((GameEnvelop_smodel f) => { return f.code == userEnvelope.code; });
        if (gameEnvelope == null)
        {
            return false;
        }
        envelopInfo = new EnvelopInfo_smodel();
        envelopInfo.gameEnvelopeInfo = gameEnvelope;
        envelopInfo.userEnvelopeInfo = userEnvelope;
        return true;
    }
    #endregion

    #region Race: player
    public static UserInfo_smodel GPPlayerGetUserInfo()
    {
        return MakeUserInfo(userData.user, userData.profile, userData.status);
    }

    public static int GPPlayerPowerUpsCount()
    {
        return currPowerUpsInfoSelected.Count;
    }

    public static PowerUpInfo_smodel GPPlayerGetPowerUp(int index)
    {
        return currPowerUpsInfoSelected[index];
    }

    /// <summary>
    /// Takes uses from the user's stock of that power-up (never below 0) and returns the uses
    /// left; 0 when the user does not own it.
    /// </summary>
    public static int GPPlayerConsumePowerUp(PowerUpTag powerTag, int uses)
    {
        UserPowerUps_smodel owned = FindUserPowerUp((int)powerTag);
        if (owned == null)
        {
            return 0;
        }
        owned.availableUses = Mathf.Max(0, owned.availableUses - uses);
        return owned.availableUses;
    }
    #endregion

    #region Race: rivals
    public static UserInfo_smodel GPRivalGetUserInfo(int rivalIx)
    {
        ChallengeOpponent_pRes rival = opponents[rivalIx];
        return MakeUserInfo(rival.user, rival.profile, rival.status);
    }

    public static CarInfo_smodel GPRivalGetCarInfo(int rivalIx)
    {
        UserCharacter_smodel rivalCar = opponents[rivalIx].charUserSelected;
        CarInfo_smodel carInfo = new CarInfo_smodel();
        carInfo.characterTag = (CharacterTag)rivalCar.code;
        carInfo.gameCarInfo = FindGameCharacter(rivalCar.code);
        carInfo.userCarInfo = rivalCar;
        return carInfo;
    }

    /// <summary>
    /// The rival's equipped (active) power-ups.
    /// </summary>
    public static int GPRivalPowerUpsCount(int rivalIx)
    {
        return RivalActivePowerUps(rivalIx).Count;
    }

    public static PowerUpInfo_smodel GPRivalGetPowerUp(int rivalIx, int powerIx)
    {
        PowerUpInfo_smodel info = new PowerUpInfo_smodel();
        info.userPowerUpInfo = RivalActivePowerUps(rivalIx)[powerIx];
        info.gamePowerUpInfo = FindGamePowerUp(info.userPowerUpInfo.code);
        return info;
    }

    private static List<UserPowerUps_smodel> RivalActivePowerUps(int rivalIx)
    {
        List<UserPowerUps_smodel> all = opponents[rivalIx].userPowerUps;
        return all == null ? new List<UserPowerUps_smodel>(0) : all.FindAll((UserPowerUps_smodel f) => { return f.isActive; });
    }
    #endregion

    #region Look-ups
    private static UserInfo_smodel MakeUserInfo(User_smodel user, UserProfile_smodel profile, UserStatus_smodel status)
    {
        UserInfo_smodel info = new UserInfo_smodel();
        info.playerId = user != null ? user.playerId : 0;
        info.userProfile = profile;
        info.userStatus = status;
        return info;
    }

    private static UserPowerUps_smodel FindUserPowerUp(int code)
    {
        if (userData == null || userData.userPowerUps == null)
        {
            return null;
        }
        return userData.userPowerUps.Find((UserPowerUps_smodel f) => { return f.code == code; });
    }

    private static GamePowerUp_smodel FindGamePowerUp(int code)
    {
        if (gameData == null || gameData.gamePowerUps == null)
        {
            return null;
        }
        return gameData.gamePowerUps.Find((GamePowerUp_smodel f) => { return f.code == code; });
    }

    private static UserCharacter_smodel FindUserCharacter(int code)
    {
        if (userData == null || userData.userCharacters == null)
        {
            return null;
        }
        return userData.userCharacters.Find((UserCharacter_smodel f) => { return f.code == code; });
    }

    private static GameCharacter_smodel FindGameCharacter(int code)
    {
        if (gameData == null || gameData.gameCharacters == null)
        {
            return null;
        }
        return gameData.gameCharacters.Find((GameCharacter_smodel f) => { return f.code == code; });
    }
    #endregion
}
