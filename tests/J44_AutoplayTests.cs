using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J44_AutoplayTests : GameTest
{
    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
        base.Dispose();
    }

    [Fact]
    public void J44_Autoplay_ClicksThroughTheMenusWithoutErrors()
    {
        UnityEngine.Random.InitState(44);
        MenuMain main = StartGame();
        // A release build started without "AutoPlay": the button does nothing.
        main.OnAutoPlayClicked();
        Assert.False(Autoplay.Instance.isAutoplayActive);
        EngineHost.RunFrames(30);
        Assert.Same(main, Manager.CurrentMenu);

        // A debug build: the button starts the bot, which plays on from the main menu.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
        main.OnAutoPlayClicked();
        Assert.True(Autoplay.Instance.isAutoplayActive);
        List<string> seen = new List<string>();
        Func<string, bool> reached = menu =>
        {
            string now = Manager.CurrentMenu.GetType().Name;
            if (seen.Count == 0 || seen[seen.Count - 1] != now) seen.Add(now);
            return now == menu;
        };
        // A new player has no mode the bot may pick: it waits in the game modes, now and then goes back.
        RunUntil(() => reached("MenuGameMode"));
        RunUntil(() => reached("MenuMain"), 6000);
        // With the modes unlocked it plays online: the challenges, then the match search.
        GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.OpenedRewardMenu);
        RunUntil(() => reached("MenuMatch"), 3000);
        Assert.Equal(new[] { "MenuGameMode", "MenuMain", "MenuGameMode" }, seen.GetRange(0, 3));
        Assert.Contains("MenuOnlineChallenges", seen);
        Assert.Empty(errors);
    }
}
