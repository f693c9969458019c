// Game server stand-in (not the real server): the JSON shapes it reads and writes. Field names are
// the ones of the client's Api4 models, exactly (System.Text.Json, fields included, no renaming).
using System.Collections.Generic;

namespace GameServer
{
    // ---- game parameters (gameparams.json) ----

    public class GameParams
    {
        /// <summary>Sent as is to the client in the login/register answer (Api4.GeneralData_pObjRes).</summary>
        public GeneralData generalParameters = new GeneralData();
        public NewPlayerParams newPlayer = new NewPlayerParams();
        public List<EnvelopeReward> envelopeRewards = new List<EnvelopeReward>();
        public List<EnvelopeDrop> raceEnvelopeDrops = new List<EnvelopeDrop>();
        /// <summary>A race ended at this position or better wins an envelope.</summary>
        public int raceEnvelopeMaxPosition = 1;
        public int maxCoinsPerRace = 1000;
        public int maxCoinsPerAd = 1000;
        public int coinsPerVideo = 200;
        /// <summary>The coins of the store's packs, by product number 1 to 4 (the store's own amounts).</summary>
        public List<int> inAppCoins = new List<int> { 2000, 12000, 30000, 70000 };
        public int opponentsCount = 5;
        public int rankingListSize = 50;
        public int rankingPeriod = 604800;
        public List<string> botNames = new List<string>();
    }

    public class NewPlayerParams
    {
        public int coins;
        public int categoryCode = 1;
        public List<int> powerUps = new List<int>();
        public int powerUpUses;
        public List<int> characters = new List<int>();
        public int raceEnvelopeSlots = 4;
        public int freeEnvelopeCode;
        public int tutorialEnvelopeCode;
        public List<int> storeEnvelopes = new List<int>();
        public DrivePerformance drivePerformance = new DrivePerformance();
    }

    /// <summary>What opening an envelope of this code grants (server-side only).</summary>
    public class EnvelopeReward
    {
        public int code;
        public int coinsMin;
        public int coinsMax;
        public int powerUpCards;
        public int usesMin;
        public int usesMax;
        public int xpMin;
        public int xpMax;
        public double newPowerUpChance;
        public double newCharacterChance;
    }

    public class EnvelopeDrop
    {
        public int code;
        public int weight;
    }

    public class GeneralData
    {
        public List<GamePowerUp> gamePowerUps = new List<GamePowerUp>();
        public List<GamePowerUpRarity> gamePowerUpRarities = new List<GamePowerUpRarity>();
        public List<GameCharacter> gameCharacters = new List<GameCharacter>();
        public List<GameCategory> gameCategories = new List<GameCategory>();
        public List<GameEnvelope> gameEnvelopes = new List<GameEnvelope>();
    }

    public class GameCharacter
    {
        public int code;
        public string tagName = "";
        public string displayName = "";
        public string characterCategory = "";
        public string specialPowerUpCode = "";
    }

    public class GamePowerUp
    {
        public int code;
        public string tagName = "";
        public string displayName = "";
        public string description = "";
        public int rarityCode;
        public string type = "";
        public List<PowerUpLevel> levels = new List<PowerUpLevel>();
    }

    public class PowerUpLevel
    {
        public int code;
        public float costInRays;
        public float cooldown;
        public float effectDuration;
        public float damageOnSpeed;
        public float moveSpeedKmh;
    }

    public class GamePowerUpRarity
    {
        public int code;
        public string name = "";
        public List<PowerUpRarityLevel> levels = new List<PowerUpRarityLevel>();
    }

    public class PowerUpRarityLevel
    {
        public int code;
        public int xpNeeded;
        public int coinsNeeded;
    }

    public class GameEnvelope
    {
        public int code;
        public string name = "";
        public int timeUnlock;
        public int timeUnlockFree;
        public int costUnlock;
        public int purchaseCost;
        public bool canPurchaseWithVideoGameplay;
        public int purchaseCostGameplay;
        public int costPerUnitTime;
    }

    public class GameCategory
    {
        public int code;
        public string name = "";
        public CategoryPoints points = new CategoryPoints();
        public int powerUpSlots;
        public int characterSlots;
        public int pointsCategoryWon;
        public int pointsCategoryMaintain;
        public int races;
    }

