using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J14_UnlockTests : GameTest
{
    // A reward unlocked by playing two games, announced by a bubble in the HUD.
    static GameEngineItemDefinition AddGamesReward()
    {
        GameEngineItemDefinition reward = ScriptableObject.CreateInstance<GameEngineItemDefinition>();
        reward.itemID = "reward_games";
        reward.itemName = "Veteran Board";
        reward.itemType = GameEngineItemDefinition.ItemType.Rewardable;
        // The offline cache lets unlockedOrOfflineCacheUnlocked turn true with no grant answered
        // by the server, as in the first test, which sets no GrantItem answer.
        reward.rewardShowMessageOnUnlock = reward.cacheUnlockForOffline = true;
        reward.rewardCondition = new RewardCondition { rewardConditionType = RewardConditionType.GamesPlayed, valueRequired = 2, unlockDescriptionText = "GAMES PLAYED" };
        Resources.Load<GameProfile>("GameProfile").rewardDefinitions.Add(reward);
        return reward;
    }

    static int Grants(string itemID)
    {
        // Args must be a string-keyed dictionary; any other GrantItem argument type makes the cast
        // throw.
        return PlayFabServerStandIn.cloudScriptCalls.Count(c => c.FunctionName == "GrantItem" && (string)((Dictionary<string, object>)c.Args)["ItemId"] == itemID);
    }

    [Fact]
    public void J14_UnlockByPlaying_TheSecondGameUnlocksTheRewardWithItsBubble()
    {
        GameEngineItemDefinition reward = AddGamesReward();
        StartLevel();
        Assert.Equal("1 / 2 GAMES PLAYED", Items.Instance.GetUnlockTextForItem(reward));
        // Progress is a percentage: 1 of 2 games is 50.
        Assert.Equal(50f, Items.Instance.GetUnlockProgressForItem(reward));
        Assert.False(reward.unlockedOrOfflineCacheUnlocked);
        Assert.Equal(0, Grants("reward_games"));

        StartLevel();
        // The unlock and its bubble are checked one frame after the second level starts.
        EngineHost.RunFrame();
        Assert.True(reward.unlockedOrOfflineCacheUnlocked);
        Assert.Equal(1, Grants("reward_games"));
        RewardBubble bubble = Global.global.hud.activeRewardBubble;
        Assert.Equal("Veteran Board", bubble.rewardText.text);
        Assert.Equal("2 / 2 GAMES PLAYED", bubble.rewardCondition.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void J14_Tutorial_UnlocksItsRewardButIsNoGamePlayed()
    {
        GameEngineItemDefinition games = AddGamesReward();
        J11_OfferNodeTests.AnswerGrantItem();
        StartLevel(GameMode.Tutorial);
        // The tutorial start leaves the games counter at 0.
        Assert.Equal(0, games.rewardCondition.valueCurrent);
        Assert.Equal(1, Grants("reward_played_tutorial"));
        // The server granted it: the inventory fetched after the grant owns it.
        GameEngineItemDefinition tutorial = Items.Instance.GetItemDefinitionByID("reward_played_tutorial");
        RunUntil(() => tutorial.unlocked);
        Assert.Empty(errors);
    }

    [Fact]
    public void J14_OpeningTheShop_UnlocksItsRewardOncePerSession()
    {
        MenuMain main = StartGame();
        GameEngineItemDefinition reward = Items.Instance.GetItemDefinitionByID("reward_opened_rewards_menu");
        Assert.False(reward.unlockedOrOfflineCacheUnlocked);
        // Two openings but one grant: a second opening in the same session must not grant again.
        for (int i = 0; i < 2; i++)
        {
            main.menuHeader.OnShopClicked();
            RunUntilOpen<MenuShop>().OnBackClicked();
            RunUntilOpen<MenuGameMode>();
        }
        Assert.Equal(1, Grants("reward_opened_rewards_menu"));
        // The server's answer granted nothing: the unlock holds through the offline cache.
        Assert.False(reward.unlocked);
        Assert.True(reward.unlockedOrOfflineCacheUnlocked);
        Assert.True(GameEngineStorage.Instance.plist.getBool("RewardOfflineCache_reward_opened_rewards_menu"));
        Assert.Empty(errors);
    }
}
