using UnityEngine;

/// <summary>
/// In-game start menu (HUD.ShowStartMenu): the player picks rider and board on panelConfigure, then
/// Play skips the intro and starts the countdown (Game.SkipIntro).
/// </summary>
public class MenuPrepare : Menu
{
    public PanelConfigure panelConfigure;

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        UpdatePanelConfiguration();
    }

    /// <summary>
    /// Shows the local skater's rider and board; also called when the opponent switches his.
    /// </summary>
    public void UpdatePanelConfiguration()
    {
        PlayerSkater playerSkater = Global.global.game.localPlayerSkater;
        if (playerSkater == null)
        {
            return;
        }

        SkateboardDefinition board = playerSkater.skateboard.GetSkateboardDefinition(playerSkater.skateboard.skateboardIndex);
        panelConfigure.labelSkater.text = playerSkater.skater.GetCharacterDefinition(playerSkater.skater.skaterIndex).itemName;
        panelConfigure.labelBoard.text = board.itemName;
        panelConfigure.ShowTestSticker(board.IsTestBoard());

        // The tutorial always rides the first rider and board (Stick/Skateboard pick index 0).
        bool canSwitch = !Global.global.game.isTutor;
        panelConfigure.buttonSkaterNext.interactable = canSwitch;
        panelConfigure.buttonSkaterPrev.interactable = canSwitch;
        panelConfigure.buttonBoardNext.interactable = canSwitch;
        panelConfigure.buttonBoardPrev.interactable = canSwitch;
    }

    public void OnSkaterNextClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.game.localPlayerSkater.SwitchToNextAnimatedCharacter();
        UpdatePanelConfiguration();
    }

    public void OnSkaterPrevClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.game.localPlayerSkater.SwitchToPrevAnimatedCharacter();
        UpdatePanelConfiguration();
    }

    public void OnBoardNextClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.game.localPlayerSkater.SwitchToNextSkateboard();
        UpdatePanelConfiguration();
    }

    public void OnBoardPrevClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        Global.global.game.localPlayerSkater.SwitchToPrevSkateboard();
        UpdatePanelConfiguration();
    }

    public void OnPlayClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(null);
        Global.global.game.SkipIntro();
    }
}
