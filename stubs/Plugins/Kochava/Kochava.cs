// Stand-in for the Kochava tracker SDK (Unity can't run here): configuration, events and consent are logged as
// "[kochava] ..."; consent is required and kept in PlayerPrefs, so the consent prompt is answered once.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Kochava
{
    public enum DebugLogLevel
    {
        None,
        Error,
        Warn,
        Info,
        Debug,
        Trace
    }

    public enum EventType
    {
        LevelComplete,
        TutorialComplete
    }

    public class Event
    {
        public string name;

        private readonly string _type;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Event(string eventName)
        {
            _type = eventName;
        }

        public Event(EventType eventType)
        {
            _type = eventType.ToString();
        }

        public void SetCustomValue(string key, object value)
        {
            _values[key] = value;
        }

        internal string Describe()
        {
            var title = string.IsNullOrEmpty(name) || name == _type ? _type : _type + " " + name;
            return title + (_values.Count > 0 ? ": " + PluginLog.Pairs(_values) : "");
        }
    }

    public static class Tracker
    {
        private const string ConsentKey = "kochava_consent_granted";

        public static class Config
        {
            public static void SetLogLevel(DebugLogLevel level) { Log("log level " + level); }
            public static void SetAppGuid(string appGuid) { Log("app guid " + appGuid); }
            public static void SetRetrieveAttribution(bool retrieve) { Log("retrieve attribution " + retrieve); }
            public static void SetIntelligentConsentManagement(bool enabled) { Log("intelligent consent management " + enabled); }
            public static void SetPartnerName(string partnerName) { Log("partner name " + partnerName); }
            public static void SetPartnerApp(string partnerApp) { Log("partner app " + partnerApp); }
            public static void SetSleep(bool sleep) { Log("sleep " + sleep); }
            public static void SetAppLimitAdTracking(bool limit) { Log("app limit ad tracking " + limit); }
        }

        public static void Initialize()
        {
            Log("initialize");
        }

        // There is no attribution server, so the handlers are kept but never called.
        public static void SetAttributionHandler(Action<string> handler)
        {
            Log("attribution handler set");
        }

        public static void SetConsentStatusChangeHandler(Action handler)
        {
            Log("consent status change handler set");
        }

        public static void SendEvent(Event kochavaEvent)
        {
            Log("event " + kochavaEvent.Describe());
        }

        public static bool GetConsentGrantedOrNotRequired()
        {
            // Consent is never treated as not required in this stub: only a stored 1 counts, so
            // before any answer, or after a refusal, this returns false.
            return PlayerPrefs.GetInt(ConsentKey, 0) == 1;
        }

        public static bool GetConsentShouldPrompt()
        {
            return !GetConsentGrantedOrNotRequired();
        }

        /// <summary>
        /// Only logs in this stub: prompting leaves GetConsentShouldPrompt unchanged, since that
        /// follows the stored answer alone.
        /// </summary>
        public static void SetConsentPrompted()
        {
            Log("consent prompted");
        }

        public static void SetConsentGranted(bool isGranted)
        {
            PlayerPrefs.SetInt(ConsentKey, isGranted ? 1 : 0);
            PlayerPrefs.Save();
            Log("consent granted " + isGranted);
        }

        private static void Log(string text)
        {
            Debug.Log("[kochava] " + text);
        }
    }
}
