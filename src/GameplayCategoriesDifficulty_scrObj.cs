/*
 * Pairs a list of opponent racer behaviour models with per-category difficulty models, both set up
 * in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewGameplayCatgDifficulty", menuName = "GameSetup/GameplayCatgDifficulty", order = 14)]
public class GameplayCategoriesDifficulty_scrObj : ScriptableObject
{
    public List<RSP.RacerBehaviour_smodel> opponentsRacerBehaviour;

    /// <summary>
    /// Adds 16 pixels of inspector spacing above the difficulty list.
    /// </summary>
    [Space(16)]
    public List<RSP.CategoryDifficulty_smodel> categoriesDifficulties;
}
