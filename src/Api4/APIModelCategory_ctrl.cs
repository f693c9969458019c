/*
 * Serializable catalog and ranking shapes. GeneralData_pObjRes bundles the game-wide power-ups,
 * rarities, characters, categories and envelopes, and arrives as generalParameters in the login
 * and register reply. Power-ups and rarities each nest a per-level list. Ranking_Res is a separate
 * reply holding the user's own positions and two ranked lists, one by challenges won and one by
 * coins.
 */
using System.Collections.Generic;
namespace Api4
{
    [System.Serializable]
    public class GeneralData_pObjRes
    {
        /// <summary>
        /// Every catalog list starts empty, so reading it before the server fills it gives zero
        /// items, not null.
        /// </summary>
        public List<GamePowerUp_smodel> gamePowerUps = new List<GamePowerUp_smodel>();
        public List<GamePoweUpRarity_smodel> gamePowerUpRarities = new List<GamePoweUpRarity_smodel>();
        public List<GameCharacter_smodel> gameCharacters = new List<GameCharacter_smodel>();
        public List<GameCategory_smodel> gameCategories = new List<GameCategory_smodel>();
        public List<GameEnvelop_smodel> gameEnvelopes = new List<GameEnvelop_smodel>();
    }

    [System.Serializable]
    public class GameCharacter_smodel
    {
        public int code;
        public string tagName;
        public string displayName;
        public string characterCategory;
        public string specialPowerUpCode;
    }

    [System.Serializable]
    public class GamePowerUp_smodel
    {
        public int code;
        public string tagName;
        public string displayName;
        public string description;
        public int rarityCode;
        public string type;

        /// <summary>
        /// One entry per upgrade level, each with its own cost, cooldown, effect duration and speed
        /// values.
        /// </summary>
        public List<PoweUpLevel_smodel> levels = new List<PoweUpLevel_smodel>();
    }
    [System.Serializable]
    public class PoweUpLevel_smodel
    {
        public int code;
        public float costInRays;
        public float cooldown;
        public float effectDuration;
        public float damageOnSpeed;
        public float moveSpeedKmh;
    }

    /// <summary>
    /// A rarity tier with its own level ladder; each level states the xp and coins needed.
    /// </summary>
    [System.Serializable]
    public class GamePoweUpRarity_smodel
    {
        public int code;
        public string name;
        public List<PoweUpRarityLevel_smodel> levels = new List<PoweUpRarityLevel_smodel>();
    }

    [System.Serializable]
    public class PoweUpRarityLevel_smodel
    {
        public int code;
        public int xpNeeded;
        public int coinsNeeded;
    }

    [System.Serializable]
    public class GameEnvelop_smodel
    {
        public int code;
        public string name;

        /// <summary>
        /// Unlock timings and prices come from the server; the client derives nothing here.
        /// </summary>
        public int timeUnlock;
        public int timeUnlockFree;
        public int costUnlock;
        public int purchaseCost; //si es 0, aun no está lista
        public bool canPurchaseWithVideoGameplay;
        public int purchaseCostGameplay;
        /// <summary>
        /// For example, costUnlock 120 with timeUnlock 60 stores 2; the field is an int, so any
        /// fractional part is lost.
        /// </summary>
        public int costPerUnitTime; //(costUnlock/timeunlock)
    }

    /// <summary>
    /// Raw server values for the ranking; generation date, end time and server time are all plain
    /// ints.
    /// </summary>
    [System.Serializable]
    public class Ranking_Res
    {
        public bool ApiRespond;
        public int rankingGenerateDate;
        public int endTime;
        public int serverCurrentTime;
        /// <summary>
        /// The user's own rank in the two rankings, kept apart from the list entries below.
        /// </summary>
        public int userPositionChallenges;
        public int wealthPositionUser;
        public List<RankingByChallenges_smodel> rankingChallengesWon = new List<RankingByChallenges_smodel>();
        public List<RankingByCoins_smodel> userWealthRanking = new List<RankingByCoins_smodel>();
    }
    [System.Serializable]
    public class RankingByCoins_smodel
    {
        public int position;
        public string userName;
        public string image;
        public int coins;
    }
    [System.Serializable]
    public class RankingByChallenges_smodel
    {
        public int position;
        public string userName;
        public string image;
        public int challengeWin;
    }

    //"gameCategories": [
    [System.Serializable]
    public class GameCategory_smodel
    {
        public int code;
        public string name;
        /// <summary>
        /// One nested object of per-position points, pos1 through pos6, the same six-field layout
        /// as UserArrives_smodel.
        /// </summary>
        public CategoryPoints_smodel points;// obj
        /// <summary>
        /// Category-level caps, which match the totalPowerUpSlots and totalCharacterSlots fields in
        /// UserStatus_smodel.
        /// </summary>
        public int powerUpSlots;
        public int characterSlots;
        /// <summary>
        /// Thresholds for moving up or staying in a category, as the server sends them.
        /// </summary>
        public int pointsCategoryWon;
        public int pointsCategoryMaintain;
        public int races;
    }
    [System.Serializable]
    public class CategoryPoints_smodel
    {
        public int pos1;
        public int pos2;
        public int pos3;
        public int pos4;
        public int pos5;
        public int pos6;
    }
}
