using UnityEngine;

/// <summary>
/// Pause menu pushed by HUD.OnPauseClicked (after Global.Pause): resume, restart, or leave the
/// level. Leaving a multiplayer match gives it up.
/// </summary>
public class MenuPause : Menu
{
    public void OnResumeClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.Resume();
        menuManager.PopMenu();
    }

    public void OnRestartClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.Restart();
    }

    public void OnBackToMenuClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.Resume();

        if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
        {
            // Tells the opponent, who wins by give-up.
            Global.global.gameSynchronizer.LeaveGame(0f, true);
        }
        else
        {
            Global.global.hud.OnBackToMenu(null);
        }
    }
}
