using System;
using System.Linq;
using System.Reflection;
using Player;
using RSP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HomeJobs2Tests : SessionTest
    {
        public HomeJobs2Tests()
        {
            // Controller and UI state is static and outlives each test instance; clearing it lets
            // every test boot from the login screen with no events, rewards or category snapshot
            // left over.
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            UI_persist.onLoginComplete = null;
            UI_persist.onAlertMessage = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
            UI_events.ClearAllEvents();
            UI_persist.rewardPending = false;
            UI_persist.oldInfoCategory = null;
            CurrSession_persist.isRankingUpdate = false;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Fails with "waited in vain" instead of hanging when the condition never holds.
            Assert.True(EngineHost.WaitUntil(condition, 20f), "waited in vain");
        }

        static void Register(string name)
        {
            // A fresh device id per call makes every boot register a new player, with the starting
            // coins and power-ups.
            Environment.SetEnvironmentVariable("DEVICE_ID", GameServerFixture.NewDeviceId());
            Program.Boot(GameServerFixture.url);
            // The terms screen is only awaited because registration starts there.
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);
            Commands.Run("tap btnAcceptTerms");
            Commands.Run("type RegisterName " + name);
            Commands.Run("tap RegisterName/acceptBtn");
            PlayerTests.SkipTutorial();
        }

        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

        /// <summary>
        /// Gives the first loaded object of that type, or null when there is none.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object { return GameObject.FindObjectOfType<T>(); }

        static Api4.UserPowerUps_smodel PowerUp(int code) { return CurrSession_persist.userData.userPowerUps.Find(p => p.code == code); }

        [Fact]
        public void UpgradingAPowerUpPaysTheCoinsRaisesItsLevelAndShowsTheUpgrade()
        {
            Register("Upgrader");
            PowerUpHome_ctrl powerups = Find<PowerUpHome_ctrl>();
            Assert.False(powerups.powerupDetailsUI.gameObject.activeSelf);
            Assert.False(powerups.upgradePowerupUI.gameObject.activeSelf);

            Commands.Run("tap myPowerUp_1/btnCardPU");
            Assert.True(powerups.powerupDetailsUI.gameObject.activeSelf);
            Assert.True(GetField<UIButton_view>(powerups.powerupDetailsUI, "m_btnUpgrade").interactable);
            // A first upgrade costs 300; the player starts with 500.
            Assert.Equal("300", GetField<Text>(powerups.powerupDetailsUI, "m_textCostUpgrade").text);
            Commands.Run("tap powerupDetailsUI/btnUpgrade");
            WaitFor(() => powerups.upgradePowerupUI.gameObject.activeSelf);

            Assert.Equal(2, PowerUp(1).levelId);
            // 500 - 300 = 200, both in the session and on the coin counter.
            Assert.Equal(200, CurrSession_persist.userData.status.totalCoins);
            Assert.Equal(200, Find<GarageHome_ctrl>().coinsUI.coins);
            Assert.False(powerups.noCoinsUI.gameObject.activeSelf);
            Commands.Run("tap upgradePowerupUI/btnClose");
            Assert.False(powerups.upgradePowerupUI.gameObject.activeSelf);

            // A power-up not owned shows its details, with no upgrade.
            Commands.Run("tap powerupDetailsUI/btnClose");
            // Code 9 is not among the starting power-ups, so its card opens details for an unowned
            // one.
            Commands.Run("tap PowerUp__9/btnCardPU");
            Assert.True(powerups.powerupDetailsUI.gameObject.activeSelf);
            Assert.Equal("MegaRocket", GetField<Text>(powerups.powerupDetailsUI, "m_textNamePowerup").text);
        }

        [Fact]
        public void AnUpgradeShortOfCoinsOpensTheNoCoinsPopupAndOneShortOfXpCannotStart()
        {
            Register("Shorty");
            PowerUpHome_ctrl powerups = Find<PowerUpHome_ctrl>();
            Commands.Run("tap myPowerUp_1/btnCardPU");
            Commands.Run("tap powerupDetailsUI/btnUpgrade");
            WaitFor(() => powerups.upgradePowerupUI.gameObject.activeSelf);
            Commands.Run("tap upgradePowerupUI/btnClose");

            // 200 coins left, the next power-up's first upgrade costs 300.
            Commands.Run("tap myPowerUp_2/btnCardPU");
            Commands.Run("tap powerupDetailsUI/btnUpgrade");
            // The no-coins popup opens on the tap itself; the wait below shows no upgrade went
            // through either.
            Assert.True(powerups.noCoinsUI.gameObject.activeSelf);
            Commands.Run("wait 1");
            Assert.Equal(1, PowerUp(2).levelId);
            Assert.Equal(200, CurrSession_persist.userData.status.totalCoins);
            Assert.False(powerups.upgradePowerupUI.gameObject.activeSelf);
            // Buying coins opens the store popup.
            Commands.Run("tap noCoinsUI/btnAcceptBuyCoins");
            Assert.False(powerups.noCoinsUI.gameObject.activeSelf);
            Assert.True(Find<GarageHome_ctrl>().popStoreUI.transform.GetChild(0).gameObject.activeSelf);

            // Level 3 needs 25 xp: the upgrade stays locked.
            Commands.Run("tap myPowerUp_1/btnCardPU");
            // Level 2 reached but short of xp: the button is not interactable, and tapping it
            // changes nothing.
            Assert.False(GetField<UIButton_view>(powerups.powerupDetailsUI, "m_btnUpgrade").interactable);
            Commands.Run("tap powerupDetailsUI/btnUpgrade");
            Commands.Run("wait 1");
            Assert.Equal(2, PowerUp(1).levelId);
        }

        [Fact]
        public void TappingAnUnlockedCarCardSelectsItChangesItsLabelAndSwapsTheShowroomCar()
        {
            Register("Chooser");
            GarageHome_ctrl garage = Find<GarageHome_ctrl>();
            // The tutorial envelope brings a second car.
            Commands.Run("call firstEnvelopeUI UIFirstEnvelopeTutorial_view.BtnInvokeOnOpenFirstEnvelope");
            WaitFor(() => CurrSession_persist.userData.userCharacters.Count == 2);
            int code = CurrSession_persist.userData.userCharacters[1].code;
            // Lets the envelope opening finish before cards are tapped.
            Commands.Run("wait 2");
            // Receiving a second car does not change the selected one.
            Assert.Equal(1, (int)CurrSession_persist.currentCharSelected);

            // A locked card does nothing.
            int locked = Enumerable.Range(2, 15).First(c => c != code);
            Commands.Run("tap " + GarageCard(locked) + "/btnCardCar");
            Assert.Equal(1, (int)CurrSession_persist.currentCharSelected);

            Commands.Run("tap " + GarageCard(code) + "/btnCardCar");
            Assert.Equal(code, (int)CurrSession_persist.currentCharSelected);
            Assert.Equal(CurrSession_persist.gameData.gameCharacters.Find(c => c.code == code).tagName, GetField<Text>(garage.selectedCarUI, "m_txtName").text);
            Transform showroom = GetField<GameObject>(garage.carAnim_ctrl, "m_parentContentCar").transform;
            // The showroom swaps its car over several frames, so the wait holds until just the new
            // one is left.
            WaitFor(() => showroom.childCount == 1 && showroom.GetChild(0).name.StartsWith("Showroom car " + code));
        }

