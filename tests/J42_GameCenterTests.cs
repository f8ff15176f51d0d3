using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J42_GameCenterTests : GameTest
{
    [Fact]
    public void J42_GameCenter_SignInFailsCleanlyAndSignedOutCallsReachNothing()
    {
        StartGame();
        GameEngineGameCenter center = GameEngineGameCenter.Instance;
        // The Google Play button of the login menu: the sign-in stand-in answers "not signed in".
        MenuLoginZendator login = Find<MenuLoginZendator>();
        login.OnLoginGooglePlay();
        RunUntil(() => login.labelStatusLogin.text != "");
        Assert.Equal("Google Play login cancelled", login.labelStatusLogin.text);
        Assert.False(center.IsAuthenticated());
        Assert.Null(center.GetLocalPlayerName());
        string tokenError = null;
        // Signed out, only the error callback runs.
        center.GetGooglePlayAccessToken(token => tokenError = "token " + token, e => tokenError = e);
        Assert.Equal("GooglePlayAccessToken: Not singed in", tokenError);

        // Signed out, achievements (by index of the build's list, and by name) and scores go nowhere; an index
        // the build does not list is reported.
        List<string> warnings = new List<string>();
        // Only warnings are collected.
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
        Application.logMessageReceived += onLog;
        // One achievement and one leaderboard: index 0 is listed, indices 1 and 3 are not.
        GameEngine.buildConfiguration.achievements = new[] { "achievement_rookie" };
        GameEngine.buildConfiguration.leaderboards = new[] { "leaderboard_xp" };
        int finished = 0;
        System.Action onFinished = () => finished++;
        // Counts finished score submissions; it must stay 0 while signed out.
        GameEngineGameCenter.OnSubmitScoreFinished += onFinished;
        center.UnlockAchievement(0);
        center.UnlockAchievement("achievement_rookie");
        center.UnlockAchievement(1);
        center.SubmitScore(1200, 0);
        center.SubmitScore(1200, "leaderboard_xp");
        center.SubmitScore(1200, 3);
        center.ShowAchievements();
        center.ShowLeaderboards();
        // Ten frames give any deferred callback time to run.
        EngineHost.RunFrames(10);
        GameEngineGameCenter.OnSubmitScoreFinished -= onFinished;
        Application.logMessageReceived -= onLog;
        Assert.Equal(0, finished);
        // Only the unlisted indices warn; calls by name and by index 0 pass silently.
        Assert.Equal(new[] { "GameEngineGameCenter: Can't unlock achievement index 1, not set",
            "GameEngineGameCenter: Can't submit to leaderboard index 3, not set" }, warnings);
        Assert.Empty(errors);
    }
}
