// Stand-in for Unity's Social API (Unity can't run here): the local user signs in at once as SOCIAL_USER_ID or the machine's user name.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, Offline }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        UserState state { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get; private set; } = "0";
            public string userName { get; private set; } = "";
            public UserState state => authenticated ? UserState.Online : UserState.Offline;

            public void Authenticate(Action<bool> callback)
            {
                var env = Environment.GetEnvironmentVariable("SOCIAL_USER_ID");
                id = userName = string.IsNullOrEmpty(env) ? Environment.UserName : env;
                authenticated = true;
                Debug.Log("[social] authenticated as " + id);
                callback?.Invoke(true);
            }
        }

        static LocalUser _localUser = new LocalUser();
        internal static void Reset() => _localUser = new LocalUser();   // a new start of the program is signed out
        public static ILocalUser localUser => _localUser;
    }
}
