// Stand-in for the Firebase SDK (Firebase, Firebase.Analytics, Firebase.Messaging) (Unity can't run here): the app is always
// available; analytics log what they are given as "[firebase] ..."; messaging has no server, so no token or message arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine;

namespace Firebase
{
    /// <summary>
    /// Only Available exists in this stub; the SDK's enum also has states for missing or disabled
    /// services.
    /// </summary>
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        private static FirebaseApp _defaultInstance;

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (_defaultInstance == null)
                {
                    _defaultInstance = new FirebaseApp();
                    Debug.Log("[firebase] app created");
                }
                return _defaultInstance;
            }
        }

        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var pairs = parameters.Select(p => new KeyValuePair<string, object>(p.Name, p.Value));
            Debug.Log("[firebase] event " + name + (parameters.Length > 0 ? ": " + PluginLog.Pairs(pairs) : ""));
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[firebase] user property " + name + "=" + property);
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string MessageId { get; internal set; }
        public byte[] RawData { get; internal set; }
        public IDictionary<string, string> Data { get; internal set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    public static class FirebaseMessaging
    {
        private static bool _tokenRegistrationOnInitEnabled;

        public static bool TokenRegistrationOnInitEnabled
        {
            get { return _tokenRegistrationOnInitEnabled; }
            set
            {
                // Setting it only logs in this stub; in the SDK it decides whether a token is
                // fetched at start.
                _tokenRegistrationOnInitEnabled = value;
                Debug.Log("[firebase] messaging token registration on init " + value);
            }
        }

#pragma warning disable CS0067 // there is no messaging server: nothing raises them
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
#pragma warning restore CS0067
    }
}
