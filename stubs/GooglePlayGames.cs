// Stand-in for the Google Play Games plug-in (a sign-in service): signs in the machine's user and
// logs the leaderboard and achievements screens that it would show.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private string _userName;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public void Authenticate(Action<bool> callback)
        {
            _userName = Environment.UserName;
            callback(true);
        }

        public string GetUserDisplayName() => _userName;

        public void ShowLeaderboardUI(string leaderboard) => UnityEngine.Debug.Log("Google Play Games: leaderboard " + leaderboard + " shown");

        public void ShowAchievementsUI() => UnityEngine.Debug.Log("Google Play Games: achievements shown");
    }
}
