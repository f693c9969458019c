/*
 * Builds a test session so gameplay can run without a real login. It loads the session's game and
 * user data from a bundled JSON string and replaces the session's opponent list with opponents
 * built from inspector selections. WritePersistence runs the base step and the opponent step, each
 * gated by its own execution mode, and Awake calls it when m_executeOnAwake is set. The replaced
 * opponent list is kept so RestorePersistence can put it back, and the read-only flags show which
 * steps have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class HEPersistBuilder : MonoBehaviour
{
    public enum ExecutionMode { EditorOnly, EditorAndBuilds, Neither }
    public enum OverwriteOppMode { OverwriteAll, CompleteMissingOpps }

    [SerializeField] private bool               m_executeOnAwake;
    [SerializeField] private ExecutionMode      m_writePersistBaseIn;
    [SerializeField] private ExecutionMode      m_writeOpponentsIn;
    [SerializeField] private OverwriteOppMode   m_oppsWriteMode;

    [ReadOnly]
    [SerializeField] private bool               m_persistBaseWritten;
    [ReadOnly]
    [SerializeField] private bool               m_opponentsWasWritten;


    [Header("Player")]
    [SerializeField] private RSP.CharacterTag   currCarSelected;
    /// <summary>
    /// Only its length is read, as the number of power-up slots equipped from playerSelection, so
    /// playerSelection.powerSelected needs at least as many entries.
    /// </summary>
    [SerializeField] private RSP.PowerUpTag[]   currPowerSelected = new RSP.PowerUpTag[4];

    [SerializeField] private PlayerSelection    playerSelection;
    [SerializeField] private List<string>       editorPlayersName;

    [Header("ReadOnly")]
    [ReadOnly]
    [SerializeField] private List<Api4.ChallengeOpponent_pRes> m_opponents;
    [ReadOnly]
    [SerializeField] private List<Api4.ChallengeOpponent_pRes> m_originalOpponents;

    [Header("Opponents")]
    [SerializeField] private List<PlayerSelection> opponentsSelection = new List<PlayerSelection>(0);

    private void Awake()
    {
        if (m_executeOnAwake)
        {
            WritePersistence();
        }
    }

    public void WritePersistence()
    {
        if (m_writePersistBaseIn == ExecutionMode.EditorAndBuilds)
            WritePersistenceBase();
        else if (m_writePersistBaseIn == ExecutionMode.EditorOnly)
        {
        }

        if (m_writeOpponentsIn == ExecutionMode.EditorAndBuilds)
            WriteOpponents();
        else if (m_writeOpponentsIn == ExecutionMode.EditorOnly)
        {
        }
    }

    /// <summary>
    /// Works once per write: clearing the flag makes a repeat call do nothing, and the restored
    /// list may be null if the session had none.
    /// </summary>
    public void RestorePersistence()
    {
        if (m_opponentsWasWritten)
        {
            m_opponentsWasWritten = false;
            CurrSession_persist.opponents = m_originalOpponents;
        }
    }

    private void WritePersistenceBase()
    {
        // Base data loads only into a session without game data, so an existing login is kept; the
        // opponent check below runs either way.
        if (CurrSession_persist.gameData == null)
        {
            {
                var neededData = JsonUtility.FromJson<Api4.APIModelUserData_Res>(HE_BurnedDataBaseJson.jsonLogin2);
                CurrSession_persist.gameData    = neededData.generalParameters;
                CurrSession_persist.userData    = neededData.userData;

                // Must come after both assignments above, since it adds to the power-up lists of
                // both gameData and userData.
                HEPersistBuilderUtil.AddPowerups();
                CurrSession_persist.SelectCar((int)playerSelection.carSelected);
                for (int i = 0; i < currPowerSelected.Length; i++)
                {
                    CurrSession_persist.SelectPowerUp((int)playerSelection.powerSelected[i], i); // last powerup equipped
                }
            }
        }

        // Fills a missing or empty opponent list even when the opponent mode itself would not
        // write opponents.
        if (CurrSession_persist.opponents == null || CurrSession_persist.opponents.Count == 0)
        {
            WriteOpponents();
        }

        m_persistBaseWritten = true;
    }

    private void WriteOpponents()
    {
        List<string> randomNames = null;
        LorbeNix.DRandom.RandomSubList(editorPlayersName, opponentsSelection.Count, ref randomNames);
        m_opponents = new List<Api4.ChallengeOpponent_pRes>(0);
        Api4.ChallengeOpponent_pRes newOpp = null;
        for (int i = 0; i < opponentsSelection.Count; i++)
        {
            bool needToCreateNewOpp = true;

            // CompleteMissingOpps keeps a non-null session opponent at the same index, and later
            // or null slots get a generated one. The result always has opponentsSelection.Count
            // entries, so extra session opponents are dropped.
            if (m_oppsWriteMode == OverwriteOppMode.CompleteMissingOpps && CurrSession_persist.opponents != null && i < CurrSession_persist.opponents.Count)
            {
                newOpp = CurrSession_persist.opponents[i];
                if (newOpp != null)
                {
                    needToCreateNewOpp = false;
                }
            }

            if (needToCreateNewOpp)
            {
                // Ids count down from -10000, so slot i = 2 gets -10002. The clamp reuses the last
                // name when names run short: slot 3 with two names takes index 1. randomNames
                // needs at least one name.
                newOpp = CreateOpponent(-(10000 + i), randomNames[Mathf.Clamp(i, 0, randomNames.Count - 1)], opponentsSelection[i]);
            }
            
            m_opponents.Add(newOpp);
        }

        m_originalOpponents = CurrSession_persist.opponents;
        CurrSession_persist.opponents = m_opponents;

        m_opponentsWasWritten = true;
    }

    private Api4.ChallengeOpponent_pRes CreateOpponent(int playerId, string userName, PlayerSelection playerSelectionInfo)
    {
        Api4.ChallengeOpponent_pRes newOpp  = new Api4.ChallengeOpponent_pRes();
        newOpp.user                         = new Api4.User_smodel();
        newOpp.user.playerId                = playerId;

        newOpp.profile                      = new Api4.UserProfile_smodel();
        newOpp.profile.userName             = userName;

        newOpp.charUserSelected             = new Api4.UserCharacter_smodel();
        newOpp.charUserSelected.code        = (int)playerSelectionInfo.carSelected;

        newOpp.userPowerUps                 = new List<Api4.UserPowerUps_smodel>(0);
        // Adds one active power-up with 100 uses per selected slot. Indexing by i works because
        // the list starts empty and grows by one each pass.
        for (int i = 0; i < playerSelectionInfo.powerSelected.Length; i++)
        {
            newOpp.userPowerUps.Add(new Api4.UserPowerUps_smodel());
            newOpp.userPowerUps[i].code             = (int)playerSelectionInfo.powerSelected[i];
            newOpp.userPowerUps[i].availableUses    = 100;
            newOpp.userPowerUps[i].isActive         = true;
        }

        return newOpp;
    }

    [System.Serializable]
    public class PlayerSelection
    {
        public RSP.CharacterTag   carSelected;
        public RSP.PowerUpTag[]   powerSelected = new RSP.PowerUpTag[4];
    }
}
