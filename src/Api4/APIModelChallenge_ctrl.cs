/*
 * Serializable shapes for the challenge flow. One reply lists candidate opponents, each with their
 * full user, status, statistics, profile, chosen character, power-ups and driving stats. The
 * after-race request sends the race result together with the character and power-ups used. Its
 * reply returns the user's refreshed status, statistics, power-ups, characters and envelopes, plus
 * any envelope won.
 */
using System.Collections.Generic;
namespace Api4
{
    [System.Serializable]
    public class APIModelChallengeGetOpponent_Res
    {
        //Modelo
        public int serverCurrentTime;
        //Api Datos
        public bool ApiRespond;
        //Datos
        public List<ChallengeOpponent_pRes> opponentsArray = new List<ChallengeOpponent_pRes>();
    }

    /// <summary>
    /// A single opponent, carrying the same sub-models as the user's own data, so the same display
    /// code can read both.
    /// </summary>
    [System.Serializable]
    public class ChallengeOpponent_pRes
    {
        public User_smodel user;
        public UserStatus_smodel status;
        public UserStatistics_smodel statistics;
        public UserProfile_smodel profile;
        public UserCharacter_smodel charUserSelected;
        public List<UserPowerUps_smodel> userPowerUps = new List<UserPowerUps_smodel>();
        public DrivePerformance_smodel drivePerformance;
    }

    /// <summary>
    /// Request carrying only the price of the special challenge.
    /// </summary>
    [System.Serializable]
    public class APIStorePromoBoss_Req
    {
        public int specialChallengePrice;
    }
    [System.Serializable]
    public class APIModelChallengeAfterRace_Req
    {
        /// <summary>
        /// Race outcome sent after a challenge, beside the character and power-ups used in that
        /// race.
        /// </summary>
        public ChallengeRaceResult_smodel raceResult;
        //Character
        public UserCharacter_smodel character;
        //PowerUps
        public List<UserPowerUps_smodel> userPowerUps = new List<UserPowerUps_smodel>();
    }

    [System.Serializable]
    public class ChallengeRaceResult_smodel
    {
        public int collectedCoins;
        public int trackId;
        public float trackRecord;
        public float trackDistance;
        public bool isWinner;
        /// <summary>
        /// Set when the race was a repeat of a challenge, separate from isWinner and position.
        /// </summary>
        public bool isRematch;
        public int position;
    }
    [System.Serializable]
    public class APIModelChallengeResultAfterRace_Res
    {
        //mode result
        public int serverCurrentTime;
        public bool ApiRespond;

        //modelo UserData_pObjRes
        public UserStatus_smodel userStatus;
        public UserStatistics_smodel userStatistics;
        public List<UserPowerUps_smodel> userPowerUps = new List<UserPowerUps_smodel>();
        public List<UserCharacter_smodel> userCharacters = new List<UserCharacter_smodel>();
        public UserEnvelopes_smodel userEnvelopes;
        /// <summary>
        /// A slot plus envelope; a reply with no envelope won leaves this null.
        /// </summary>
        public UserEnvelopSlot_smodel envelopeWon;
    }
}
