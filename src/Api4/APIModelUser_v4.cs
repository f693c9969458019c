/*
 * Serializable request and reply shapes for the user endpoints. These include login by device id,
 * registration, profile update, in-app purchase and ad-reward coins. APIModelUserData_Res pairs
 * the user's own data with the game-wide catalog, and APIUser_Ctrl_v4 reads it from both login and
 * register. UserData_pObjRes gathers every per-user sub-model: identity, statistics, profile,
 * status, driving stats, power-ups, characters, envelopes and store promotions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Api4
{
    /// <summary>
    /// Sent to user/login; the device id alone identifies the player.
    /// </summary>
    [Serializable]
    public class APIModelUserValidateLogin_Req
    {
        public string deviceId;
    }

    /// <summary>
    /// Sent to user/register with the name and push details chosen on first run.
    /// </summary>
    [Serializable]
    public class APIModelUserCreate_Req
    {
        public string deviceId;
        public string userName;
        public string deviceToken;
        public string deviceType;
    }

    /// <summary>
    /// Sent to user/update-profile; the reply echoes the new profile in APIModelUpdateUser_Res.
    /// </summary>
    [Serializable]
    public class APIModelUserUpdateData_Req
    {
        public string userName;
        public string image;
    }
    /// <summary>
    /// Reply for both login and register: the user's own data plus the general catalog from
    /// APIModelCategory_ctrl.
    /// </summary>
    [Serializable]
    public class APIModelUserData_Res
    {
        public UserData_pObjRes userData;
        public GeneralData_pObjRes generalParameters;
        public int serverCurrentTime;
        public bool ApiRespond;

    }
    [Serializable]
    public class APIModelUpdateUser_Res
    {
        public UserProfile_smodel userProfile;
        public int serverCurrentTime;
        public bool ApiRespond;
    }

    /// <summary>
    /// A fixed array rather than a List, unlike the other collections in these models.
    /// </summary>
    [Serializable]
    public class APIModelOpenCardPack_Res
    {
        public int packId;
        public int cardsCount;
        public int coins;
        public int categoryPoints;
        public PowerUpStats_smodel[] powerUpUses;
    }

    [Serializable]
    public class PowerUpStats_smodel
    {
        public int powerUpId;
        public int powerUses;
        public int powerLevelPoints;
    }
    /// <summary>
    /// Body for store/add-coins-by-ad, stating how many coins one ad view grants.
    /// </summary>
    [Serializable]
    public class APICoinsVideoGameplay_Req
    {
        public int coinsPerViewAds;
    }
    [Serializable]
    public class APICoinsVideoGameplay_Res
    {
        public bool ApiRespond;
        public UserStatus_smodel userStatus;
    }
    //Modelos

    [Serializable]
    public class UserData_pObjRes
    {
        /// <summary>
        /// The complete per-user state, combining every sub-model defined below.
        /// </summary>
        public string deviceId;
        public string accesToken;
        public UserPushNotification_smodel pushNotification;
        public User_smodel user;
        public UserStatistics_smodel statistics;
        public UserProfile_smodel profile;
        public UserStatus_smodel status;
        public DrivePerformance_smodel drivePerformance;
        public List<UserPowerUps_smodel> userPowerUps = new List<UserPowerUps_smodel>();
        /// <summary>
        /// Unlike userPowerUps, this list has no initializer, so a freshly constructed instance
        /// holds null here.
        /// </summary>
        public List<UserCharacter_smodel> userCharacters;
        public UserEnvelopes_smodel userEnvelopes;
        public UserStore_smodel userStore;
    }

    [Serializable]
    public class User_smodel
    {
        public int playerId;
    }

    [Serializable]
    public class UserPushNotification_smodel
    {
        public string deviceToken;
        public string deviceType;
    }

    [Serializable]
    public class UserStatistics_smodel
    {
        /// <summary>
        /// Counts of finishes per position, in the same pos1 to pos6 layout as
        /// CategoryPoints_smodel.
        /// </summary>
        public UserArrives_smodel arrives;
        public string lastRace;
        public int winStreak;
        public int loseStreak;
        public int characters;
        public int powerUps;
        public bool tutorialRealized;
        public bool tutorialEnvelopeOpened;
    }

    [Serializable]
    public class UserArrives_smodel
    {
        public int pos1;
        public int pos2;
        public int pos3;
        public int pos4;
        public int pos5;
        public int pos6;
    }

    [Serializable]
    public class UserProfile_smodel
    {
        public string userName;
        public string image;
    }

    [Serializable]
    public class UserAccountRecovery_smodel
    {
        public bool isMigratingAccount;
        public string recoveryCode;
        public string migratingAccountToken;
    }

    /// <summary>
    /// Coins, category progress and slot totals; many replies return this alone to refresh the
    /// wallet and category.
    /// </summary>
    [Serializable]
    public class UserStatus_smodel
    {
        public int totalCoins;
        public int categoryScore;
        public string categoryName;
        public int categoryCode;
        public int categoryRaces;
        public int totalPowerUpSlots;
        public int totalCharacterSlots;
    }


    [Serializable]
    public class DrivePerformance_smodel {
        public int driving;
        public int efficiency;
        public int reaction;
        public int aggressiveness;
    }
    [Serializable]
    public class UserCharacter_smodel
    {
        public int code;
        public bool isActive;
        public int levelId;
    }

    /// <summary>
    /// One owned power-up: its level, whether it is equipped, remaining and historical uses, xp,
    /// and nested AI statistics.
    /// </summary>
    [Serializable]
    public class UserPowerUps_smodel
    {
        public int code;
        public int levelId;
        public bool isActive;
        public int availableUses;
        public int xp;
        public int historicalUses;
        public UserPowerUpsIaStatistics iaStatistics;
    }
    [Serializable]
    public class UserPowerUpsIaStatistics{
        public string powerTag;
        public string powerType;
        public float avgDeltaTime;
        public float effectiveness;
        public int lastRaceUses;
        /// <summary>
        /// Three curves of value and time pairs; each starts empty rather than null.
        /// </summary>
        public List<PairValuesObj> racePosVsProbability = new List<PairValuesObj>();
        public List<PairValuesObj> raceAmountVsProbability = new List<PairValuesObj>();
        public List<PairValuesObj> contextVsProbability = new List<PairValuesObj>();
    }
    [Serializable]
    public class PairValuesObj
    {
        public float value;
        public float time;
    }
    /// <summary>
    /// Three single envelopes plus a list of slotted race envelopes.
    /// </summary>
    [Serializable]
    public class UserEnvelopes_smodel  {
        public UserEnvelop_smodel freeEnvelope;
        public UserEnvelop_smodel tutorialEnvelope;
        public UserEnvelop_smodel auxRaceEnvelope;
        public List<UserEnvelopSlot_smodel> raceEnvelopes = new List<UserEnvelopSlot_smodel>();

    }
    /// <summary>
    /// Ties an envelope to a numbered slot; the store's promotionEnvelopes reuse the same shape.
    /// </summary>
    [Serializable]
    public class UserEnvelopSlot_smodel
    {
        public int slot;
        public UserEnvelop_smodel envelope;
    }
    /// <summary>
    /// openId identifies this instance, and UserEnvelopForOpen_smodel sends it back when opening.
    /// </summary>
    [Serializable]
    public class UserEnvelop_smodel  {
        public int code;
        public int openId;
        public int startTime;
    }
    [Serializable]
    public class UserAvailableBet_smodel {
        public int pointsIfYouWin;
        public int pointsIfYouLose;
        public int rematchCost;
    }

    [Serializable]
    public class UserStore_smodel {
        public List<UserEnvelopSlot_smodel> promotionEnvelopes = new List<UserEnvelopSlot_smodel>();
    }
    /// <summary>
    /// Body for store/buy-inapp, holding one int for the acquired product.
    /// </summary>
    [Serializable]
    public class APIInApps_Req {
        public int inAppAcquired;
    }
    /// <summary>
    /// Also used as the parsed reply of the video-coins call, which returns the updated status the
    /// same way.
    /// </summary>
    [Serializable]
    public class APIInApps_Res {
        public bool ApiRespond;
        public UserStatus_smodel userStatus;
    }
}
