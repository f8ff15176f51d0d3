using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J24_ReplayTests : SkateTest
{
    [Fact]
    public void J24_Replay_PlaysTheLastFramesBackAndReturnsToTheSummary()
    {
        Play();
        game.roundTime = 6f;
        // The board's place at each frame of the round (the Recorder records at the end of each frame while the round runs).
        List<Vector3> ridden = new List<Vector3>();
        Steer(1, 0);
        for (EngineHost.RunFrame(); game.endRun < 3; EngineHost.RunFrame()) ridden.Add(Board.transform.position);
        Assert.True(game.recorder.wrapped);
        // Seconds on the summary: the board rolls on, unrecorded.
        MenuSummary summary = RunUntilOpen<MenuSummary>();
        EngineHost.RunFor(2f);
        Vector3 live = Board.transform.position;
        Assert.True(live.x > ridden[ridden.Count - 1].x + 1f);

        // The replay starts at the oldest of the 300 frames kept, the game and the rider's animation stopped.
        Global.global.hud.OnRecordClicked();
        Assert.True(Game.playbackModeActive);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Rider.GetComponent<Animator>().enabled);
        Assert.Same(Global.global.hud.menuRecord, Manager.CurrentMenu);
        int oldest = ridden.Count - Defs.recordFrames;
        Assert.Equal(ridden[oldest], Board.transform.position);

        // It plays on frame by frame at the recorded pace.
        EngineHost.RunFrames(60);
        int at = game.recorder.PlaybackPosition();
        Assert.InRange(at, 55, 61);
        Assert.Equal(ridden[oldest + at], Board.transform.position);
        Assert.True(Board.transform.position.x > ridden[oldest].x + 1f);

        // Closed, everything is back where it was and the summary shows again.
        Global.global.hud.OnRecordClicked();
        Assert.False(Game.playbackModeActive);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Rider.GetComponent<Animator>().enabled);
        Assert.Equal(live, Board.transform.position);
        Assert.Same(summary, RunUntilOpen<MenuSummary>());

        // Opened again, it starts at the same oldest frame.
        Global.global.hud.OnRecordClicked();
        Assert.Equal(ridden[oldest], Board.transform.position);
        Global.global.hud.OnRecordClicked();
        Assert.Empty(errors);
    }
}
