using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One start of the game through the player: its own data folder, a fixed seed, the engine reset around it,
    /// and the engine's and plugins' log (standard error) kept for the test to read.
    /// </summary>
    public sealed class Session : IDisposable
    {
        readonly StringWriter _log = new StringWriter();
        readonly TextWriter _stderr = Console.Error;

        public string DataPath { get; }
        public PlayerHost Host { get; private set; }
        public string Log => _log.ToString();

        public Session(string dataPath = null, string userId = "tester", string webHostMap = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "guns-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "7");
            Environment.SetEnvironmentVariable("SOCIAL_USER_ID", userId);
            Environment.SetEnvironmentVariable("WEB_HOST_MAP", webHostMap);
            Console.SetError(_log);
            Start();
        }

        /// <summary>A fresh start of the program on the same data (the engine and the game's statics reset).</summary>
        public void Start()
        {
            Host?.Dispose();
            EngineHost.Reset();
            MessagesSystem.RemoveAllListeners();
            Host = new PlayerHost();
        }

        public string Run(params string[] commands)
        {
            string view = null;
            foreach (var c in commands) view = Host.Run(c);
            return view;
        }

        /// <summary>Writes the saved data that a test starts from (PlayerPrefs' file) before the start.</summary>
        public static string WithPrefs(string json)
        {
            var path = Path.Combine(Path.GetTempPath(), "guns-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "prefs.json"), json);
            return path;
        }

        public void Dispose()
        {
            Host?.Dispose();
            Console.SetError(_stderr);
        }
    }
}