[Fact]
        public void ASlotOpensTheListOfTheOtherPowerUpsAndTheOneTappedTakesTheSlot()
        {
            Register("Picker");
            UIPowerupsListSelect_view list = Find<UIPowerupsListSelect_view>();
            GameObject panel = GetField<UITweenScale_view>(list, "m_parentPUList").gameObject;
            Assert.False(panel.activeSelf);
            // Four power-ups: the list has nothing else to offer.
            Commands.Run("tap slotButtons1");
            Assert.True(panel.activeSelf);
            Assert.True(GetField<Text>(list, "m_textNoPowerups").gameObject.activeSelf);
            Commands.Run("tap powerupList/closeList");
            Assert.False(panel.activeSelf);

            // The tutorial envelope brings a fifth.
            Commands.Run("call firstEnvelopeUI UIFirstEnvelopeTutorial_view.BtnInvokeOnOpenFirstEnvelope");
            WaitFor(() => CurrSession_persist.userData.userPowerUps.Count == 5);
            int fifth = CurrSession_persist.userData.userPowerUps[4].code;
            Commands.Run("wait 1");
            Commands.Run("tap slotButtons1");
            // Only the fifth power-up, the one in no slot, is offered.
            Assert.Equal(1, list.parentCards.childCount);
            Commands.Run("tap PowerUp__" + fifth + "/btnCardPU");

            Assert.Equal((PowerUpTag)fifth, CurrSession_persist.currPowerupsSelected[1]);
            // The replaced power-up is dropped, not moved to another slot.
            Assert.DoesNotContain(PowerUpTag.Shield, CurrSession_persist.currPowerupsSelected);
            Assert.False(panel.activeSelf);
            Image icon = GetField<System.Collections.Generic.List<Image>>(Find<PowerupGarageSelecteds_ctrl>(), "m_slotIcons")[1];
            PowerUp_smodel shown;
            Assert.True(Assets.Get<PowerupManager_scrObj>().GetPowerUp(fifth, out shown));
            // The slot icon is the asset's mini icon for that code.
            Assert.Same(shown.iconMini, icon.sprite);
        }

        [Fact]
        public void TheOlderPowerUpMenuSwapsASlotsPowerUpOntoTheSlotTargetTapped()
        {
            Register("Swapper");
            PowerUpHome_ctrl1 menu = Find<PowerUpHome_ctrl1>();
            Commands.Run("tap PowerUps1/btnOpen");
            Assert.Equal(4, menu.parentmyCardsPU.childCount);
            PowerUpTag[] before = CurrSession_persist.currPowerupsSelected.ToArray();
            // Slot cards follow the order of currPowerupsSelected.
            Assert.Equal("myPowerUp_" + (int)before[0], menu.parentmyCardsPU.GetChild(0).name);

            // The first slot's card: the slot cards shake, its select raises the clone over the slot targets.
            Commands.Run("tap parentmyCardsPU/myPowerUp_" + (int)before[0] + "/btnCardPU");
            Assert.All(menu.parentmyCardsPU.GetComponentsInChildren<UICardPowerup_view>(), c => Assert.True(c.isSelect));
            Commands.Run("tap parentmyCardsPU/myPowerUp_" + (int)before[0] + "/btnSelectPU");
            Assert.Equal("PowerUpSelected__" + (int)before[0], menu.parentPUSelected.GetChild(0).name);
            Assert.Equal(4, menu.parentSlotSelectable.childCount);

            // The third slot's target takes it: the two swap, the slot cards are rebuilt in the new order.
            Commands.Tap(menu.parentSlotSelectable.GetChild(2).GetComponentInChildren<UIButton_view>().gameObject);
            // Slot 0 and slot 2 trade places; the others keep theirs. E.g. A,B,C,D gives C,B,A,D.
            Assert.Equal(new[] { before[2], before[1], before[0], before[3] }, CurrSession_persist.currPowerupsSelected);
            // The clone and slot targets are removed after a frame delay, hence the wait.
            Commands.Run("wait 1");
            Assert.Equal(0, menu.parentSlotSelectable.childCount);
            Assert.Equal(0, menu.parentPUSelected.childCount);
            Assert.Equal(CurrSession_persist.currPowerupsSelected.Select(t => "myPowerUp_" + (int)t),
                         menu.parentmyCardsPU.Cast<Transform>().Select(c => c.name));
        }

        [Fact]
        public void BackFromARaceTheCoinsAreClaimedThePointsFillTheBarAndTheWonEnvelopeShows()
        {
            Register("Winner");
            RaceAndBackHome(40);

            GarageHome_ctrl garage = Find<GarageHome_ctrl>();
            Assert.False(UI_persist.rewardPending);
            // The session holds 500 + 40 = 540 at once, but the counter stays at 500 until the
            // claim.
            Assert.Equal(540, CurrSession_persist.userData.status.totalCoins);
            Assert.Equal(500, garage.coinsUI.coins);
            Commands.Run("tap parentClaim/btnClaim");
            Commands.Run("wait 1");
            Assert.Equal(540, garage.coinsUI.coins);
            // Claimed once: the button is gone with its panel.
            Assert.Throws<ArgumentException>(() => Commands.Run("tap parentClaim/btnClaim"));
            Commands.Run("wait 5");
            Assert.Equal(25, garage.categoryBarUI.pointsLastRace);
            Assert.Equal(1, GetField<Animator>(garage.rewardUI, "m_animRewards").GetInteger("state"));
        }

