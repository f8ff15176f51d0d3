using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Multiplayer end of match (HUD.ShowSummary once both players finished or one left): both scores
/// and the outcome. Continue leaves the level for the menu scene, which shows MenuMatchResult.
/// </summary>
public class MenuSummaryMultiplayer : Menu
{
    public Text labelScore;
    public Text labelScoreOpponent;
    public Text labelResult;

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        int score = Global.global.game.score.Value;
        int scoreOpponent = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.score.Value;
        labelScore.text = score.ToString();
        labelScoreOpponent.text = scoreOpponent.ToString();

        MultiplayerResult result = GameEngineSingleton<GameProfile>.Instance.multiplayerResult;
        if (result != null && result.draw)
        {
            labelResult.text = "DRAW";
        }
        else if (result != null ? result.win : score > scoreOpponent)
        {
            labelResult.text = "YOU WIN";
        }
        else
        {
            labelResult.text = "YOU LOSE";
        }

        // GameSynchronizer.RecoverBackgroundVolume goes back to this level while the summary is open.
        GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundSummaryVolume, 0.5f);
    }

    public void OnContinueClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.gameSynchronizer.LeaveGame();
    }
}
