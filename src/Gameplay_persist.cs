/*
 * Keeps gameplay state in static fields so it survives scene changes. This covers flags for level
 * readiness and tutorial status, the current level master and HUD, the last race's performance and
 * result, and two navigation events. Nothing here resets these values, so they hold whatever was
 * last assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Gameplay_persist : MonoBehaviour
{
    //============================================================================================
    // Variables era que tenían otros scripts
    public static int speedReference = 80;

    public static bool                                  isLevelLoadedAndReady;
    public static bool                                  isTutorial;
    public static bool                                  tutorialSkipped;
    public static LevelMaster_ctrl                      currlevelMaster;
    public static UIHudMaster_ctrl                      currLevelHUD;

    public static Api4.DrivePerformance_smodel          lastDrivePerformance;
    public static Api4.ChallengeRaceResult_smodel       lastRaceResult;
    
    /// <summary>
    /// Starts as an empty list rather than null, so code can read its Count before the first race
    /// ends.
    /// </summary>
    public static List<RSP.UserGameplayInfo_smodel>     lastRacersOrderAtEnd = new List<RSP.UserGameplayInfo_smodel>(0);

    //============================================================================================
    // Events
    public static Action onGoToHome;
    public static Action onGoToGameplay;

    
}
