using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Signs in to Google Play Games on Android and opens its leaderboard and achievements screens.
/// </summary>
public class AndroidPlayStoreIntegration
{
    public bool LoggedIn;

    public AndroidPlayStoreIntegration()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayGamesPlatform.Instance.Authenticate(success => LoggedIn = success);
        }
    }

    public void ShowLeaderboardUI(string leaderboard)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboard);
    }

    public void ShowAchievementsUI()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
}
