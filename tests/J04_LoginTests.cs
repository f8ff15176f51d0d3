using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J04_LoginTests : GameTest
{
    static int Logins() { return PlayFabServerStandIn.calls.FindAll(c => c == "LoginWithCustomID").Count; }

    [Fact]
    public void J04_GuestRelogin_BringsBalanceInventoryAndRankFromTheServer()
    {
        MenuMain main = StartGame();
        PlayFabServerStandIn.Player guest = PlayFabServerStandIn.currentPlayer;
        // Balance, XP and an item are changed on the server after the first login, so only a fresh
        // login can bring them to the client.
        guest.Currency["CN"] = 1234;
        guest.Statistics["XP"] = 1500;
        PlayFabServerStandIn.GrantItem(guest.PlayFabId, "board_pro");

        main.TryLogin();
        RunUntil(() => !main.IsSpinnerActive());
        Assert.Same(guest, PlayFabServerStandIn.currentPlayer);
        Assert.True(Account.IsGuest());
        Assert.Equal(1234, Account.userProfile.coins);
        Assert.Equal(1, Profile.skateboardDefinitions.Find(s => s.itemID == "board_pro").instancesCount);
        Assert.Equal(5, Account.userProfile.rank);
        Assert.Equal("5", main.menuHeader.rankStatus.labelRank.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void J04_ServerUnreachable_OffersOfflinePlayAndTryAgain()
    {
        PlayFabServerStandIn.unreachable = true;
        SceneManager.LoadScene(Scenes.MenuScene);
        Debug.unityLogger.logEnabled = true;
        Dialog dialog = RunUntilOpen<Dialog>();
        Assert.Equal("NO INTERNET CONNECTION", dialog.labelHeader.text);
        Assert.Equal("PLAY OFFLINE", dialog.labelButtonLeft.text);
        Assert.Equal("TRY AGAIN", dialog.labelButtonRight.text);

        dialog.OnRightButtonClicked();
        Dialog again = RunUntilOpen<Dialog>();
        // "Try again" must open a new dialog instance when the server is still unreachable, not
        // reuse the old one.
        Assert.NotSame(dialog, again);
        again.OnLeftButtonClicked();
        MenuMain main = RunUntilOpen<MenuMain>();
        Assert.False(Account.IsUserLoggedIn());
        main.OnPlayClicked();
        RunUntilOpen<MenuGameMode>();

        // Once the server is back, returning to the main menu must end with a logged-in user and
        // an interactable menu.
        PlayFabServerStandIn.unreachable = false;
        Manager.BackMenu();
        RunUntil(() => Account.IsUserLoggedIn() && main.IsInteractable());
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J04_BannedAccountOrOutdatedClient_GetsItsDialog(bool banned)
    {
        MenuMain main = StartGame();
        if (banned)
            PlayFabServerStandIn.currentPlayer.Banned = true;
        else
            PlayFabServerStandIn.titleData["Version"] = "{\"MinimumRequiredGameVersion\":[{\"Value\":\"2.0.0\"}]}";
        main.TryLogin();
        Dialog dialog = RunUntilOpen<Dialog>();
        Assert.False(Account.IsUserLoggedIn());
        if (banned)
        {
            Assert.Equal("YOUR ACCOUNT HAS BEEN BANNED", dialog.labelHeader.text);
            Assert.Equal("TRY AGAIN", dialog.labelButtonRight.text);
        }
        else
        {
            Assert.Equal("NEW VERSION AVAILABLE", dialog.labelHeader.text);
            Assert.Contains("'2.0.0'", dialog.labelTitle.text);
            dialog.OnRightButtonClicked();
            Assert.Contains("market://details?id=" + Application.identifier, EngineHost.openedURLs);
            // Opening the store leaves the update dialog as the current menu.
            Assert.Same(dialog, Manager.CurrentMenu);
        }
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J04_SessionRunsOutOnTheMainMenuOrTheShop_LogsInAgainOnce(bool inShop)
    {
        // The relogin timeout goes from 0 to 2 s before the game starts, so 3 s of play crosses it
        // exactly once and must cause one extra login.
        PlayFabServerStandIn.titleData["Network"] = PlayFabServerStandIn.titleData["Network"].Replace("\"ReLoginTimeout\":0", "\"ReLoginTimeout\":2");
        MenuMain main = StartGame();
        if (inShop) main.menuHeader.OnAddCoinsClicked();
        int logins = Logins();
        EngineHost.RunFor(3f);
        Assert.Equal(logins + 1, Logins());
        RunUntil(() => !Account.IsReLoginRequired() && main.IsInteractable());
        Assert.Same(main, Manager.CurrentMenu);
        Assert.Empty(errors);
    }
}