    public class CategoryPoints
    {
        public int pos1;
        public int pos2;
        public int pos3;
        public int pos4;
        public int pos5;
        public int pos6;

        public int ForPosition(int position)
        {
            switch (position)
            {
                case 1: return pos1;
                case 2: return pos2;
                case 3: return pos3;
                case 4: return pos4;
                case 5: return pos5;
                case 6: return pos6;
                default: return 0;
            }
        }
    }

    // ---- players (players.json): one record is the client's Api4.UserData_pObjRes ----

    public class PlayerStore
    {
        public int nextPlayerId = 1;
        public int nextOpenId = 1;
        public List<UserData> players = new List<UserData>();
    }

    public class UserData
    {
        public string deviceId = "";
        public string accesToken = "";
        public PushNotification pushNotification = new PushNotification();
        public User user = new User();
        public UserStatistics statistics = new UserStatistics();
        public UserProfile profile = new UserProfile();
        public UserStatus status = new UserStatus();
        public DrivePerformance drivePerformance = new DrivePerformance();
        public List<UserPowerUp> userPowerUps = new List<UserPowerUp>();
        public List<UserCharacter> userCharacters = new List<UserCharacter>();
        public UserEnvelopes userEnvelopes = new UserEnvelopes();
        public UserStore userStore = new UserStore();
    }

    public class User
    {
        public int playerId;
    }

    public class PushNotification
    {
        public string deviceToken = "";
        public string deviceType = "";
    }

    public class UserStatistics
    {
        public UserArrives arrives = new UserArrives();
        public string lastRace = "";
        public int winStreak;
        public int loseStreak;
        public int characters;
        public int powerUps;
        public bool tutorialRealized;
        public bool tutorialEnvelopeOpened;
    }

    public class UserArrives
    {
        public int pos1;
        public int pos2;
        public int pos3;
        public int pos4;
        public int pos5;
        public int pos6;
    }

    public class UserProfile
    {
        public string userName = "";
        public string image = "";
    }

    public class UserStatus
    {
        public int totalCoins;
        public int categoryScore;
        public string categoryName = "";
        public int categoryCode;
        public int categoryRaces;
        public int totalPowerUpSlots;
        public int totalCharacterSlots;
    }

    public class DrivePerformance
    {
        public int driving;
        public int efficiency;
        public int reaction;
        public int aggressiveness;
    }

    public class UserCharacter
    {
        public int code;
        public bool isActive;
        public int levelId;
    }

    public class UserPowerUp
    {
        public int code;
        public int levelId;
        public bool isActive;
        public int availableUses;
        public int xp;
        public int historicalUses;
        public PowerUpIaStatistics iaStatistics = new PowerUpIaStatistics();
    }

    public class PowerUpIaStatistics
    {
        public string powerTag = "";
        public string powerType = "";
        public float avgDeltaTime;
        public float effectiveness;
        public int lastRaceUses;
        public List<PairValues> racePosVsProbability = new List<PairValues>();
        public List<PairValues> raceAmountVsProbability = new List<PairValues>();
        public List<PairValues> contextVsProbability = new List<PairValues>();
    }

    public class PairValues
    {
        public float value;
        public float time;
    }

    public class UserEnvelopes
    {
        public UserEnvelope freeEnvelope = new UserEnvelope();
        public UserEnvelope tutorialEnvelope = new UserEnvelope();
        public UserEnvelope auxRaceEnvelope = new UserEnvelope();
        public List<UserEnvelopeSlot> raceEnvelopes = new List<UserEnvelopeSlot>();
    }

    public class UserEnvelopeSlot
    {
        public int slot;
        public UserEnvelope envelope = new UserEnvelope();
    }

    /// <summary>code 0 is an empty place; startTime 0 is a timer not started.</summary>
    public class UserEnvelope
    {
        public int code;
        public int openId;
        public int startTime;
    }

    public class UserStore
    {
        public List<UserEnvelopeSlot> promotionEnvelopes = new List<UserEnvelopeSlot>();
    }

    // ---- requests (as the client's JsonUtility.ToJson writes them) ----

    public class LoginReq { public string deviceId; }

