// Stand-in for the engine's Social API as the active games platform serves it: sign-in, scores, achievements.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser => SocialHost.LocalUser;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated)
                SocialHost.Scores.Add((score, board));
            callback?.Invoke(localUser.authenticated);
        }

        /// <summary>
        /// Progress is kept nowhere here; the callback only reports whether the user is signed in,
        /// while the platform sends the progress on.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            SocialHost.LeaderboardUIShown++;
        }

        public static void ShowAchievementsUI()
        {
            SocialHost.AchievementsUIShown++;
        }
    }
}

namespace StandIn
{
    public static class SocialHost
    {
        public static bool Activated;
        public static bool SignInSucceeds = true;
        public static int SignInAttempts;
        public static int LeaderboardUIShown;
        public static int AchievementsUIShown;
        public static readonly List<(long Score, string Board)> Scores = new List<(long, string)>();
        internal static LocalUser LocalUser = new LocalUser();

        public static void Reset()
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            Activated = false;
            SignInSucceeds = true;
            SignInAttempts = 0;
            LeaderboardUIShown = 0;
            AchievementsUIShown = 0;
            Scores.Clear();
            LocalUser = new LocalUser();
        }
    }

    class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            SocialHost.SignInAttempts++;
            authenticated = SocialHost.SignInSucceeds;
            callback(authenticated);
        }
    }
}
