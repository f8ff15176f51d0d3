using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J18_TutorialTests : MatchTest
{
    // The main menu's play, then the tutorial tile: runs until the tutorial level shows its first dialog.
    DialogTutor StartTutorial()
    {
        StartGame().OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[0].OnClicked();
        // Both must hold: the tutorial scene has loaded and its dialog is the current menu.
        RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial" && Manager.CurrentMenu is DialogTutor);
        return (DialogTutor)Manager.CurrentMenu;
    }

    static float[] Alphas(DialogTutor d) { return d.contentRect.GetComponentsInChildren<TutorialText>().Select(t => t.labelText.color.a).ToArray(); }

    [Fact]
    public void J18_Tutorial_TextsInTurnOkClearsJoypadTriggerShowsNext()
    {
        DialogTutor intro = StartTutorial();
        Game game = Global.global.game;
        Assert.True(game.isTutor);
        Assert.Equal(game.tutorialTexts, intro.contentRect.GetComponentsInChildren<TutorialText>().Select(t => t.labelText.text));
        // The texts fade in two seconds apart; the buttons wait for the last one.
        EngineHost.RunFor(1f);
        // At 1 s only the first text is shown; the others follow 2 s apart.
        Assert.Equal(new[] { 1f, 0f, 0f }, Alphas(intro));
        Assert.False(intro.panelButtonRight.activeSelf);
        // 6.5 s in all: past the third text at 4 s and its fade, so the buttons are on.
        EngineHost.RunFor(5.5f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Alphas(intro));
        Assert.True(intro.panelButtonRight.activeSelf && intro.panelButtonLeft.activeSelf);

        // Input held when OK is pressed: OK must clear it so it does not carry into the ride.
        game.joypad.data[0].joyL = Vector2.one;
        game.joypad.data[0].button2 = 3;
        intro.OnRightButtonClicked();
        Assert.Equal(Vector2.zero, game.joypad.data[0].joyL);
        Assert.Equal(0, game.joypad.data[0].button2);

        // Riding into the tutorial trigger shows its text.
        ReInput.SetAxis(0, "Move Horizontal", 1f);
        RunUntil(() => Manager.CurrentMenu is DialogTutor);
        DialogTutor next = (DialogTutor)Manager.CurrentMenu;
        Assert.NotSame(intro, next);
        Assert.Equal(game.tutorialTriggerTexts, next.texts);
        Assert.Empty(errors);
    }

    [Fact]
    public void J18_Tutorial_BackReturnsToModesAndSeenIntroShowsButtonsAtOnce()
    {
        DialogTutor intro = StartTutorial();
        // The same 6.5 s as above, so both buttons are up before leaving.
        EngineHost.RunFor(6.5f);
        intro.OnLeftButtonClicked();
        MenuGameMode modes = RunUntilOpen<MenuGameMode>();
        Assert.Equal(Scenes.MenuScene, SceneManager.GetActiveScene().name);
        // The tutorial start counted toward its reward.
        Assert.True(modes.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked);

        modes.menuButtonGameModes[0].OnClicked();
        RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial" && Manager.CurrentMenu is DialogTutor);
        intro = (DialogTutor)Manager.CurrentMenu;
        // One frame is enough once the intro was seen: no waiting for the texts.
        EngineHost.RunFrame();
        Assert.True(intro.panelButtonLeft.activeSelf && intro.panelButtonRight.activeSelf);
        Assert.Empty(errors);
    }

    // A match ended by a dropped connection keeps its players (no room is left): the tutorial started after its result is no match.
    [Fact]
    public void J18_Tutorial_StartsAfterAnOnlineMatchAndItsResult()
    {
        PlayMatch();
        PhotonStandIn.SetUnreachable(DisconnectCause.DisconnectByServerTimeout);
        MenuMatchResult result = RunUntilOpen<MenuMatchResult>(900);
        RunUntil(() => result.buttonBack.IsActive());
        result.OnBackClicked();
        RunUntilOpen<MenuMain>().OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[0].OnClicked();
        RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial" && Manager.CurrentMenu is DialogTutor);
        // The tutorial runs single-player with its own local skater.
        Assert.False(NetworkManager.Instance.IsMultiPlayer(false));
        Assert.NotNull(Global.global.game.localPlayerSkater);
        Assert.Empty(errors);
    }

    [Fact]
    public void J18_Counters_FreeRideLevelDoesNotCountTheTutorial()
    {
        StartLevel();
        // Find returns null if the item is missing, which fails here with an exception rather than
        // an assertion.
        Assert.False(Items.Instance.items.Find(i => i.itemID == "reward_played_tutorial").unlockedOrOfflineCacheUnlocked);
        Assert.Empty(errors);
    }
}
