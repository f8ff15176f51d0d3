using System.Collections.Generic;
using PlayFab;
using Xunit;

public class J03_NotificationTests : GameTest
{
    const GameEnginePlayerAccountNotification.NotificationType All = (GameEnginePlayerAccountNotification.NotificationType)63;

    [Fact]
    public void J03_NotificationQueue_ShowsThePopupsByPriority()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("UpdateSpins", a => new Dictionary<string, object> { { "Spins", "{\"Free\":{\"CanSpin\":true}}" } });
        MenuMain main = StartGame();
        PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, "offer_starter");
        Account.UpdateUserInventory();
        RunUntil(() => Account.GetPopupableOffer() != null && Account.notifications.Count > 0);

        main.notificationsAllowed = All;
        main.notificationsEnabled = true;
        MenuNotificationPopup popup = RunUntilOpen<MenuNotificationPopup>();
        Assert.Equal("welcome", popup.notification.Id);
        popup.OnBackClicked();
        RunUntilOpen<MenuOfferPopup>().OnBackClicked();
        RunUntilOpen<MenuWheelFortune>();
        Assert.Empty(errors);
    }

    [Fact]
    public void J03_Notifications_OnlyAllowedTypesOnTheOpenCurrentMenu()
    {
        MenuMain main = StartGame();
        RunUntil(() => Account.notifications.Count > 0);
        Assert.True(main.notificationsEnabled);
        Assert.False(main.NotificationShow());

        main.notificationsAllowed = All;
        Assert.True(main.NotificationShow());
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
