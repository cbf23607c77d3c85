// Stand-in for the Google Play Games plugin: a local player signs in without the SDK or a network.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Activate() makes this platform Social.Active; its local user authenticates on the next loop
    /// step with the id from PLAY_GAMES_ID (default "local-player") or the one a test chose.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private static string testPlayerId;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
            instance.Configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
            Social.Active = instance;
            return instance;
        }

        public static void SetLocalPlayerIdForTests(string id)
        {
            testPlayerId = id;
        }

        internal static string LocalPlayerId()
        {
            if (!string.IsNullOrEmpty(testPlayerId))
            {
                return testPlayerId;
            }
            string id = Environment.GetEnvironmentVariable("PLAY_GAMES_ID");
            return string.IsNullOrEmpty(id) ? "local-player" : id;
        }
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; } = string.Empty;
        public string userName { get; private set; } = string.Empty;
        public bool authenticated { get; private set; }

        /// <summary>
        /// This always reports success with an empty error message, while the real plugin signs in
        /// through Google Play services and can report failure.
        /// </summary>
        public void Authenticate(Action<bool, string> callback)
        {
            EngineLoop.Post(() =>
            {
                id = PlayGamesPlatform.LocalPlayerId();
                // The display name is just the player id here, while the real plugin gives the
                // player's own name.
                userName = id;
                authenticated = true;
                if (PlayGamesPlatform.DebugLogEnabled)
                {
                    Debug.Log("PlayGames: signed in as " + id);
                }
                callback?.Invoke(true, string.Empty);
            });
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate((success, error) => callback?.Invoke(success));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = enableSavedGames };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Saved-game client of the SDK; the scripts only import this namespace.
    /// </summary>
    public interface ISavedGameClient
    {
    }
}
