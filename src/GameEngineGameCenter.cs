/*
 * Documentation on how to use Google Play Services:
 * https://developers.google.com/games/services/common/concepts/gettingstarted
 * 
 * For trying out your integration:
 * https://developers.google.com/android/reference/com/google/android/gms/games/GamesActivityResultCodes.html
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;

/// <summary>
/// Wraps Google Play Games so the rest of the game can sign in, show leaderboards and achievements,
/// post scores, read leaderboard entries and get a server auth code through one singleton. Start
/// sets up and activates the platform, and every other method works through
/// PlayGamesPlatform.Instance. Most actions first check IsAuthenticated and silently do nothing
/// when the player is not signed in. Index-based overloads look up IDs in
/// GameEngine.buildConfiguration and then call the string overloads. LoadLeaderboardScores starts
/// up to three asynchronous queries that merge into one shared list, deduplicated by user ID and
/// sorted by rank; a user-name lookup then fills in names, and OnLeaderboardScoresChanged fires
/// after each stage.
/// </summary>
[Prefab]
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
    /// <summary>
    /// The callback for when submit score call has been finished
    /// via its associated methods.
    /// </summary>
    public static event Action OnSubmitScoreFinished;

    /// <summary>
    /// The callback for when leaderboard has been loaded via LoadLeaderboardScores
    /// </summary>
    public static event Action OnLeaderboardScoresChanged;

    /// <summary>
    /// Unity calls Start once on this object; InitializeInstance must come before Activate so that
    /// the activated platform uses this configuration with the "profile" scope.
    /// </summary>
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .AddOauthScope("profile")
            .Build();

        // Set Google Play as the default platform
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    /// <param name="authenticateSuccess">Authenticate success.</param>
    /// <param name="authenticateFailed">Authenticate failed.</param>
    public void Authenticate(Action authenticateSuccess, Action<string> authenticateFailed)
    {
        // The callback only gets a bool, so any failure, not just a cancel, reaches
        // authenticateFailed with the same fixed message; either callback may be null and is then
        // skipped.
        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            if (success)
            {
                if (authenticateSuccess != null)
                {
                    authenticateSuccess();
                }
            }
            else
            {
                if (authenticateFailed != null)
                {
                    authenticateFailed("Google Play login cancelled");
                }
            }
        });
    }

    /// <param name="leaderboardID">Leaderboard ID.</param>
    public void ShowLeaderboard(string leaderboardID)
    {
        // When the player is not signed in, no UI opens and the caller gets no feedback.
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // show leaderboard UI
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
        }
    }

    /// <summary>
    /// With no ID, the platform shows its list of all leaderboards instead of a single one.
    /// </summary>
    public void ShowLeaderboards()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // show leaderboard UI
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
    }


    public void ShowAchievements()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // show achievements UI
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    /// <param name="score">Score.</param>
    /// <param name="leaderboardID">Leaderboard I.</param>
    public void SubmitScore(int score, string leaderboardID)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // OnSubmitScoreFinished fires whether the report succeeded or not, because the success
            // flag is ignored; when not signed in, the event never fires.
            PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (success) =>
            {
                if (OnSubmitScoreFinished != null)
                {
                    OnSubmitScoreFinished();
                }
            });
        }
    }

    /// <param name="score">Score.</param>
    /// <param name="leaderboardIndex">Leaderboard index from GameEngineSettings.</param>
    public void SubmitScore(int score, int leaderboardIndex)
    {
        // Rejects a null array, an index past the end or an empty entry; for example, with two
        // leaderboards configured, index 2 fails the Length <= index test and only logs a warning.
        if ( (GameEngine.buildConfiguration.leaderboards == null) || (GameEngine.buildConfiguration.leaderboards.Length <= leaderboardIndex) || (string.IsNullOrEmpty(GameEngine.buildConfiguration.leaderboards[leaderboardIndex])) )
        {
            Debug.LogWarning("GameEngineGameCenter: Can't submit to leaderboard index " + leaderboardIndex + ", not set");
            return;
        }

        SubmitScore(score, GameEngine.buildConfiguration.leaderboards[leaderboardIndex]);
    }

    /// <param name="achievementID">Achievement ID.</param>
    public void UnlockAchievement(string achievementID)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // 100 percent progress unlocks the achievement; the null callback means the outcome is
            // not reported back.
            PlayGamesPlatform.Instance.ReportProgress(achievementID, 100.0f, null);
        }
    }

    /// <param name="achievementId">Achievement identifier.</param>
    public void UnlockAchievement(int achievementId)
    {
        // Same guard as the score overload, applied to the achievements array.
        if ( (GameEngine.buildConfiguration.achievements == null) || (GameEngine.buildConfiguration.achievements.Length <= achievementId) || (string.IsNullOrEmpty(GameEngine.buildConfiguration.achievements[achievementId])) )
        {
            Debug.LogWarning("GameEngineGameCenter: Can't unlock achievement index " + achievementId + ", not set");
            return;
        }

        UnlockAchievement(GameEngine.buildConfiguration.achievements[achievementId]);
    }


    /// <summary>
    /// One leaderboard row, kept in leaderboardScores and handed out by GetLeaderboardScores.
    /// </summary>
    public class GameEngineLeaderboardScore
    {
        public int rank;
        public string userName;
        public string userID;
        public int score;

        /// <summary>
        /// Used while only the ID is known; the "???" placeholder stays until OnUsersLoaded finds a
        /// profile with a matching ID.
        /// </summary>
        public GameEngineLeaderboardScore(int initRank, string initUserID, int initScore)
        {
            this.rank = initRank;
            this.userID = initUserID;
            this.userName = "???";
            this.score = initScore;
        }

        public GameEngineLeaderboardScore(int initRank, string initUserID, string initUserName, int initScore)
        {
            this.rank = initRank;
            this.userID = initUserID;
            this.userName = initUserName;
            this.score = initScore;
        }
    }

    /// <summary>
    /// Loads the leaderboard scores for the specified leaderboard ID.
    /// </summary>
    /// <param name="leaderboardID">Leaderboard I.</param>
    public void LoadLeaderboardScores(string leaderboardID, int amountTopScores, int amountFriends, int amountPlayerCentered)
    {
        Debug.Log("### LoadLeaderboardScores : " + leaderboardID);

        // The list is replaced on each call; results from an earlier call that arrive late are
        // dropped, so they never mix into this new list.
        List<GameEngineLeaderboardScore> scores = leaderboardScores = new List<GameEngineLeaderboardScore>();
        // All three queries share this one callback, so their results land in the same list in
        // whatever order the responses arrive.
        Action<LeaderboardScoreData> onScoresLoaded = scoreData => { if (scores == leaderboardScores) OnLeaderboardScoresLoaded(scoreData); };
        _leaderboardID = leaderboardID;
        _amountTopScores = amountTopScores;
        _amountFriends = amountFriends;
        _amountPlayerCentered = amountPlayerCentered;

        // Player centered scores
        if (amountPlayerCentered > 0)
        {
            // Player-centered query: a window of entries around the local player's own rank.
            PlayGamesPlatform.Instance.LoadScores(
                leaderboardID,
                GooglePlayGames.BasicApi.LeaderboardStart.PlayerCentered,
                amountPlayerCentered,
                GooglePlayGames.BasicApi.LeaderboardCollection.Public,
                GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
                onScoresLoaded);
        }
        
        if (amountTopScores > 0)
        {
            // Top entries of the public all-time board.
            PlayGamesPlatform.Instance.LoadScores(
                leaderboardID,
                GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
                amountTopScores,
                GooglePlayGames.BasicApi.LeaderboardCollection.Public,
                GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
                onScoresLoaded);
        }

        // Friends scores
        if (amountFriends > 0)
        {
            // Friends query: top entries of the Social collection; players it shares with the
            // other queries are dropped later by the user-ID check.
            PlayGamesPlatform.Instance.LoadScores(
                leaderboardID,
                GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
                amountFriends,
                GooglePlayGames.BasicApi.LeaderboardCollection.Social,
                GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
                onScoresLoaded);
        }

    }

    /// <summary>
    /// Raises the leaderboard Scores loaded event.
    /// </summary>
    /// <param name="scoreData">Score data.</param>
    private void OnLeaderboardScoresLoaded(LeaderboardScoreData scoreData)
    {
        // An empty response skips the merge and the name lookup but still raises
        // OnLeaderboardScoresChanged.
        if (scoreData.Scores.Length > 0)
        {
            List<string> userIds = new List<string>();

            // Convert google leaderboard data to generic leaderboard structure
            foreach (IScore score in scoreData.Scores)
            {
                // A player returned by more than one query is kept once, with the rank and value
                // from whichever response arrived first.
                if (leaderboardScores.Find(x => x.userID == score.userID) == null)
                {
                    // IScore.value is a long, so the cast to int keeps only the low 32 bits of
                    // larger scores.
                    leaderboardScores.Add( new GameEngineLeaderboardScore(score.rank, score.userID, (int)score.value));
                    userIds.Add(score.userID);
                }

                Debug.Log("### OnLeaderboardScoresLoaded : " + score.rank + ". " + score.userID + " = " + score.value);
            }

            // sort by rank
            leaderboardScores.Sort((x, y) => x.rank - y.rank);

            // load user names
            PlayGamesPlatform.Instance.LoadUsers(userIds.ToArray(), OnUsersLoaded);
        }

        // all done
        if (OnLeaderboardScoresChanged != null)
        {
            // Fires before the names load, so listeners first see "???" names and then get a
            // second event from OnUsersLoaded.
            OnLeaderboardScoresChanged();
        }
    }

    /// <summary>
    /// Raises the users loaded event.
    /// </summary>
    /// <param name="users">Users.</param>
    private void OnUsersLoaded(IUserProfile[] users)
    {
        foreach (IUserProfile user in users)
        {
            // Matches by ID; a profile with no row in the current list is ignored.
            GameEngineLeaderboardScore score = leaderboardScores.Find(x => x.userID == user.id );
            if (score != null)
            {
                score.userName = user.userName;
            }

            Debug.Log("### OnUsersLoaded : " + user.id + " => " + user.userName);
        }

        // all done
        if (OnLeaderboardScoresChanged != null)
        {
            OnLeaderboardScoresChanged();
        }
    }

    /// <summary>Determines whether the user is signed in with Google Play.</summary>
    /// <returns><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</returns>
    public bool IsAuthenticated()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// Gets the leaderboard scores.
    /// </summary>
    /// <returns>The leaderboard scores.</returns>
    public List<GameEngineLeaderboardScore> GetLeaderboardScores()
    {
        // Returns the live list rather than a copy; it is null before the first
        // LoadLeaderboardScores, and later callbacks keep changing it.
        return leaderboardScores;
    }

    public string GetLocalPlayerName()
    {
        // Returns null, not an empty string, when nobody is signed in.
        if (!IsAuthenticated())
            return null;
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    public string GetAvatarURL()
    {
        if (!IsAuthenticated())
            return null;
        return PlayGamesPlatform.Instance.GetUserImageUrl() ;
    }

    public void GetGooglePlayAccessToken(Action<string> callback, Action<string> error)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // The token passed on is the server auth code from the platform; any non-success
            // status reaches the error callback as its enum name. Both callbacks are invoked
            // directly, so the caller must pass non-null ones.
            PlayGamesPlatform.Instance.GetServerAuthCode((code, authToken) => {
                if (code == CommonStatusCodes.Success)
                    callback(authToken);
                else
                    error("GooglePlayAccessToken: " + code.ToString());
            });
        } else {
            error("GooglePlayAccessToken: Not singed in");
        }
    }

    private string _leaderboardID;
    private int _amountTopScores;
    private int _amountFriends;
    private int _amountPlayerCentered;
    /// <summary>
    /// Replaced on every LoadLeaderboardScores and changed by the score and user callbacks;
    /// GetLeaderboardScores hands out this same instance.
    /// </summary>
    private List<GameEngineLeaderboardScore> leaderboardScores;
}
