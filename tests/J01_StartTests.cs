using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J01_StartTests : GameTest
{
    [Fact]
    public void J01_Start_OpensMainMenuWithGuestAccount()
    {
        MenuMain main = StartGame();

        Assert.True(GameEngine.IsAwake && GameEngineStorage.IsAwake && GameEngineAppConfig.IsAwake && GameEngineAnalytics.IsAwake
            && GameEngineInAppPurchase.IsAwake);
        Assert.True(Account.IsGuest());
        Assert.Equal(PlayFabServerStandIn.currentPlayFabId, Account.userProfile.userPlayerAccountID);
        Assert.Equal(500, Account.userProfile.coins);

        Assert.Same(Manager.intialMenu, main);
        Assert.True(main.IsInteractable());
        // The header shows the coins the game keeps (the account's offline CN balance, 100 at first) and the rank of the XP.
        Assert.Equal(Account.GetOfflineCurrency("CN").ToString("N0"), main.menuHeader.labelCoins.text);
        Assert.Equal("100", main.menuHeader.labelCoins.text);
        Assert.Equal(Profile.rankDefinition.GetRankInfo(Account.userProfile.xp).rank.ToString(), main.menuHeader.rankStatus.labelRank.text);

        // A first launch shows the notice once; its button closes it, and the next launch shows none.
        ButtonFunc notice = Assert.Single(Object.FindObjectsOfType<ButtonFunc>());
        Assert.Equal("CanvasINS(Clone)", notice.name);
        Click(notice.GetComponentInChildren<Button>());
        EngineHost.RunFrame();
        Assert.Equal(1, PlayerPrefs.GetInt("haveRead"));
        Restart();
        StartGame();
        Assert.Empty(Object.FindObjectsOfType<ButtonFunc>());
        Assert.Empty(errors);
    }

    [Fact]
    public void J01_Start_TrainingLevelRunsItsRound()
    {
        Game game = StartLevel();
        Assert.IsType<MenuPrepare>(Manager.CurrentMenu);

        Global.global.hud.menuPrepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        EngineHost.RunFor(10f);
        Assert.True(game.time < game.roundTime);
        Assert.Empty(errors);
    }

    // The header's top panel is dimmed and locked only while no one is logged in (offline play); the logged-in guest gets
    // it whole.
    [Fact]
    public void J01_Start_HeaderTopPanelEnabledOnlineDimmedOffline()
    {
        MenuHeader header = StartGame().menuHeader;
        Assert.True(header.canvasHeaderPanelTop.interactable);
        Assert.Equal(1f, header.canvasHeaderPanelTop.alpha);

        Restart();
        PlayFabServerStandIn.unreachable = true;
        SceneManager.LoadScene(Scenes.MenuScene);
        RunUntilOpen<Dialog>().OnLeftButtonClicked();
        MenuMain main = RunUntilOpen<MenuMain>();
        header = main.menuHeader;
        // The free-coins tile adds 50 offline coins, and the header shows them.
        main.OnPlayClicked();
        ExecuteEvents.Execute(RunUntilOpen<MenuGameMode>().menuButtonGameModes[3].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        RunUntil(() => header.labelCoins.text == "150");
        Assert.False(Account.IsUserLoggedIn());
        Assert.False(header.canvasHeaderPanelTop.interactable);
        Assert.Equal(0.3f, header.canvasHeaderPanelTop.alpha);
        Assert.Empty(errors);
    }
}
