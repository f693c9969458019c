using System.Collections.Generic;
using BWRoadPath3;
using LorbeNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The power-ups on the engine stand-in: the game's power masters, main behaviours, moves, areas
    /// and car effects, launched between lane cars built as in CarTests on a straight road.
    /// The race's own car (CarMaster3RacerLanes_ctrl), the power launcher (CarPowerLauncher_ctrl)
    /// and the AI launchers wait for the Race II classes, so a car root here answers the power
    /// interfaces by handing them to the car's special moves and driver, as the race car does.
    /// </summary>
    public class PowerUpTests : EngineTest
    {
        class PowerCar : CarMaster3_ctrl, IPlayerStatus, IPowerStunnable, IPowerIce, IPowerShield, IPowerKinematicSpeed, IPowerSideSlip, IPowerTurbo
        {
            public PositionOverPath_model pos;
            public CarSpecialMoveToon_ctrl special;
            public CarDriverLanes_ctrl driver;
            bool m_invulnerable;
            string m_name = "PowerCar";

            public override PositionOverPath_model carPos { get { return pos; } }
            public override System.Type vehicleType { get { return GetType(); } }
            public override string vehicleName { get { return m_name; } set { m_name = value; } }

            public bool isInvulnerable { get { return m_invulnerable; } }
            public bool isUnderSpecialMove { get { return special.isUnderSpecialMove; } }
            public RSP.UserGameplayInfo_smodel userGameInfo { get { return null; } }

            public void StartStun(RSP.StunType stunType, float stunTime, float turnsCount, float speedFactor, float maxHeight, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
            {
                if (isUnderSpecialMove || isInvulnerable) return;
                special.StartStun(stunType, stunTime, turnsCount, speedFactor, maxHeight, ghost);
            }

            public void StartIceCube(float duration, Vector3 forceDir, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
            {
                if (isUnderSpecialMove || isInvulnerable) return;
                special.StartIceCube(duration, forceDir, ghost);
            }

            public void StopIceCube() { special.StopIceCube(); }
            public void StartShield(float duration) { m_invulnerable = true; }
            public void StopShield() { m_invulnerable = false; }

            public void StartKinematicSpeed(float duration, float speedFactor, float height, bool repeat, bool ghost, PowerBhvCarEffect_ctrl carEffect = null)
            {
                if (isUnderSpecialMove || isInvulnerable) return;
                special.StartKinematicSpeed(duration, speedFactor, height, repeat, ghost);
            }

            public void StartSideSlip(float speedFactor, float duration, PowerBhvCarEffect_ctrl carEffect = null)
            {
                driver.ApplyExtraSpeedScaled(speedFactor, duration);
                driver.ApplySlipping(0.5f, 0.5f, duration);
            }

            public void StartTurbo(float speedFactor, float duration)
            {
                driver.ApplyExtraSpeed(80f * speedFactor, duration);
            }
        }

        class Car
        {
            public GameObject go;
            public Rigidbody body;
            public CarMoveCartoon8Follower_ctrl move;
            public CarMoveAssistLanes_ctrl assist;
            public PowerCar master;
            public float z { get { return go.transform.position.z; } }
            public bool underSpecialMove { get { return master.isUnderSpecialMove; } }
        }

        RaceStatus_model m_raceStatus;

        #region Road and cars
        void Road(float length = 400f)
        {
            CarTests.Road(length);
            m_raceStatus = new GameObject("RaceStatus").AddComponent<RaceStatus_model>();
        }

        Car BuildCar(int lane, float z, float standardSpeedKmh = 54f)
        {
            RoadPath_model road = Object.FindObjectOfType<RoadPath_model>();
            Car car = new Car();
            car.move = (CarMoveCartoon8Follower_ctrl)CarTests.WheeledCar(typeof(CarMoveCartoon8Follower_ctrl), new Vector3(CarTests.LaneX(lane), 0.6f, z));
            car.go = car.move.gameObject;
            car.body = car.go.GetComponent<Rigidbody>();
            car.go.AddComponent<MainObjectsAccess>();

            PositionOverPath_model pos = car.go.AddComponent<PositionOverPath_model>();
            SetField(pos, "m_roadPath", road);

            car.assist = car.go.AddComponent<CarMoveAssistLanes_ctrl>();
            SetField(car.assist, "m_carMoveCtrl", (CarMove3_ctrl)car.move);
            SetField(car.assist, "m_posOverPath", pos);

            CarDriverLanes_ctrl driver = car.go.AddComponent<CarDriverLanes_ctrl>();
            SetField(driver, "m_moveAssist", car.assist);

            CarSpecialMoveToon_ctrl special = car.go.AddComponent<CarSpecialMoveToon_ctrl>();
            car.master = car.go.AddComponent<PowerCar>();
            car.master.pos = pos;
            car.master.special = special;
            car.master.driver = driver;

            car.go.SetActive(true);
            driver.InitDriver(standardSpeedKmh);
            special.InitCarSpecialMove(car.move, car.move, standardSpeedKmh);
            car.assist.currLaneIx = lane;
            return car;
        }

        void Drive(Car car)
        {
            car.master.driver.StartMarch(0f, 0f, 0f);
        }
        #endregion

        #region Power prefabs (as the power prefabs hold them)
        static RSP.PowerSharedStats_smodel Stats(float duration, float intensity)
        {
            return new RSP.PowerSharedStats_smodel { effectInCarDuration = duration, effectIntensity = intensity, energyCost = 3f };
        }

        static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A child trigger of a power, with its remote trigger (and the access that leads the
        /// detectors from it to the power).
        /// </summary>
        static RemoteTrigger_Ctrl Trigger(GameObject power, string name, float radius, bool access)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(power.transform, false);
            SphereCollider sphere = child.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            if (access)
                child.AddComponent<MainObjectsAccess>();
            return child.AddComponent<RemoteTrigger_Ctrl>();
        }

        T EffectPrefab<T>() where T : PowerBhvCarEffect_ctrl
        {
            return Prefab(typeof(T).Name).AddComponent<T>();
        }

        PowerBhvCarEffectStun_ctrl StunPrefab()
        {
            PowerBhvCarEffectStun_ctrl stun = EffectPrefab<PowerBhvCarEffectStun_ctrl>();
            stun.gameObject.SetActive(true);
            SetField(stun, "m_stunType", RSP.StunType.Spinning);
            return stun;
        }

        /// <summary>
        /// The freeze power: its ice projectile follows the road at the speed given.
        /// </summary>
        PowerMasterFreeze_ctrl FreezePower(Car owner, float speedKmh)
        {
            GameObject proj = Prefab("IceProjectile");
            PowerBhvMoveFollower_ctrl follower = proj.AddComponent<PowerBhvMoveFollower_ctrl>();
            SetField(follower, "m_height", 0.8f);
            SetField(follower, "m_distanceVsHeight", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            SetField(follower, "m_distanceVsOffset", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            SetField(follower, "m_adaptingDistance", 10f);
            PowerMainBhvFreeze_ctrl ice = proj.AddComponent<PowerMainBhvFreeze_ctrl>();
            SetField(ice, "m_powerBhvMove", follower);
            SetField(ice, "m_collDetector", Trigger(proj, "Detector", 1f, false));
            SetField(ice, "m_collTarget", Trigger(proj, "Target", 1f, true));

            PowerBhvCarEffectFreeze_ctrl freeze = EffectPrefab<PowerBhvCarEffectFreeze_ctrl>();
            freeze.gameObject.SetActive(true);

            PowerMasterFreeze_ctrl master = new GameObject("FreezePower").AddComponent<PowerMasterFreeze_ctrl>();
            SetField(master, "m_prefabIceProjectile", ice);
            SetField(master, "m_projectileLifetime", 10f);
            SetField(master, "m_moveSpeedKmh", speedKmh);
            SetField(master, "m_prefabBhvCarEffect", (PowerBhvCarEffect_ctrl)freeze);
            master.powerStats = Stats(1.5f, 1f);
            master.Init(owner.master, m_raceStatus);
            return master;
        }

        static void Launch(PowerMaster_ctrl power, Car owner)
        {
            Transform t = owner.go.transform;
            power.VirtualCreate(t.position + t.forward * 3f, t.rotation);
            power.Launch();
        }

        /// <summary>
        /// Steps frames until the condition holds or the time runs out; the time it took, or -1.
        /// </summary>
        static float WaitFor(System.Func<bool> condition, float timeout)
        {
            float start = Time.time;
            while (Time.time - start < timeout)
            {
                if (condition())
                    return Time.time - start;
                EngineHost.Step(1);
            }
            return condition() ? Time.time - start : -1f;
        }
        #endregion

        [Fact]
        public void FreezeProjectileFollowsTheRoadAndShutsTheCarAheadInIceForItsTime()
        {
            Road();
            Car owner = BuildCar(1, 0f);
            Car target = BuildCar(1, 40f);
            EngineHost.Step(30);

            PowerMasterFreeze_ctrl power = FreezePower(owner, 100f);
            PowerMainBhvFreeze_ctrl ice = GetField<PowerMainBhvFreeze_ctrl>(power, "m_iceProjectile");
            Launch(power, owner);

            float hitAfter = WaitFor(() => target.underSpecialMove, 4f);
            // 40 m at 100 km/h (27.8 m/s) takes about 1.3 s.
            Assert.InRange(hitAfter, 0.8f, 2f);
            Assert.False(owner.underSpecialMove);
            Assert.NotNull(target.go.GetComponentInChildren<PowerBhvCarEffectFreeze_ctrl>());

            // One hit: the ice goes back to the pool under its power.
            EngineHost.Wait(2.2f);
            Assert.False(ice.gameObject.activeSelf);
            Assert.Equal(power.transform, ice.transform.parent);

            // The ice melts after the effect's time (1.5 s).
            Assert.True(WaitFor(() => !target.underSpecialMove, 1f) >= 0f);
        }

        [Fact]
        public void ShieldInhibitsAnIncomingProjectileAndEndsAfterItsTime()
        {
            Road();
            Car owner = BuildCar(1, 0f);
            Car target = BuildCar(1, 40f);
            EngineHost.Step(30);

            PowerBhvCarEffectShield_ctrl shieldPrefab = EffectPrefab<PowerBhvCarEffectShield_ctrl>();
            SphereCollider shieldCollider = shieldPrefab.gameObject.AddComponent<SphereCollider>();
            shieldCollider.isTrigger = true;
            shieldCollider.radius = 3f;
            SetField(shieldPrefab, "m_colliderShield", (Collider)shieldCollider);
            PowerMasterShield_ctrl shield = new GameObject("ShieldPower").AddComponent<PowerMasterShield_ctrl>();
            SetField(shield, "m_prefabBhvCarEffect", (PowerBhvCarEffect_ctrl)shieldPrefab);
            shield.powerStats = Stats(4f, 1f);
            shield.Init(target.master, m_raceStatus);
            Launch(shield, target);
            Assert.True(target.master.isInvulnerable);

            PowerMasterFreeze_ctrl freeze = FreezePower(owner, 100f);
            PowerMainBhvFreeze_ctrl ice = GetField<PowerMainBhvFreeze_ctrl>(freeze, "m_iceProjectile");
            Launch(freeze, owner);
            float lastZ = 0f;
            WaitFor(() =>
            {
                if (ice.gameObject.activeSelf && GetField<bool>(ice, "m_isBhvRunning"))
                    lastZ = ice.transform.position.z;
                return !GetField<bool>(ice, "m_isBhvRunning");
            }, 3f);

            // Stopped at the shield's edge, short of the car's body.
            Assert.InRange(lastZ, 30f, 38.5f);
            Assert.False(target.underSpecialMove);

            EngineHost.Wait(3f);
            Assert.False(target.master.isInvulnerable);
        }

        [Fact]
        public void GrenadeLiesOnTheRoadUntilACarReachesItThenBlastsIt()
        {
            Road();
            Car owner = BuildCar(0, 60f);
            Car rival = BuildCar(1, 0f);
            EngineHost.Step(30);

            GameObject body = Prefab("Grenade");
            PowerBhvMoveLocate_ctrl locate = body.AddComponent<PowerBhvMoveLocate_ctrl>();
            SetField(locate, "m_timeVsHeight", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            SetField(locate, "m_timeVsOffset", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            GameObject areaGo = new GameObject("Area");
            areaGo.transform.SetParent(body.transform, false);
            PowerBhvAreaSphereDetect_ctrl area = areaGo.AddComponent<PowerBhvAreaSphereDetect_ctrl>();
            SetField(area, "m_affectableLayer", (LayerMask)(-1));
            PowerMainBhvGrenada_ctrl grenade = body.AddComponent<PowerMainBhvGrenada_ctrl>();
            SetField(grenade, "m_powerBhvMove", locate);
            SetField(grenade, "m_areaEffect", area);
            SetField(grenade, "m_collDetector", Trigger(body, "Detector", 1.5f, false));
            SetField(grenade, "m_collTarget", Trigger(body, "Target", 1.5f, true));

            PowerMasterGrenada_ctrl power = new GameObject("GrenadePower").AddComponent<PowerMasterGrenada_ctrl>();
            SetField(power, "m_prefabGrenadaBody", grenade);
            SetField(power, "m_grenadasCount", 1);
            SetField(power, "m_locateDistanceFromCar", 10f);
            SetField(power, "m_chargeTime", 0.2f);
            SetField(power, "m_areaRadius", 6f);
            SetField(power, "m_grenadaLifetime", 30f);
            SetField(power, "m_prefabBhvCarEffect", (PowerBhvCarEffect_ctrl)StunPrefab());
            power.powerStats = Stats(1f, 0.5f);
            power.Init(owner.master, m_raceStatus);
            Launch(power, owner);

            // Placed on the road 10 m ahead of its owner, in the middle lane.
            EngineHost.Wait(1f);
            PowerMainBhvGrenada_ctrl placed = Object.FindObjectOfType<PowerMainBhvGrenada_ctrl>();
            Assert.InRange(placed.transform.position.z, 68f, 72f);
            Assert.InRange(placed.transform.position.x, -0.5f, 0.5f);

            Drive(rival);
            float stunnedAt = -1f;
            WaitFor(() => { if (rival.underSpecialMove) stunnedAt = rival.z; return rival.underSpecialMove; }, 10f);
            Assert.InRange(stunnedAt, 62f, 76f);
            Assert.False(owner.underSpecialMove);
        }

        [Fact]
        public void StunWaveStunsTheRivalsInItsRadiusOnlyAndTheStunEnds()
        {
            Road();
            Car owner = BuildCar(1, 50f);
            Car near = BuildCar(2, 53f);
            Car far = BuildCar(0, 70f);
            EngineHost.Step(30);

            GameObject areaPrefab = Prefab("StunWaveArea");
            PowerBhvAreaSphereDetect_ctrl area = areaPrefab.AddComponent<PowerBhvAreaSphereDetect_ctrl>();
            SetField(area, "m_affectableLayer", (LayerMask)(-1));
            areaPrefab.SetActive(true);
            PowerMasterStunWave_ctrl power = new GameObject("StunWave").AddComponent<PowerMasterStunWave_ctrl>();
            SetField(power, "m_prefabAreaDetector", area);
            SetField(power, "m_chargeTime", 0.3f);
            SetField(power, "m_areaRadius", 6f);
            SetField(power, "m_prefabBhvCarEffect", (PowerBhvCarEffect_ctrl)StunPrefab());
            power.powerStats = Stats(1f, 0.5f);
            power.Init(owner.master, m_raceStatus);
            Launch(power, owner);

            // Nothing before the charge is over.
            EngineHost.Wait(0.2f);
            Assert.False(near.underSpecialMove);
            EngineHost.Wait(0.3f);
            Assert.True(near.underSpecialMove);
            Assert.False(far.underSpecialMove);
            Assert.False(owner.underSpecialMove);

            EngineHost.Wait(1.2f);
            Assert.False(near.underSpecialMove);
        }

        [Fact]
        public void DetectorWarnsOfAProjectileComingUpBehindInTheMiddle()
        {
            Road();
            Car rival = BuildCar(1, 0f);
            Car player = BuildCar(1, 40f);
            EngineHost.Step(30);

            GameObject viewPrefab = Prefab("PowersDetectorView");
            UIPowersDetector_view view = viewPrefab.AddComponent<UIPowersDetector_view>();
            foreach (string side in new[] { "m_imgLeft", "m_imgCenter", "m_imgRight", "m_imgTargeted" })
            {
                GameObject img = new GameObject(side);
                img.transform.SetParent(viewPrefab.transform, false);
                SetField(view, side, img.AddComponent<Image>());
            }
            viewPrefab.SetActive(true);
            CarPowersDetector_ctrl detector = player.go.AddComponent<CarPowersDetector_ctrl>();
            SetField(detector, "m_parentUIDetector", new GameObject("HUD").transform);
            SetField(detector, "m_radiusDetection", 30f);
            SetField(detector, "m_minLaneOffset", 1f);
            SetField(detector, "m_powerUpsLayer", (LayerMask)(-1));
            UIPowersDetector_view shown = detector.InitDetector(player.master, view);
            Image left = GetField<Image>(shown, "m_imgLeft"), center = GetField<Image>(shown, "m_imgCenter"), right = GetField<Image>(shown, "m_imgRight");

            EngineHost.Step(5);
            Assert.False(center.gameObject.activeSelf);

            PowerMasterFreeze_ctrl power = FreezePower(rival, 60f);
            Launch(power, rival);
            // 30 m behind the player at 60 km/h it comes in range after about 0.6 s.
            EngineHost.Wait(1f);
            Assert.True(center.gameObject.activeSelf);
            Assert.False(left.gameObject.activeSelf);
            Assert.False(right.gameObject.activeSelf);
            float farAlpha = center.color.a;
            EngineHost.Wait(0.8f);
            Assert.True(center.color.a > farAlpha, "nearer shows stronger");
        }

        /// <summary>
        /// What the power launcher is to the energy pick-ups (IRechargeable), counting the energy.
        /// </summary>
        class EnergyTank : MonoBehaviour, IRechargeable
        {
            public float energy;
            public MonoBehaviour monoBehaviour { get { return this; } }
            public void AddEnergy(float amount) { energy += amount; }
        }

        [Fact]
        public void EnergyPickUpGivesItsEnergyOnceToTheCarThatCrossesItThenComesBack()
        {
            Road();
            Car car = BuildCar(1, 0f);
            EnergyTank tank = car.go.AddComponent<EnergyTank>();
            GameObject pickUp = new GameObject("Energy");
            pickUp.SetActive(false);
            pickUp.transform.position = new Vector3(CarTests.LaneX(1), 1f, 30f);
            BoxCollider box = pickUp.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 2f, 1f);
            ItemEnergy_ctrl item = pickUp.AddComponent<ItemEnergy_ctrl>();
            SetField(item, "m_collider", (Collider)box);
            SetField(item, "m_energyBonus", 2f);
            SetField(item, "m_respawnDelay", 3f);
            pickUp.SetActive(true);
            EngineHost.Step(30);
            Drive(car);

            Assert.True(WaitFor(() => tank.energy > 0f, 6f) >= 0f);
            Assert.Equal(2f, tank.energy);
            Assert.False(box.enabled);
            EngineHost.Wait(1f);
            Assert.Equal(2f, tank.energy);
            // Back after the respawn delay and the collider's 0.15 s.
            EngineHost.Wait(2.5f);
            Assert.True(box.enabled);
        }

        [Fact]
        public void PowerButtonLaunchesItsPowerOnlyWhileAvailableAndShowsTheChargeMissing()
        {
            GameObject panelGo = new GameObject("PowersPanel");
            GameObject panelView = new GameObject("Panel");
            panelView.transform.SetParent(panelGo.transform, false);
            GameObject buttonGo = new GameObject("PowerButton");
            buttonGo.SetActive(false);
            buttonGo.transform.SetParent(panelView.transform, false);
            Button button = buttonGo.AddComponent<Button>();
            UIPowerButton_view view = buttonGo.AddComponent<UIPowerButton_view>();
            Image fill = new GameObject("Fill").AddComponent<Image>();
            Text uses = new GameObject("Uses").AddComponent<Text>();
            SetField(view, "m_imgCooldownFill", fill);
            SetField(view, "m_txtUses", uses);
            buttonGo.SetActive(true);
            UIPowersPanel_view panel = panelGo.AddComponent<UIPowersPanel_view>();
            SetField(panel, "m_panelView", panelView);
            SetField(panel, "m_powerButtons", new[] { view });

            List<int> launched = new List<int>();
            panel.powerButtons[0].Init(2, null, null, Color.white, 3, UIPowerButton_view.PowerBtnState.Cooldown);
            panel.powerButtons[0].onLaunchPower = launched.Add;
            Assert.Equal("3", uses.text);

            view.SetCooldown(1f, 4f);
            Assert.Equal(0.75f, fill.fillAmount, 3);
            button.onClick.Invoke();
            Assert.Empty(launched);

            view.ChangeBtnState(UIPowerButton_view.PowerBtnState.Available);
            button.onClick.Invoke();
            Assert.Equal(new[] { 2 }, launched);

            view.ChangeBtnState(UIPowerButton_view.PowerBtnState.Locked);
            button.onClick.Invoke();
            Assert.Single(launched);

            panel.HidePowerPanel();
            Assert.False(buttonGo.activeInHierarchy);
            Assert.True(panelGo.activeSelf);
        }

        [Fact]
        public void TurboSpeedsTheCarUpForItsTime()
        {
            Road();
            Car car = BuildCar(1, 0f);
            EngineHost.Step(30);
            Drive(car);
            EngineHost.Wait(4f);
            Assert.InRange(car.move.speedKmh, 45f, 63f);

            PowerUtil.CreateCarEffect(true, EffectPrefab<PowerBhvCarEffectTurbo_ctrl>(), car.master, Stats(2f, 1f), null, null, null);
            EngineHost.Wait(1.5f);
            Assert.True(car.move.speedKmh > 80f, "speed " + car.move.speedKmh);

            EngineHost.Wait(4f);
            Assert.InRange(car.move.speedKmh, 45f, 63f);
        }

        [Fact]
        public void SideSlipDriftsTheCarFromSideToSideForItsTime()
        {
            Road();
            Car car = BuildCar(1, 0f);
            EngineHost.Step(30);
            Drive(car);
            EngineHost.Wait(3f);

            PowerUtil.CreateCarEffect(true, EffectPrefab<PowerBhvCarEffectSlip_ctrl>(), car.master, Stats(2f, 0f), null, null, null);
            float drift = 0f;
            WaitFor(() => { drift = Mathf.Max(drift, Mathf.Abs(car.move.driftAngleReal)); return false; }, 2f);
            Assert.True(drift > 10f, "drift angle " + drift);

            EngineHost.Wait(3f);
            Assert.InRange(car.move.driftAngleReal, -2f, 2f);
            Assert.InRange(car.go.transform.position.x, CarTests.LaneX(1) - 0.5f, CarTests.LaneX(1) + 0.5f);
        }

        [Fact]
        public void KinematicSpeedCarriesTheCarAboveTheRoadAndPutsItBack()
        {
            Road();
            Car car = BuildCar(1, 0f);
            EngineHost.Step(30);
            Drive(car);
            EngineHost.Wait(2f);

            PowerBhvCarEffect_ctrl effect = PowerUtil.CreateCarEffect(EffectPrefab<PowerBhvCarEffectKinematicSpeed_ctrl>(), car.master);
            ((PowerBhvCarEffectKinematicSpeed_ctrl)effect).Init(car.go, Stats(2f, 2f), null, null, null, 4f, false, true);
            effect.StartCarEffect();
            EngineHost.Wait(1f);
            Assert.True(car.underSpecialMove);
            Assert.True(car.go.transform.position.y > 2f, "height " + car.go.transform.position.y);

            EngineHost.Wait(2f);
            Assert.False(car.underSpecialMove);
            Assert.True(car.go.transform.position.y < 1.5f);
        }
    }
}
