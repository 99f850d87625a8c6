// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi) (Unity can't run here): activation is logged;
// signing in goes through UnityEngine.Social.localUser, the engine stand-in's sign-in.
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesClientConfiguration _configuration;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _configuration = configuration;
            Debug.Log("[playgames] initialize instance");
        }

        public static void Activate()
        {
            Debug.Log("[playgames] activate" + (_configuration == null ? " (not initialized)" : ""));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
