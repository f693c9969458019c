// Game server stand-in (not the real server): serves on 127.0.0.1 every path that the game's client
// calls (Api4/APIUser_Ctrl_v4, Api4/APIChallenge_Ctrl_v4). The game's own errors are answered with
// HTTP 200 and {"message":"..."}, since the client's WWW drops the body of an HTTP error.
// Settings: port (first argument, else GAME_SERVER_PORT, else 8765), players file (GAME_SERVER_DATA,
// else players.json in the working folder), game parameters (GAME_SERVER_PARAMS, else
// gameparams.json beside the program).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = 8765;
            if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port <= 0 || port > 65535))
            {
                Console.Error.WriteLine("GameServer: bad port '" + portText + "'");
                return 2;
            }
            string dataPath = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            if (string.IsNullOrEmpty(dataPath)) dataPath = "players.json";
            string paramsPath = Environment.GetEnvironmentVariable("GAME_SERVER_PARAMS");
            if (string.IsNullOrEmpty(paramsPath)) paramsPath = Path.Combine(AppContext.BaseDirectory, "gameparams.json");

            GameParams gameParams = JsonSerializer.Deserialize<GameParams>(File.ReadAllText(paramsPath), Game.Json);
            Game game = new Game(gameParams, dataPath);

            string prefix = "http://127.0.0.1:" + port + "/api/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; listener.Stop(); };
            Console.WriteLine("GameServer: listening on " + prefix + " (players: " + Path.GetFullPath(dataPath) + ", " + game.playerCount + " kept)");

            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                Serve(game, ctx);
            }
            Console.WriteLine("GameServer: stopped");
            return 0;
        }

        static void Serve(Game game, HttpListenerContext ctx)
        {
            // A POST without Content-Length (nor chunked body) was already answered 411 by the
            // listener itself: it is not processed.
            if (ctx.Request.HttpMethod != "GET" && ctx.Request.Headers["Content-Length"] == null
                && ctx.Request.Headers["Transfer-Encoding"] == null)
            {
                Console.WriteLine("GameServer: " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " without Content-Length: 411");
                return;
            }

            string path = ctx.Request.Url.AbsolutePath;
            path = path.StartsWith("/api/") ? path.Substring(5).Trim('/') : "";
            int httpStatus = 200;
            string answer;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                object result = Route(game, path, body, ctx.Request.Headers["Authorization"]);
                if (result == null)
                {
                    httpStatus = 404;
                    answer = Message("Not found");
                }
                else
                {
                    answer = JsonSerializer.Serialize(result, result.GetType(), Game.Json);
                }
            }
            catch (GameError e)
            {
                answer = Message(e.Message);
            }
            catch (JsonException)
            {
                answer = Message("Bad request");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                answer = Message("Server error");
            }

            Console.WriteLine("GameServer: " + ctx.Request.HttpMethod + " /api/" + path + " -> " + (answer.StartsWith("{\"message\"") ? answer : "ok"));
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            try
            {
                ctx.Response.StatusCode = httpStatus;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: answer not sent: " + e.Message);
            }
        }

        static string Message(string message)
        {
            return JsonSerializer.Serialize(new { message = message });
        }

        static T Body<T>(string body) where T : new()
        {
            if (string.IsNullOrWhiteSpace(body)) return new T();
            return JsonSerializer.Deserialize<T>(body, Game.Json) ?? new T();
        }

        /// <summary>The answer object for a path, or null for a path the client never calls.</summary>
        static object Route(Game game, string path, string body, string authorization)
        {
            switch (path)
            {
                case "user/login": return game.Login(Body<LoginReq>(body));
                case "user/register": return game.Register(Body<RegisterReq>(body));
            }

            switch (path)
            {
                case "user/update-profile":
                case "ranking/get-ranking":
                case "store/buy-inapp":
                case "powerup/upgrade":
                case "store/i_need_two_hundred_coins":
                case "store/add-coins-by-ad":
                case "challenge/get-opponent":
                case "challenge/after-race":
                case "challenge/tutorial-after-race":
                case "envelope/open":
                    break;
                default:
                    return null;
            }

            const string bearer = "Bearer ";
            string token = authorization != null && authorization.StartsWith(bearer) ? authorization.Substring(bearer.Length).Trim() : null;
            UserData player = game.FindByToken(token);
            if (player == null) throw new GameError("Unauthorized");

            switch (path)
            {
                case "user/update-profile": return game.UpdateProfile(player, Body<UpdateProfileReq>(body));
                case "ranking/get-ranking": return game.Ranking(player);
                case "store/buy-inapp": return game.BuyInApp(player, Body<InAppReq>(body));
                case "powerup/upgrade": return game.UpgradePowerUp(player, Body<UpgradeReq>(body));
                case "store/i_need_two_hundred_coins": return game.CoinsByVideo(player);
                case "store/add-coins-by-ad": return game.CoinsByAd(player, Body<CoinsByAdReq>(body));
                case "challenge/get-opponent": return game.Opponents(player);
                case "challenge/after-race": return game.AfterRace(player, Body<AfterRaceReq>(body));
                case "challenge/tutorial-after-race": return game.TutorialAfterRace(player, Body<TutorialAfterRaceReq>(body));
                default: return game.OpenEnvelope(player, Body<OpenEnvelopeReq>(body));
            }
        }
    }
}
