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
        public HomeJobsTests()
        {
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            UI_persist.onLoginComplete = null;
            UI_persist.onAlertMessage = null;
            UI_persist.SetCurrentScreen(ScreenName.Login);
            UI_persist.onNotificationNewItem = null;
            UI_events.ClearAllEvents();
        }

        static void WaitFor(Func<bool> condition)
        {
            Assert.True(EngineHost.WaitUntil(condition, 20f), "waited in vain");
        }

        static bool AtHome()
        {
            return UI_persist.GetCurrentScreen() == ScreenName.Menus && SceneManager.GetSceneByName(GameScenes.UIHome).isLoaded;
        }

        static string Register(string name)
        {
            string device = GameServerFixture.NewDeviceId();
            Environment.SetEnvironmentVariable("DEVICE_ID", device);
            Program.Boot(GameServerFixture.url);
            WaitFor(() => GameObject.Find("TermsAndConditions") != null);
            Commands.Run("tap btnAcceptTerms");
            Commands.Run("type RegisterName " + name);
            Commands.Run("tap RegisterName/acceptBtn");
            WaitFor(AtHome);
            Commands.Run("wait 1");
            return device;
        }

        static string Dump(Transform t, string indent)
        {
            string s = indent + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]\n";
            for (int i = 0; i < t.childCount; i++) s += Dump(t.GetChild(i), indent + "  ");
            return s;
        }

        static GameObject Find(string name) { return GameObject.Find(name) ?? Commands.Find(name); }

        static bool Shown(string name)
        {
            try { return Commands.Find(name) != null; } catch (ArgumentException) { return false; }
        }

        [Fact]
        public void TheTutorialEnvelopeOpensFromItsPopupAndDealsItsCardsOneByOne()
        {
            Register("Opener");
            int ends = 0;
            UI_events.onEndOpenEnvelopes += () => ends++;
            Assert.True(Shown("firstEnvelopeUI/parentFirstEnvelope"));

            Commands.Run("tap firstEnvelopeUI/btnOpenFirstEnvelope");
            Assert.False(Shown("firstEnvelopeUI/parentFirstEnvelope"));
            WaitFor(() => CurrSession_persist.userData.statistics.tutorialEnvelopeOpened);
            Commands.Run("wait 1");
            Api4.EnvelopContent_smodel won = CurrSession_persist.lastEnvelopContentWon;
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
            Assert.Equal(order.Length, cards - 2);
            foreach (string card in order)
            {
                Commands.Run("tap envelopOpenUI/btnNextCard");
                Commands.Run("wait 1");
                Assert.True(Shown("openEnvelopCtrl/" + card), card);
            }
            Assert.Equal(won.newCharacters[0].code, Find("openEnvelopCtrl/newCharacterOpenedUI").GetComponent<UICharacterCardOpened_view>().characterId);
            Assert.True(Shown("Home/iconPowerups/imgNewItem") && Shown("Home/iconGarage/imgNewItem"));
            Assert.Equal(0, ends);

            Commands.Run("tap envelopOpenUI/btnNextCard");
            Commands.Run("wait 1");
            Assert.Equal(1, ends);
            Assert.False(Shown("openEnvelopCtrl"));
            Assert.False(Shown("envelopOpenUI"));
            Assert.True(CurrSession_persist.userData.userCharacters.Count > 1);
        }

        [Fact]
        public void DumpHome()
        {
            Register("Dumper");
            string s = "";
            foreach (GameObject g in SceneManager.GetSceneByName(GameScenes.UIHome).GetRootGameObjects()) s += Dump(g.transform, "");
            System.IO.File.WriteAllText("/tmp/homedump.txt", s);
        }
    }
}
