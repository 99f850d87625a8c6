// Stand-in for Unity's Debug and Random (Unity can't run here): logs go to standard error, Random is seedable by UNITY_RANDOM_SEED.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        // Console.Error is looked up at each call: tests swap it.
        static void Write(string line) => Console.Error.WriteLine(line);
        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Write(Format(format, args));
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: " + Format(format, args));
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: " + Format(format, args));
        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("Exception: " + exception.GetType().FullName + ": " + exception.Message + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")"));
        }
    }

    public static class Random
    {
        static System.Random _rng = Create();

        static System.Random Create() =>
            int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out var seed) ? new System.Random(seed) : new System.Random();

        // Called by EngineHost.Reset/Boot: seeds again from UNITY_RANDOM_SEED (or at random when it is unset).
        public static void Reseed() => _rng = Create();

        // [min, max) as Unity's int Range; min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
    }
}
