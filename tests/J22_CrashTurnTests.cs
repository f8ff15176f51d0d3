using UnityEngine;
using Xunit;

public class J22_CrashTurnTests : SkateTest
{
    [Fact]
    public void J22_Crash_LandingInATrickFaintsAndEndFaintPutsTheRiderBack()
    {
        Play();
        Press("Pass", 1);
        EngineHost.RunFrames(30);
        Ollie();
        TrickStick(1, 0);
        EngineHost.RunFrames(5);
        TrickStick(-1, 0);
        RunUntilLanded();
        // An Indy, then the Airwalk still held at the landing: the rider falls as a ragdoll and the run is lost.
        Assert.Equal(1, Rider.faint);
        Assert.False(Rider.isSkating);
        Assert.True(Rider.animatedCharacter.isRagdoll);
        Assert.Equal("FAILED", game.labelMessage.text);
        Assert.Equal("-100", game.labelSubmessage.text);
        TrickStick(0, 0);

        // Two seconds later he gets up, back on his board at the start.
        EngineHost.RunFrames(60);
        Assert.True(Rider.HasCrashed());
        RunUntil(() => !Rider.HasCrashed(), 120);
        EngineHost.RunFrame();
        Assert.True(Rider.isSkating);
        Assert.False(Rider.animatedCharacter.isRagdoll);
        Assert.InRange(Vector3.Distance(game.startPositionPlayer1.position, Board.transform.position), 0f, 0.5f);
        Assert.Equal(0, game.score.Value);
        Assert.Empty(errors);
    }

    [Fact]
    public void J22_Match_ACrashPassesTheTurnAndRampsChangeHands()
    {
        PhotonPlayer ann = StartMatch(GameMode.Domination);
        NetworkManager nm = NetworkManager.Instance;
        DominationData ramp = Object.FindObjectOfType<DominationData>();
        Assert.True(game.IsTakeOverMode() && nm.localPlayer.hasTurn && !nm.opponentPlayer.hasTurn);
        Assert.True(game.opponentPlayerSkater.skater.isWatching);

        // Ann holds the ramp with 50 points.
        PhotonStandIn.SendRpcFromRemote(ann, 998, "SetDomination", "Ramp1", 50, true);
        EngineHost.RunFrames(2);
        Assert.True(ramp.isOpponentOwner);
        Assert.Equal("50", Global.global.hud.playerInfoOpponent.labelScore.text);
        Assert.Equal(GameProfile.Instance.colorDominationTeamOpponent, ramp.scoreShield.scoreText.color);

        // Past the ramp (x 60), a 100 point Indy takes it over: its points are the score, and the take-over gives extra time.
        Steer(1, 0);
        RunUntil(() => Board.transform.position.x > 63f, 1500);
        Steer(0, 0);
        float time = game.time;
        OllieTrick(1, 0);
        RunUntil(() => ramp.isLocalOwner, 60);
        Assert.False(ramp.isOpponentOwner);
        Assert.True(ramp.rampScore >= 100);
        Assert.Equal(ramp.rampScore, game.score.Value);
        Assert.Equal(0, game.opponentScore);
        Assert.Equal(ramp.rampScore.ToString(), ramp.scoreShield.scoreText.text);
        Assert.True(game.time > time + 20f);
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "SetDomination" && (int)r.args[1] == ramp.rampScore && (bool)r.args[2]);
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "OnExtraTime");

        // A crash: two seconds down, then the turn passes to Ann (her skater rides, ours watches).
        Ollie();
        TrickStick(-1, 0);
        RunUntilLanded();
        TrickStick(0, 0);
        Assert.True(Rider.HasCrashed());
        RunUntil(() => nm.opponentPlayer.hasTurn, 600);
        Assert.False(nm.localPlayer.hasTurn);
        Assert.True(Rider.isWatching && !Rider.HasCrashed());
        Assert.False(game.opponentPlayerSkater.skater.isWatching);
        Assert.True(Global.global.hud.isOpponentTurn);
        Assert.InRange(Vector3.Distance(game.startPositionPlayer1.position, Board.transform.position), 0f, 0.5f);
        time = game.time;
        EngineHost.RunFrames(60);
        Assert.Equal(time, game.time);

        // Ann ends her turn: it is ours again.
        PhotonStandIn.SendRpcFromRemote(ann, 998, "OnRequestTurnChange");
        RunUntil(() => nm.localPlayer.hasTurn, 10);
        Assert.False(Rider.isWatching || Global.global.hud.isOpponentTurn);
        EngineHost.RunFrames(30);
        Assert.True(game.time < time);
        Assert.Empty(errors);
    }
}
