using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>
    /// The start: registers the game's scenes, loads scene 0 and runs frames in real time on the
    /// simulated clock, carrying out each typed command (see Commands) between frames. The game
    /// server's address comes from the setting GAME_SERVER_URL (default this machine's stand-in).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Boot(Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8765/api/");

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!EngineHost.quitRequested && !lines.IsCompleted)
            {
                string line;
                if (lines.TryTake(out line, (int)(1000 / 60f)))
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        Commands.Run(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("! " + (e.InnerException ?? e).Message);
                    }
                }
                else EngineHost.Step();
            }
            return 0;
        }

        /// <summary>What Unity does at launch: scene 0 loaded, its first frame run, the app in focus.</summary>
        public static void Boot(string serverUrl)
        {
            GameScenes.Register(serverUrl);
            SceneManager.LoadScene(0);
            EngineHost.Step();
            EngineHost.SetApplicationFocus(true);
        }
    }
}
