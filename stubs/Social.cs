// Stand-in for Unity's Social API and Google Play Games (sign-in and leaderboards): the user signs in through Play Games only, best scores are kept in memory, boards are shown in the log.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ISocialPlatform none = new NoPlatform();

        public static ISocialPlatform Active { get; set; } = none;

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        internal static void reset()
        {
            Active = none;
            GooglePlayGames.PlayGamesPlatform.instance = null;
        }

        class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
            public void ShowLeaderboardUI() { }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        internal static PlayGamesPlatform instance;

        bool signedIn;
        readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser
        {
            get { return this; }
        }

        bool ILocalUser.authenticated
        {
            get { return signedIn; }
        }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in here always succeeds and reports true at once, while real Play Games sign-in
            // can fail or be cancelled.
            signedIn = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn)
            {
                callback(false);
                return;
            }
            long old;
            // Only the lowest score per board is kept, in memory, whatever order the board sorts
            // by; the real Play Games submits each score to its servers.
            if (!best.TryGetValue(board, out old) || score < old)
                best[board] = score;
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            if (best.Count == 0)
                Debug.Log("leaderboards: no scores");
            foreach (KeyValuePair<string, long> pair in best)
                Debug.Log("leaderboard " + pair.Key + ": best " + pair.Value);
        }

        public void ShowLeaderboardUI(string id)
        {
            long score;
            if (best.TryGetValue(id, out score))
                Debug.Log("leaderboard " + id + ": best " + score);
            else
                Debug.Log("leaderboard " + id + ": no scores");
        }
    }
}
