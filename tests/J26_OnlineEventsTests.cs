using System;
using System.Linq;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J26_OnlineEventsTests : MatchTest
{
    /// <summary>
    /// A collection that never resets, with its ResetNext far ahead.
    /// </summary>
    internal const string Permanent = ", \"Reset\": \"Never\", \"ResetNext\": \"2099-01-01T00:00:00Z\"";

    // The title's one collection and event, with extra JSON members (reset times, locks) of each.
    internal static void SetEvents(string collection, string configuration)
    {
        // collection is spliced in after Info and configuration after Tees, inside the event
        // object, so configuration can also close that event and open a second one, as SecondEvent
        // does; empty strings add nothing.
        PlayFabServerStandIn.titleData["EventCollections"] = "[{ \"Name\": \"Skate Park\", \"Info\": \"One on one in the park.\"" + collection
            + ", \"EventConfigurations\": [{ \"EventID\": \"event_park\", \"UniqueEventID\": \"event_park_1\", \"Fee\": 50, \"Prize\": 90, "
            + "\"Leaderboard\": \"Event_Park\", \"Prizes\": [500, 250, 100], \"Tees\": []" + configuration + " }] }]";
    }

    // A second event after the first (its JSON follows the first's members).
    internal const string SecondEvent = " }, { \"EventID\": \"event_park\", \"UniqueEventID\": \"event_park_2\", \"Fee\": 70, \"Prize\": 120, "
        + "\"Leaderboard\": \"Event_Park2\", \"Prizes\": [700], \"Tees\": []";

    EventCollectionButton CollectionButton(MenuOnlineChallenges online)
    {
        return online.panelEventCollections.GetComponentInChildren<EventCollectionButton>();
    }

    [Fact]
    public void J26_OnlineEvents_ListsTheEventJoinsItsLobbyAndShowsStandingAndInfo()
    {
        MenuMain main = StartGame();
        // Rival 900 and the player 400 put the player second, so the prize is Prizes[1] = 250.
        PlayFabServerStandIn.AddPlayer("Rival").Statistics["Event_Park"] = 900;
        PlayFabServerStandIn.currentPlayer.Statistics["Event_Park"] = 400;
        // A room in the lobby named by the UniqueEventID, the lobby the menu joins.
        PhotonStandIn.AddRoom("waiting", new TypedLobby("event_park_1", LobbyType.SqlLobby), new Hashtable { { "C0", 9 } }, "Other");
        main.OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        MenuOnlineChallenges online = RunUntilOpen<MenuOnlineChallenges>();
        Assert.True(online.panelWelcome.gameObject.activeSelf);
        // The first opening shows the welcome panel; Next leaves it.
        Assert.Equal("CONTINUE", online.buttonLabelNext.text);

        online.OnNextClicked();
        RunUntil(() => online.buttonNext.interactable && online.selectedEventConfigurationNode.panelRank.gameObject.activeSelf);
        EventCollectionButton button = CollectionButton(online);
        PanelEventNode node = online.selectedEventConfigurationNode;
        Assert.Equal("Skate Park", button.labelEventName.text);
        Assert.True(button.panelNew.gameObject.activeSelf);
        Assert.Equal("event_park_1", PhotonNetwork.lobby.Name);
        Assert.Equal("PLAY", online.buttonLabelNext.text);
        Assert.Equal("SKATE PARK", node.labelEventName.text);
        Assert.Equal("50", node.labelFee.text);
        Assert.Equal("2 players", node.labelPlayers.text);
        Assert.Equal("(Europe Server)", node.labelRegion.text);
        Assert.Equal("2", node.labelEventRank.text);
        Assert.Equal("250", node.labelEventPrize.labelValue.text);

        node.OnEventStatsClicked();
        // Three rows, one per prize; the third has no score yet.
        Assert.Equal(new[] { "1 Rival", "2 " + Account.userProfile.userDisplayName, "3 WAITING..." },
            online.panelEventInfo.scrollRectTable.content.Cast<Transform>().Select(t => t.GetComponent<EventPrizeMoney>()).Select(e => e.labelRank.text + " " + e.labelName.text));
        // While the info is open, Next reads BACK and closes it.
        Assert.Equal("BACK", online.buttonLabelNext.text);
        online.OnNextClicked();
        Assert.False(online.panelEventInfo.gameObject.activeSelf);
        button.OnInfoClicked();
        Assert.Equal("One on one in the park.", online.panelEventCollectionInfo.labelCollectionInfo.text);
        online.OnNextClicked();
        Assert.Equal("PLAY", online.buttonLabelNext.text);
        Assert.Empty(errors);
    }

    /// <summary>
    /// A rank lock shows the rank, a coin lock the amount with a thousands separator, and a weekly
    /// collection whose ResetNext has passed counts as expired.
    /// </summary>
    [Theory]
    [InlineData(Permanent + ", \"LockRules\": [{ \"Family\": \"Rank\", \"Type\": \"Lock\", \"Condition\": \"Lower\", \"Value\": 5 }]", "RANK 5")]
    [InlineData(Permanent + ", \"LockRules\": [{ \"Family\": \"Coins\", \"Type\": \"Lock\", \"Condition\": \"Lower\", \"Value\": 1000 }]", "1,000")]
    [InlineData(", \"Reset\": \"Weekly\", \"ResetNext\": \"2001-01-01T00:00:00Z\"", "expired")]
    public void J26_LockedOrExpiredCollection_CannotBePlayed(string collection, string shown)
    {
        SetEvents(collection, "");
        MenuOnlineChallenges online = OpenOnline();
        online.OnNextClicked();
        EngineHost.RunFor(1f);

        EventCollectionButton button = CollectionButton(online);
        Assert.True(button.IsLocked());
        Assert.Null(online.selectedEventCollection);
        Assert.Equal(0, online.scrollViewEvents.content.childCount);
        Assert.False(online.buttonNext.interactable);
        // The shown text is in the rank label or the currency label, chosen by its prefix.
        if (shown == "expired") Assert.True(button.HasExpired());
        else Assert.Equal(shown, shown.StartsWith("RANK") ? button.labelLockedRank.text : button.labelLockedCurrency.labelValue.text);
        // A locked collection opens its info instead of being selected.
        button.OnClicked();
        Assert.True(online.panelEventCollectionInfo.gameObject.activeSelf);
        Assert.Null(online.selectedEventCollection);
    }

    [Fact]
    public void J26_RankLockedEvent_ShowsLockedAndStaysOff()
    {
        // The lock is on the event, not on the collection, which is permanent and open.
        SetEvents(Permanent, ", \"LockRank\": 3");
        MenuOnlineChallenges online = OpenOnline();
        online.OnNextClicked();
        // The lock is checked once the event's lobby is joined.
        RunUntil(() => online.selectedEventConfiguration != null && online.selectedEventConfiguration.joinedLobby);
        Assert.True(online.selectedEventConfigurationNode.isLocked);
        Assert.Equal("Rank 3", online.selectedEventConfigurationNode.labelRankLocked.text);
        Assert.False(online.buttonNext.interactable);
        Assert.Equal("LOCKED", online.buttonLabelNext.text);
        // A locked node has no click handler to start the event.
        Click(online.selectedEventConfigurationNode.buttonEventNode);
        EngineHost.RunFrames(5);
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "PrepareStartEvent");
    }

    [Fact]
    public void J26_TwoEvents_NextThenPrevSelectsTheFirstAgain()
    {
        SetEvents(Permanent, SecondEvent);
        // Rival scores only on the first event's leaderboard.
        PlayFabServerStandIn.AddPlayer("Rival").Statistics["Event_Park"] = 900;
        MenuOnlineChallenges online = OpenOnlineEvents();
        online.selectedEventConfigurationNode.OnNextEventClicked();
        EngineHost.RunFor(1f);
        Assert.Equal("event_park_2", online.selectedEventConfiguration.UniqueEventID);

        online.selectedEventConfigurationNode.OnPrevEventClicked();
        EngineHost.RunFor(1f);
        RunUntil(() => online.buttonNext.interactable);
        Assert.Equal("event_park_1", PhotonNetwork.lobby.Name);
        online.selectedEventConfigurationNode.OnEventStatsClicked();
        // Back on the first event its leaderboard shows again; the player has no score there, so
        // only Rival is ranked.
        Assert.Equal(new[] { "1 Rival", "2 WAITING...", "3 WAITING..." },
            online.panelEventInfo.scrollRectTable.content.Cast<Transform>().Select(t => t.GetComponent<EventPrizeMoney>()).Select(e => e.labelRank.text + " " + e.labelName.text));
        Assert.Empty(errors);
    }

    [Fact]
    public void J26_Selection_IsKeptForTheNextStart()
    {
        MenuOnlineChallenges online = OpenOnlineEvents();
        online.OnBackClicked();
        RunUntilOpen<MenuGameMode>();

        // Restart keeps the stored selection: no welcome, same collection and event.
        Restart();
        online = OpenOnline();
        Assert.False(online.panelWelcome.gameObject.activeSelf);
        RunUntil(() => online.buttonNext.interactable);
        Assert.Equal("Skate Park", online.selectedEventCollection.Name);
        Assert.Equal("event_park", online.selectedEventConfiguration.EventID);
    }

    [Fact]
    public void J26_CollectionList_OpensAtItsTopWithoutAJumpToTheBottom()
    {
        SetEvents(Permanent, "");
        MenuMain main = StartGame();
        main.OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        MenuOnlineChallenges online = RunUntilOpen<MenuOnlineChallenges>();
        // A list taller than its view, as the engine's layout sizes them: 1000 in a 400 high view.
        ScrollRect scrollRect = online.panelEventCollections.scrollView.GetComponent<ScrollRect>();
        scrollRect.viewport.sizeDelta = new Vector2(300f, 400f);
        // Content 1000 high in a 400 view leaves 600 to scroll.
        scrollRect.content.sizeDelta = new Vector2(300f, 1000f);

        // Built on the next click: the list is put at its top at once, not first at its bottom.
        online.OnNextClicked();
        RunUntil(() => CollectionButton(online) != null);
        // 1 is the top of a vertical ScrollRect; over 0.95 means it did not open at the bottom.
        Assert.True(scrollRect.verticalNormalizedPosition > 0.95f);
        Assert.Empty(errors);
    }
}
