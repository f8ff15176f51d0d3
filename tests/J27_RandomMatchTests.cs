using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Online match helpers: the opponent is a remote player the test adds to the room and speaks for through the
// Photon stand-in, in the game's own protocol (NetworkManager's view 999 "OnRPC", GameSynchronizer's view 998).
public abstract class MatchTest : GameTest
{
    protected PhotonPlayer rival;
    protected static NetworkManager Net { get { return NetworkManager.Instance; } }

    // The server's StartEvent takes the fee (as PrepareStartEvent checks it) and reports the new balance.
    protected static void ServerChargesFees()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("StartEvent", a =>
        {
            PlayFabServerStandIn.Player p = PlayFabServerStandIn.currentPlayer;
            p.Currency["CN"] -= Convert.ToInt32(((Dictionary<string, object>)a)["Fee"]);
            return new Dictionary<string, object> { { "VirtualCurrency", new Dictionary<string, int> { { "CN", p.Currency["CN"] } } } };
        });
    }

    // Main menu -> game modes -> online events.
    protected MenuOnlineChallenges OpenOnline()
    {
        StartGame().OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        return RunUntilOpen<MenuOnlineChallenges>();
    }

    // The online events past the welcome (CONTINUE), until the event's lobby is joined (Play on).
    protected MenuOnlineChallenges OpenOnlineEvents()
    {
        MenuOnlineChallenges online = OpenOnline();
        if (online.panelWelcome.gameObject.activeSelf) online.OnNextClicked();
        RunUntil(() => online.buttonNext.interactable && online.buttonLabelNext.text == "PLAY");
        return online;
    }

    protected string rivalId = "RIVAL1";
    protected Hashtable RivalProps() { return new Hashtable { { "PlayFabID", rivalId }, { "Rank", 2 }, { "Country", "DE" } }; }

    // Play -> MenuMatch hosts a room (no room in the lobby) -> the rival joins and pays -> the level of the event loads.
    protected Game EnterMatch()
    {
        ServerChargesFees();
        OpenOnlineEvents().OnNextClicked();
        RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        rival = PhotonStandIn.AddRemotePlayer("Rival", RivalProps());
        RunUntil(() => Net.localPlayer != null && Net.localPlayer.paidFee);
        PhotonStandIn.SendRpcFromRemote(rival, 999, "OnRPC", "Paid", null);
        RunUntil(() => SceneManager.GetActiveScene().name == "Plaza" && Global.global.game.localPlayerSkater != null, 900);
        // Level frames are slow here: longer ones for the same game time.
        EngineHost.frameDeltaTime = 0.05f;
        return Global.global.game;
    }

    // The rival leaves the level before the start: the local player wins by give-up and the result menu opens.
    protected MenuMatchResult WinByGiveUp()
    {
        EnterMatch();
        Rpc("OnLeaveGame");
        return RunUntilOpen<MenuMatchResult>(900);
    }

    protected void Rpc(string method, params object[] args) { PhotonStandIn.SendRpcFromRemote(rival, 998, method, args); }

    // The rival's skater appears, both skip the intro, count down and get ready: the match runs, the local player's turn.
    protected Game PlayMatch()
    {
        Game game = EnterMatch();
        PhotonStandIn.InstantiateFromRemote(rival, "PlayerSkater", new Vector3(0, 0.3f, 10), Quaternion.identity, new object[] { 0, 0 });
        RunUntil(() => game.opponentPlayerSkater != null && Net.localPlayer.hasTurn);
        Global.global.hud.menuPrepare.OnPlayClicked();
        Rpc("OnSkipIntro");
        RunUntil(() => Net.localPlayer.isReady);
        Rpc("OnPlayerReady");
        RunUntil(() => game.start == 1);
        return game;
    }
}

public class J27_RandomMatchTests : MatchTest
{
    static Dictionary<string, object> LastCall(string function)
    {
        return (Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == function).Args;
    }

