// Stand-in for Google Play Games (GooglePlayGames): activates as UnityEngine.Social's platform, signs a
// local player in, keeps the scores reported and shows them as the leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration
    {
        public sealed class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public sealed class PlayGamesLocalUser : ILocalUser
    {
        public string userName => "Player";
        public string id => "g0001";
        public bool underage => false;
        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in always succeeds at once in this stub, unlike Google Play Games, which signs the
        /// player in through the platform and can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }

    public sealed class PlayGamesPlatform : ISocialPlatform
    {
        readonly Dictionary<string, long> best = new Dictionary<string, long>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!best.TryGetValue(board, out var old) || score > old) best[board] = score;
            callback?.Invoke(true);
        }

        /// <summary>
        /// Prints the local player's best score for the board instead of opening the leaderboard
        /// UI.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            best.TryGetValue(leaderboardId, out var score);
            Engine.Print("leaderboard: " + leaderboardId + ": 1. " + user.userName + " " + score);
        }

        internal static void ResetState() => Instance = null;
    }
}
