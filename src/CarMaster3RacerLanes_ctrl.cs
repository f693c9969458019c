/*
 * Ties one lane-based racing car's parts together: it sets up path position, movement, driver,
 * body and optional UI, powers, audio and animation, then relays race orders and power effects to
 * the driver and special-move controllers. InitCar is the setup entry point, called from Start
 * when m_buildOnStart is set. InitPowerCtrls is a separate step for the power launcher and power
 * AI. Race progress (coins, powers launched, position, race time) is kept in a
 * UserGameplayInfo_smodel created by InitCar and filled by event handlers. Power effects share
 * m_currCarEffect and m_isInvulnerable, which decide what a shield or turbo clears and what is
 * blocked.
 */
using System;
using UnityEngine;
using RSP;

public class CarMaster3RacerLanes_ctrl : CarMaster3_ctrl, IPlayerStatus, ISpawnable, ICrashable, ICarGameOrders, IPowerTurbo, IPowerSideSlip, IPowerStunnable, IPowerShield, IPowerIce, IPowerKinematicSpeed
{
    [Header("CarSetup")]
    [SerializeField]
    private bool m_buildOnStart;

    [SerializeField]
    private CarSkin_model m_carSkinPrefab;

    [SerializeField]
    private CarGameStats_smodel m_carStats;

    [Header("Required components")]
    [SerializeField]
    private PositionOverPath_model m_posOverPath;

    [SerializeField]
    private CarMove3_ctrl m_carMoveCtrl;

    [SerializeField]
    private CarSpecialMoveToon_ctrl m_carSpecialMoveCtrl;

    [SerializeField]
    private CarMoveAssistLanes_ctrl m_moveAssistCtrl;

    [SerializeField]
    private CarDriverLanes_ctrl m_driverCtrl;

    [SerializeField]
    private CarBuilderRacer m_carBuilder;

    [Header("Optional components")]
    [SerializeField]
    private MonoBehaviour m_carInputHu;

    [SerializeField]
    private CharAnimBehaviour_ctrl m_charAnimBehaviour;

    [SerializeField]
    private CarPowerLauncher_ctrl m_powerLauncher;

    [SerializeField]
    private CarPowerAIBasic_ctrl m_powerAICtrl;

    [SerializeField]
    private ItemsBag_model m_coinsBag;

    [SerializeField]
    private UIGRacerInfo_view m_uiRacerInfo;

    [SerializeField]
    private CarEngineEffects_ctrl m_sfxCarEngine;

    [Header("External components")]
    [SerializeField]
    private RaceStatus_model m_raceStatus;

    [Header("Status")]
    [SerializeField, ReadOnly]
    private bool m_isInvulnerable;

    [SerializeField, ReadOnly]
    private UserGameplayInfo_smodel m_userGameInfo;
    /// <summary>
    /// Time.time at race start; UpdateRacingTime measures elapsed time from it.
    /// </summary>
    private float m_racingStartTime;
    private const float ChronoUpdatePeriod = 1.000f;
    private GameObject m_gameObject;
    private ICarPhysics m_iCarPhysics;
    /// <summary>
    /// The power effect recorded by the last stun, ice, side slip or slowing kinematic move.
    /// InhibitNegativeEffects uses it to decide whether anything needs clearing.
    /// </summary>
    private PowerBhvCarEffect_ctrl m_currCarEffect;
    [SerializeField]
    private string m_vehicleName = "UnknownCar";
    /// <summary>
    /// Seconds added after a stun, ice or kinematic move before the driver searches for a lane
    /// again.
    /// </summary>
    [SerializeField]
    private float m_restoreMoveDelay = 0.300f;
    private readonly Color colorCarDebug = LorbeNix.DColor.Red_Indianred;

    public override PositionOverPath_model carPos => m_posOverPath;

    public UserGameplayInfo_smodel userGameInfo => m_userGameInfo;

    public bool isUnderSpecialMove => m_carSpecialMoveCtrl.isUnderSpecialMove;

    public bool isInvulnerable => m_isInvulnerable;