    [Fact]
    public void J27_RandomMatch_HostsARoomChargesTheFeeAndLoadsTheEventLevel()
    {
        ServerChargesFees();
        MenuOnlineChallenges online = OpenOnlineEvents();
        EventCollection collection = online.selectedEventCollection;
        online.OnNextClicked();
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        // No room in the lobby: the rules ran out, so this player hosts one, listed with its rank plus equipment balance (0 + 3).
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(3, PhotonNetwork.room.CustomProperties["C0"]);
        Assert.Equal("event_park_1", PhotonNetwork.lobby.Name);
        Assert.False(collection.IsNew());

        rival = PhotonStandIn.AddRemotePlayer("Rival", RivalProps());
        RunUntil(() => Net.localPlayer != null && Net.localPlayer.paidFee);
        Assert.Equal("Rival", match.playerPreviewNodeOther1vs1.labelName.text);
        Assert.Equal(50, LastCall("StartEvent")["Fee"]);
        Assert.Equal("Random", LastCall("StartEvent")["EventReason"]);
        Assert.Equal("RIVAL1", LastCall("StartEvent")["OpponentID"]);
        Assert.Equal(450, Account.userProfile.coins);
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "OnRPC" && (string)r.args[0] == "Paid");

        PhotonStandIn.SendRpcFromRemote(rival, 999, "OnRPC", "Paid", null);
        RunUntil(() => SceneManager.GetActiveScene().name == "Plaza" && Global.global.game.localPlayerSkater != null, 900);
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "OnRPC" && (string)r.args[0] == "NegotiateMatchProperties");
        Assert.Equal(GameMode.Domination, Profile.selectedGameModeDefinition.gameMode);
        Assert.Equal("MenuMatchResult", Profile.returnToMenuAfterGame);
        Assert.True(Net.IsMultiPlayer());
        Assert.Empty(errors);
    }

    // MatchMaker's rules (rank 3 here): first rooms ranked 1..5, then -97..103; past them this player hosts its own room.
    [Theory]
    [InlineData(4, true)]
    [InlineData(50, true)]
    [InlineData(200, false)]
    public void J27_MatchMaker_JoinsARoomInARulesRankRangeElseHosts(int roomRank, bool joins)
    {
        PhotonStandIn.AddRoom("waiting", new TypedLobby("event_park_1", LobbyType.SqlLobby), new Hashtable { { "C0", roomRank } }, "Other", RivalProps());
        OpenOnlineEvents().OnNextClicked();
        RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        Assert.Equal(joins, PhotonNetwork.room.Name == "waiting");
        Assert.Equal(!joins, PhotonNetwork.isMasterClient);
        Assert.Equal(joins, Net.opponentPlayer != null && Net.opponentPlayer.playFabId == "RIVAL1");
    }

    [Fact]
    public void J27_TooFewCoins_OpensTheShopOnCoins()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("PrepareStartEvent", a => new Dictionary<string, object> { { "InsufficientFunds", true } });
        OpenOnlineEvents().OnNextClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        Assert.Equal("INSUFFICIENT COINS", shop.labelHeaderSmall.text);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void J27_FeeRefusedAtTheStart_CancelsBeforePaying()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("StartEvent", a => new Dictionary<string, object> { { "InsufficientFunds", true } });
        OpenOnlineEvents().OnNextClicked();
        MenuMatch match = RunUntilOpen<MenuMatch>();
        RunUntil(() => PhotonNetwork.inRoom);
        rival = PhotonStandIn.AddRemotePlayer("Rival", RivalProps());
        RunUntil(() => match.buttonBack.gameObject.activeSelf && PlayFabServerStandIn.cloudScriptCalls.Any(c => c.FunctionName == "StartEvent"));
        Assert.Equal("Sorry, had to leave!", match.speechBubbleText.text);
        Assert.False(Net.localPlayer.paidFee);
        Assert.DoesNotContain(PhotonStandIn.SentRpcs, r => r.method == "OnRPC" && (string)r.args[0] == "Paid");
    }
}
