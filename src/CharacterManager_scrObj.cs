/*
 * Stores the playable character models and looks them up by id or by character tag. Both lookups
 * fall back to defaultCharacter when nothing matches, so callers always get a character back but
 * must check the returned bool to know whether it was a real match.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewCharacterManager", menuName = "GameSetup/Characters Manager", order = 12)]
public class CharacterManager_scrObj : ScriptableObject
{
    public RSP.Character_smodel                 defaultCharacter;
    public List<RSP.Character_smodel>           characters;

    private int                                 lastRandomCharacter;

    //=================================================================

    public bool Exists(int characterId)
    {
        int index = characters.FindIndex((RSP.Character_smodel f) => { return f.id == characterId; });
        return (index >= 0);
    }

    /// <summary>
    /// Returns true with the first entry whose id matches; on a miss the out value is
    /// defaultCharacter and the result is false.
    /// </summary>
    public bool GetCharacter(int characterId, out RSP.Character_smodel character)
    {
        character = characters.Find((RSP.Character_smodel f) => { return f.id == characterId; });
        if (character != null)
            return true;

        character = defaultCharacter;
        return false;
    }

    /// <summary>
    /// Matches on characterTag with the same fallback as the id overload; if two entries share a
    /// tag, the earlier one in the list wins.
    /// </summary>
    public bool GetCharacter(RSP.CharacterTag charTag, out RSP.Character_smodel character)
    {
        character = characters.Find((RSP.Character_smodel f) => { return f.characterTag == charTag; });
        if (character != null)
            return true;

        character = defaultCharacter;
        return false;
    }

    public RSP.Character_smodel GetRandomCharacter()
    {
        // The int overload of Random.Range excludes its upper bound, so with 3 characters the
        // index is 0, 1 or 2; the list needs at least one entry.
        return characters[UnityEngine.Random.Range(0, characters.Count)];
    }
}