    public GameObject gameObject
    {
        get
        {
            // Looks up the base GameObject once and caches it in m_gameObject, so later reads come
            // from the field.
            if (m_gameObject == null)
                m_gameObject = base.gameObject;
            return m_gameObject;
        }
    }

    /// <summary>
    /// Reports the runtime type, so a subclass reports its own type, not this class.
    /// </summary>
    public override Type vehicleType => GetType();

    public override string vehicleName
    {
        get { return m_vehicleName; }
        set { m_vehicleName = value; }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (m_buildOnStart)
        {
            // Unity's bool conversion on the MonoBehaviour also treats a destroyed component as
            // missing. Without a CarInputHu_ctrl the car is built with no human input and drives
            // on autopilot.
            var inputHu = m_carInputHu? m_carInputHu.GetComponent<CarInputHu_ctrl>() : null;
            if (inputHu != null)
            {
                InitCar(m_vehicleName, null, m_carSkinPrefab, m_carStats, m_raceStatus, inputHu.HuInputUpdate);
                m_driverCtrl.SetAutoPilot(false);
            }
            else
            {
                InitCar(m_vehicleName, null, m_carSkinPrefab, m_carStats, m_raceStatus, null);
                m_driverCtrl.SetAutoPilot(true);
            }
        }
    }

    public void InitCar(string carName, UserInfo_smodel ownerUserInfo, CarSkin_model carSkinPrefab, CarGameStats_smodel carStats, RaceStatus_model raceStatus, CarDriverLanes_ctrl.OnHuInputUpdate huInputUpdateMethod = null)
    {
        m_raceStatus = raceStatus;
        // The path must be found before lane placement and driver setup, which work from the car's
        // path position.
        carPos.SearchPath();
        m_userGameInfo = new UserGameplayInfo_smodel();
        m_userGameInfo.userInfo = ownerUserInfo;
        m_vehicleName = carName;
        m_carStats = carStats;

        // The physics interface comes from the move controller's GameObject and must exist before
        // the special-move controller, the effects message and the animation setup receive it.
        m_iCarPhysics = m_carMoveCtrl.GetComponent<ICarPhysics>();
        m_carSpecialMoveCtrl.InitCarSpecialMove(m_carMoveCtrl, m_iCarPhysics, m_carStats.standardSpeedKmh);

        if (huInputUpdateMethod != null)
            m_carInputHu = huInputUpdateMethod.Target as MonoBehaviour;

        if(m_posOverPath.roadPath == null)
            m_posOverPath.SearchPath();
        // Snaps the car to the nearest lane after the path is known.
        m_moveAssistCtrl.SetLaneAsClosets();

        m_driverCtrl.InitDriver(m_carStats.standardSpeedKmh);
        m_driverCtrl.SetHumanInputUpdate(huInputUpdateMethod);

        m_carBuilder.BuildCar(carSkinPrefab);
        // Sent after the body is built, so effect components on this GameObject can hook into it.
        // DontRequireReceiver avoids an error when none listens.
        gameObject.SendMessage("InitCarBasicEffects", m_iCarPhysics, SendMessageOptions.DontRequireReceiver);

        if (m_raceStatus != null)
        {
            // Removing before adding keeps exactly one handler even when InitCar runs more than
            // once on the same car.
            m_raceStatus.onPositionsChange -= OnChangeRacePositions;
            m_raceStatus.onPositionsChange += OnChangeRacePositions;
        }

        if (m_charAnimBehaviour != null)
            m_charAnimBehaviour.InitAnimBehaviour(this, m_iCarPhysics, this, (ICarInputFollower)m_carMoveCtrl, m_posOverPath, m_carSpecialMoveCtrl);

        if (m_coinsBag != null)
        {
            m_coinsBag.onCatchItem -= OnCollectItem;
            m_coinsBag.onCatchItem += OnCollectItem;
        }

        if (m_uiRacerInfo != null)
        {
            // This reads userProfile from ownerUserInfo; with a null owner the vehicle name is
            // shown instead. The Start path passes null for the owner.
            m_uiRacerInfo.InitUIRacerInfo(m_userGameInfo.userInfo != null ? m_userGameInfo.userInfo.userProfile.userName : m_vehicleName, 0);
            m_uiRacerInfo.ShowUIRacerInfo();
        }

        // Gameplay_events is static and shared by every car, so each car subscribes its own chrono
        // handlers. OnDestroy removes them.
        Gameplay_events.onStartRace -= StartRacingChrono;
        Gameplay_events.onStartRace += StartRacingChrono;
        Gameplay_events.onRacerCrossesFinishLine -= StopRacingChrono;
        Gameplay_events.onRacerCrossesFinishLine += StopRacingChrono;
    }