    public class RegisterReq
    {
        public string deviceId;
        public string userName;
        public string deviceToken;
        public string deviceType;
    }

    public class UpdateProfileReq
    {
        public string userName;
        public string image;
    }

    public class InAppReq { public int inAppAcquired; }

    public class UpgradeReq { public int code; }

    public class CoinsByAdReq { public int coinsPerViewAds; }

    public class TutorialAfterRaceReq { public int collectedCoins; }

    public class AfterRaceReq
    {
        public RaceResult raceResult;
        public UserCharacter character;
        public List<UserPowerUp> userPowerUps;
    }

    public class RaceResult
    {
        public int collectedCoins;
        public int trackId;
        public float trackRecord;
        public float trackDistance;
        public bool isWinner;
        public bool isRematch;
        public int position;
    }

    public class OpenEnvelopeReq
    {
        public EnvelopeForOpen userEnvelope;
    }

    public class EnvelopeForOpen
    {
        public int openId;
        public bool isOpen;
        public int envelopeCost;
    }

    // ---- answers ----

    public class UserDataRes
    {
        public UserData userData;
        public GeneralData generalParameters;
        public int serverCurrentTime;
        public bool ApiRespond = true;
    }

    public class UpdateUserRes
    {
        public UserProfile userProfile;
        public int serverCurrentTime;
        public bool ApiRespond = true;
    }

    public class StatusRes
    {
        public bool ApiRespond = true;
        public UserStatus userStatus;
    }

    public class UpgradeRes
    {
        public int serverCurrentTime;
        public bool ApiRespond = true;
        public UserStatus status;
        public List<UserPowerUp> userPowerUps;
    }

    public class RankingRes
    {
        public bool ApiRespond = true;
        public int rankingGenerateDate;
        public int endTime;
        public int serverCurrentTime;
        public int userPositionChallenges;
        public int wealthPositionUser;
        public List<RankingByChallenges> rankingChallengesWon = new List<RankingByChallenges>();
        public List<RankingByCoins> userWealthRanking = new List<RankingByCoins>();
    }

    public class RankingByCoins
    {
        public int position;
        public string userName;
        public string image;
        public int coins;
    }

    public class RankingByChallenges
    {
        public int position;
        public string userName;
        public string image;
        public int challengeWin;
    }

    public class OpponentsRes
    {
        public int serverCurrentTime;
        public bool ApiRespond = true;
        public List<Opponent> opponentsArray = new List<Opponent>();
    }

    public class Opponent
    {
        public User user;
        public UserStatus status;
        public UserStatistics statistics;
        public UserProfile profile;
        public UserCharacter charUserSelected;
        public List<UserPowerUp> userPowerUps = new List<UserPowerUp>();
        public DrivePerformance drivePerformance;
    }

    public class AfterRaceRes
    {
        public int serverCurrentTime;
        public bool ApiRespond = true;
        public UserStatus userStatus;
        public UserStatistics userStatistics;
        public List<UserPowerUp> userPowerUps;
        public List<UserCharacter> userCharacters;
        public UserEnvelopes userEnvelopes;
        public UserEnvelopeSlot envelopeWon;
    }

    public class TutorialAfterRaceRes
    {
        public bool ApiRespond = true;
        public int serverCurrentTime;
        public UserStatus status;
        public UserStatistics statistics;
    }

    public class EnvelopeContentRes
    {
        public bool ApiRespond = true;
        public int serverCurrentTime;
        public UserEnvelopes userEnvelopes;
        public UserStatus status;
        public UserStatistics statistics;
        public List<StatsForPowerUp> powerUps = new List<StatsForPowerUp>();
        public List<StatsForPowerUp> powerUpsXp = new List<StatsForPowerUp>();
        public List<StatsForPowerUp> newPowerUps = new List<StatsForPowerUp>();
        public List<StatsForCharacter> newCharacters = new List<StatsForCharacter>();
        public List<UserPowerUp> userPowerUps;
        public List<UserCharacter> userCharacters;
    }

    public class StatsForPowerUp
    {
        public int code;
        public int powerUses;
        public int powerLevelPoints;
    }

    public class StatsForCharacter
    {
        public int code;
    }
}
