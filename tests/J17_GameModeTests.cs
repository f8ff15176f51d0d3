using System;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J17_GameModeTests : GameTest
{
    [Fact]
    public void J17_GameMode_TilesUnlockAfterTutorialAndRewardsMenu()
    {
        MenuMain main = StartGame();
        MenuGameMode modes = Find<MenuGameMode>();
        MenuButtonGameMode tutorial = modes.menuButtonGameModes[0], freeRide = modes.menuButtonGameModes[1], online = modes.menuButtonGameModes[2];
        CanvasGroup onlineGroup = online.GetComponent<CanvasGroup>();
        main.OnPlayClicked();
        RunUntilOpen<MenuGameMode>();

        // A new player: only the tutorial.
        Assert.True(tutorial.isEnabled);
        Assert.All(new[] { 1, 2, 3, 4 }, i => Assert.False(modes.menuButtonGameModes[i].isEnabled));
        Assert.False(freeRide.gameObject.activeSelf);
        Assert.True(online.gameObject.activeSelf);
        Assert.False(onlineGroup.interactable);
        Assert.True(onlineGroup.alpha < 1f);

        // The tutorial started (HUD counts it), then the shop opened from the header: every tile unlocks.
        GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        main.menuHeader.OnShopClicked();
        RunUntilOpen<MenuShop>().OnBackClicked();
        RunUntilOpen<MenuGameMode>();
        Assert.All(modes.menuButtonGameModes, b => Assert.True(b.isEnabled));
        Assert.True(freeRide.gameObject.activeSelf);
        Assert.Equal("训练", freeRide.transform.Find("LabelTitle").GetComponent<Text>().text);
        Assert.True(onlineGroup.interactable);
        Assert.Equal(1f, onlineGroup.alpha);

        freeRide.OnClicked();
        RunUntilOpen<MenuGameModeFreeRide>();
        Assert.Empty(errors);
    }

    [Fact]
    public void J17_Badges_ShowTheServersPromotionWithCountdownWhileItRuns()
    {
        string Utc(double seconds) { return DateTime.UtcNow.AddSeconds(seconds).ToString("s"); }
        PlayFabServerStandIn.titleData["GameMode"] = "{\"FreeRide\":{\"promotionText\":\"SALE #TIME#\",\"promotionTime\":\"" + Utc(7200)
            + "\"},\"Online\":{\"promotionText\":\"LAST CALL\",\"promotionTime\":\"" + Utc(-60) + "\"}}";
        StartGame().OnPlayClicked();
        GameModeBadge[] badges = Array.ConvertAll(RunUntilOpen<MenuGameMode>().menuButtonGameModes, b => b.promotionBadge);

        Assert.False(badges[0].gameObject.activeSelf);
        Assert.True(badges[1].gameObject.activeSelf);
        Assert.StartsWith("SALE 01:59:", badges[1].labelText.text);
        // A promotion whose time is over shows no badge.
        Assert.False(badges[2].gameObject.activeSelf);
        Assert.Empty(errors);
    }

    // Tiles: tutorial, free ride, online, free coins, rewards. Each tile needs both the tutorial and the rewards menu
    // seen, but the tutorial tile needs only the rewards menu once the tutorial is played and the rewards tile the tutorial.
    [Theory]
    [InlineData(RewardConditionType.TutorialStarted, "FFFFT")]
    [InlineData(RewardConditionType.OpenedRewardMenu, "TFFFF")]
    public void J17_LockRules_OneOfTheTwoRewards(RewardConditionType unlocked, string enabled)
    {
        MenuMain main = StartGame();
        GameEngineSingleton<Items>.Instance.AccountForReward(unlocked);
        main.OnPlayClicked();
        MenuGameMode modes = RunUntilOpen<MenuGameMode>();
        Assert.Equal(enabled, string.Concat(Array.ConvertAll(modes.menuButtonGameModes, b => b.isEnabled ? "T" : "F")));
        Assert.Empty(errors);
    }
}