    public void InitPowerCtrls(RaceStatus_model raceStatus, System.Collections.Generic.List<PowerUpInfoGameplay_smodel> powersInfoGame, bool isPlayer, UIEnergyBar_view uiEnergyBar = null, UIPowersPanel_view uiPowersPanel = null)
    {
        if (m_powerLauncher!= null)
        {
            // Programs the Power self-energizing
            m_powerLauncher.InitPowerLauncher(raceStatus, isPlayer, powersInfoGame, uiEnergyBar, uiPowersPanel);
            if (m_powerAICtrl != null && !isPlayer)
            {
                m_powerAICtrl.InitPowerIA(raceStatus, this, this, m_powerLauncher);
            }

            // Program the notification of this Power, to inform other Cars
            m_powerLauncher.onLaunchPowerInternal += OnLaunchPower;
        }
    }

    /// <summary>
    /// Copies the bag's total rather than counting up, so the stored value always equals the bag's
    /// count.
    /// </summary>
    private void OnCollectItem()
    {
        m_userGameInfo.coinsCollected = m_coinsBag.itemsCount;
    }

    void OnLaunchPower(CarMaster3_ctrl car, PowerMaster_ctrl power)
    {
        // Only launches made by this car are counted and forwarded to the global launch event. A
        // launch reported for another car is only logged.
        if (car == this)
        { // AddCarPower
            m_userGameInfo.powersLaunchedCount++;

            if (Gameplay_events.onLaunchPower != null)
            {
                Gameplay_events.onLaunchPower(car, power);
            }
        }
        else
        {
            DDebug.Log(m_vehicleName + " ERROR: The powerLauncher carOwner is this another car.", colorCarDebug);
        }
    }

    private void StartRacingChrono()
    {
        m_racingStartTime = Time.time;
        // Starts at once and then ticks every ChronoUpdatePeriod seconds, so the recorded time
        // lags by up to one period while racing.
        InvokeRepeating("UpdateRacingTime", 0, ChronoUpdatePeriod);
    }

    private void StopRacingChrono(CarMaster3_ctrl car)
    {
        // The finish event fires for every racer, so each car ignores finishes that are not its
        // own.
        if (car != this)
            return;

        CancelInvoke("UpdateRacingTime");
        // A last update after cancelling records the exact finish time. For example, a start at
        // 10.0 s and a finish at 73.4 s store 63.4 s, not the 63.0 s of the last tick.
        UpdateRacingTime();
    }

    private void UpdateRacingTime()
    {
        m_userGameInfo.timeOfRaceRecorded = Time.time - m_racingStartTime;
    }

    void OnChangeRacePositions()
    {
        // The race status ranks this car by its position on the path and returns its place.
        m_userGameInfo.racePosition = m_raceStatus.GetPositionInTheRaceOf(m_posOverPath);

        if (m_uiRacerInfo != null)
        {
            m_uiRacerInfo.UpdateRacePosition(m_userGameInfo.racePosition);
        }
    }

    #region ISpawnable
    public void Spawn(GameObject causeObject)
    {
    }
    #endregion

    #region ICrashable
    public void Crash(GameObject impactedObj)
    {
        // A crash is a negative extra speed from the car stats: the car loses crashDownSpeedKmh
        // for crashDownSpeedDuration, and the driver controller restores normal speed.
        m_driverCtrl.ApplyExtraSpeed(-m_carStats.crashDownSpeedKmh, m_carStats.crashDownSpeedDuration);
    }
    #endregion

