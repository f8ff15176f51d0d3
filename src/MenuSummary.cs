using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-player end of run (HUD.ShowSummary): the score, then restart or back to the menu.
/// </summary>
public class MenuSummary : Menu
{
    public Text labelScore;

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        labelScore.text = Global.global.game.score.Value.ToString();
    }

    public void OnRestartClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.Restart();
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.hud.OnBackToMenu(null);
    }
}
