/*
 * Acts as a static event hub for a race. One group of delegates marks the race phases (prologue,
 * start countdown, race, epilogue) plus pause, and another carries in-race happenings between cars
 * and powers. Because the delegates are static, they outlive any scene or instance, so handlers
 * added by destroyed objects stay attached until removed or until ClearAllEvents wipes them.
 * Invoking a delegate with no subscribers throws, since each one is null until something
 * subscribes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Gameplay_events : MonoBehaviour
{
    #region Environment Events
    public static Action<float>                         onStartPrologue;
    public static Action                                onFinishPrologue;

    public static Action                                onStartRaceCounter;
    public static Action                                onFinishRaceCounter;

    public static Action                                onStartRace;
    /// <summary>
    /// Handlers receive the list of cars when the race finishes, in the same shape as
    /// onChangeRacePositions.
    /// </summary>
    public static Action<List<CarMaster3_ctrl>>         onFinishRace;

    public static Action<bool>                          onStartEpilogue;
    public static Action                                onFinishEpilogue;

    public static Action<bool>                          onPause;
    #endregion

    #region Race Events
    public static Action<CarMaster3_ctrl>               onJump;
    public static Action<CarMaster3_ctrl, CarMaster3_ctrl>
                                                        onOvertaking;
    public static Action<List<CarMaster3_ctrl>>         onChangeRacePositions;

    public static Action<CarMaster3_ctrl>               onRacerCrossesFinishLine;
    public static Action<CarMaster3_ctrl>               onRacerFinishStop;

    public static Action<CarMaster3_ctrl, PowerMaster_ctrl>           
                                                        onLaunchPower;

    public static Action<CarMaster3_ctrl, CarMaster3_ctrl, PowerMaster_ctrl>           
                                                        onStunRacer;
    #endregion

    /// <summary>
    /// Sets every delegate in both groups to null and drops all subscribers at once. Handlers must
    /// subscribe again afterwards, so this has to run before the next race's objects register, not
    /// after.
    /// </summary>
    public static void ClearAllEvents()
    {
        //-----------------------------------------
        onStartPrologue             = null;
        onFinishPrologue            = null;

        onStartRaceCounter          = null;
        onFinishRaceCounter         = null;

        onStartRace                 = null;
        onFinishRace                  = null;

        onStartEpilogue             = null;
        onFinishEpilogue            = null;

        onPause                     = null;
        //-----------------------------------------

        //-----------------------------------------
        onJump                      = null;
        onOvertaking                = null;
        onChangeRacePositions       = null;
        onLaunchPower               = null;
        onStunRacer                 = null;
        onRacerCrossesFinishLine    = null;
        onRacerFinishStop           = null;
    }
}
