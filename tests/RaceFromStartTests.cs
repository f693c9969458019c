using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using RSP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The race and the tutorial race from the game's start (the player's scenes) against the game
    /// server stand-in: GO on the home screen to a track and back home, and a new player's
    /// registration to the tutorial race and home.
    /// </summary>
    public class RaceFromStartTests : SessionTest, IDisposable
    {
        public RaceFromStartTests()
        {
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            UI_persist.onLoginComplete = null;
            UI_persist.onAlertMessage = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
            UI_persist.rewardPending = false;
            Gameplay_persist.onGoToHome = null;
            Gameplay_persist.onGoToGameplay = null;
            Gameplay_persist.isLevelLoadedAndReady = false;
            Gameplay_persist.currlevelMaster = null;
            Gameplay_persist.currLevelHUD = null;
            Gameplay_persist.tutorialSkipped = false;
        }

        public new void Dispose()
        {
            RaceTests.ClearRace();
            base.Dispose();
        }

        static void WaitFor(Func<bool> condition, float seconds = 20f, string what = "waited in vain")
        {
            Assert.True(EngineHost.WaitUntil(condition, seconds), what);
        }

        static bool AtHome()
        {
            return UI_persist.GetCurrentScreen() == ScreenName.Menus && SceneManager.GetSceneByName(GameScenes.UIHome).isLoaded;
        }

        static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

        /// <summary>A new device signs up, as the player types it.</summary>
        static void Register(string name)
        {
            Environment.SetEnvironmentVariable("DEVICE_ID", GameServerFixture.NewDeviceId());
            Program.Boot(GameServerFixture.url);
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);
            Commands.Run("tap btnAcceptTerms");
            Commands.Run("type RegisterName " + name);
            Commands.Run("tap RegisterName/acceptBtn");
        }

        /// <summary>Holds the burnout pedal into the good zone as the counter runs.</summary>
        static void HoldPedal()
        {
            EngineHost.Wait(1.8f);
            Commands.Run("press Burnout/Pedal");
            EngineHost.Wait(1.4f);
            Commands.Run("release Burnout/Pedal");
        }

        /// <summary>The tutorial's guide button, found by its path.</summary>
        static void TapGuide(string button)
        {
            Commands.Run("tap TutorialStages/" + button);
        }

        [Fact]
        public void GoFindsARivalRacesATrackShowsTheSummarySendsTheResultAndCollectsTheRewardsAtHome()
        {
            Register("Racer");
            WaitFor(() => Loaded(GameScenes.Tutorial) && Gameplay_persist.isLevelLoadedAndReady, 20f, "no tutorial");
            WaitFor(() => !Loaded(GameScenes.Loading));
            TapGuide("btnSkip");
            WaitFor(AtHome, 20f, "not home after the skip");
            WaitFor(() => !Loaded(GameScenes.Loading));
            int coins = CurrSession_persist.userData.status.totalCoins;
            int races = CurrSession_persist.userData.status.categoryRaces;
            // The home's purse shows the coins that the server sent, once its numbers have settled.
            UnityEngine.UI.Text purse = Field<UIBouncingNumber_view>(UnityEngine.Object.FindObjectOfType<GarageHome_ctrl>().coinsUI, "m_txtCoins").targetText;
            EngineHost.Wait(3f);
            Assert.Equal(coins.ToString(), purse.text);

            Commands.Run("tap Home/btnGo");
            Assert.Equal(ScreenName.Vs, UI_persist.GetCurrentScreen());
            WaitFor(() => UI_persist.GetCurrentScreen() == ScreenName.Gameplay, 20f, "no race");
            Assert.NotNull(CurrSession_persist.opponents);
            Assert.True(Loaded(GameScenes.TrackName(CurrSession_persist.currentLevel)));
            Assert.False(Loaded(GameScenes.UIHome));
            Assert.False(Loaded(GameScenes.Loading));
            LevelBuilderLanes_ctrl builder = UnityEngine.Object.FindObjectOfType<LevelBuilderLanes_ctrl>();
            CarMaster3_ctrl player = (CarMaster3_ctrl)builder.GetType().GetField("m_carPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(builder);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<CarMaster3RacerLanes_ctrl>().Length);

            // The player steers by typed keys while the race runs; the rivals drive on their own.
            HoldPedal();
            Commands.Run("key RightArrow");
            // The car steers from its grid slot's lane (the middle) into the right lane, its driver
            // (the racer's skin) leaning; the car's
            // effects, which the master inits, made a trail and smoke per wheel and run the engine sound.
            EngineHost.Wait(1.1f);
            Animator driver = player.GetComponentInChildren<CharacterAnimation_ctrl>().GetComponent<Animator>();
            Assert.True(Mathf.Abs(driver.GetFloat("IdleX_blend")) > 0.05f, "driver lean " + driver.GetFloat("IdleX_blend"));
            Assert.Equal(8, player.transform.Find("Effects").childCount);
            Assert.True(player.GetComponent<AudioSource>().isPlaying);
            Assert.InRange(player.transform.position.x, RaceScenes.LaneX(2) - 0.5f, RaceScenes.LaneX(2) + 0.5f);
            Commands.Run("key LeftArrow");
            // The race runs until the cars cross the finish line; the place is the order they crossed it in.
            List<CarMaster3_ctrl> finished = new List<CarMaster3_ctrl>();
            float playerFinishZ = 0f;
            Gameplay_events.onRacerCrossesFinishLine += car =>
            {
                finished.Add(car);
                if (car == player) playerFinishZ = car.transform.position.z;
            };
            WaitFor(() => finished.Contains(player), 40f, "the player never finished");
            Assert.InRange(playerFinishZ, RaceScenes.FinishZ - 3f, RaceScenes.FinishZ + 1f);
            // The coins that the player's car took on the track, which the HUD counted.
            int collected = player.GetComponent<ItemsBag_model>().itemsCount;
            Assert.True(collected > 0, "no coins taken");
            Assert.Equal(collected.ToString(), UnityEngine.Object.FindObjectOfType<UICoinsInGame_view>().coinsNumber.targetText.text);

            // The summary sends the result and shows the ranking, then the way home.
            WaitFor(() => GameObject.Find("goHomeUI") != null, 20f, "no summary");
            Assert.Equal(finished.IndexOf(player) + 1, Gameplay_persist.lastRaceResult.position);
            Assert.Equal(collected, Gameplay_persist.lastRaceResult.collectedCoins);
            Assert.Equal(races + 1, CurrSession_persist.userData.status.categoryRaces);
            Commands.Run("tap goHomeUI");
            WaitFor(AtHome, 20f, "not home after the race");
            WaitFor(() => !Loaded(GameScenes.TrackName(CurrSession_persist.currentLevel)) && !Loaded(GameScenes.Loading));

            // The server added the race's coins; the home's claim adds them to the purse once.
            WaitFor(() => !UI_persist.rewardPending, 10f, "rewards never collected");
            Assert.Equal(coins + collected, CurrSession_persist.userData.status.totalCoins);
            purse = Field<UIBouncingNumber_view>(UnityEngine.Object.FindObjectOfType<GarageHome_ctrl>().coinsUI, "m_txtCoins").targetText;
            Assert.Equal(coins.ToString(), purse.text);
            Commands.Run("tap parentClaim/btnClaim");
            EngineHost.Wait(3f);
            Assert.Equal((coins + collected).ToString(), purse.text);
        }

        static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        [Fact]
        public void APlayerOfTheTopCategoryGetsARaceBuilt()
        {
            Register("Champion");
            WaitFor(() => Loaded(GameScenes.Tutorial) && Gameplay_persist.isLevelLoadedAndReady, 20f, "no tutorial");
            WaitFor(() => !Loaded(GameScenes.Loading));
            TapGuide("btnSkip");
            WaitFor(AtHome, 20f, "not home after the skip");
            WaitFor(() => !Loaded(GameScenes.Loading));
            // The rivals' power setup is chosen by the player's category; the top one has the last setup.
            CurrSession_persist.userData.status.categoryCode = CurrSession_persist.gameData.gameCategories.Max(c => c.code);
            Commands.Run("tap Home/btnGo");
            WaitFor(() => UI_persist.GetCurrentScreen() == ScreenName.Gameplay, 20f, "no race");
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<CarMaster3RacerLanes_ctrl>().Length);
        }

        [Fact]
        public void RegistrationLeadsToTheTutorialRaceWhoseStagesAdvanceAndWhoseSkippedResultLeadsHome()
        {
            Register("Learner");
            WaitFor(() => Loaded(GameScenes.Tutorial) && !Loaded(GameScenes.Loading), 20f, "no tutorial");
            Assert.False(Loaded(GameScenes.Launcher));
            Assert.False(Loaded(GameScenes.UIHome));
            Assert.Equal(ScreenName.Tutorial, UI_persist.GetCurrentScreen());
            TutorialManager_ctrl manager = UnityEngine.Object.FindObjectOfType<TutorialManager_ctrl>();
            UITutorialStages_view guide = UnityEngine.Object.FindObjectOfType<UITutorialStages_view>();
            UnityEngine.UI.Text title = Field<UnityEngine.UI.Text>(guide, "m_txtTitle");
            Assert.Equal("Burnout", title.text);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<CarMaster3RacerLanes_ctrl>().Length);

            // Stage 0, the burnout: the guide's tap starts it, the pedal held into the good zone wins it.
            float burnout = -1f;
            UnityEngine.Object.FindObjectOfType<RaceBurnout_ctrl>().onFinishBurnout.AddListener(v => burnout = v);
            TapGuide("btnMain");
            HoldPedal();
            WaitFor(() => Field<RSP.TutorialPhase>(manager, "m_tutorialPhase") == TutorialPhase.End, 10f, "the burnout stage never ended");
            Assert.Equal(1f, burnout);
            Assert.Equal("Well done!", title.text);
            TapGuide("btnMain");
            Assert.Equal(1, Field<int>(manager, "m_tutorialStage"));
            Assert.Equal("Coins", title.text);
            Assert.Equal(TutorialPhase.Start, Field<RSP.TutorialPhase>(manager, "m_tutorialPhase"));
            // The stage is rebuilt on its own part of the track.
            EngineHost.Step(2);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<CarMaster3RacerLanes_ctrl>().Length);

            // Skipped: the tutorial's result goes to the server and the player lands home.
            TapGuide("btnSkip");
            Assert.True(Gameplay_persist.tutorialSkipped);
            WaitFor(AtHome, 20f, "not home after the tutorial");
            WaitFor(() => !Loaded(GameScenes.Tutorial) && !Loaded(GameScenes.Loading));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Learner", CurrSession_persist.userData.profile.userName);
            Assert.True(CurrSession_persist.userData.statistics.tutorialRealized);
        }

        /// <summary>Taps the guide's main button through the phase's messages until the guide hides.</summary>
        static void TapGuideThrough(UITutorialStages_view guide)
        {
            GameObject panel = Field<GameObject>(guide, "m_parentView");
            for (int i = 0; i < 10 && panel.activeInHierarchy; i++)
                TapGuide("btnMain");
            Assert.False(panel.activeInHierarchy, "the guide stayed up");
        }

        /// <summary>A power button tapped when it is lit (its energy there and uses left).</summary>
        static void Launch(int button)
        {
            string name = "PowersPanel/Panel/Btn" + button;
            if (Commands.Find(name).GetComponent<UIPowerButton_view>().state == UIPowerButton_view.PowerBtnState.Available)
                Commands.Run("tap " + name);
        }

        /// <summary>A stage played as a player would until it ends: the pedal held at a burnout, a
        /// slide to the right lane once the middle lane's row of coins is taken, the rocket when a
        /// racer drives ahead, the shield when the detector shows a power coming, the wave in the pack.</summary>
        static void PlayStage(TutorialManager_ctrl manager, int stage)
        {
            if (stage == 0 || stage == 5)
                HoldPedal();
            UIPowersPanel_view powers = UnityEngine.Object.FindObjectOfType<UIPowersPanel_view>();
            UIPowersDetector_view detector = Field<UIPowersDetector_view>(manager, "m_powersDetectorView");
            CarMaster3_ctrl player = Field<CarMaster3_ctrl>(manager, "m_player");
            bool slid = false;
            for (float t = 0f; t < 60f && Field<TutorialPhase>(manager, "m_tutorialPhase") == TutorialPhase.Middle; t += 0.1f)
            {
                EngineHost.Wait(0.1f);
                if (stage == 1 && !slid && player.GetComponentInChildren<ItemsBag_model>().itemsCount == 15)
                {
                    Commands.Run("drag 960 300 1160 300");
                    slid = true;
                }
                if (stage < 2 || !powers.powerButtons[0].gameObject.activeInHierarchy)
                    continue;
                bool ahead = Field<List<CarMaster3_ctrl>>(manager, "m_rivals").Any(r => r.transform.position.z > player.transform.position.z + 3f
                    && !r.GetComponent<IPlayerStatus>().isUnderSpecialMove);
                bool coming = detector.GetComponentsInChildren<UnityEngine.UI.Image>().Length > 0 && !player.GetComponent<IPlayerStatus>().isInvulnerable;
                if ((stage == 2 || stage == 5) && ahead) Launch(0);
                if ((stage == 3 || stage == 5) && coming) Launch(1);
                if (stage == 4) Launch(3);
            }
        }

        [Fact]
        public void TheTutorialPlayedToItsEndShowsItsSummaryWhoseExitSendsTheResultAndLeadsHome()
        {
            Register("Finisher");
            WaitFor(() => Loaded(GameScenes.Tutorial) && !Loaded(GameScenes.Loading), 20f, "no tutorial");
            TutorialManager_ctrl manager = UnityEngine.Object.FindObjectOfType<TutorialManager_ctrl>();
            UITutorialStages_view guide = UnityEngine.Object.FindObjectOfType<UITutorialStages_view>();
            List<string> hits = new List<string>();
            Gameplay_events.onStunRacer += (launcher, target, power) => hits.Add(Field<int>(manager, "m_tutorialStage") + " " + power.powerupType);

            // Each stage played until the manager counts its objective reached; a stage lost is played
            // again, as its guide asks.
            for (int stage = 0; stage < 6; stage++)
                for (int attempt = 0; Field<int>(manager, "m_tutorialStage") == stage; attempt++)
                {
                    Assert.True(attempt < 5, "stage " + stage + " never won");
                    EngineHost.Step(2);
                    TapGuideThrough(guide);
                    PlayStage(manager, stage);
                    WaitFor(() => Field<TutorialPhase>(manager, "m_tutorialPhase") == TutorialPhase.End, 10f, "stage " + stage + " never ended");
                    TapGuideThrough(guide);
                }
            // The powers' own hits: the rockets at the racers ahead, the rivals' rockets on the shield, the wave.
            Assert.True(hits.Count(h => h == "2 Ahead") >= 3 && hits.Count(h => h == "3 Defensive") >= 3 && hits.Count(h => h == "4 Area") >= 5, string.Join(", ", hits));

            // The summary sends the tutorial's result, then shows its end; its exit leads home.
            Assert.False(Gameplay_persist.tutorialSkipped);
            WaitFor(() => CurrSession_persist.userData.statistics.tutorialRealized, 20f, "the tutorial's result was never sent");
            WaitFor(() => GameObject.Find("btnExitTutorial") != null && GameObject.Find("parentEndTutorial") != null, 20f, "no end of tutorial summary");
            Commands.Run("tap btnExitTutorial");
            WaitFor(AtHome, 20f, "not home after the tutorial");
            WaitFor(() => !Loaded(GameScenes.Tutorial) && !Loaded(GameScenes.Loading));
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
