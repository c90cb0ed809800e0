// Plain stand-in for Google Play Games and Unity's Social API (GooglePlayGames, GooglePlayGames.BasicApi,
// UnityEngine.SocialPlatforms), a sign-in service that is not rebuilt here: sign-in succeeds unless a
// test asks it to refuse; reports are recorded and answered true; list screens only print.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>The platform the calls go to; set by PlayGamesPlatform.Activate.</summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        CENTER_HORIZONTAL
    }

    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static bool refuseSignIn;
        private static readonly List<string> reports = new List<string>();

        private readonly LocalUser user;
        private bool authenticated;

        private PlayGamesPlatform()
        {
            user = new LocalUser(this);
        }

        public static PlayGamesPlatform Instance { get; private set; }

        /// <summary>
        /// Stand-in only: what was reported, in order, e.g. "achievement ID 100", "steps ID 3",
        /// "score BOARD 5". Cleared by InitializeInstance.
        /// </summary>
        public static IReadOnlyList<string> Reports
        {
            get { return reports; }
        }

        /// <summary>Stand-in only: makes later sign-ins refuse (true) or succeed (false).</summary>
        public static void SetRefuseSignIn(bool refuse)
        {
            refuseSignIn = refuse;
        }

        /// <summary>Starts a fresh, signed-out instance and clears Reports.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
            reports.Clear();
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                Instance = new PlayGamesPlatform();
            }
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void SetGravityForPopups(Gravity gravity)
        {
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Record("achievement " + achievementId + " " + progress.ToString(CultureInfo.InvariantCulture), callback);
        }

        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            Record("steps " + achievementId + " " + steps.ToString(CultureInfo.InvariantCulture), callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Record("score " + board + " " + score.ToString(CultureInfo.InvariantCulture), callback);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames: achievements list would open");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("PlayGames: leaderboard " + leaderboardId + " would open");
        }

        private static void Record(string report, Action<bool> callback)
        {
            reports.Add(report);
            callback?.Invoke(true);
        }

        private class LocalUser : ILocalUser
        {
            private readonly PlayGamesPlatform platform;

            public LocalUser(PlayGamesPlatform platform)
            {
                this.platform = platform;
            }

            public bool authenticated
            {
                get { return platform.authenticated; }
            }

            /// <summary>Answers at once: true unless sign-in is set to refuse.</summary>
            public void Authenticate(Action<bool> callback)
            {
                platform.authenticated = !refuseSignIn;
                callback?.Invoke(platform.authenticated);
            }
        }
    }
}
