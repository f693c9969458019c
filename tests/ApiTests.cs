/*
 * Runs the static request methods of APIDataBase_Ctrl end to end. Each test checks both the
 * callback's status and message and what ends up in CurrSession_persist. Each request is given
 * OnResponse as its callback, and frames are stepped until m_status is set. m_status and m_message
 * are the only state passed from a request to its assertions. The two failure tests reset the
 * engine and aim the API at a listener that never replies or at a port from FreePort.
 */
using System.Collections.Generic;
using System.Reflection;
using Api4;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The API layer (APIDataBase_Ctrl over the launcher's API objects) against the game server
    /// stand-in on loopback.
    /// </summary>
    public class ApiTests : SessionTest
    {
        /// <summary>
        /// Null until a callback runs. Call clears it before each request, so an answer left from
        /// an earlier call can't end the next wait.
        /// </summary>
        bool? m_status;
        string m_message;

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test. The two static
        /// flags are private, so they are cleared by reflection; otherwise a login or busy state
        /// left by an earlier test would carry over.
        /// </summary>
        public ApiTests()
        {
            typeof(APIDataBase_Ctrl).GetField("m_userIsLogged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(APIDataBase_Ctrl).GetField("m_isBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            GameServerFixture.CreateApi(GameServerFixture.url);
            EngineHost.Step();
        }

        void OnResponse(bool status, string message)
        {
            m_status = status;
            m_message = message;
        }

        /// <summary>Steps frames until the request's callback has run.</summary>
        void Answer()
        {
            Assert.True(EngineHost.WaitUntil(() => m_status.HasValue, 20f), "no answer");
        }

        /// <summary>
        /// Returns the callback's status, and the caller asserts on m_message. If no answer comes,
        /// Answer fails the test first, so .Value is never read while null.
        /// </summary>
        bool Call(System.Action<APIDataBase_Ctrl.OnApiResponse> request)
        {
            m_status = null;
            m_message = null;
            request(OnResponse);
            Answer();
            return m_status.Value;
        }

        string Register()
        {
            string device = GameServerFixture.NewDeviceId();
            Assert.True(Call(r => APIDataBase_Ctrl.CreateUser_Req("Racer", "token", device, r)), m_message);
            return device;
        }

        [Fact]
        public void UnknownDeviceIsToldUserNotFound()
        {
            Assert.False(Call(r => APIDataBase_Ctrl.ValidateUser_Req(GameServerFixture.NewDeviceId(), r)));
            Assert.Equal("User not found", m_message);
            Assert.False(APIDataBase_Ctrl.userIsLogged);
            Assert.Null(CurrSession_persist.userData);
        }

        [Fact]
        public void RegisteredPlayerSignsInAgainWithTheSessionFilled()
        {
            string device = Register();
            Assert.True(APIDataBase_Ctrl.userIsLogged);
            // Clearing userData first shows that the later sign-in refills it, and that the
            // registration is not what filled it.
            CurrSession_persist.userData = null;

            Assert.True(Call(r => APIDataBase_Ctrl.ValidateUser_Req(device, r)), m_message);

            Assert.Equal(500, CurrSession_persist.userData.status.totalCoins);
            Assert.Equal(4, CurrSession_persist.userData.userPowerUps.Count);
            Assert.NotEmpty(CurrSession_persist.gameData.gamePowerUps);
            Assert.True(CurrSession_persist.currServerTime > 1700000000);
        }

        [Fact]
        public void RegisteringATakenDeviceIsRefused()
        {
            string device = Register();

            Assert.False(Call(r => APIDataBase_Ctrl.CreateUser_Req("Other", "token", device, r)));
            Assert.Equal("User already exists", m_message);
        }

        [Fact]
        public void UpgradeSpendsCoinsUntilTheyRunShort()
        {
            Register();
            int code = CurrSession_persist.userData.userPowerUps[0].code;

            // A new player starts with 500 coins (see the sign-in test). One upgrade leaves 200,
            // so it cost 300, and it raises the power-up's level to 2.
            Assert.True(Call(r => APIDataBase_Ctrl.UpgradePowerUp_Req(code, r)), m_message);
            Assert.Equal(200, CurrSession_persist.userData.status.totalCoins);
            Assert.Equal(2, CurrSession_persist.userData.userPowerUps.Find(p => p.code == code).levelId);

            int other = CurrSession_persist.userData.userPowerUps[1].code;
            // The second upgrade costs more than the 200 left, so it is refused and the balance
            // stays at 200.
            Assert.False(Call(r => APIDataBase_Ctrl.UpgradePowerUp_Req(other, r)));
            Assert.Equal("Not enough coins", m_message);
            Assert.Equal(200, CurrSession_persist.userData.status.totalCoins);
        }

        [Fact]
        public void RaceResultIsAppliedAndItsWonEnvelopeUnlockedThenOpenedForCoins()
        {
            Register();
            Assert.True(Call(r => APIDataBase_Ctrl.GetOpponent_Req(r)), m_message);
            Assert.NotEmpty(CurrSession_persist.opponents);
            ChallengeRaceResult_smodel result = new ChallengeRaceResult_smodel { position = 1, isWinner = true, collectedCoins = 40 };

            Assert.True(Call(r => APIDataBase_Ctrl.AfterRace_Req(result, new DrivePerformance_smodel(),
                CurrSession_persist.userData.userPowerUps, CurrSession_persist.userData.userCharacters[0], r)), m_message);

            // 500 starting coins plus the 40 collected gives 540, so the win adds no other coins.
            Assert.Equal(540, CurrSession_persist.userData.status.totalCoins);
            Assert.True(CurrSession_persist.userData.status.categoryScore > 0);
            UserEnvelop_smodel won = CurrSession_persist.userEnvelopeWon;
            Assert.Equal(1, won.code);

            // The envelope needs three calls. Unlocking starts its timer, an Open with 0 is
            // refused as not ready, and the same Open with 100 succeeds; 0 versus 100 is the only
            // argument that differs.
            Assert.True(Call(r => APIDataBase_Ctrl.EnvelopOpen_Req(won.openId, EnvelopAction.UnlockAndStartTime, 0, r)), m_message);
            Assert.False(Call(r => APIDataBase_Ctrl.EnvelopOpen_Req(won.openId, EnvelopAction.Open, 0, r)));
            Assert.Equal("Envelope not ready", m_message);
            Assert.True(Call(r => APIDataBase_Ctrl.EnvelopOpen_Req(won.openId, EnvelopAction.Open, 100, r)), m_message);
            Assert.True(CurrSession_persist.lastEnvelopContentWon.GetContentCount() > 0);
            Assert.DoesNotContain(CurrSession_persist.userData.userEnvelopes.raceEnvelopes, s => s.envelope.openId == won.openId);
        }

        [Fact]
        public void ServerThatNeverAnswersTimesOut()
        {
            // Port 0 lets the OS choose a free port. The listener never accepts or reads, so the
            // connection completes but no reply ever comes.
            System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                EngineHost.Reset();
                APIConnector_v4 connector = GameServerFixture.CreateApi("http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/api/");
                SetField(connector, "m_requestTimeOut", 2);
                EngineHost.Step();

                m_status = null;
                APIDataBase_Ctrl.ValidateUser_Req(GameServerFixture.NewDeviceId(), OnResponse);
                Answer();

                Assert.False(m_status.Value);
                Assert.Equal("timeout", m_message);
            }
            finally
            {
                // In finally, so the port is released even when an assertion fails.
                silent.Stop();
            }
        }

        [Fact]
        public void RefusedConnectionIsReportedAsAFailure()
        {
            EngineHost.Reset();
            GameServerFixture.CreateApi("http://127.0.0.1:" + GameServerFixture.FreePort() + "/api/");
            EngineHost.Step();

            Assert.False(Call(r => APIDataBase_Ctrl.ValidateUser_Req(GameServerFixture.NewDeviceId(), r)));
            // The test does not fix the exact wording of a connection failure. It only requires
            // that the failure is not mistaken for the server's not-found reply.
            Assert.NotEqual("User not found", m_message);
            Assert.False(APIDataBase_Ctrl.userIsLogged);
        }
    }
}
