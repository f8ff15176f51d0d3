using PlayFab;
using Xunit;

public class J07_ProfilePopupTests : GameTest
{
    static MenuPlayerProfilePopup Open(string playerID)
    {
        MenuPlayerProfilePopup popup = Find<MenuPlayerProfilePopup>();
        // Set before the push, so the opened popup loads this player.
        popup.playerID = playerID;
        Manager.PushMenu(popup);
        RunUntilOpen<MenuPlayerProfilePopup>();
        // The panel fills from the server after opening; its loading panel going away is the sign
        // it is done.
        RunUntil(() => !popup.panelProfile.panelLoading.gameObject.activeSelf);
        return popup;
    }

    [Fact]
    public void J07_OtherPlayersProfile_FillsThePanelFromTheServer()
    {
        StartGame();
        PlayFabServerStandIn.Player other = PlayFabServerStandIn.AddPlayer("Tony");
        // 300 XP is past the rank 2 threshold of 250, and rank 2 falls in the Talented league.
        other.Statistics["XP"] = 300;
        MenuPlayerProfilePopup popup = Open(other.PlayFabId);
        PanelProfile panel = popup.panelProfile;
        Assert.True(panel.panelProfile.gameObject.activeSelf);
        Assert.Equal("Tony", panel.labelUserName.text);
        Assert.Equal("ID: " + other.PlayFabId, panel.labelPlayerAccountID.text);
        Assert.Equal("2", panel.rankStatus.labelRank.text);
        Assert.Equal("League: Talented", panel.labelLeague.text);
        // Coins show only on the player's own profile.
        Assert.False(panel.labelCoins.gameObject.activeSelf);
        Assert.True(popup.buttonAddAsFriend.gameObject.activeSelf);
        Assert.Equal("ADD AS FRIEND", popup.labelAddFriends.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void J07_UnknownOrOwnID_NoFriendButton()
    {
        StartGame();
        // An ID no player has gives the not-found panel.
        MenuPlayerProfilePopup popup = Open("0000000000000000");
        Assert.True(popup.panelProfile.panelUserNotFound.gameObject.activeSelf);
        Assert.StartsWith("USER DIDN'T PLAY", popup.panelProfile.labelUserNotFound.text);
        Assert.False(popup.buttonAddAsFriend.gameObject.activeSelf);

        popup.OnBackClicked();
        RunUntilOpen<MenuMain>();
        // The player's own ID loads a full profile but offers no friend button.
        popup = Open(Account.userProfile.userPlayerAccountID);
        Assert.True(popup.panelProfile.panelProfile.gameObject.activeSelf);
        Assert.False(popup.buttonAddAsFriend.gameObject.activeSelf);
        Assert.Empty(errors);
    }
}