    #region ICarGameOrders
    public void OnOffCar(bool onCar, Action onComplete = null)
    {
        // Completes at once and does not use onCar.
        if (onComplete != null)
            onComplete();
    }

    public void SetAutoPilot(bool enable)
    {
        m_driverCtrl.SetAutoPilot(enable);
    }

    public void StartBurnoutAction()
    {
        if (m_uiRacerInfo != null && m_carInputHu != null)
        {
            m_uiRacerInfo.HideUIRacerInfo();
        }
    }

    public float EndBurnoutAction()
    {
        return 1;
    }

    public void StartDriveAction(float burnoutValue)
    {
        // Starts moving with the burnout value plus the burnout turbo from the stats. Power
        // energizing, power AI, UI hiding and the engine sound start only when their optional
        // components exist.
        m_driverCtrl.StartMarch(burnoutValue, m_carStats.burnoutTurboSpeedKmh, m_carStats.burnoutEffectDuration);
        if (m_powerLauncher != null)
        {
            m_powerLauncher.StartEnergizing();
        }

        if (m_powerAICtrl != null)
        {
            m_powerAICtrl.StartAI();
        }

        if (m_uiRacerInfo != null && m_carInputHu != null)
        {
            m_uiRacerInfo.HideUIRacerInfo();
        }
        if (m_sfxCarEngine != null)
        {
            m_sfxCarEngine.StartupEngine();
        }
    }

    public void StopDriveAction()
    {
        // After the drive ends, the autopilot keeps the car moving while power charging and power
        // AI stop.
        m_driverCtrl.SetAutoPilot(true);

        if (m_powerAICtrl != null)
        {
            m_powerAICtrl.StopAI();
        }
        if (m_powerLauncher != null)
        {
            m_powerLauncher.StopEnergizing();
        }
    }

    public void FinishBrake(Action onComplete = null)
    {
        // The braking stop uses a fixed 0.3 s value and passes onComplete on to the driver
        // controller.
        m_driverCtrl.StopMarch(true, 0.300f, onComplete);
        if (m_powerAICtrl != null)
        {
            m_powerAICtrl.StopAI();
        }
        if (m_sfxCarEngine != null)
        {
            m_sfxCarEngine.StopEngine();
        }
    }

    public void SetDriverSkills(float strictness, float aggressiveness, bool p2pOn = true, float adaptativeSpeed = 0)
    {
        m_driverCtrl.SetDriverSkills(strictness, aggressiveness, p2pOn, adaptativeSpeed);
    }

    public void SetDriverReaction(float refreshRateInput, float refreshRateSpeed)
    {
        m_driverCtrl.SetDriverReaction(refreshRateInput, refreshRateSpeed);
    }

    #endregion

    #region IPowerTurbo
    /// <summary>
    /// Clears every power state, turbo and shield included. InhibitNegativeEffects leaves turbo and
    /// shield running.
    /// </summary>
    private void RemoveAllPowerEffects()
    {
        StopTurbo();
        StopSideSlip();
        StopStun();
        StopShield();
        StopIceCube();
        StopKinematicSpeed();
    }

    private void InhibitNegativeEffects()
    {
        DDebug.Log("m_currCarEffect: " + m_currCarEffect, Color.blue);
        // Does nothing unless a negative effect has been recorded, so a turbo or shield with no
        // stored effect leaves running slips, stuns and ice alone.
        if (m_currCarEffect == null)
            return;

        m_currCarEffect.StopCarEffect();

        StopSideSlip();
        StopStun();
        StopIceCube();
        StopKinematicSpeed();
    }

    public void StartTurbo(float speedFactor, float duration)
    {
        // The boost is scaled from the global reference speed, not from this car's standard speed.
        // For example, a speedReference of 100 and a factor of 0.5 give +50 for the duration.
        // Negative effects are cleared first and then the boost is applied. StopSideSlip also
        // calls StopExtraSpeed, so the order of these calls decides which extra speed survives.
        InhibitNegativeEffects();

        m_driverCtrl.ApplyExtraSpeed(Gameplay_persist.speedReference * speedFactor, duration);
    }

    public void StopTurbo()
    {
        m_driverCtrl.StopExtraSpeed();
    }
    #endregion

