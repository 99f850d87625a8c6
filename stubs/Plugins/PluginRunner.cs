// Stand-in for the plugins' native/runtime hosts (Unity can't run here): one hidden DontDestroyOnLoad object, created on demand,
// that ticks DOTween's tweens each frame, runs the plugins' deferred callbacks on a later frame and hosts their coroutines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace StandIns
{
    internal sealed class PluginRunner : MonoBehaviour
    {
        private static PluginRunner _instance;

        internal readonly List<DG.Tweening.Tweener> Tweens = new List<DG.Tweening.Tweener>();
        private readonly List<KeyValuePair<int, Action>> _deferred = new List<KeyValuePair<int, Action>>();

        internal static PluginRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("[PluginStandIns]");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<PluginRunner>();
                }
                return _instance;
            }
        }

        // Runs the action on a frame after the current one.
        internal static void NextFrame(Action action)
        {
            Instance._deferred.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            var due = _deferred.Where(p => p.Key < Time.frameCount).ToList();
            foreach (var p in due)
            {
                _deferred.Remove(p);
                Run(p.Value);
            }
            foreach (var tween in Tweens.ToArray())
            {
                Run(() => tween.Tick(Time.deltaTime));
            }
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class PluginLog
    {
        internal static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static string Pairs(IEnumerable<KeyValuePair<string, object>> pairs)
        {
            return pairs == null ? "" : string.Join(", ", pairs.Select(p => p.Key + "=" + Text(p.Value)));
        }
    }
}
