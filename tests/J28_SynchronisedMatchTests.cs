using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J28_SynchronisedMatchTests : MatchTest
{
    static bool Sent(string method) { return PhotonStandIn.SentRpcs.Any(r => r.method == method); }

    [Fact]
    public void J28_SynchronisedMatch_MirrorsStartTurnsScoresAndEnd()
    {
        Game game = EnterMatch();
        // A 3 s round lets the local time run out within the test.
        game.roundTime = 3f;
        HUD hud = Global.global.hud;
        // The rival's skater appears as if instantiated by the remote player.
        PhotonStandIn.InstantiateFromRemote(rival, "PlayerSkater", new Vector3(0, 0.3f, 10), Quaternion.identity, new object[] { 0, 0 });
        RunUntil(() => game.opponentPlayerSkater != null && Net.localPlayer.hasTurn);
        Assert.True(Sent("OnAllPlayersCreated"));
        Assert.False(Net.opponentPlayer.hasTurn);

        // The countdown starts once both skipped the intro; the match once both are ready.
        hud.menuPrepare.OnPlayClicked();
        EngineHost.RunFrames(10);
        Assert.True(Sent("OnSkipIntro"));
        // The countdown waits for the opponent's OnSkipIntro.
        Assert.False(Sent("OnStartCountdown"));
        Rpc("OnSkipIntro");
        RunUntil(() => Net.localPlayer.isReady);
        Assert.True(Sent("OnStartCountdown"));
        // Silence from the waiting opponent shows his connection issue; his heartbeat clears it.
        RunUntil(() => hud.playerInfoOpponent.connectIssue.gameObject.activeSelf);
        Rpc("OnHeartbeat");
        RunUntil(() => !hud.playerInfoOpponent.connectIssue.gameObject.activeSelf);
        // start stays 0 until the opponent is ready.
        Assert.Equal(0, game.start);
        Rpc("OnPlayerReady");
        RunUntil(() => game.start == 1);
        Assert.True(Sent("OnStartMatch"));

        // The local time runs out: final score and turn change; the opponent plays.
        RunUntil(() => Net.opponentPlayer.hasTurn);
        Assert.True(Net.localPlayer.hasFinished);
        // Time over sends a play time of 0.
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "SetPlayTime" && (int)r.args[0] == 0);
        // The opponent's trick and domination RPCs: the score label shows the 700, the message the
        // +300.
        Rpc("SetTrickTextAllTricksEnd", 300, 300, 300, false, 1, 0);
        Rpc("SetDomination", "Ramp1", 700, true);
        Rpc("SetPlayTime", 0);
        RunUntil(() => hud.playerInfoOpponent.labelScore.text == "700");
        Assert.Equal("+300", game.labelMessage.text);
        Assert.True(Net.opponentPlayer.timeOver);
        // The opponent's final 700 beats the local score: neither win nor draw.
        Rpc("OnFinalScore", 700);
        RunUntil(() => Manager.CurrentMenu is MenuSummaryMultiplayer);
        MultiplayerResult result = Profile.multiplayerResult;
        Assert.Equal(MultiplayerResult.Reason.MatchEnd, result.reason);
        Assert.False(result.win || result.draw);
        Assert.Equal(700, result.opponentScore.Value);
        Assert.Equal("YOU LOSE", ((MenuSummaryMultiplayer)Manager.CurrentMenu).labelResult.text);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J28_GiveUp_EndsTheMatchForTheOneWhoGaveUp(bool local)
    {
        PlayMatch();
        if (local) Global.global.hud.menuPause.OnBackToMenuClicked();
        else Rpc("OnLeaveGame");
        RunUntil(() => Profile.multiplayerResult != null);
        MultiplayerResult result = Profile.multiplayerResult;
        Assert.Equal(local ? MultiplayerResult.Reason.GiveUpLocal : MultiplayerResult.Reason.GiveUpOpponent, result.reason);
        // The one who gives up loses; only a local give-up costs XP and sends OnLeaveGame.
        Assert.Equal(!local, result.win);
        Assert.Equal(local, result.xpLoss);
        Assert.Equal(local, PhotonStandIn.SentRpcs.Any(r => r.method == "OnLeaveGame"));
        if (local) Assert.Equal(Scenes.MenuScene, SceneManager.GetActiveScene().name);
        else Assert.Equal("I give up!", Global.global.hud.playerInfoOpponent.speechBubble.text.text);
    }

    // A dropped connection gives the match up; the fee is refundable once the player played the title's MinSecondsPlayed.
    [Theory]
    [InlineData(1, true)]
    [InlineData(60, false)]
    public void J28_Disconnect_GivesUpRefundablyAfterMinimumPlay(int minSecondsPlayed, bool refundable)
    {
        // Replace needs the exact text "MinSecondsPlayed":30 in the title data, or it changes
        // nothing.
        PlayFabServerStandIn.titleData["GameConfiguration"] = PlayFabServerStandIn.titleData["GameConfiguration"].Replace("\"MinSecondsPlayed\":30", "\"MinSecondsPlayed\":" + minSecondsPlayed);
        PlayMatch();
        // 2 s played: over a MinSecondsPlayed of 1, under one of 60.
        EngineHost.RunFor(2f);
        PhotonStandIn.SetUnreachable(DisconnectCause.DisconnectByServerTimeout);
        RunUntil(() => Profile.multiplayerResult != null);
        MultiplayerResult result = Profile.multiplayerResult;
        Assert.Equal(MultiplayerResult.Reason.GiveUpLocal, result.reason);
        Assert.Equal(refundable, result.refundableDisconnect);
        Assert.True(Net.disconnectedInGame);
        RunUntil(() => PlayFabServerStandIn.playerEvents.Any(e => e.EventName == "player_disconnected"));
        Assert.Equal("DisconnectByServerTimeout", PlayFabServerStandIn.playerEvents.Last(e => e.EventName == "player_disconnected").Body["Cause"]);
        // Back in the menu the result books the refund (the fee back, no XP) or the loss.
        MenuMatchResult menu = RunUntilOpen<MenuMatchResult>(900);
        RunUntil(() => PlayFabServerStandIn.cloudScriptCalls.Any(c => c.FunctionName == "FinishedEvent"));
        System.Collections.Generic.Dictionary<string, object> args = (System.Collections.Generic.Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == "FinishedEvent").Args;
        // Pot 50 is the event fee; Result 1 marks the refund, 0 the loss.
        Assert.Equal(refundable ? 50 : 0, args["Pot"]);
        Assert.Equal(refundable ? 1 : 0, args["Result"]);
        Assert.Equal(0, args["XP"]);
        Assert.Equal(refundable ? "refunded 50" : "0", menu.previewOwn.labelCoins.text);
    }
}
