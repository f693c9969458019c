using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Api4;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The game server stand-in, started once on a free loopback port with its own players file
    /// and game parameters fit for tests (race envelopes always dropped, in any place, a cheap wood
    /// envelope, a cheap first upgrade, a free envelope ready 2 s after the last); a second one like it but for a quick wood
    /// envelope without video; and the launcher's API objects pointing at them.
    /// </summary>
    public static class GameServerFixture
    {
        static readonly Lazy<string> s_url = new Lazy<string>(() => Start(null));
        static readonly Lazy<string> s_quickWoodUrl = new Lazy<string>(() => Start(QuickWood));
        static int s_device;

        public static string url { get { return s_url.Value; } }

        /// <summary>A second server, with its own players, whose wood envelope unlocks in 8 s (above
        /// the server's 5 s clock grace) and cannot be opened by a video.</summary>
        public static string quickWoodUrl { get { return s_quickWoodUrl.Value; } }

        static void QuickWood(JsonNode gameParams)
        {
            JsonNode wood = gameParams["generalParameters"]["gameEnvelopes"][0];
            wood["timeUnlock"] = 8;
            wood["canPurchaseWithVideoGameplay"] = false;
        }

        /// <summary>A device id the server has never seen.</summary>
        public static string NewDeviceId() { return "test-device-" + Interlocked.Increment(ref s_device) + "-" + Guid.NewGuid().ToString("N"); }

        static string Start(Action<JsonNode> edit)
        {
            // The first server's settings, kept for StartAnother, are set before this one's.
            if (edit != null) { string first = url; }
            string folder = Path.Combine(Path.GetTempPath(), "gameserver-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                try { Directory.Delete(folder, true); } catch (IOException) { }
            };
            JsonNode gameParams = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gameparams.json")));
            gameParams["raceEnvelopeDrops"] = JsonNode.Parse("[{\"code\": 1, \"weight\": 100}]");
            gameParams["raceEnvelopeMaxPosition"] = 6;
            gameParams["generalParameters"]["gameEnvelopes"][0]["timeUnlock"] = 60;
            gameParams["generalParameters"]["gameEnvelopes"][0]["costUnlock"] = 100;
            gameParams["generalParameters"]["gameEnvelopes"][3]["timeUnlockFree"] = 2;
            gameParams["generalParameters"]["gamePowerUpRarities"][0]["levels"][1]["xpNeeded"] = 0;
            gameParams["generalParameters"]["gamePowerUpRarities"][0]["levels"][1]["coinsNeeded"] = 300;
            if (edit != null) edit(gameParams);
            string paramsPath = Path.Combine(folder, "gameparams.json");
            File.WriteAllText(paramsPath, gameParams.ToJsonString());
            string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA"), oldParams = Environment.GetEnvironmentVariable("GAME_SERVER_PARAMS");
            Environment.SetEnvironmentVariable("GAME_SERVER_DATA", Path.Combine(folder, "players.json"));
            Environment.SetEnvironmentVariable("GAME_SERVER_PARAMS", paramsPath);

            int port = FreePort();
            Thread server = new Thread(() => GameServer.Program.Main(new[] { port.ToString() })) { IsBackground = true };
            server.Start();
            Wait(port);
            if (edit != null)
            {
                // Read at the server's start; StartAnother shares the first server's files.
                Environment.SetEnvironmentVariable("GAME_SERVER_DATA", data);
                Environment.SetEnvironmentVariable("GAME_SERVER_PARAMS", oldParams);
            }
            return "http://127.0.0.1:" + port + "/api/";
        }

        static void Wait(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            throw new InvalidOperationException("The game server stand-in did not start.");
        }

        /// <summary>A second server on that port, sharing the first one's files.</summary>
        public static void StartAnother(int port)
        {
            string started = url;
            new Thread(() => GameServer.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            Wait(port);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The launcher's API objects, as the launcher scene holds them.</summary>
        public static APIConnector_v4 CreateApi(string serverUrl)
        {
            GameObject api = new GameObject("API");
            APIConnector_v4 connector = api.AddComponent<APIConnector_v4>();
            connector.serverUrl = serverUrl;
            api.AddComponent<APIUser_Ctrl_v4>().api = connector;
            api.AddComponent<APIChallenge_Ctrl_v4>().api = connector;
            return connector;
        }
    }
}
