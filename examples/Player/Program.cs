// The player: does the engine's part for the configurator app. It registers the app's scenes, loads scene 0 and runs
// the player loop in real time (frames of 1/60 s, paced by the clock), taking one typed command per frame from standard
// input and acting as the user. Debug.Log lines go to standard output. End of input quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        const string Usage = "Commands: click <object> | type <object> <text> | drag <object> <dx> <dy> | key <KeyCode> | wait <seconds> | list | quit";

        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static double nextFrame;

        public static int Main()
        {
            // The app's PlayerPrefs (unlock, analytics queue) live in a folder of their own unless the environment names one.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
                EngineHost.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "configurator-player"));
            Directory.CreateDirectory(Application.persistentDataPath);

            AppScenes.Register();
            SceneManager.LoadScene(0);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            bool echo = Console.IsInputRedirected;
            if (!echo) Console.WriteLine(Usage);
            while (!EngineHost.QuitRequested)
            {
                Frame();
                if (lines.TryTake(out string line))
                {
                    if (echo) Console.WriteLine("> " + line);
                    Run(line.Trim());
                }
                else if (lines.IsCompleted) break;
            }
            return 0;
        }

        /// <summary>One frame of the player loop, then a sleep until the next 1/60 s tick.</summary>
        static void Frame()
        {
            EngineHost.RunFrame();
            nextFrame += 1.0 / 60.0;
            double ahead = nextFrame - Clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else if (ahead < -0.25) nextFrame = Clock.Elapsed.TotalSeconds;
        }

        static void Run(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            try
            {
                switch (w[0])
                {
                    case "click" when w.Length == 2: User.Click(w[1]); return;
                    case "type" when w.Length >= 2: User.Type(w[1], w.Length > 2 ? line.Substring(line.IndexOf(w[1], 4) + w[1].Length + 1) : ""); return;
                    case "drag" when w.Length == 4: User.Drag(w[1], new Vector2(Number(w[2]), Number(w[3])), Frame); return;
                    case "key" when w.Length == 2: User.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); return;
                    case "wait" when w.Length == 2:
                        for (int n = Mathf.RoundToInt(Number(w[1]) * 60); n > 0 && !EngineHost.QuitRequested; n--) Frame();
                        return;
                    case "list" when w.Length == 1:
                        foreach (string l in User.Look()) Console.WriteLine(l);
                        return;
                    case "quit" when w.Length == 1: Application.Quit(); return;
                }
                Console.WriteLine(Usage);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