[Fact]
        public void TheFourthWinFillsTheBarToTheAscentAndTheBarPlaysIt()
        {
            Register("Climber");
            // Four wins of 10 coins are enough to move to category 2.
            for (int i = 0; i < 4; i++) RaceAndBackHome(10);
            Assert.Equal(2, CurrSession_persist.userData.status.categoryCode);

            UICategoryBarStatus_view bar = Find<GarageHome_ctrl>().categoryBarUI;
            Commands.Run("tap parentClaim/btnClaim");
            WaitFor(() => bar.isAscent);
            Assert.True(GetField<Animator>(bar, "m_animCategoryBar").GetBool("isAscent"));
            Assert.False(bar.isDecline);
            // The ascent animation's end shows the envelope won.
            Commands.Run("call categoryBarUI UICategoryBarStatus_view.UpdateInfoCategoryBar");
            Assert.Equal(1, GetField<Animator>(Find<GarageHome_ctrl>().rewardUI, "m_animRewards").GetInteger("state"));
        }

                /// <summary>A race ended in that place with those coins, as the race and its summary leave the session, and
        /// the home loaded again.</summary>
        static void RaceAndBackHome(int coins, int position = 1)
        {
            // Taken before the request, because the race response overwrites the status it copies.
            CategoryInfoBar_smodel before = new CategoryInfoBar_smodel();
            // categoryCode starts at 1, so the list index is one less.
            Api4.GameCategory_smodel category = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1];
            before.points = CurrSession_persist.userData.status.categoryScore;
            before.CurrRace = CurrSession_persist.userData.status.categoryRaces;
            before.userCategory = CurrSession_persist.userData.status.categoryCode;
            before.maximumRaces = category.races;
            before.pointsForAscent = category.pointsCategoryWon;
            before.pointsForDecline = category.pointsCategoryMaintain;
            // Places 1 to 6 map to indices 0 to 5; a position above 6 would throw below.
            before.pointsPerPosition.AddRange(new[] { category.points.pos1, category.points.pos2, category.points.pos3, category.points.pos4, category.points.pos5, category.points.pos6 });
            UI_persist.oldInfoCategory = before;

            bool done = false;
            APIDataBase_Ctrl.AfterRace_Req(new Api4.ChallengeRaceResult_smodel { collectedCoins = coins, trackId = 1, isWinner = position == 1, position = position },
                CurrSession_persist.userData.drivePerformance, CurrSession_persist.userData.userPowerUps, CurrSession_persist.userData.userCharacters[0], (ok, message) => done = ok);
            WaitFor(() => done);
            UI_persist.lastPointsWon = before.pointsPerPosition[position - 1];
            UI_persist.rewardsEndRace.coinsCollected = coins;
            UI_persist.rewardsEndRace.pointsEarned = before.pointsPerPosition[position - 1];
            UI_persist.rewardsEndRace.envelopeIndex = CurrSession_persist.userEnvelopeWon.code;
            // Code 0 means no envelope was won.
            UI_persist.rewardsEndRace.isEnvelopeWon = CurrSession_persist.userEnvelopeWon.code != 0;
            UI_persist.rewardsEndRace.envelopSlotFull = false;
            UI_persist.coinsUpdated = false;
            // With rewardPending set the home handles the race's rewards; the wait ends once it
            // has cleared the flag.
            UI_persist.rewardPending = true;
            SceneManager.LoadScene(GameScenes.UIHome);
            WaitFor(() => Find<GarageHome_ctrl>() != null && !UI_persist.rewardPending);
        }

        [Fact]
        public void TheRankingButtonOpensThePopupFilledFromTheServersRanking()
        {
            Register("Ranked");
            UIPopupRanking_view popup = GetField<UIPopupRanking_view>(Find<RankingHome_ctrl>(), "m_rankingUI");
            Assert.False(popup.gameObject.activeSelf);

            Commands.Run("tap Ranking/btnRanking");
            Assert.True(popup.gameObject.activeSelf);
            Transform coins = GetField<Transform>(popup, "m_parentListRankingCoins");
            WaitFor(() => coins.childCount > 0);
            Assert.False(GetField<GameObject>(popup, "m_parentLoading").activeSelf);
            // The list shows at most 20 rows.
            Assert.Equal(Math.Min(20, CurrSession_persist.rankingInfo.userWealthRanking.Count), coins.childCount);
            // The richest first, as the server ranks them (the other tests' players among them).
            UIPlayerRank_view first = coins.GetChild(0).GetComponent<UIPlayerRank_view>();
            Assert.Equal(CurrSession_persist.rankingInfo.userWealthRanking[0].userName, first.playerName);
            Assert.Equal(CurrSession_persist.rankingInfo.userWealthRanking[0].coins, first.playerCoins);
            Assert.True(CurrSession_persist.rankingInfo.wealthPositionUser > 0);

            Commands.Run("tap rankingUI/btnRankWons");
            Transform wins = GetField<Transform>(popup, "m_parentListRankingWons");
            Assert.True(wins.gameObject.activeInHierarchy);
            Assert.Equal(Math.Min(20, CurrSession_persist.rankingInfo.rankingChallengesWon.Count), wins.childCount);
            Commands.Run("tap rankingUI/btnClose");
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void SettingsSetTheMixerOpenTheLinksAndShowTheCredits()
        {
            Register("Tuner");
            UIConfigPanel_view config = Find<GarageHome_ctrl>().configUI;
            UICredits_view credits = GetField<UICredits_view>(config, "m_creditsUI");
            Assert.False(config.gameObject.activeSelf);
            Assert.False(credits.gameObject.activeInHierarchy);

            Commands.Run("tap garageCtrl/btnConfig");
            Assert.True(config.gameObject.activeSelf);
            GetField<Slider>(config, "m_musicSlide").value = 0.25f;
            GetField<Slider>(config, "m_sfxSlide").value = 0.75f;
            float music, sfx;
            Assert.True(GetField<UnityEngine.Audio.AudioMixer>(config, "m_masterMixer").GetFloat("musicVol", out music));
            Assert.True(GetField<UnityEngine.Audio.AudioMixer>(config, "m_masterMixer").GetFloat("sfxVol", out sfx));
            // The mixer gets the slider values unconverted: 0.25 stays 0.25.
            Assert.Equal(0.25f, music);
            Assert.Equal(0.75f, sfx);
            Commands.Run("tap configUI/help");
            Commands.Run("tap configUI/credits");
            Assert.True(credits.gameObject.activeInHierarchy);
            // The credits close by themselves within that wait.
            Commands.Run("wait 8");
            Assert.False(credits.gameObject.activeSelf);
            Commands.Run("tap configUI/btnClose");
            Assert.False(config.gameObject.activeSelf);
        }

        [Fact]
        public void TheProfileCardCountsWinsAndLossesTheCategoriesListOpensAndTheCoinBagOpensTheStore()
        {
            Register("Profiled");
            RaceAndBackHome(10);
            // Third place is not a win, so it counts as the one loss.
            RaceAndBackHome(10, 3);
            GarageHome_ctrl garage = Find<GarageHome_ctrl>();
            Commands.Run("tap garageCtrl/btnProfile");
            Assert.True(GetField<GameObject>(garage.userUI, "m_parentCard").activeSelf);
            Assert.Equal(1, garage.userUI.userWins);
            Assert.Equal(1, garage.userUI.userLoses);
            Commands.Run("tap userUI/btnClose");
            Assert.False(GetField<GameObject>(garage.userUI, "m_parentCard").activeSelf);

            Commands.Run("tap garageCtrl/btnCategoriesInfo");
            Assert.True(garage.categoriesInfoListUI.gameObject.activeSelf);
            // One row for each category of the game data.
            Assert.Equal(CurrSession_persist.gameData.gameCategories.Count, garage.parentCategoriesList.childCount);
            Commands.Run("tap categoriesInfoListUI/btnClose");
            Assert.False(garage.categoriesInfoListUI.gameObject.activeSelf);

            Assert.False(garage.popStoreUI.transform.GetChild(0).gameObject.activeSelf);
            Commands.Run("tap coinsUI/btnMoreCoins");
            Assert.True(garage.popStoreUI.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void ATutorialHintShowsOnItsEventAndIsRememberedAsDone()
        {
            Register("Learner");
            // true includes inactive children; the hint is hidden until its event.
            UITutorialPart2_view hint = Find<Tutorial_Ctrl>().GetComponentInChildren<UITutorialPart2_view>(true);
            Assert.False(hint.gameObject.activeSelf);

            // Tutorial 2's second part: the first power-up details.
            Commands.Run("tap myPowerUp_1/btnCardPU");
            Assert.True(hint.gameObject.activeSelf);
            Commands.Run("tap tutorial_2_UI/btnClose");
            Assert.False(hint.gameObject.activeSelf);
            Assert.True(CurrSession_persist.appData.isShowPowerupCard);

            // Tutorial 1: the slot's list, then the change accepted.
            UITutorialPart1_view first = Find<Tutorial_Ctrl>().GetComponentInChildren<UITutorialPart1_view>(true);
            Commands.Run("tap powerupDetailsUI/btnClose");
            Commands.Run("tap slotButtons0");
            Assert.True(first.gameObject.activeSelf);
            Commands.Run("tap tutorial_1_UI/btnClose");
            Commands.Run("tap powerupList/closeList");

            // Remembered in the saved app data: the home again shows it no more.
            RSP.AppData_smodel saved = JsonUtility.FromJson<RSP.AppData_smodel>(System.IO.File.ReadAllText(AppDataFile));
            Assert.True(saved.isShowPowerupCard);
            SceneManager.LoadScene(GameScenes.UIHome);
            WaitFor(() => Find<Tutorial_Ctrl>() != null && Find<PowerUpHome_ctrl>() != null);
            Commands.Run("wait 1");
            Commands.Run("tap myPowerUp_1/btnCardPU");
            Assert.False(Find<Tutorial_Ctrl>().GetComponentInChildren<UITutorialPart2_view>(true).gameObject.activeSelf);
        }

        static UITutorialPart_view Hint<T>() where T : UITutorialPart_view { return Find<Tutorial_Ctrl>().GetComponentInChildren<T>(true); }

        static bool ShowsStep(UITutorialPart_view hint, int step)
        {
            // Step is an index into the hint's step panels; that panel must be active along with
            // the hint.
            return hint.gameObject.activeSelf && GetField<System.Collections.Generic.List<GameObject>>(hint, "m_stepPanels")[step].activeSelf;
        }

        [Fact]
        public void BackHomeTheNoUsesHintWantsAPowerUpSpentAndTheEnvelopeHintsWaitForTheFirstHint()
        {
            Register("Spender");
            // Back from a race won: the first hint opens; no power-up is spent, the first hint is not done.
            RaceAndBackHome(10);
            Commands.Run("tap rewardUI/parentPackRewards/btnContinue");
            Assert.True(ShowsStep(Hint<UITutorialPart1_view>(), 0));
            Assert.False(Hint<UITutorialPart3_view>().gameObject.activeSelf);
            Assert.False(Hint<UITutorialPart5_view>().gameObject.activeSelf);
            Commands.Run("tap envelopesUI0/btnOpen");
            // Before the first hint is done, tapping an envelope slot does not open hint 5.
            Assert.False(Hint<UITutorialPart5_view>().gameObject.activeSelf);

            // The first hint done, and a race that spends all of a power-up's uses.
            CurrSession_persist.appData.isTutorial1Complete = true;
            // Uses set to 0 before the race, so it comes home with a power-up spent.
            PowerUp(1).availableUses = 0;
            RaceAndBackHome(10);
            Commands.Run("tap rewardUI/parentPackRewards/btnContinue");
            Assert.True(Hint<UITutorialPart3_view>().gameObject.activeSelf);
            Commands.Run("tap tutorial_3_UI/btnClose");
            Assert.True(CurrSession_persist.appData.isTutorial3Complete);
            Assert.True(ShowsStep(Hint<UITutorialPart5_view>(), 0));
            Commands.Run("tap tutorial_5_UI/btnClose");
            Assert.True(CurrSession_persist.appData.isEnvelopeAvalaible);
            // Closing hint 5's first step leaves it incomplete until the slot step is shown.
            Assert.False(CurrSession_persist.appData.isTutorial5Complete);
            // The envelope's slot tapped: its next step.
            Commands.Run("tap envelopesUI0/btnOpen");
            Assert.True(ShowsStep(Hint<UITutorialPart5_view>(), 1));
            Commands.Run("tap tutorial_5_UI/btnClose");
            Assert.True(CurrSession_persist.appData.isTutorial5Complete);
        }

        [Fact]
        public void TheNoEnvelopesHintWaitsForTheSecondVisitOfTheHome()
        {
            Register("Returning");
            // The first visit counts 1; hint 4 waits for the second.
            Assert.Equal(1, CurrSession_persist.appData.isCurrentSessions);
            Assert.False(Hint<UITutorialPart4_view>().gameObject.activeSelf);

            // Loading the home again makes the second visit.
            SceneManager.LoadScene(GameScenes.UIHome);
            WaitFor(() => Find<Tutorial_Ctrl>() != null && Find<EnvelopesHome_ctrl>() != null);
            Commands.Run("wait 1");
            Assert.True(Hint<UITutorialPart4_view>().gameObject.activeSelf);
            Commands.Run("tap tutorial_4_UI/btnClose");
            Assert.True(CurrSession_persist.appData.isTutorial4Complete);
        }

        [Fact]
        public void TheHomeJobsDesignEventsReachTheAnalytics()
        {
            Register("Counted");
            System.IO.TextWriter console = Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            // The analytics events are read from console output; the original writer is put back
            // in finally so later output is not swallowed.
            Console.SetOut(log);
            try
            {
                Commands.Run("tap garageCtrl/btnConfig");
                Commands.Run("tap configUI/privacity");
                Commands.Run("tap coinsUI/btnMoreCoins");
                Commands.Run("tap Ranking/btnRanking");
                // The ranking event only arrives after some frames, so it is awaited before
                // switching tabs.
                WaitFor(() => log.ToString().Contains("PAGE_RANKING_FORTUNE"));
                Commands.Run("tap rankingUI/btnRankWons");
            }
            finally
            {
                Console.SetOut(console);
            }
            foreach (string name in new[] { RSPGameAnalytics_EventNames.PAGE_CONFIGURATION, RSPGameAnalytics_EventNames.PAGE_CONFIGURATION_PRIVACY_POLICIES,
                                            RSPGameAnalytics_EventNames.PAGE_STORE_POPUP, RSPGameAnalytics_EventNames.PAGE_RANKING_FORTUNE, RSPGameAnalytics_EventNames.PAGE_RANKING_CHALLENGES })
                Assert.Contains("GameAnalytics design event: PAGE:" + name + "\n", log.ToString().Replace("\r", ""));
        }

        [Fact]
        public void AFingerSwipedAcrossTheScreenMovesTheCarsRowAndLeavesTheSelectedCar()
        {
            Register("Swiper");
            SelectionManager swipes = Find<SelectionManager>();
            RectTransform row = swipes.menusParent.GetComponent<RectTransform>();
            // A mostly horizontal drag of 700 to the right moves the row one place, to x 1000.
            Commands.Run("drag 600 500 1300 520");
            WaitFor(() => row.anchoredPosition.x == 1000f);
            Assert.Equal(1, swipes.currentPos);
            // A swipe up the screen does not move the row.
            Commands.Run("drag 900 300 900 900");
            Commands.Run("wait 1");
            // The vertical drag leaves the row where the first swipe put it.
            Assert.Equal(1000f, row.anchoredPosition.x);
            Assert.Equal(1, (int)CurrSession_persist.currentCharSelected);
        }

        [Fact]
        public void AFailedUpgradeAlertsThroughTheMessagesPopupAndItsButtonRetries()
        {
            Register("Offline");
            Api4.APIConnector_v4 api = Find<Api4.APIConnector_v4>();
            string url = api.serverUrl;
            // No one listens on a free port, so the upgrade cannot connect.
            api.serverUrl = "http://127.0.0.1:" + GameServerFixture.FreePort() + "/api/";
            PowerUpHome_ctrl powerups = Find<PowerUpHome_ctrl>();
            Commands.Run("tap myPowerUp_1/btnCardPU");
            Commands.Run("tap powerupDetailsUI/btnUpgrade");
            MessagesPopups_Ctrl alerts = Find<MessagesPopups_Ctrl>();
            GameObject popup = GetField<GameObject>(alerts, "m_parentPopupMessage");
            WaitFor(() => popup.activeSelf);
            Assert.Equal("Failed to connect to server. Verify your connection.", GetField<Text>(alerts, "txt_message").text);
            Assert.Equal(1, PowerUp(1).levelId);

            // Restored before the retry, so the retried upgrade reaches the server and succeeds.
            api.serverUrl = url;
            Commands.Run("tap MessagesPopups/btnMessage");
            Assert.False(popup.activeSelf);
            WaitFor(() => powerups.upgradePowerupUI.gameObject.activeSelf);
            Assert.Equal(2, PowerUp(1).levelId);
        }

        [Fact]
        public void NewItemsBadgeTheirMenuIconsUntilTheIconIsTapped()
        {
            Register("Badged");
            Func<string, GameObject> badge = tag => GetField<Image>(Commands.Find("MenuIcons/icon" + tag).GetComponent<Menu_Icon_Info>(), "m_imgNewItem").gameObject;
            Assert.False(badge("Envelope").activeSelf);

            // The envelope won in a race, at the end of its reward animation.
            RaceAndBackHome(10);
            Commands.Run("tap parentClaim/btnClaim");
            // The state is awaited first; then the animation's end is called directly.
            WaitFor(() => GetField<Animator>(Find<GarageHome_ctrl>().rewardUI, "m_animRewards").GetInteger("state") == 1);
            Commands.Run("call rewardUI UIPackRewards_view.EndEnvelopeReward");
            Assert.True(badge("Envelope").activeSelf);
            Assert.False(badge("Garage").activeSelf);

            Commands.Run("tap iconGarage/btnIcon");
            Assert.True(badge("Envelope").activeSelf);
            // Tapping another menu's icon leaves the envelope badge; only its own icon clears it.
            Commands.Run("tap iconEnvelope/btnIcon");
            Assert.False(badge("Envelope").activeSelf);
        }

                static string GarageCard(int code)
        {
            // Card names join the character's tagName and its code, e.g. tagName T with code 3
            // gives "cardCarPrefab_T3".
            return "cardCarPrefab_" + CurrSession_persist.gameData.gameCharacters.Find(c => c.code == code).tagName + code;
        }
    }
}
