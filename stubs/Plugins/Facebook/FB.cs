// Stand-in for the Facebook SDK (Facebook.Unity) (Unity can't run here): Init succeeds at once; app events and purchases
// are logged with every parameter as "[facebook] ...".
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity is ignored in this stub, while the SDK calls it when its dialogs cover or
        /// uncover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("[facebook] init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Debug.Log("[facebook] activate app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[facebook] event " + logEvent + (valueToSum.HasValue ? " value " + PluginLog.Text(valueToSum.Value) : "")
                      + (parameters != null && parameters.Count > 0 ? ": " + PluginLog.Pairs(parameters) : ""));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[facebook] purchase " + PluginLog.Text(logPurchase) + " " + currency
                      + (parameters != null && parameters.Count > 0 ? ": " + PluginLog.Pairs(parameters) : ""));
        }
    }
}
