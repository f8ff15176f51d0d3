// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): sign-in never succeeds; every call answers as for a player who is not signed in, on a later frame.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { SignInRequired = 4, Success = 0 }
    public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }
    public enum LeaderboardCollection { Public = 1, Social = 2 }
    public enum LeaderboardTimeSpan { AllTime = 3 }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder AddOauthScope(string scope) { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public class LeaderboardScoreData
    {
        public IScore[] Scores = new IScore[0];
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }
        /// <summary>
        /// This stub leaves Social.Active as it was, whereas the plugin's Activate makes this
        /// platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate() { return Instance; }

        public void Authenticate(Action<bool> callback) { SdkAnswers.Later(() => callback(false)); }
        public bool IsAuthenticated() { return false; }

        public string GetUserDisplayName() { return string.Empty; }
        public string GetUserImageUrl() { return null; }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            SdkAnswers.Later(() => callback(CommonStatusCodes.SignInRequired, null));
        }

        // The store's UI needs a signed-in player: nothing is shown.
        public void ShowLeaderboardUI() { }
        public void ShowLeaderboardUI(string leaderboardId) { }
        public void ShowAchievementsUI() { }

        public void ReportScore(long score, string board, Action<bool> callback) { Fail(callback); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Fail(callback); }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            SdkAnswers.Later(() => callback(new LeaderboardScoreData()));
        }

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback) { SdkAnswers.Later(() => callback(new IUserProfile[0])); }

        static void Fail(Action<bool> callback)
        {
            if (callback != null) SdkAnswers.Later(() => callback(false));
        }
    }
}
