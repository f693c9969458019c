/*
 * Serializable request and reply shapes for opening an envelope. The request wraps one
 * UserEnvelopForOpen_smodel. The reply carries the user's updated envelopes, status and
 * statistics, the rewards granted, and the full owned power-up and character lists.
 * EnvelopContent_smodel holds the same four reward lists as the reply and adds count and getter
 * helpers over them.
 */
using System.Collections.Generic;
namespace Api4
{
    //Api Request
    [System.Serializable]
    public class APIOpenEnvelop_Req
    {
        /// <summary>
        /// Created up front so the request serializes an envelope object even if the caller only
        /// sets its fields.
        /// </summary>
        public UserEnvelopForOpen_smodel userEnvelope = new UserEnvelopForOpen_smodel();
    }


    [System.Serializable]
    public class UserEnvelopForOpen_smodel
    {
        public int openId;
        public bool isOpen;
        public int envelopeCost;
    }
    [System.Serializable]
    public class APIModelEnvelopContent_Res
    {
        public bool ApiRespond;
        public int serverCurrentTime;
        /// <summary>
        /// Holds the user's free, tutorial, auxiliary and slotted envelopes after the open.
        /// </summary>
        public UserEnvelopes_smodel userEnvelopes;
        public UserStatus_smodel status;
        public UserStatistics_smodel statistics;
        /// <summary>
        /// The four reward lists start empty rather than null, so a freshly built reply can be
        /// iterated without null checks.
        /// </summary>
        public List<StatsForPowerUp_smodel> powerUps = new List<StatsForPowerUp_smodel>();
        public List<StatsForPowerUp_smodel> powerUpsXp = new List<StatsForPowerUp_smodel>();
        public List<StatsForPowerUp_smodel> newPowerUps = new List<StatsForPowerUp_smodel>();
        public List<StatsForCharacter_smodel> newCharacters = new List<StatsForCharacter_smodel>();
        /// <summary>
        /// The user's full owned power-up and character lists, as opposed to the reward deltas
        /// above.
        /// </summary>
        public List<UserPowerUps_smodel> userPowerUps = new List<UserPowerUps_smodel>();
        public List<UserCharacter_smodel> userCharacters = new List<UserCharacter_smodel>();

    }

    /// <summary>
    /// One power-up reward entry: the code plus the uses and level points it brings.
    /// </summary>
    [System.Serializable]
    public class StatsForPowerUp_smodel
    {
        public int code;
        public int powerUses;
        public int powerLevelPoints;
    }



    [System.Serializable]
    public class StatsForCharacter_smodel
    {
        public int code;
    }

    /// <summary>
    /// Client-side container for an envelope's rewards, split the same way as the reward lists in
    /// APIModelEnvelopContent_Res.
    /// </summary>
    [System.Serializable]
    public class EnvelopContent_smodel {
        public List<StatsForPowerUp_smodel> powerUps = new List<StatsForPowerUp_smodel>();
        public List<StatsForPowerUp_smodel> powerUpsXp = new List<StatsForPowerUp_smodel>();
        public List<StatsForPowerUp_smodel> newPowerUps = new List<StatsForPowerUp_smodel>();
        public List<StatsForCharacter_smodel> newCharacters = new List<StatsForCharacter_smodel>();
        /// <summary>
        /// Sums the sizes of the four lists and skips any that are null, so the total is never an
        /// exception. Example: 2 powerUps, 1 powerUpsXp, 0 newPowerUps and 1 newCharacters give 4.
        /// </summary>
        public int GetContentCount() {
            int amount = 0;
            if (powerUps != null)
                amount += powerUps.Count;
            if (powerUpsXp != null)
                amount += powerUpsXp.Count;
            if (newPowerUps != null)
                amount += newPowerUps.Count;
            if (newCharacters != null)
                amount += newCharacters.Count;
            return amount;
        }
        /// <summary>
        /// Unlike GetContentCount, this and the other count getters expect their list to be
        /// non-null and read Count directly.
        /// </summary>
        public int GetContentPowerupCount()
        {
            return powerUps.Count;
        }
        public int GetContentPowerupXpCount()
        {
            return powerUpsXp.Count;
        }
        public int GetContentNewPowerupCount()
        {
            return newPowerUps.Count;
        }
        public int GetContentNewCharactersCount()
        {
            return newCharacters.Count;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so a caller's edits change this object.
        /// </summary>
        public List<StatsForPowerUp_smodel> GetContentPowerups()
        {
            return powerUps;
        }
        public List<StatsForPowerUp_smodel> GetContentPowerupsXp()
        {
            return powerUpsXp;
        }
        public List<StatsForPowerUp_smodel> GetContentNewPowerups()
        {
            return newPowerUps;
        }
        public List<StatsForCharacter_smodel> GetContentNewCharacters()
        {
            return newCharacters;
        }
    }


}
