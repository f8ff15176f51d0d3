using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J19_FreeRideTests : GameTest
{
    // The game-mode menu's free-ride tile (the game started online, or offline through "PLAY OFFLINE").
    MenuGameModeFreeRide OpenFreeRide(bool online = true)
    {
        // Offline: the server is made unreachable before the menu scene loads, so the menu opens
        // on a dialog whose left button plays offline.
        if (online) StartGame().OnPlayClicked();
        else
        {
            PlayFabServerStandIn.unreachable = true;
            SceneManager.LoadScene(Scenes.MenuScene);
            Debug.unityLogger.logEnabled = true;
            RunUntil(() => Manager.CurrentMenu is Dialog && Manager.CurrentMenu.IsOpen);
            ((Dialog)Manager.CurrentMenu).OnLeftButtonClicked();
            RunUntilOpen<MenuMain>().OnPlayClicked();
        }
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[1].OnClicked();
        return RunUntilOpen<MenuGameModeFreeRide>();
    }

    [Fact]
    public void J19_FreeRide_NextPaysTheFeeAndLoadsTheLevelInTraining()
    {
        JObject paid = null;
        // Captures the StartEvent arguments; the null answer lets the level load.
        PlayFabServerStandIn.SetCloudScriptAnswer("StartEvent", args => { paid = JObject.FromObject(args); return null; });
        MenuGameModeFreeRide freeRide = OpenFreeRide();
        PanelLevelNode node = freeRide.levelSelectedNode;
        Assert.Equal("Plaza", freeRide.levelSelected.levelName);
        Assert.Equal("50", node.labelFee.text);
        Assert.False(node.panelLocked.gameObject.activeSelf);

        freeRide.OnNextClicked();
        RunUntil(() => SceneManager.GetActiveScene().name == "Plaza" && Manager.CurrentMenu is MenuPrepare);
        Assert.Equal(50, (int)paid["Fee"]);
        Assert.Equal("CN", (string)paid["Currency"]);
        Assert.Equal("Plaza", (string)paid["Level"]);
        // Free ride runs as a training game.
        Assert.Equal(GameMode.Training, Profile.selectedGameModeDefinition.gameMode);
        Assert.Empty(errors);
    }

    [Fact]
    public void J19_FreeRide_TooFewCoinsOnlineOpensTheShopsCoins()
    {
        // InsufficientFunds makes the menu open the shop's coins and stay in the menu scene.
        PlayFabServerStandIn.SetCloudScriptAnswer("StartEvent", args => new { InsufficientFunds = true });
        OpenFreeRide().OnNextClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        Assert.True(shop.shopPanelCurrency.gameObject.activeSelf);
        Assert.Equal(Scenes.MenuScene, SceneManager.GetActiveScene().name);
        Assert.Empty(errors);
    }

    [Fact]
    public void J19_FreeRide_OfflinePaysFromOfflineCoins()
    {
        OpenFreeRide(false).OnNextClicked();
        RunUntil(() => SceneManager.GetActiveScene().name == "Plaza");
        // The 50 fee comes out of the offline coins: 100 - 50 = 50.
        Assert.Equal(50, Account.GetOfflineCurrency("CN"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J19_FreeRide_TooFewCoinsOfflineShowsTheDialogWhoseOkGoesOnline()
    {
        MenuGameModeFreeRide freeRide = OpenFreeRide(false);
        // Spending 60 leaves 40, under the 50 fee.
        Assert.True(Account.OfflineCoinUsage("CN", 60));
        freeRide.OnNextClicked();
        Dialog dialog = RunUntilOpen<Dialog>();
        Assert.Equal("金币不足", dialog.labelHeader.text);
        Assert.Equal(40, Account.GetOfflineCurrency("CN"));

        // OK: back to the main menu, which logs in.
        PlayFabServerStandIn.unreachable = false;
        dialog.OnLeftButtonClicked();
        RunUntilOpen<MenuMain>();
        RunUntil(() => Account.IsUserLoggedIn());
        Assert.Empty(errors);
    }

    [Fact]
    public void J19_FreeRide_LevelLockedUntilTheRankIsReached()
    {
        // Plaza needs rank 1, which the player does not have yet.
        PlayFabServerStandIn.titleData["Levels"] = "{\"Plaza\":{\"rank\":1,\"fee\":50}}";
        MenuGameModeFreeRide freeRide = OpenFreeRide();
        PanelLevelNode node = freeRide.levelSelectedNode;
        Assert.True(node.isLocked && node.panelLocked.gameObject.activeSelf);
        Assert.Equal("Rank 1", node.labelLockRank.text);
        Assert.False(freeRide.buttonNext.interactable);
        freeRide.OnNextClicked();
        // 30 frames with no StartEvent: a locked level is not paid for.
        EngineHost.RunFrames(30);
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "StartEvent");

        // The player reaches rank 1; the card shown again (page snap) opens.
        PlayFabServerStandIn.currentPlayer.Statistics["XP"] = 100;
        Account.UpdateAccountData(null, null);
        RunUntil(() => Account.userProfile.rank == 1);
        freeRide.scrollViewLevels.ScrollTo(0, false);
        Assert.False(node.panelLocked.gameObject.activeSelf);
        Assert.True(freeRide.buttonNext.interactable);
        Assert.Empty(errors);
    }
}
