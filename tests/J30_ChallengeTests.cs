using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J30_ChallengeTests : MatchTest
{
    // The rival is a friend of the player (a PlayFab account) whose chat status is online (2) or offline (0).
    FriendEntry OpenFriends(MenuOnlineChallenges online, int chatStatus)
    {
        // Set before the list opens, so the row is built for this status.
        PhotonStandIn.SetChatUserStatus(rivalId, chatStatus);
        online.OnPlayWithFriendClicked();
        // The rival is the only friend, so exactly one row is expected.
        RunUntil(() => online.scrollRectFriends.content.childCount == 1);
        FriendEntry entry = online.scrollRectFriends.content.GetChild(0).GetComponent<FriendEntry>();
        // The chat status reaches the row after the row is built.
        RunUntil(() => entry.chatFriend != null && entry.chatFriend.onlineStatus == chatStatus);
        return entry;
    }

    MenuOnlineChallenges OpenWithFriend()
    {
        rivalId = PlayFabServerStandIn.AddPlayer("Rival").PlayFabId;
        StartGame();
        PlayFabServerStandIn.currentPlayer.Friends.Add(rivalId);
        MenuOnlineChallenges online = OpenOnline();
        online.OnNextClicked();
        // The selected event must have joined its lobby before a test goes on.
        RunUntil(() => online.selectedEventConfiguration != null && online.selectedEventConfiguration.joinedLobby);
        return online;
    }

    [Fact]
    public void J30_ChallengeOnlineFriend_SendsTheRequestAndWaitsInItsRoom()
    {
        MenuOnlineChallenges online = OpenWithFriend();
        FriendEntry entry = OpenFriends(online, 2);
        Assert.Equal("CHALLENGE", entry.labelChallenge.text);
        Click(entry.buttonChallenge);
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        PhotonStandIn.SentPrivateMessage sent = PhotonStandIn.SentPrivateMessages.Last(m => m.target == rivalId);
        // The message is an object[]: [0] is the type name, [1] a dictionary holding "uid" and the
        // request's "data".
        Dictionary<string, object> data = (Dictionary<string, object>)((Dictionary<string, object>)((object[])sent.message)[1])["data"];
        Assert.Equal("ChallengeRequest", ((object[])sent.message)[0]);
        Assert.Equal("event_park_1", data["UniqueEventID"]);
        Assert.Equal(50, data["Fee"]);
        // The sender waits in the room it named in the request, so an accepting rival meets it
        // there.
        Assert.Equal(data["UniqueRoomID"], PhotonNetwork.room.Name);
        Assert.Equal("CHALLENGE", match.labelHeaderSmall.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void J30_ChallengedFriendRejects_TheReasonShowsAndTheMenuGoesBack()
    {
        MenuOnlineChallenges online = OpenWithFriend();
        Click(OpenFriends(online, 2).buttonChallenge);
        MenuMatch match = RunUntilOpen<MenuMatch>();
        PhotonStandIn.SentPrivateMessage sent = PhotonStandIn.SentPrivateMessages.Last(m => m.target == rivalId);
        // The refusal must carry the request's uid to be matched to it.
        string uid = (string)((Dictionary<string, object>)((object[])sent.message)[1])["uid"];
        PhotonStandIn.SendPrivateMessageFromRemote(rivalId, new object[] { "ChallengeIgnore",
            new Dictionary<string, object> { { "uid", uid }, { "reason", "Insufficient coins for opponent" } } });
        RunUntil(() => match.challengeRejected);
        // The refusal's reason replaces the rival's name on the match screen.
        Assert.Equal("Insufficient coins for opponent", match.playerPreviewNodeOther1vs1.labelName.text);
        RunUntilOpen<MenuOnlineChallenges>();
        Assert.False(PhotonNetwork.inRoom);
        // A rejected request is not withdrawn again.
        Assert.DoesNotContain(PhotonStandIn.SentPrivateMessages, m => m.message is object[] && (string)((object[])m.message)[0] == "ChallengeAbort");
    }

    [Fact]
    public void J30_ChallengeOfflineFriend_SendsAnInvitationPush()
    {
        MenuOnlineChallenges online = OpenWithFriend();
        FriendEntry entry = OpenFriends(online, 0);
        Assert.Equal("INVITE", entry.labelChallenge.text);
        Click(entry.buttonChallenge);
        // An offline friend gets a push through cloud script instead of a private message.
        RunUntil(() => PlayFabServerStandIn.cloudScriptCalls.Any(c => c.FunctionName == "SendChallengeRequestInvitationPush"));
        // Assumes the push was the latest cloud script call.
        Assert.Equal(rivalId, ((Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last().Args)["PlayerID"]);
        Assert.Equal("WAITING...", entry.labelChallenge.text);
        Assert.DoesNotContain(PhotonStandIn.SentPrivateMessages, m => m.target == rivalId);
        Assert.Same(online, Manager.CurrentMenu);
    }

    // The rival challenges the player in the event (its fee 50): the request pops up where challenges may show.
    MenuOnlineChallenges ReceiveChallenge(MenuOnlineChallenges online = null)
    {
        // A test that already prepared a menu passes it in; otherwise a fresh one is opened.
        online = online ?? OpenWithFriend();
        Dictionary<string, object> data = new Dictionary<string, object> { { "UniqueEventID", "event_park_1" }, { "UniqueRoomID", "room42" },
            { "Fee", 50 }, { "SenderRank", 2 }, { "SenderCountry", "DE" } };
        PhotonStandIn.SendPrivateMessageFromRemote(rivalId, new object[] { "ChallengeRequest",
            new Dictionary<string, object> { { "uid", "u1" }, { "name", "Rival" }, { "data", data } } });
        return online;
    }

    static string Rejection()
    {
        // The latest refusal sent, or null when none was sent.
        PhotonStandIn.SentPrivateMessage m = PhotonStandIn.SentPrivateMessages.LastOrDefault(x => x.message is object[] && (string)((object[])x.message)[0] == "ChallengeIgnore");
        return m == null ? null : (string)((Dictionary<string, object>)((object[])m.message)[1])["reason"];
    }

    [Fact]
    public void J30_AcceptedChallenge_JoinsTheSendersRoom()
    {
        ReceiveChallenge();
        MenuChallengeRequest request = RunUntilOpen<MenuChallengeRequest>();
        Assert.Equal("Rival", request.labelName.text);
        Assert.Equal("50", request.labelPrice.text);
        request.OnAcceptClicked();
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        Assert.Equal("room42", PhotonNetwork.room.Name);
        Assert.Equal("CHALLENGE", match.labelHeaderSmall.text);
        Assert.Null(Rejection());
    }

    [Theory]
    [InlineData("ignore", "Rejected")]
    [InlineData("locked", "Event is locked for opponent")]
    [InlineData("coins", "Insufficient coins for opponent")]
    public void J30_RefusedChallenge_TellsTheSenderWhy(string why, string reason)
    {
        // Raises the event's LockRank from 0 to 3, above a new player's rank 0. The request is
        // then refused without being shown.
        if (why == "locked") PlayFabServerStandIn.titleData["EventCollections"] = PlayFabServerStandIn.titleData["EventCollections"].Replace("\"LockRank\":0", "\"LockRank\":3");
        // The shortage shows only when the server prepares the event, so the request opens and the
        // refusal follows the accept.
        if (why == "coins") PlayFabServerStandIn.SetCloudScriptAnswer("PrepareStartEvent", a => new Dictionary<string, object> { { "InsufficientFunds", true } });
        ReceiveChallenge();
        if (why == "locked")
        {
            RunUntil(() => Rejection() != null);
            Assert.False(Manager.menuChallengeRequest.IsOpen);
        }
        else
        {
            MenuChallengeRequest request = RunUntilOpen<MenuChallengeRequest>();
            if (why == "ignore") request.OnIgnoreClicked(); else request.OnAcceptClicked();
            RunUntil(() => Rejection() != null);
        }
        Assert.Equal(reason, Rejection());
        Assert.False(PhotonNetwork.inRoom);
        if (why == "coins") Assert.Equal("INSUFFICIENT COINS", RunUntilOpen<MenuShop>().labelHeaderSmall.text);
    }

    // The challenge's event is not the one shown: the scroller is still on its way back to it when the shop opens.
    [Fact]
    public void J30_TooFewCoinsWhileAnotherEventIsShown_TheEventsOpenAgainAfterTheShop()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("PrepareStartEvent", a => new Dictionary<string, object> { { "InsufficientFunds", true } });
        J26_OnlineEventsTests.SetEvents(J26_OnlineEventsTests.Permanent, J26_OnlineEventsTests.SecondEvent);
        MenuOnlineChallenges online = OpenWithFriend();
        // Moves the scroller to the second event, so the challenge's event is not the one shown.
        online.selectedEventConfigurationNode.OnNextEventClicked();
        RunUntil(() => online.selectedEventConfiguration.UniqueEventID == "event_park_2");
        ReceiveChallenge(online);
        RunUntilOpen<MenuChallengeRequest>().OnAcceptClicked();
        RunUntilOpen<MenuShop>().OnBackClicked();
        // Game mode button 2 leads back to the online challenges.
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        RunUntilOpen<MenuOnlineChallenges>();
        RunUntil(() => online.buttonNext.interactable && online.buttonLabelNext.text == "PLAY");
        Assert.Equal(2, online.scrollViewEvents.content.childCount);
        // The selected node must sit inside the scroll view again, not be left elsewhere by the
        // interrupted scroll.
        Assert.Same(online.scrollViewEvents.content, online.selectedEventConfigurationNode.transform.parent);
        Assert.Empty(errors);
    }
}
