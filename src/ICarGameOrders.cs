using System;
using System.Collections.Generic;
using RSP;

/// <summary>
/// The orders that the race (builders, tutorial, tests) gives a car: set it up, switch it on,
/// drive, brake at the finish.
/// </summary>
public interface ICarGameOrders
{
    void InitCar(string carName, UserInfo_smodel ownerUserInfo, CarSkin_model carSkinPrefab, CarGameStats_smodel carStats, RaceStatus_model raceStatus, CarDriverLanes_ctrl.OnHuInputUpdate huInputUpdateMethod = null);
    void InitPowerCtrls(RaceStatus_model raceStatus, List<PowerUpInfoGameplay_smodel> powersInfoGame, bool isPlayer, UIEnergyBar_view uiEnergyBar = null, UIPowersPanel_view uiPowersPanel = null);
    void OnOffCar(bool onCar, Action onComplete = null);
    void SetAutoPilot(bool enable);
    void SetDriverSkills(float strictness, float aggressiveness, bool p2pOn = true, float adaptativeSpeed = 0);
    void StartDriveAction(float burnoutValue);
    void StopDriveAction();
    void FinishBrake(Action onComplete = null);
}
