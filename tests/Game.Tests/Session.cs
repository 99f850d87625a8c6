using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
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
            typeof(InputWrapper).GetField("Gesture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .SetValue(null, null);
            Host = new PlayerHost();
        }

        public string Run(params string[] commands)
        {
            string view = null;
            foreach (var c in commands) view = Host.Run(c);
            return view;
        }

        /// <summary>
        /// A start on saved data: the first start past the terms, the game's own UserData marked past the tutorial,
        /// given the board (rows top to bottom, 0 empty) and edited, saved by the game, then a new start.
        /// </summary>
        public static Session Saved(int[][] rows = null, Action<UserData> edit = null, int level = 1)
        {
            var s = new Session();
            s.Run("click Yes");
            var data = GameApp.Instance.UserData;
            data.Set(Resource.TutorPassed, 1);
            if (rows != null)
            {
                var snapshot = new BoardSnapshot(rows.Length == 5 ? BoardSize.Size5x5 : BoardSize.Size4x4);
                for (int y = 0; y < rows.Length; y++)
                    for (int x = 0; x < rows[y].Length; x++)
                        snapshot.SetGrade(x, y, rows[y][x]);
                data.GameStateData.UpdateBoard(snapshot);
                data.GameStateData.TilesLevel = level;
            }
            edit?.Invoke(data);
            GameApp.Instance.SaveUserData();
            s.Start();
            return s;
        }

        /// <summary>The board of a view: rows top to bottom, 0 for an empty cell.</summary>
        public static int[][] Board(string view)
        {
            var lines = view.Split('\n');
            int at = Array.FindIndex(lines, l => l.StartsWith("board "));
            var rows = new System.Collections.Generic.List<int[]>();
            for (int i = at + 1; i < lines.Length && lines[i].StartsWith(" "); i++)
                rows.Add(Array.ConvertAll(lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries), c => c == "." ? 0 : int.Parse(c)));
            return rows.ToArray();
        }

        public void Dispose()
        {
            Host?.Dispose();
            Console.SetError(_stderr);
        }
    }
}
