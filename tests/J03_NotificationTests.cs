using System.Collections.Generic;
using PlayFab;
using Xunit;

public class J03_NotificationTests : GameTest
{
    [Fact]
    public void J03_NotificationQueue_ShowsThePopupsByPriority()
    {
        // A premium spin (asked at login) comes before the notifications: the wheel pops up first.
        PlayFabServerStandIn.SetCloudScriptAnswer("UpdateSpins", a => new Dictionary<string, object> { { "Spins", "{\"Premium\":{\"CanSpin\":true}}" } });
        StartGame(false);
        MenuWheelFortune wheel = RunUntilOpen<MenuWheelFortune>();
        PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, "offer_starter");
        Account.UpdateUserInventory();
        RunUntil(() => Account.GetPopupableOffer() != null && Account.notifications.Count > 0);

        // Back on the main menu the waiting ones show by priority: the notification, the offer, the wheel again.
        wheel.OnBackClicked();
        MenuNotificationPopup popup = RunUntilOpen<MenuNotificationPopup>();
        Assert.Equal("welcome", popup.notification.Id);
        popup.OnBackClicked();
        RunUntilOpen<MenuOfferPopup>().OnBackClicked();
        RunUntilOpen<MenuWheelFortune>();
        Assert.Empty(errors);
    }

    [Fact]
    public void J03_Notifications_OnlyOnTheOpenCurrentMenu()
    {
        MenuMain main = StartGame(false);
        Assert.True(main.notificationsEnabled);
        MenuNotificationPopup popup = RunUntilOpen<MenuNotificationPopup>();
        Assert.False(main.NotificationShow());
        Assert.Same(popup, Manager.CurrentMenu);

        popup.OnBackClicked();
        RunUntilOpen<MenuMain>().OnPlayClicked();
        main.notificationsEnabled = true;
        Assert.False(main.notificationsEnabled);
        Assert.Empty(errors);
    }
}
