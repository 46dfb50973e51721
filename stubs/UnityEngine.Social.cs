// Stand-in for Unity's Social API (the platform leaderboard): a local user that signs in at once and the best
// score per leaderboard kept in memory; the leaderboard display prints to EngineHost.Out.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// The signed-in player.
    /// </summary>
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Leaderboards by id, each holding the local user's best score.
    /// </summary>
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();
        private static readonly SortedDictionary<string, long> bestScores = new SortedDictionary<string, long>(StringComparer.Ordinal);

        public static ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// Keeps the score if it beats the board's best; fails when the user has not signed in.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = user.authenticated;
            if (success)
            {
                long best;
                if (!bestScores.TryGetValue(board, out best) || score > best)
                {
                    bestScores[board] = score;
                }
            }
            Debug.Log("Social.ReportScore " + board + " " + score + ": " + success);
            if (callback != null)
            {
                callback(success);
            }
        }

        /// <summary>
        /// Prints every board and its best score.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            EngineHost.Out.WriteLine("Leaderboard:" + (bestScores.Count == 0 ? " (no scores)" : string.Empty));
            foreach (KeyValuePair<string, long> pair in bestScores)
            {
                EngineHost.Out.WriteLine("  " + pair.Key + ": " + user.userName + " " + pair.Value);
            }
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public string userName
            {
                get { return authenticated ? "Player" : string.Empty; }
            }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
