/*
 * Runs the whole game from boot against a test game server and checks home's envelope, store,
 * ranking and reward flows through the command runner's taps, waits and typed text. The
 * constructor clears static login, busy and UI state, the billing manager's singleton and its
 * static delegate fields, so each test starts again at the login screen. Register boots a new
 * device through terms, name entry and the skipped tutorial. PlayerAfterRaces builds a player's
 * history straight through API requests, then resets the engine and boots that device to home.
 * Tests read the session's user data and on-screen texts, and WaitFor polls each asynchronous
 * server answer.
 */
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
    /// <summary>
    /// The home's jobs from the game's start against the game server stand-in: envelopes, the
    /// store, buying coins and the free envelope, driven by the player's commands.
    /// </summary>
    public class HomeJobsTests : SessionTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. The API
        /// controller's two private static flags are reset by reflection, so a new boot finds no
        /// logged-in user and no request in flight. The UI callbacks, events, pending reward and
        /// saved end-race and category models are replaced, so nothing left by an earlier test
        /// fires or shows.
        /// </summary>
        public HomeJobsTests()
        {
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            UI_persist.onLoginComplete = null;
            UI_persist.onAlertMessage = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
            UI_persist.onNotificationNewItem = null;
            UI_events.ClearAllEvents();
            UI_persist.rewardPending = false;
            UI_persist.rewardsEndRace = new EndRace_smodel();
            UI_persist.oldInfoCategory = new CategoryInfoBar_smodel();
            // The billing manager of an earlier game is gone: its singleton and its billing listeners.
            typeof(InApps_Manager).GetField("instance").SetValue(null, null);
            // Nulls every non-public static field of the billing manager whose type is a delegate,
            // which drops handlers subscribed by an earlier game's objects. Other static fields
            // keep their values.
            foreach (FieldInfo e in typeof(Prime31.GoogleIABManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                if (typeof(Delegate).IsAssignableFrom(e.FieldType)) e.SetValue(null, null);
        }

        /// <summary>
        /// Fails the test with "waited in vain" when the condition is still false after 20 s, as
        /// counted by EngineHost.WaitUntil. Every server round trip goes through this, because
        /// answers arrive asynchronously.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            Assert.True(EngineHost.WaitUntil(condition, 20f), "waited in vain");
        }

        /// <summary>
        /// Both must hold: the UI state must say Menus and the home scene must be loaded.
        /// </summary>
        static bool AtHome()
        {
            return UI_persist.GetCurrentScreen() == ScreenName.Menus && SceneManager.GetSceneByName(GameScenes.UIHome).isLoaded;
        }

        /// <summary>
        /// Each call takes a new device id and hands it to the boot through the DEVICE_ID
        /// environment variable, so the server sees a new user. It then taps through terms and name
        /// entry, skips the tutorial and returns that device id.
        /// </summary>
        static string Register(string name)
        {
            string device = GameServerFixture.NewDeviceId();
            Environment.SetEnvironmentVariable("DEVICE_ID", device);
            Program.Boot(GameServerFixture.url);
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);
            Commands.Run("tap btnAcceptTerms");
            Commands.Run("type RegisterName " + name);
            Commands.Run("tap RegisterName/acceptBtn");
            PlayerTests.SkipTutorial();
            Commands.Run("wait 1");
            return device;
        }

        /// <summary>
        /// GameObject.Find never returns inactive objects, so a null result falls back to
        /// Commands.Find with the same name or path.
        /// </summary>
        static GameObject Find(string name) { return GameObject.Find(name) ?? Commands.Find(name); }

        static bool Shown(string name)
        {
            // Commands.Find throws ArgumentException for a path it cannot resolve, and that counts
            // as not shown, so tests can assert absence without a try block.
            try { return Commands.Find(name) != null; } catch (ArgumentException) { return false; }
        }

        [Fact]
        public void TheTutorialEnvelopeOpensFromItsPopupAndDealsItsCardsOneByOne()
        {
            // For a newly registered player, home first offers the tutorial envelope's popup.
            Register("Opener");
            int ends = 0;
            // Counts raises of onEndOpenEnvelopes. It must stay 0 through every card and become 1
            // only after the tap that follows the last card.
            UI_events.onEndOpenEnvelopes += () => ends++;
            Assert.True(Shown("firstEnvelopeUI/parentFirstEnvelope"));

            Commands.Run("tap firstEnvelopeUI/btnOpenFirstEnvelope");
            // The popup hides as soon as it is tapped, before the server has answered.
            Assert.False(Shown("firstEnvelopeUI/parentFirstEnvelope"));
            WaitFor(() => CurrSession_persist.userData.statistics.tutorialEnvelopeOpened);
            Commands.Run("wait 1");
            Api4.EnvelopContent_smodel won = CurrSession_persist.lastEnvelopContentWon;
            // Two fixed cards, coins and then category, come before one card per content item.
            // With four content items that makes six cards.
            int cards = 2 + won.GetContentCount();
            Assert.True(won.GetContentNewCharactersCount() > 0 && won.GetContentNewPowerupCount() > 0, "a tutorial envelope brings new things");
            Assert.Equal("Tutorial", Find("envelopOpenUI/txtEnvelopeName").GetComponent<Text>().text);

            Commands.Run("tap envelopOpenUI/btnNextCard");
            Commands.Run("wait 1");
            Assert.True(Shown("openEnvelopCtrl/coinsOpenedUI"));
            Commands.Run("tap envelopOpenUI/btnNextCard");
            Commands.Run("wait 1");
            Assert.True(Shown("openEnvelopCtrl/categoryOpenedUI"));
            Assert.False(Shown("openEnvelopCtrl/coinsOpenedUI"));
            // The power-up uses, the experience, the new power-up, the new character: one card a tap.
            string[] order = { "powerOpenedUI", "powerupExpUI", "powerOpenedUI", "newCharacterOpenedUI" };
            // Ties the expected order to the won content, so the loop below deals every content
            // card and no more.
            Assert.Equal(order.Length, cards - 2);
            foreach (string card in order)
            {
                Commands.Run("tap envelopOpenUI/btnNextCard");
                Commands.Run("wait 1");
                Assert.True(Shown("openEnvelopCtrl/" + card), card);
            }
            Assert.Equal(won.newCharacters[0].code, Find("openEnvelopCtrl/newCharacterOpenedUI").GetComponent<UICharacterCardOpened_view>().characterId);
            // The new power-up and the new character each put a new-item badge on their menu icon.
            Assert.True(Shown("MenuIcons/iconPowerups/imgNewItem") && Shown("MenuIcons/iconGarage/imgNewItem"));
            Assert.Equal(0, ends);

            // The tap after the last card ends the opening: the event fires once and both envelope
            // views go away.
            Commands.Run("tap envelopOpenUI/btnNextCard");
            Commands.Run("wait 1");
            Assert.Equal(1, ends);
            Assert.False(Shown("openEnvelopCtrl"));
            Assert.False(Shown("envelopOpenUI"));
            Assert.True(CurrSession_persist.userData.userCharacters.Count > 1);
        }

        /// <summary>
        /// Status from the latest API callback; null means no answer has come yet.
        /// </summary>
        bool? m_status;

        /// <summary>A request through the game's API, its answer waited for.</summary>
        bool Call(Action<APIDataBase_Ctrl.OnApiResponse> request)
        {
            // Cleared first so that WaitFor below waits for this request's own answer and not an
            // earlier one. The callback's message is ignored; only the status is returned.
            m_status = null;
            request((status, message) => m_status = status);
            WaitFor(() => m_status.HasValue);
            return m_status.Value;
        }

        /// <summary>A player registered through the API, who then races (a race envelope each) and
        /// upgrades power-ups as asked; then the game starts and signs that player in to home.</summary>
        string PlayerAfterRaces(int races, int collectedCoins, int upgrades, string serverUrl = null)
        {
            // A null serverUrl means the default fixture server. The quick-wood server is passed
            // when an envelope must unlock fast.
            serverUrl = serverUrl ?? GameServerFixture.url;
            string device = GameServerFixture.NewDeviceId();
            // Creates the API objects for the chosen server and steps the engine once before any
            // request is sent.
            GameServerFixture.CreateApi(serverUrl);
            EngineHost.Step();
            // Registers the user directly, skipping the terms and name screens. The loops below
            // read CurrSession_persist.userData, so they depend on the session these requests
            // fill.
            Assert.True(Call(r => APIDataBase_Ctrl.CreateUser_Req("Racer", "token", device, r)));
            for (int i = 0; i < races; i++)
            {
                // Each race is a first-place win that reports collectedCoins, so the coins add up
                // per race: two races at 50 add 100 to the starting 500.
                Api4.ChallengeRaceResult_smodel result = new Api4.ChallengeRaceResult_smodel { position = 1, isWinner = true, collectedCoins = collectedCoins };
                Assert.True(Call(r => APIDataBase_Ctrl.AfterRace_Req(result, new Api4.DrivePerformance_smodel(),
                    CurrSession_persist.userData.userPowerUps, CurrSession_persist.userData.userCharacters[0], r)));
            }
            for (int i = 0; i < upgrades; i++)
            {
                // Upgrades go to the first power-ups in list order, one each, so upgrades must not
                // exceed the number of power-ups the user owns.
                int code = CurrSession_persist.userData.userPowerUps[i].code;
                Assert.True(Call(r => APIDataBase_Ctrl.UpgradePowerUp_Req(code, r)));
            }
            // Drops the engine state built through the API, along with the logged-in flag and the
            // user data, so the boot below logs in again from the login screen as the same device,
            // with the history already on the server.
            EngineHost.Reset();
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            CurrSession_persist.userData = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
            Environment.SetEnvironmentVariable("DEVICE_ID", device);
            Program.Boot(serverUrl);
            // Waits for home, then gives one more second before the test starts tapping.
            WaitFor(AtHome);
            Commands.Run("wait 1");
            return device;
        }

        /// <summary>
        /// The balance in session data, as last set from a server answer. Tests compare it with the
        /// on-screen counter coinsUI.coins.
        /// </summary>
        static int Coins() { return CurrSession_persist.userData.status.totalCoins; }

        static string Text(string name) { return Find(name).GetComponent<Text>().text; }

        [Fact]
        public void ARaceEnvelopeStartsUnlockingThenItsWaitIsSkippedForCoins()
        {
            // One race puts one envelope in slot 0.
            PlayerAfterRaces(1, 0, 0);
            Assert.True(Shown("envelopesUI0/parentTotalCount"));
            // Opening a locked envelope asks first to start its unlock.
            Commands.Run("tap envelopesUI0/btnOpen");
            Assert.True(Shown("envelopCtrl/unlockEnvelope"));
            Commands.Run("tap unlockEnvelope/btnAccept");
            Assert.False(Shown("envelopCtrl/unlockEnvelope"));
            // A startTime set from the server's answer means the unlock has begun.
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.startTime > 0);
            Commands.Run("wait 2");
            // Two seconds into the unlock, the label shows whole seconds between 50 and 60, with
            // no minutes part.
            Assert.Matches("^(5[0-9]|60)s$", Text("envelopesUI0/txtCurrState"));
            // Starting an unlock is free: the starting 500 coins are untouched.
            Assert.Equal(500, Coins());

            Commands.Run("tap envelopesUI0/btnAccelTime");
            Assert.True(Shown("envelopCtrl/unlockEnvelope"));
            // The skip cost is read from the popup and not fixed in the test; only the range 90 to
            // 100 is asserted.
            int cost = int.Parse(Text("unlockEnvelope/txtCost"));
            Assert.InRange(cost, 90, 100);
            Commands.Run("tap unlockEnvelope/btnAccept");
            Assert.True(Shown("openEnvelopCtrl"));
            // An envelope code of 0 marks the slot as emptied after opening.
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.code == 0);
            Commands.Run("wait 1");
            // The skip's price paid, a wood envelope's 20 to 60 coins won.
            Assert.InRange(Coins(), 500 - cost + 15, 500 - cost + 60);
            // The session balance and home's coin counter must agree after the opening.
            Assert.Equal(Coins(), GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
            Assert.Equal("Wood", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
        }

        [Fact]
        public void AFailedSkipGivesItsCoinsBackAndTheAlertsRetryOpensTheEnvelope()
        {
            PlayerAfterRaces(1, 0, 0);
            Commands.Run("tap envelopesUI0/btnOpen");
            Commands.Run("tap unlockEnvelope/btnAccept");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.startTime > 0);
            // Points the connector at a free local port where nothing listens, so the skip request
            // fails to connect. The real url is kept so it can be put back.
            Api4.APIConnector_v4 api = GameObject.FindObjectOfType<Api4.APIConnector_v4>();
            string url = api.serverUrl;
            api.serverUrl = "http://127.0.0.1:" + GameServerFixture.FreePort() + "/api/";

            Commands.Run("tap envelopesUI0/btnAccelTime");
            int cost = int.Parse(Text("unlockEnvelope/txtCost"));
            Commands.Run("tap unlockEnvelope/btnAccept");
            WaitFor(() => Alert() == "Failed to connect to server. Verify your connection.");
            // After the failed request the balance is still 500.
            Assert.Equal(500, Coins());

            api.serverUrl = url;
            // The alert's button runs its retry callback, which sends the opening again now that
            // the url has been restored.
            Commands.Run("tap MessagesPopups/btnMessage");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.code == 0);
            Assert.InRange(Coins(), 500 - cost + 15, 500 - cost + 60);
        }

        [Fact]
        public void AStartedRaceEnvelopeOpensForNothingOnceItsTimerIsDone()
        {
            // The second server's wood envelope unlocks in 8 s.
            PlayerAfterRaces(1, 0, 0, GameServerFixture.quickWoodUrl);
            // Starts the unlock exactly as in the paid skip test.
            Commands.Run("tap envelopesUI0/btnOpen");
            Commands.Run("tap unlockEnvelope/btnAccept");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.startTime > 0);
            Commands.Run("wait 1");
            // On the quick server only 0 to 8 whole seconds remain.
            Assert.Matches("^[0-8]s$", Text("envelopesUI0/txtCurrState"));
            int coins = Coins();

            // The timer's 8 s pass for the server (real time) and for the client (its clock runs
            // on the simulated time).
            System.Threading.Thread.Sleep(8000);
            EngineHost.Wait(8f);
            // Once the timer is done, the label shows the view's own textOpen.
            Assert.Equal(Find("envelopesUI0").GetComponent<UIEnvelopes_view>().textOpen, Text("envelopesUI0/txtCurrState"));
            Commands.Run("tap envelopesUI0/btnOpen");
            // A finished envelope opens straight away, with no unlock popup.
            Assert.False(Shown("envelopCtrl/unlockEnvelope"));
            Assert.True(Shown("openEnvelopCtrl"));
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.code == 0);
            Commands.Run("wait 1");
            Assert.Equal("Wood", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
            // Nothing paid: a wood envelope's 20 to 60 coins won.
            Assert.InRange(Coins(), coins + 15, coins + 60);
            Assert.Equal(Coins(), GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
        }

        [Fact]
        public void WithTooFewCoinsToSkipTheWaitTheNoCoinsPopupShowsAndNothingIsSent()
        {
            // Two upgrades (300 each) spend the 500 coins and one race's 100.
            PlayerAfterRaces(2, 50, 2);
            // 500 + 2 × 50 − 2 × 300 = 0.
            Assert.Equal(0, Coins());
            Commands.Run("tap envelopesUI0/btnOpen");
            Commands.Run("tap unlockEnvelope/btnAccept");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.raceEnvelopes[0].envelope.startTime > 0);
            Commands.Run("wait 1");

            // With 0 coins, the skip shows the no-coins popup instead of the unlock popup.
            Commands.Run("tap envelopesUI0/btnAccelTime");
            Assert.True(Shown("noCoinsUI"));
            Assert.False(Shown("envelopCtrl/unlockEnvelope"));
            Commands.Run("tap noCoinsUI/btnRejectBuyCoins");
            Assert.False(Shown("noCoinsUI"));

            // The second envelope, while the first unlocks, is offered for coins: too few again.
            Commands.Run("tap envelopesUI1/btnOpen");
            // While slot 0 unlocks, slot 1's popup offers to open it now for 100 coins.
            Assert.Equal("100", Text("unlockEnvelope/txtCost"));
            Commands.Run("tap unlockEnvelope/btnAccept");
            Assert.True(Shown("noCoinsUI"));
            Assert.False(Shown("openEnvelopCtrl"));
            // One second gives any request time to land. The unchanged balance and slot 1's
            // non-zero code show that no opening happened.
            Commands.Run("wait 1");
            Assert.Equal(0, Coins());
            Assert.NotEqual(0, CurrSession_persist.userData.userEnvelopes.raceEnvelopes[1].envelope.code);
        }

        [Fact]
        public void TheRankingReopenedKeepsItsBoardWhichStillGrowsByAPageWhenScrolledDown()
        {
            // Three players, so the wealth board has more than the first two one-row pages.
            PlayerAfterRaces(0, 0, 0);
            PlayerAfterRaces(0, 0, 0);
            PlayerAfterRaces(0, 0, 0);
            // Set to 1 before the first open, so each page loads one row.
            RankingHome_ctrl ranking = GameObject.FindObjectOfType<RankingHome_ctrl>();
            ranking.rowsPerPage = 1;
            // Holds the wealth board's rows; its child count is the number of rows loaded.
            Transform coins = GetField<Transform>(ranking, "m_parentListRankingCoins");
            Commands.Run("tap Ranking/btnRanking");
            WaitFor(() => coins.childCount == 1);
            Commands.Run("tap rankingUI/btnClose");

            // Shown again, the kept board adds its next page.
            Commands.Run("tap Ranking/btnRanking");
            // Reopening adds the next page to the kept list instead of rebuilding it: 1 row
            // becomes 2.
            Assert.Equal(2, coins.childCount);
            // Moving the coins board's scroll content to y = 1000 counts as scrolled down, which
            // loads one more page, making 3 rows.
            GetField<RectTransform>(GetField<UIPopupRanking_view>(ranking, "m_rankingUI"), "m_scrollRankingCoins").anchoredPosition = new Vector2(0f, 1000f);
            Commands.Run("wait 0.1");
            Assert.Equal(3, coins.childCount);
        }

        /// <summary>
        /// Product id of the small coin pack, registered through the billing plugin's test hooks.
        /// </summary>
        const string SmallPack = "com.welratra.readysetparty.coins.0";

        static string Alert()
        {
            // Reads the alert popup's private message text. The text stays set after the popup is
            // used, so a test that checks two alerts clears it in between.
            return GetField<Text>(GameObject.FindObjectOfType<MessagesPopups_Ctrl>(), "txt_message").text;
        }

        [Fact]
        public void BuyingCoinsUnpaidShowsTheFailureAlertAndAddsNothing()
        {
            // Empties the billing test products. With none added, both purchases below end in the
            // connection-failure alert.
            Prime31.GoogleIAB.testReset();
            Register("Buyer");
            Commands.Run("tap coinsUI/btnMoreCoins");
            Assert.True(Shown("PopupStore/background"));
            Commands.Run("tap PopupStore/btn_pack_small");
            Commands.Run("wait 1");
            Assert.Equal("Failed to connect to server. Verify your connection.", Alert());
            // Cleared, so the second check cannot pass on the first alert's text.
            GetField<Text>(GameObject.FindObjectOfType<MessagesPopups_Ctrl>(), "txt_message").text = "";
            Commands.Run("tap storeCtrl/btn_pack_large");
            Commands.Run("wait 1");
            Assert.Equal("Failed to connect to server. Verify your connection.", Alert());
            Assert.Equal(500, Coins());
            Assert.Equal(500, GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
        }

        [Fact]
        public void APaidPackBoughtInTheStoreIsClaimedAndTheNewBalanceShows()
        {
            Prime31.GoogleIAB.testReset();
            Register("Rich");
            // The last argument is false here. The next test passes true, where the pack already
            // counts as paid but unclaimed at boot.
            Prime31.GoogleIAB.testAddProduct(SmallPack, "$0.99", "USD", false);
            try
            {
                Commands.Run("tap storeCtrl/btn_pack_small");
                Commands.Run("wait 3");
                // 500 starting coins + 12000 from the small pack = 12500.
                Assert.Equal(12500, Coins());
                Assert.Equal(12500, GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
            }
            finally
            {
                // Reset in finally, so no later test sees the product even when an assert fails.
                Prime31.GoogleIAB.testReset();
            }
        }

        [Fact]
        public void APackPaidButUnclaimedIsClaimedFromThePopupStoreAndTheNewBalanceShows()
        {
            Prime31.GoogleIAB.testReset();
            // Added before Register, so the store built during boot finds the pack and its button
            // reads "RECLAMAR".
            Prime31.GoogleIAB.testAddProduct(SmallPack, "$0.99", "USD", true);
            try
            {
                Register("Claimer");
                Assert.Equal("RECLAMAR", Text("PopupStore/txt_state_small"));
                Commands.Run("tap PopupStore/btn_pack_small");
                Commands.Run("wait 1");
                Assert.Equal(12500, Coins());
                Assert.Equal(12500, GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
            }
            finally
            {
                Prime31.GoogleIAB.testReset();
            }
        }

        [Fact]
        public void APromoEnvelopeIsBoughtInTheStoreOnceTheCoinsSuffice()
        {
            Prime31.GoogleIAB.testReset();
            Register("Shopper");
            Assert.Equal("Silver", Text("uiEnvelopeProms0/txtName"));
            // At 1500 against 500 coins, the buy shows the no-coins popup, nothing opens and the
            // balance stays the same.
            Assert.Equal("1500", Text("uiEnvelopeProms0/txtPrice"));
            Commands.Run("tap uiEnvelopeProms0/btnBuy");
            Assert.True(Shown("noCoinsUI"));
            Assert.False(Shown("openEnvelopCtrl"));
            Commands.Run("wait 1");
            Assert.Equal(500, Coins());
            Commands.Run("tap noCoinsUI/btnRejectBuyCoins");

            Prime31.GoogleIAB.testAddProduct(SmallPack, "$0.99", "USD", false);
            try
            {
                Commands.Run("tap storeCtrl/btn_pack_small");
                Commands.Run("wait 3");
                Assert.Equal(12500, Coins());
            }
            finally
            {
                Prime31.GoogleIAB.testReset();
            }
            Commands.Run("tap uiEnvelopeProms0/btnBuy");
            Assert.False(Shown("noCoinsUI"));
            Assert.True(Shown("openEnvelopCtrl"));
            // The price is taken from 12500. Coins inside the envelope may give some back, so the
            // balance is checked between 11000 and 12500.
            WaitFor(() => Coins() < 12500);
            Commands.Run("wait 1");
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
            Assert.Equal("Silver", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.InRange(Coins(), 12500 - 1500, 12500);
            Assert.Equal(Coins(), GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);

            // The store's promo, bought again.
            int coins = Coins();
            Commands.Run("tap uiEnvelopeProms0/btnBuy");
            WaitFor(() => Coins() < coins);
        }

        [Fact]
        public void TheFreeEnvelopeOpensAfterItsTimerAndARewardedAd()
        {
            Register("Freebie");
            // The free envelope comes 2 s after registration (the test server's parameters).
            UIButton_view open = Find("TopMenu/UIFreeEnvelope/btnFreeEnvlope").GetComponent<UIButton_view>();
            int coins = Coins();
            // The real sleep lets the server's 2 s pass; "wait 2" moves the client's clock on.
            System.Threading.Thread.Sleep(2500);
            Commands.Run("wait 2");
            Assert.True(open.interactable);
            Assert.Equal("OPEN NOW", Text("UIFreeEnvelope/txtTimeLeft"));
            // openId identifies the current free envelope. It is still the same right after the
            // tap and changes only once the server answers.
            int openId = CurrSession_persist.userData.userEnvelopes.freeEnvelope.openId;

            Commands.Run("tap TopMenu/UIFreeEnvelope/btnFreeEnvlope");
            Assert.Equal(openId, CurrSession_persist.userData.userEnvelopes.freeEnvelope.openId);
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.freeEnvelope.openId != openId);
            Commands.Run("wait 1");
            Assert.True(Shown("openEnvelopCtrl"));
            Assert.Equal("Free", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
            Assert.True(Coins() > coins);
            // After opening, the button is disabled until the next free envelope is due.
            Assert.False(open.interactable);
        }

        /// <summary>Home after a race with every slot full: four races fill the slots, the race
        /// from GO (any place earns an envelope on the test servers) puts its envelope aside; its
        /// summary leads home, where the coins are claimed and the rewards end showing the envelope.</summary>
        void HomeAfterARaceWithFullSlots(string serverUrl = null)
        {
            // Four races fill the slots, so the next race's envelope has nowhere to go.
            PlayerAfterRaces(4, 0, 0, serverUrl);
            Commands.Run("tap Home/btnGo");
            WaitFor(() => UI_persist.GetCurrentScreen() == ScreenName.Gameplay);
            // 90 s covers a whole race until its summary's home button appears.
            Assert.True(EngineHost.WaitUntil(() => GameObject.Find("goHomeUI") != null, 90f), "no way home from the summary");
            // auxRaceEnvelope holds the envelope that found no free slot.
            Assert.NotEqual(0, CurrSession_persist.userData.userEnvelopes.auxRaceEnvelope.code);
            Commands.Run("tap goHomeUI");
            // Waits for home and for rewardPending to clear before claiming.
            WaitFor(() => AtHome() && !UI_persist.rewardPending);
            Commands.Run("tap parentClaim/btnClaim");
            // The coins, then the points fill the category bar, then the envelope shows.
            WaitFor(() => Shown("rewardUI/envelopeFullSlots"));
        }

        [Fact]
        public void AWonEnvelopeWithAllSlotsFullOpensForAWatchedAd()
        {
            HomeAfterARaceWithFullSlots();
            Assert.True(Shown("envelopeFullSlots/parentOpenEnvelopeVideo"));
            // The watched video opens the set-aside envelope, which empties auxRaceEnvelope.
            Commands.Run("tap parentOpenEnvelopeVideo/btnVideo");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.auxRaceEnvelope.code == 0);
            Commands.Run("wait 1");
            Assert.False(Shown("rewardUI/envelopeFullSlots"));
            Assert.True(Shown("openEnvelopCtrl"));
            Assert.Equal("Wood", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
        }

        [Fact]
        public void AWonEnvelopeWithAllSlotsFullThatNoVideoOpensIsPaidWithCoins()
        {
            // The second server's wood envelope cannot be opened by a video, so its coin price shows.
            HomeAfterARaceWithFullSlots(GameServerFixture.quickWoodUrl);
            // The home's popup (a loaded track's race summary holds one too).
            Assert.False(Shown("rewardUI/envelopeFullSlots/parentOpenEnvelopeVideo"));
            Assert.True(Shown("rewardUI/envelopeFullSlots/parentBuyCoins"));
            // The expected price is the purchaseCostGameplay of the game envelope with code 1,
            // taken from the session's game data.
            int price = CurrSession_persist.gameData.gameEnvelopes.Find(e => e.code == 1).purchaseCostGameplay;
            // The popup's private m_costCoins text must show that same price.
            Assert.Equal(price.ToString(), GetField<Text>(Find("rewardUI/envelopeFullSlots").GetComponent<UIOpenEnvelopeFullSlots_view>(), "m_costCoins").text);
            int coins = Coins();

            // Paying with coins opens the envelope and clears auxRaceEnvelope.
            Commands.Run("tap rewardUI/envelopeFullSlots/parentBuyCoins/btnBuyCoins");
            WaitFor(() => CurrSession_persist.userData.userEnvelopes.auxRaceEnvelope.code == 0);
            Commands.Run("wait 1");
            Assert.False(Shown("rewardUI/envelopeFullSlots"));
            Assert.True(Shown("openEnvelopCtrl"));
            Assert.Equal("Wood", Text("envelopOpenUI/txtEnvelopeName"));
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
            // The price paid, a wood envelope's 20 to 60 coins won.
            Assert.InRange(Coins(), coins - price + 15, coins - price + 60);
            Assert.Equal(Coins(), GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
        }
    }
}
