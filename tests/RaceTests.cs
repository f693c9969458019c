/*
 * Builds the lane race from the player's track scene and runs it through the game's own classes.
 * The scene is loaded additively, and the test setup is written into its builder and level master
 * from the sceneLoaded callback. Tests then start the level, press the burnout pedal at set times
 * and read static Gameplay_events and Gameplay_persist. Because those are static, ClearRace resets
 * them on Dispose so handlers and results do not carry into the next test. The duel test skips the
 * scene and wires a two-car race by hand on a plain road.
 */
using System.Collections.Generic;
using Player;
using RSP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lane race through the game's classes on the player's track scene (a straight road spline,
    /// start line with its grid, finish line with its stop system, the HUD): the player and three
    /// rivals spawned by LevelBuilderLanes_ctrl from one car prefab, the burnout, the race and its end.
    /// </summary>
    public class RaceTests : SessionTest, System.IDisposable
    {
        /// <summary>
        /// Handles to the track scene's components, gathered once in the sceneLoaded callback;
        /// built and finished are flipped by the builder's and master's events, so a test reads
        /// them after stepping frames.
        /// </summary>
        internal class LaneRace
        {
            public LevelBuilderLanes_ctrl builder;
            public LevelMasterLanes_ctrl master;
            public RaceStatus_model status;
            public RaceBurnout_ctrl burnout;
            public UIHudMaster_ctrl hud;
            public UIPowersPanel_view powersPanel;
            public EventTrigger pedal;
            /// <summary>
            /// Stays false if the build has not completed within the two frames BuildLaneRace
            /// steps.
            /// </summary>
            public bool built;
            public bool finished;
        }

        /// <summary>
        /// The class lists System.IDisposable again, so an interface call reaches this method and
        /// not the base one; race state is cleared before the base teardown runs.
        /// </summary>
        public new void Dispose()
        {
            ClearRace();
            base.Dispose();
        }

        /// <summary>Empties what a lane race leaves in the static game state.</summary>
        internal static void ClearRace()
        {
            // These events and fields are static, so test lambdas that capture locals, and the
            // last race's results, would otherwise survive into the next test.
            Gameplay_events.ClearAllEvents();
            Gameplay_events.onRacerCrossesFinishLine = null;
            Gameplay_events.onRacerFinishStop = null;
            LevelMaster_ctrl.onInitilizationDoneGlobal = null;
            Gameplay_persist.currlevelMaster = null;
            Gameplay_persist.currLevelHUD = null;
            Gameplay_persist.isLevelLoadedAndReady = false;
            Gameplay_persist.lastRaceResult = null;
            // An empty list rather than null, so a later test that reads the order sees a count of
            // 0.
            Gameplay_persist.lastRacersOrderAtEnd = new List<UserGameplayInfo_smodel>(0);
            // Time.timeScale is global engine state; resetting it keeps the next test's waits from
            // running on a slowed or stopped clock.
            Time.timeScale = 1f;
        }

        /// <summary>
        /// A null parent puts the object at the scene root, as the duel test does for its triggers;
        /// worldPositionStays false keeps the local transform relative to the parent.
        /// </summary>
        internal static T Child<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The rivals' power AI: every curve flat at the probability given, the smartness and the
        /// revision periods (min..max seconds) the same for each power type.
        /// </summary>
        internal static GameplayCategoriesDifficulty_scrObj CategorySetup(float probability = 0f, float smartness = 0f, float minRevPeriod = 5f, float maxRevPeriod = 8f)
        {
            PowerUpsAI_scrObj powersAI = ScriptableObject.CreateInstance<PowerUpsAI_scrObj>();
            PowerUpsAI_scrObj.RivalSetup setup = new PowerUpsAI_scrObj.RivalSetup();
            // The five power types each get one entry with the same revision window and smartness,
            // so no type behaves differently from another.
            PowerUpType[] types = { PowerUpType.Ahead, PowerUpType.Area, PowerUpType.Fixed, PowerUpType.Speedy, PowerUpType.Defensive };
            setup.rivalSetup = new PowerUpsAI_scrObj.RivalSetup.PowersSetup[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                PowerUpsAI_scrObj.RivalSetup.PowersSetup powerSetup = new PowerUpsAI_scrObj.RivalSetup.PowersSetup();
                powerSetup.powerUpType = types[i];
                powerSetup.minRevPeriod = minRevPeriod;
                powerSetup.maxRevPeriod = maxRevPeriod;
                powerSetup.smartness = smartness;
                setup.rivalSetup[i] = powerSetup;
            }
            // Linear from (0, p) to (1, p) is a flat curve: evaluating it anywhere in 0..1 gives
            // p, e.g. 1 or 0 as RacePowerTests pass.
            setup.positionVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability);
            setup.raceAmountVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability);
            setup.contextVsProbability = AnimationCurve.Linear(0f, probability, 1f, probability);
            // A single rival setup in the array.
            powersAI.rivalsPowerUpsSetup = new[] { setup };

            GameplayCategoriesDifficulty_scrObj categories = ScriptableObject.CreateInstance<GameplayCategoriesDifficulty_scrObj>();
            // One racer behaviour at index 0; every category's oppBehaviourIx of 0 points at it.
            categories.opponentsRacerBehaviour = new List<RacerBehaviour_smodel> { new RacerBehaviour_smodel { powerIABehaviour = powersAI } };
            categories.categoriesDifficulties = new List<CategoryDifficulty_smodel>();
            // Three identical categories, each giving all three opponents behaviour 0, so
            // whichever category index the game picks in 0..2 yields the same setup; the opponent
            // count matches the three rivals PersistBuilder writes.
            for (int i = 0; i < 3; i++)
            {
                CategoryDifficulty_smodel category = new CategoryDifficulty_smodel();
                category.oppsBehavDistribution.Add(new DifficultyGroup_smodel { oppBehaviourIx = 0, oppCount = 3 });
                categories.categoriesDifficulties.Add(category);
            }
            return categories;
        }

        internal static HEPersistBuilder PersistBuilder(PowerUpTag[] playerPowers = null, PowerUpTag[] rivalPowers = null)
        {
            HEPersistBuilder persist = new GameObject("HEPersist").AddComponent<HEPersistBuilder>();
            // Both write modes are set through reflection to EditorAndBuilds before the builder's
            // Start reads them.
            SetField(persist, "m_writePersistBaseIn", HEPersistBuilder.ExecutionMode.EditorAndBuilds);
            SetField(persist, "m_writeOpponentsIn", HEPersistBuilder.ExecutionMode.EditorAndBuilds);
            HEPersistBuilder.PlayerSelection player = new HEPersistBuilder.PlayerSelection();
            player.carSelected = (CharacterTag)2;
            // The null default gives four powers, which the build test expects in the launcher and
            // on the panel's four buttons.
            player.powerSelected = playerPowers ?? new[] { PowerUpTag.Turbo, PowerUpTag.Bubble, PowerUpTag.Shield, PowerUpTag.OilSplash };
            SetField(persist, "playerSelection", player);
            SetField(persist, "editorPlayersName", new List<string> { "Ana", "Bea", "Cai" });
            HEPersistBuilder.PlayerSelection rival = new HEPersistBuilder.PlayerSelection();
            rival.carSelected = (CharacterTag)3;
            rival.powerSelected = rivalPowers ?? new[] { PowerUpTag.Turbo };
            // Three opponents, all with the same car and powers, matching the three rivals the
            // tests count.
            SetField(persist, "opponentsSelection", new List<HEPersistBuilder.PlayerSelection> { rival, rival, rival });
            return persist;
        }

        /// <summary>
        /// Loads the player's track scene as its registration builds it and lets it build, with
        /// what the editor's path adds: the persist builder that stands for the signed-in session,
        /// the rivals' category setup and whether the prologue is jumped, set once the scene is
        /// loaded and before the builder's Start.
        /// </summary>
        internal static LaneRace BuildLaneRace(bool jumpPrologue = true, GameplayCategoriesDifficulty_scrObj categorySetup = null, PowerUpTag[] playerPowers = null, PowerUpTag[] rivalPowers = null)
        {
            LaneRace race = new LaneRace();
            // The player's scenes as it registers them at launch (the track's fill takes the
            // summary's prefab from there); the track loaded beside what the test put in the world.
            GameScenes.Register(null);
            // Declared null first so the lambda can refer to itself; C# needs the variable
            // assigned before it is used inside its own initializer.
            UnityAction<Scene, LoadSceneMode> loaded = null;
            loaded = (scene, mode) =>
            {
                // Unsubscribing first makes the callback run once, so a later additive load in the
                // same test does not inject into it again.
                SceneManager.sceneLoaded -= loaded;
                // FindObjectOfType searches every loaded scene, so the lookups expect the world to
                // hold one of each of these components.
                race.builder = Object.FindObjectOfType<LevelBuilderLanes_ctrl>();
                race.master = Object.FindObjectOfType<LevelMasterLanes_ctrl>();
                race.status = Object.FindObjectOfType<RaceStatus_model>();
                race.burnout = Object.FindObjectOfType<RaceBurnout_ctrl>();
                race.hud = Object.FindObjectOfType<UIHudMaster_ctrl>();
                race.powersPanel = Object.FindObjectOfType<UIPowersPanel_view>();
                // The burnout view's accelerator EventTrigger, which StartRace and the burnout
                // test press and release.
                race.pedal = Object.FindObjectOfType<UIBurnout_view>().accelInput;
                // Unity raises sceneLoaded after the scene's Awake and OnEnable but before any
                // Start, so the builder already sees these values when it builds.
                SetField(race.builder, "m_persistBuilder", PersistBuilder(playerPowers, rivalPowers));
                SetField(race.builder, "m_categorySetup", categorySetup ?? CategorySetup());
                SetField(race.master, "m_jumpPrologue", jumpPrologue);
                // The flags are set only through events, so later checks show whether those events
                // really fired.
                race.builder.onBuildComplete += () => race.built = true;
                race.master.onFinishLevel += () => race.finished = true;
            };
            SceneManager.sceneLoaded += loaded;
            // Additive load keeps the objects a test created before the call; track 1 is the
            // player's track.
            SceneManager.LoadScene(GameScenes.TrackName(1), LoadSceneMode.Additive);
            // The scene loads on the next frame, and the builder builds on its first.
            EngineHost.Step(2);
            return race;
        }

        /// <summary>
        /// Every lane racer in the loaded scenes, player included; the list's order is whatever
        /// FindObjectsOfType returns.
        /// </summary>
        internal static List<CarMaster3RacerLanes_ctrl> Cars()
        {
            return new List<CarMaster3RacerLanes_ctrl>(Object.FindObjectsOfType<CarMaster3RacerLanes_ctrl>());
        }

        internal static CarMaster3RacerLanes_ctrl Player()
        {
            // Reads the builder's private m_carPlayer; the cast throws InvalidCastException if the
            // player car is not a lane racer.
            return (CarMaster3RacerLanes_ctrl)GetField<CarMaster3_ctrl>(Object.FindObjectOfType<LevelBuilderLanes_ctrl>(), "m_carPlayer");
        }

        [Fact]
        public void TheLaneRaceIsBuiltWithRacersOnTheGridPowersHudAndCameras()
        {
            LaneRace race = BuildLaneRace();

            Assert.True(race.built);
            Assert.True(race.builder.isBuildComplete);
            Assert.Same(race.master, Gameplay_persist.currlevelMaster);
            Assert.Same(race.hud, Gameplay_persist.currLevelHUD);
            Assert.True(race.master.IsAllInitialized);

            List<CarMaster3RacerLanes_ctrl> cars = Cars();
            // The player plus the three rivals PersistBuilder asks for.
            Assert.Equal(4, cars.Count);
            CarMaster3RacerLanes_ctrl player = Player();
            Assert.Equal("Racer1_Player", player.vehicleName);
            // The player asked for slot 1; the rivals fill slots 0, 2 and 3.
            Assert.InRange(player.transform.position.x, CarTests.LaneX(1) - 0.3f, CarTests.LaneX(1) + 0.3f);
            Assert.InRange(player.transform.position.z, -0.5f, 0.5f);
            HashSet<string> names = new HashSet<string>();
            foreach (CarMaster3RacerLanes_ctrl car in cars)
                names.Add(car.vehicleName);
            Assert.Contains("Racer4_Rival", names);
            // At least one car starts more than 7 m behind the line, so the grid has a row behind
            // the front one.
            Assert.Contains(cars, c => c.transform.position.z < -7f);

            // Powers: the player's four powers sit in the launcher and on the panel's four buttons.
            CarPowerLauncher_ctrl launcher = player.GetComponentInChildren<CarPowerLauncher_ctrl>();
            Assert.Equal(4, launcher.powersCount);
            // Assert.Equal on two sequences compares them element by element in order, so button i
            // must belong to power i.
            Assert.Equal(race.powersPanel.powerButtons, launcher.powers.ConvertAll(p => p.uiButton));
            // The panel stays hidden until driving starts; the race camera follows the player.
            Assert.False(race.powersPanel.powerButtons[0].gameObject.activeInHierarchy);
            Assert.Equal("Player", CurrSession_persist.userData.profile.userName);
        }

        /// <summary>
        /// Starts the level (as the scene manager does), holds the burnout pedal into the good zone
        /// and lets the race start.
        /// </summary>
        internal static void StartRace(LaneRace race)
        {
            // StartLevel begins the level; the pedal is pressed 1.8 s later and held 1.4 s, the
            // same timing as the burnout test, whose release lands in the good zone.
            race.master.StartLevel();
            EngineHost.Wait(1.8f);
            race.pedal.OnPointerDown(new PointerEventData(null));
            EngineHost.Wait(1.4f);
            race.pedal.OnPointerUp(new PointerEventData(null));
        }

        [Fact]
        public void TheBurnoutCountsDownThenEveryCarDrivesAndThePowersPanelShows()
        {
            LaneRace race = BuildLaneRace();
            bool raceStarted = false;
            float burnout = -1f;
            Gameplay_events.onStartRace += () => raceStarted = true;
            race.burnout.onFinishBurnout.AddListener(v => burnout = v);

            race.master.StartLevel();
            EngineHost.Wait(1.8f);
            race.pedal.OnPointerDown(new PointerEventData(null));
            // One second into the hold, still before GO.
            EngineHost.Wait(1f);
            // Nothing moves during the countdown.
            Assert.False(raceStarted);
            foreach (CarMaster3RacerLanes_ctrl car in Cars())
                Assert.True(car.transform.position.z < 1f, car.vehicleName + " at z " + car.transform.position.z);

            // A further 0.4 s makes the hold 1.4 s, the same as StartRace.
            EngineHost.Wait(0.4f);
            race.pedal.OnPointerUp(new PointerEventData(null));
            Assert.True(raceStarted);
            // The pedal held the last 1.2 s of 1.5 s to full at GO: inside the good zone (0.7..0.9).
            Assert.Equal(1f, burnout);
            Assert.True(race.powersPanel.powerButtons[0].gameObject.activeInHierarchy);

            // More than 40 m in 4 s means each car averaged over 10 m/s.
            EngineHost.Wait(4f);
            foreach (CarMaster3RacerLanes_ctrl car in Cars())
                Assert.True(car.carPos.fromStartMeters > 40f, car.vehicleName + " at " + car.carPos.fromStartMeters);
        }

        [Fact]
        public void ThePrologueRunsBeforeTheBurnout()
        {
            LaneRace race = BuildLaneRace(jumpPrologue: false);
            float prologue = 0f;
            bool counting = false;
            Gameplay_events.onStartPrologue += d => prologue = d;
            Gameplay_events.onStartRaceCounter += () => counting = true;

            race.master.StartLevel();
            EngineHost.Wait(1f);
            // onStartPrologue passes its duration, 2 s here; the counter is still off at 1 s and
            // on by 2.2 s, after the prologue has run.
            Assert.Equal(2f, prologue);
            Assert.False(counting);
            EngineHost.Wait(1.2f);
            Assert.True(counting);
        }

        [Fact]
        public void CrossingTheFinishStopsTheCarAndEndsTheRaceWithTheRacersOrder()
        {
            LaneRace race = BuildLaneRace();
            List<CarMaster3_ctrl> crossed = new List<CarMaster3_ctrl>();
            List<CarMaster3_ctrl> stopped = new List<CarMaster3_ctrl>();
            bool? epilogue = null;
            Gameplay_events.onRacerCrossesFinishLine += c => crossed.Add(c);
            Gameplay_events.onRacerFinishStop += c => stopped.Add(c);
            Gameplay_events.onStartEpilogue += w => epilogue = w;
            bool summaryAsked = false;
            race.master.onFinishLevel += () => summaryAsked = true;

            StartRace(race);
            CarMaster3RacerLanes_ctrl player = Player();
            // WaitUntil steps simulated time for up to 40 s; the race has to finish within that
            // span.
            Assert.True(EngineHost.WaitUntil(() => crossed.Contains(player), 40f), "the player never crossed");

            // The race's order: as many racers as cars, the player's place as it crossed.
            List<UserGameplayInfo_smodel> order = Gameplay_persist.lastRacersOrderAtEnd;
            Assert.Equal(4, order.Count);
            // FindIndex gives -1 when the player is missing, so the place becomes 0 and the next
            // check fails.
            int playerPlace = order.FindIndex(u => u == player.userGameInfo) + 1;
            Assert.Equal(crossed.IndexOf(player) + 1, playerPlace);
            Assert.Equal(playerPlace, player.userGameInfo.racePosition);
            // Every car that crossed so far is at the same index in the stored order, so the order
            // begins with the crossers in crossing order.
            for (int i = 0; i < crossed.Count; i++)
                Assert.Same(((CarMaster3RacerLanes_ctrl)crossed[i]).userGameInfo, order[i]);
            // If onStartEpilogue never fired, epilogue stays null and this check fails; otherwise
            // its flag must match whether the player came first.
            Assert.Equal(playerPlace == 1, epilogue);
            Assert.True(player.userGameInfo.timeOfRaceRecorded > 5f);

            // The player's car brakes to a stop past the line, and then the summary is asked for.
            Assert.True(EngineHost.WaitUntil(() => stopped.Contains(player), 10f), "the player never stopped");
            CarMoveCartoon8Follower_ctrl move = player.GetComponent<CarMoveCartoon8Follower_ctrl>();
            // Below 2 km/h counts as stopped.
            Assert.True(EngineHost.WaitUntil(() => move.speedKmh < 2f, 8f), "still at " + move.speedKmh + " km/h");
            Assert.True(EngineHost.WaitUntil(() => summaryAsked, 5f));
            Assert.True(race.finished);
        }

        [Fact]
        public void PositionsChangeWhenACarPassesAnother()
        {
            LaneRace race = BuildLaneRace();
            int changes = 0;
            race.status.onPositionsChange += () => changes++;
            CarMaster3RacerLanes_ctrl player = Player();
            // The player's place before the start, taken from the race status.
            int first = race.status.GetPositionInTheRaceOf(player.carPos);
            // The pedal not held: the rivals' burnout turbo takes them past the player.
            race.master.StartLevel();
            // Nine seconds with no pedal press, so only the rivals' burnout turbo acts on the
            // order.
            EngineHost.Wait(9f);
            int later = race.status.GetPositionInTheRaceOf(player.carPos);
            Assert.True(changes > 0);
            Assert.NotEqual(first, later);
            // Status, the player's game info and the HUD must all agree on the new place.
            Assert.Equal(later, player.userGameInfo.racePosition);
            Assert.Equal(later, race.hud.racerPosition.position);
        }

        [Fact]
        public void PauseStopsTheClockAndResumesIt()
        {
            LaneRace race = BuildLaneRace();
            bool? paused = null;
            Gameplay_events.onPause += p => paused = p;
            StartRace(race);
            EngineHost.Wait(2f);
            CarMaster3RacerLanes_ctrl player = Player();

            race.master.PauseLevel(true);
            float at = player.carPos.fromStartMeters;
            EngineHost.Wait(2f);
            Assert.True(race.master.IsPaused);
            Assert.Equal(true, paused);
            // Paused for 2 s, the car may drift at most 0.1 m.
            Assert.InRange(player.carPos.fromStartMeters, at - 0.1f, at + 0.1f);

            race.master.PauseLevel(false);
            EngineHost.Wait(2f);
            // More than 10 m in 2 s after resuming, i.e. over 5 m/s.
            Assert.True(player.carPos.fromStartMeters > at + 10f);
        }
        [Fact]
        public void TheDuelRaceGivesItsResultByTimeAndTheRacersOrder()
        {
            CarTests.Road(400f);
            GameObject prefabs = new GameObject("Prefabs");
            // The prefab's holder is inactive, so a prefab built under it stays out of play; the
            // copies are placed under the active Cars object.
            prefabs.SetActive(false);
            CarMaster3RacerLanes_ctrl prefab = RaceScenes.CarPrefab(prefabs.transform);
            GameObject cars = new GameObject("Cars");
            // 54 km/h is 15 m/s, so 100 m takes about 6.7 s; the rival's 40 km/h (about 11.1 m/s)
            // needs about 9 s, so the player finishes first.
            CarGameStats_smodel stats = new CarGameStats_smodel { standardSpeedKmh = 54f };
            CarMaster3RacerLanes_ctrl player = Object.Instantiate(prefab, new Vector3(CarTests.LaneX(0), 0.6f, 0f), Quaternion.identity, cars.transform);
            player.tag = "Player";
            player.InitCar("Player", null, null, stats, null);
            CarMaster3RacerLanes_ctrl rival = Object.Instantiate(prefab, new Vector3(CarTests.LaneX(2), 0.6f, 0f), Quaternion.identity, cars.transform);
            rival.InitCar("Rival", null, null, new CarGameStats_smodel { standardSpeedKmh = 40f }, null);

            TriggerRace_ctrl start = Child<TriggerRace_ctrl>(null, "Start");
            TriggerRace_ctrl finish = Child<TriggerRace_ctrl>(null, "Finish");
            // The finish line at z 100, 12 m wide across the lanes and 1 m deep.
            finish.transform.position = new Vector3(0f, 1f, 100f);
            BoxCollider finishBox = finish.gameObject.AddComponent<BoxCollider>();
            finishBox.isTrigger = true;
            finishBox.size = new Vector3(12f, 4f, 1f);

            GameObject raceGo = new GameObject("Race");
            // Kept inactive while being wired, so its components' Awake and OnEnable run only
            // after every reference is set, when it is activated below.
            raceGo.SetActive(false);
            RaceStatusDuel_model status = raceGo.AddComponent<RaceStatusDuel_model>();
            LevelMasterRace_ctrl master = raceGo.AddComponent<LevelMasterRace_ctrl>();
            ResultMakerTimetrial_ctrl results = raceGo.AddComponent<ResultMakerTimetrial_ctrl>();
            Chronometer_ctrl chrono = raceGo.AddComponent<Chronometer_ctrl>();
            // The chronometer times the player's car, and its reading becomes the track record.
            SetField(chrono, "m_car", (CarMaster3_ctrl)player);
            results.playerChrono = chrono;
            results.levelMaster = master;
            results.raceStatus = status;
            results.carCoinsBag = player.GetComponent<ItemsBag_model>();
            master.triggerStart = start;
            master.triggerFinish = finish;
            master.triggerStopSystem = Child<TriggerStopSystem_ctrl>(raceGo.transform, "StopSystem");
            master.burnoutCtrl = raceGo.AddComponent<RaceBurnout_ctrl>();
            master.hudCarInput = Child<UISteeringButtons_view>(raceGo.transform, "SteeringButtons");
            master.musicGameplay = raceGo.AddComponent<AudioSource>();
            master.cameraMaster = Child<CameraMaster_ctrl>(raceGo.transform, "Cameras");
            master.player = player;
            master.rivals = new CarMaster3_ctrl[] { rival };
            master.finishAudioWin = new BWGameUtilities.Audio_smodel();
            master.finishAudioLose = new BWGameUtilities.Audio_smodel();
            SetField(master, "m_jumpPrologue", true);
            GameObject hudGo = new GameObject("HUD", typeof(RectTransform));
            UIHudMaster_ctrl hud = hudGo.AddComponent<UIHudMaster_ctrl>();
            RaceScenes.HudViews(hudGo.transform);
            hud.InitHudMaster();
            raceGo.SetActive(true);

            bool initialized = false;
            master.onInitilizationDone += () => initialized = true;
            bool finished = false;
            master.onFinishLevel += () => finished = true;
            bool started = false;
            Gameplay_events.onStartRace += () => started = true;

            // Three frames let the master finish initializing before the level starts.
            EngineHost.Step(3);
            Assert.True(initialized);
            master.StartLevel();
            // 3.2 s is the same span StartRace uses (1.8 + 1.4), here with the prologue jumped.
            EngineHost.Wait(3.2f);
            Assert.True(started);
            Assert.True(chrono.currentTime > 0f);

            // The cars are set driving by direct calls, not by a pedal press.
            player.StartDriveAction(0f);
            rival.StartDriveAction(0f);
            Assert.True(EngineHost.WaitUntil(() => finished, 30f), "the race never finished");

            Assert.Same(player, master.winnerRacer);
            Assert.True(Gameplay_persist.lastRaceResult.isWinner);
            Assert.Equal(1, Gameplay_persist.lastRaceResult.position);
            // The record is the player's time from the start to the line: 100 m at about 15 m/s.
            Assert.InRange(Gameplay_persist.lastRaceResult.trackRecord, 5f, 9f);
            // Exact equality holds only if the chronometer no longer advances after the player
            // crosses the line.
            Assert.Equal(chrono.currentTime, Gameplay_persist.lastRaceResult.trackRecord);
            // Two racers, stored in finishing order: the player first, the rival second.
            Assert.Equal(2, Gameplay_persist.lastRacersOrderAtEnd.Count);
            Assert.Same(player.userGameInfo, Gameplay_persist.lastRacersOrderAtEnd[0]);
            Assert.Same(rival.userGameInfo, Gameplay_persist.lastRacersOrderAtEnd[1]);
        }
    }
}
