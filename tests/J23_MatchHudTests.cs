using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J23_MatchHudTests : SkateTest
{
    [Fact]
    public void J23_MatchHud_ClockPauseEndOfRoundSummaryAndRestart()
    {
        Play();
        HUD hud = Global.global.hud;
        Assert.Equal(120f, game.roundTime);
        game.roundTime = 4f;
        EngineHost.RunFrames(60);
        Assert.InRange(game.time, 2.9f, 3.1f);
        Assert.Equal("0:0" + (int)game.time, hud.playerInfoLocal.labelTime.text);

        // Pause: time stands still (and the replay records nothing) until Resume.
        hud.OnPauseClicked();
        RunUntilOpen<MenuPause>(60);
        float time = game.time;
        int recorded = game.recorder.writePos;
        EngineHost.RunFrames(30);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(time, game.time);
        Assert.Equal(recorded, game.recorder.writePos);
        hud.menuPause.OnResumeClicked();
        EngineHost.RunFrames(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Global.global.isPaused || hud.menuPause.IsOpen);
        Assert.InRange(game.time, time - 0.6f, time - 0.4f);

        // A trick scored, then the time runs out: the round ends and the summary shows the score.
        OllieTrick(1, 0);
        RunUntil(() => game.endRun == 3, 300);
        Assert.Equal(0f, game.time);
        Assert.Equal(100, game.score.Value);
        MenuSummary summary = RunUntilOpen<MenuSummary>();
        Assert.Equal("100", summary.labelScore.text);
        Assert.Equal("0:00", hud.playerInfoLocal.labelTime.text);
        Assert.False(hud.buttonPause.gameObject.activeSelf);

        // Restart loads the level anew, back at the start menu with the whole time.
        summary.OnRestartClicked();
        RunUntilOpen<MenuPrepare>();
        Assert.NotSame(game, Global.global.game);
        Assert.Equal(0, Global.global.game.start);
        Assert.Equal(120f, Global.global.game.time);
        Assert.Empty(errors);
    }

    [Fact]
    public void J23_MatchHud_InAMatchTheOpponentClockAndBothScoresShow()
    {
        PhotonPlayer ann = StartMatch(GameMode.Training);
        HUD hud = Global.global.hud;
        Assert.True(hud.isMultiplayerGame && hud.playerInfoOpponent.gameObject.activeSelf);
        PhotonStandIn.SendRpcFromRemote(ann, 998, "SetPlayTime", 95);
        EngineHost.RunFrames(2);
        Assert.Equal("1:35", hud.playerInfoOpponent.labelTime.text);

        // Our time runs out: our final score goes to Ann and the turn is hers; no summary before she finishes.
        game.roundTime = 1f;
        RunUntil(() => game.endRun == 3, 200);
        Assert.Contains(PhotonStandIn.SentRpcs, r => r.method == "OnFinalScore" && (int)r.args[0] == 0);
        RunUntil(() => NetworkManager.Instance.opponentPlayer.hasTurn, 10);
        Assert.False(hud.menuSummaryMultiplayer.IsOpen);

        PhotonStandIn.SendRpcFromRemote(ann, 998, "OnFinalScore", 300);
        MenuSummaryMultiplayer summary = RunUntilOpen<MenuSummaryMultiplayer>();
        Assert.Equal("0", summary.labelScore.text);
        Assert.Equal("300", summary.labelScoreOpponent.text);
        Assert.Equal("YOU LOSE", summary.labelResult.text);
        Assert.Equal("300", hud.playerInfoOpponent.labelScore.text);
        Assert.Equal(MultiplayerResult.Reason.MatchEnd, Profile.multiplayerResult.reason);
        Assert.Empty(errors);
    }

    // The bubble's animation sounds it once fully visible and removes it at its end; then the next queued bubble shows.
    [Fact]
    public void J23_RewardBubble_ShowsTheRewardTheTutorialUnlocks()
    {
        GameEngineItemDefinition reward = Profile.rewardDefinitions.Find(r => r.itemID == "reward_played_tutorial");
        Assert.False(reward.unlocked);
        StartLevel(GameMode.Tutorial);
        HUD hud = Global.global.hud;
        RewardBubble bubble = hud.activeRewardBubble;
        Assert.NotNull(bubble);
        Assert.Same(reward, bubble.rewardItem);
        Assert.True(bubble.gameObject.activeSelf);
        Assert.Equal("Tutorial", bubble.rewardText.text);
        Assert.Empty(hud.rewardBubbles);

        hud.ShowRewardBubble(Profile.rewardDefinitions.Find(r => r.itemID == "reward_opened_rewards_menu"));
        EngineHost.RunFor(1f);
        Assert.True(bubble.GetComponent<AudioSource>().isPlaying);
        Assert.Same(bubble, hud.activeRewardBubble);
        EngineHost.RunFor(2.5f);
        Assert.True(bubble == null);
        Assert.Equal("Rewards", hud.activeRewardBubble.rewardText.text);
        Assert.Empty(errors);
    }

    // A level started while no game mode is selected plays as free ride (Game.Awake): the HUD comes up and the round runs.
    [Fact]
    public void J23_MatchHud_LevelStartedWithNoModeSelectedPlaysAsFreeRide()
    {
        StartGame();
        Assert.Null(Profile.selectedGameModeDefinition);
        LevelDefinition level = Profile.levelDefinitions.Find(l => l.isFreeRideLevel);
        Manager.StartGame(Manager.CurrentMenu, level.sceneName);
        RunUntil(() => SceneManager.GetActiveScene().name == level.sceneName && Global.global.game.skater != null);
        game = Global.global.game;
        Assert.False(game.isTutor);
        Global.global.hud.menuPrepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        EngineHost.RunFrames(30);
        Assert.Equal((int)game.time / 60 + ":" + ((int)game.time % 60).ToString("00"), Global.global.hud.playerInfoLocal.labelTime.text);
        Assert.Empty(errors);
    }
}
