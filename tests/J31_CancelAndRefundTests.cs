using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J31_CancelAndRefundTests : MatchTest
{
    // Cancelling a random search goes back to the events; a wait of more than 7.5 s is recorded as a player event.
    [Theory]
    [InlineData(10f, true)]
    [InlineData(2f, false)]
    public void J31_CancelMatchmaking_LeavesTheRoomAndRecordsLongWaits(float seconds, bool recorded)
    {
        OpenOnlineEvents().OnNextClicked();
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        // 10 s is above the 7.5 s threshold and 2 s below it.
        EngineHost.RunFor(seconds);
        match.OnBackClicked();
        RunUntilOpen<MenuOnlineChallenges>();
        Assert.False(PhotonNetwork.inRoom);
        // The player event is recorded a few frames after leaving the room.
        EngineHost.RunFrames(5);
        PlayFabServerStandIn.PlayerEvent cancel = PlayFabServerStandIn.playerEvents.LastOrDefault(e => e.EventName == "player_cancelled_matchmaking");
        Assert.Equal(recorded, cancel != null);
        if (recorded)
        {
            Assert.Equal(0, cancel.Body["Rank"]);
            Assert.Equal(3, cancel.Body["MatchRating"]);
            Assert.Equal("event_park", cancel.Body["Event"]);
        }
    }

    // The rival leaves before the start: after our fee was paid it is returned (FinishedEvent of a 0:0 match); before, nothing was charged.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J31_OpponentLeavesBeforeTheStart_TheFeeComesBack(bool afterPaying)
    {
        ServerChargesFees();
        OpenOnlineEvents().OnNextClicked();
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        rival = PhotonStandIn.AddRemotePlayer("Rival", RivalProps());
        // Either the fee was charged or the opponent was only seen; both paths must end with
        // nothing lost.
        if (afterPaying) RunUntil(() => Net.localPlayer.paidFee);
        else RunUntil(() => Net.opponentPlayer != null);
        PhotonStandIn.RemoveRemotePlayer(rival);
        RunUntil(() => match.buttonBack.gameObject.activeSelf);
        EngineHost.RunFor(1f);

        Assert.Equal("Sorry, had to leave!", match.speechBubbleText.text);
        Assert.Equal("0", match.labelPot.text);
        // The own coins show the 50 fee returned, and the pot is emptied.
        Assert.Equal("50", match.playerPreviewNodeOwn1vs1.labelCoins.text);
        PlayFabServerStandIn.CloudScriptCall finished = PlayFabServerStandIn.cloudScriptCalls.LastOrDefault(c => c.FunctionName == "FinishedEvent");
        Assert.Equal(afterPaying, finished != null);
        // StartEvent, which charges the fee, runs only on the paid path.
        Assert.Equal(afterPaying, PlayFabServerStandIn.cloudScriptCalls.Any(c => c.FunctionName == "StartEvent"));
        if (afterPaying)
        {
            Dictionary<string, object> args = (Dictionary<string, object>)finished.Args;
            Assert.Equal(0, args["Score"]);
            Assert.Equal(0, args["ScoreOpponent"]);
            Assert.Equal(50, args["Pot"]);
            Assert.True(Profile.multiplayerResult.resultHandled);
        }
        match.OnBackClicked();
        RunUntilOpen<MenuOnlineChallenges>();
    }
}
