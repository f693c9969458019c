/*
 * Drives the game from Program.Boot against the game server fixture by running typed commands. The
 * tests cover registration through the terms, the name checks and the tutorial skip, then
 * localized home texts, a returning device, a connection failure with retry, and a long stay in
 * the background. Shared helpers boot with a device id, wait on engine conditions and read alerts.
 * Register chains them so later tests start from a registered player on the home screen.
 */
using System;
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
    /// The game from its start (the player's scenes, scene 0 first) against the game server
    /// stand-in, driven by the player's commands.
    /// </summary>
    public class PlayerTests : SessionTest
    {
        /// <summary>
        /// The static login state on APIDataBase_Ctrl is private, so reflection clears it. With the
        /// UI callbacks cleared and the screen back at Login, each test boots as if the app had
        /// just started, whatever the previous test left behind.
        /// </summary>
        public PlayerTests()
        {
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            UI_persist.onLoginComplete = null;
            UI_persist.onAlertMessage = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
        }

        static void Boot(string serverUrl, string device)
        {
            // The device id reaches the game through the environment, so it must be set before
            // Program.Boot. Booting again with a registered id signs in as that same player.
            Environment.SetEnvironmentVariable("DEVICE_ID", device);
            Program.Boot(serverUrl);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Each wait has a limit of 20 in the engine's clock; a timeout fails the test with a
            // fixed message.
            Assert.True(EngineHost.WaitUntil(condition, 20f), "waited in vain");
        }

        static bool AtHome()
        {
            // The Menus screen alone is not enough; the UIHome scene must also be loaded.
            return UI_persist.GetCurrentScreen() == ScreenName.Menus && SceneManager.GetSceneByName(GameScenes.UIHome).isLoaded;
        }

        static string Alert()
        {
            // Reads the message popup's text through its non-public txt_message field.
            return GetField<Text>(GameObject.FindObjectOfType<MessagesPopups_Ctrl>(), "txt_message").text;
        }

        /// <summary>A new player's registration leads to the tutorial race: skipped, it leads home.</summary>
        internal static void SkipTutorial()
        {
            WaitFor(() => SceneManager.GetSceneByName(GameScenes.Tutorial).isLoaded && !SceneManager.GetSceneByName(GameScenes.Loading).isLoaded);
            Commands.Run("tap TutorialStages/btnSkip");
            WaitFor(AtHome);
        }

        static string Register(string device, string name)
        {
            // Returns the device id so that a test can boot the same registered player again
            // later.
            Boot(GameServerFixture.url, device);
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);
            Commands.Run("tap btnAcceptTerms");
            Commands.Run("type RegisterName " + name);
            Commands.Run("tap RegisterName/acceptBtn");
            SkipTutorial();
            return device;
        }

        [Fact]
        public void NewDeviceAcceptsTheTermsChoosesANameAndReachesHome()
        {
            Boot(GameServerFixture.url, GameServerFixture.NewDeviceId());
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);

            Commands.Run("tap btnAcceptTerms");
            Assert.Equal(ScreenName.Register, UI_persist.GetCurrentScreen());
            Commands.Run("tap RegisterName/acceptBtn");
            Assert.Equal("You must enter a username to start playing", Alert());
            Commands.Run("type RegisterName AFarTooLongName");
            Commands.Run("tap RegisterName/acceptBtn");
            Assert.StartsWith("Your name must be at least", Alert());
            // Neither rejected name creates session user data.
            Assert.Null(CurrSession_persist.userData);

            Commands.Run("type RegisterName Speedy");
            Commands.Run("tap RegisterName/acceptBtn");
            SkipTutorial();

            Assert.Equal("Speedy", CurrSession_persist.userData.profile.userName);
            WaitFor(() => !SceneManager.GetSceneByName(GameScenes.Launcher).isLoaded);
            Assert.Equal(500, GameObject.FindObjectOfType<GarageHome_ctrl>().coinsUI.coins);
            Assert.Equal(4, CurrSession_persist.currPowerupsSelected.Count);
        }

        [Fact]
        public void TheHomeTextsAreInTheDevicesLanguage()
        {
            string lang = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", "es_ES.UTF-8");
            try
            {
                Register(GameServerFixture.NewDeviceId(), "Lola");
                Assert.Equal("JUGAR", Commands.Find("Home/btnGo/txtLabel").GetComponent<Text>().text);
            }
            finally
            {
                // Restores the previous LANG even when an assertion fails, so later tests keep
                // their own language.
                Environment.SetEnvironmentVariable("LANG", lang);
            }
        }

        [Fact]
        public void ReturningPlayerSignsInStraightToHome()
        {
            string device = Register(GameServerFixture.NewDeviceId(), "Comeback");
            // Resetting the engine and clearing the session data and the screen stand for a fresh
            // app start. The same device id then reaches home without the terms screen.
            EngineHost.Reset();
            CurrSession_persist.userData = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);

            Boot(GameServerFixture.url, device);
            WaitFor(AtHome);

            Assert.Equal("Comeback", CurrSession_persist.userData.profile.userName);
            Assert.Null(GameObject.Find("TermsAndConditions"));
        }

        [Fact]
        public void ConnectionFailureShowsTheRetryAlertAndRetrySucceedsOnceTheServerIsUp()
        {
            string device = Register(GameServerFixture.NewDeviceId(), "Patient");
            EngineHost.Reset();
            // A free port with no server behind it yet makes the first sign-in fail with the
            // connection alert.
            int port = GameServerFixture.FreePort();

            Boot("http://127.0.0.1:" + port + "/api/", device);
            WaitFor(() => GameObject.FindObjectOfType<Messages_Ctrl>().txt_message.text == "Verifica tu conexión a Internet e intenta de nuevo");
            Assert.Equal(ScreenName.Login, UI_persist.GetCurrentScreen());
            // The server starts on that port only after the alert appears, so the tap on the
            // alert's OK button retries against a server that is now up.
            GameServerFixture.StartAnother(port);
            Commands.Run("tap btnAlertOk");
            WaitFor(AtHome);

            Assert.Equal("Patient", CurrSession_persist.userData.profile.userName);
        }

        [Fact]
        public void ComingBackAfterMoreThanFiveSecondsInTheBackgroundSignsInAgain()
        {
            Register(GameServerFixture.NewDeviceId(), "Sleepy");
            // Overwriting the name shows that the later sign-in reloads the profile from the
            // server.
            CurrSession_persist.userData.profile.userName = "stale";

            // Six seconds in the background is past the five that the test name gives, and the
            // screen is back at Login at once.
            Commands.Run("background 6");
            Assert.Equal(ScreenName.Login, UI_persist.GetCurrentScreen());
            WaitFor(AtHome);

            Assert.Equal("Sleepy", CurrSession_persist.userData.profile.userName);
        }
    }
}
