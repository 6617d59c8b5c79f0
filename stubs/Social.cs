// Stands in for UnityEngine.Social with UnityEngine.SocialPlatforms (ILocalUser, IAchievement) and for
// GooglePlayGames.PlayGamesPlatform, the platform behind them on Android: nobody is signed in, Authenticate
// answers false, ReportProgress answers false and the achievement and leaderboard screens show nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string id { get { return "0"; } }
            public string userName { get { return ""; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ShowAchievementsUI() { }

        public static void ShowLeaderboardUI() { }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() { UnityEngine.Host.OnReset += () => DebugLogEnabled = false; }

        // Makes Google Play Games the platform behind Social; nobody signs in to it here.
        public static void Activate() { }
    }
}