    #region IPowerSideSlip
    public void StartSideSlip(float speedFactor, float duration, PowerBhvCarEffect_ctrl carEffect = null)
    {
        // Only a running special move blocks a side slip. Unlike stun, ice and kinematic speed,
        // the shield does not.
        if (isUnderSpecialMove)
            return;

        m_currCarEffect = carEffect;

        m_driverCtrl.ApplyExtraSpeedScaled(speedFactor, duration);
        // Adds slipping for the same duration as the scaled speed change.
        m_driverCtrl.ApplySlipping(0.500f, 0.500f, duration);
    }

    public void StopSideSlip()
    {
        m_driverCtrl.StopExtraSpeed();
        m_driverCtrl.StopSlipping();
    }
    #endregion

    #region IPowerStunnable
    public void StartStun(StunType stunType, float stunTime, float turnsCount, float speedFactor, float maxHeight, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
    {
        if(isUnderSpecialMove || isInvulnerable)
            return;

        if (stunType == StunType.Triunfo)
            m_currCarEffect = carEffect;

        m_carSpecialMoveCtrl.StartStun(stunType, stunTime, turnsCount, speedFactor, maxHeight, ghost);
        // Lane search waits for the stun plus the restore delay. For example, a 2 s stun with the
        // default 0.3 s starts the search after 2.3 s.
        m_driverCtrl.StartAutoLaneSearch(stunTime + m_restoreMoveDelay);
    }

    public void StopStun()
    {
        m_carSpecialMoveCtrl.StopStun();
        m_driverCtrl.StartAutoLaneSearch(m_restoreMoveDelay);
    }
    #endregion

    #region IPowerShield
    public void StartShield(float duration)
    {
        // Set before clearing effects, so stun, ice and kinematic speed are refused from this
        // point.
        m_isInvulnerable = true;
        InhibitNegativeEffects();

        // Cancelling the pending stop restarts the timer. A 5 s shield at t=0 renewed at t=3 ends
        // at t=8, not t=5.
        CancelInvoke(nameof(StopShield));
        Invoke(nameof(StopShield), duration);
    }

    public void StopShield()
    {
        m_isInvulnerable = false;
    }
    #endregion

    #region IPowerIce
    public void StartIceCube(float duration, Vector3 forceDir, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
    {
        if(isInvulnerable || isUnderSpecialMove)
            return;

        m_currCarEffect = carEffect;
        m_carSpecialMoveCtrl.StartIceCube(duration, forceDir, ghost);
        m_driverCtrl.StartAutoLaneSearch(duration + m_restoreMoveDelay);
    }

    public void StopIceCube()
    {
        m_carSpecialMoveCtrl.StopIceCube();
        m_driverCtrl.StartAutoLaneSearch(m_restoreMoveDelay);
    }
    #endregion

    #region IPowerKinematicSpeed
    public void StartKinematicSpeed(float duration, float speedFactor, float height, bool repeat, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
    {
        if (isInvulnerable || isUnderSpecialMove)
            return;

        // Only a slowing move (factor below 1, such as 0.5) is recorded as a negative effect. A
        // factor of 1.5 is not.
        if (speedFactor < 1.000f)
            m_currCarEffect = carEffect;

        m_carSpecialMoveCtrl.StartKinematicSpeed(duration, speedFactor, height, repeat, ghost);
        m_driverCtrl.StartAutoLaneSearch(duration + m_restoreMoveDelay);
    }

    public void StopKinematicSpeed()
    {
        m_carSpecialMoveCtrl.StopKinematicSpeed();
        m_driverCtrl.StartAutoLaneSearch(m_restoreMoveDelay);
    }
    #endregion

    private void OnDestroy()
    {
        if (m_raceStatus != null)
        {
            // Static events outlive this object. Without these removals they would still call
            // handlers on a destroyed car.
            m_raceStatus.onPositionsChange -= OnChangeRacePositions;
        }

        Gameplay_events.onStartRace -= StartRacingChrono;
        Gameplay_events.onRacerCrossesFinishLine -= StopRacingChrono;
    }
}
