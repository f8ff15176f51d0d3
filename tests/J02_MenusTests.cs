using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J02_MenusTests : GameTest
{
    /// <summary>
    /// Records the four callbacks in the order they fire, so a test can assert both which ones ran
    /// and their order.
    /// </summary>
    static List<string> Show(GameEngineMenu menu)
    {
        var log = new List<string>();
        Manager.ShowMenu(menu, () => log.Add("open"), () => log.Add("opened"), () => log.Add("close"), () => log.Add("closed"));
        return log;
    }

    [Fact]
    public void J02_NavigateMenus_ShowBackPushPopFollowTheAnimator()
    {
        MenuMain main = StartGame();
        GameEngineMenu options = Manager.menuOptions;
        List<string> log = Show(options);
        Assert.Same(options, Manager.CurrentMenu);
        RunUntilOpen<MenuOptions>();
        Assert.Equal(new[] { "open", "opened" }, log);
        Assert.Same(main, options.previousMenu);
        Assert.Equal("MenuOptions", GameEngine.Instance.location);
        // The menu left behind stays active until its close animation ends, so deactivation is
        // awaited rather than asserted at once.
        RunUntil(() => !main.gameObject.activeSelf);

        Manager.BackMenu();
        RunUntilOpen<MenuMain>();
        RunUntil(() => !options.gameObject.activeSelf);
        Assert.Equal(new[] { "open", "opened", "close", "closed" }, log);

        Manager.PushMenu(Manager.menuPlayerProfile);
        RunUntilOpen<MenuPlayerProfile>();
        // A pushed menu keeps its owner open but not interactable. Popping gives the owner back
        // its input at once, before the pushed menu's close animation finishes.
        Assert.True(main.IsOpen);
        Assert.False(main.IsInteractable());
        Assert.Same(main, Manager.GetMenuOwner());
        Manager.PopMenu();
        Assert.Same(main, Manager.CurrentMenu);
        Assert.True(main.IsInteractable());
        RunUntil(() => !Manager.menuPlayerProfile.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void J02_SkipOpenAnimation_OpensAtOnceWithItsCallbacks()
    {
        StartGame();
        GameEngineMenu options = Manager.menuOptions;
        // With this flag both open callbacks must fire inside ShowMenu itself, with no frame run.
        options.openImmediateAndSkipAnimation = true;
        List<string> log = Show(options);
        Assert.Equal(new[] { "open", "opened" }, log);
        Assert.True(options.IsOpen);
        Assert.True(options.IsInteractable());

        EngineHost.RunFrame();
        Manager.BackMenu();
        // Closing clears IsOpen at once; only the deactivation waits for the animation.
        Assert.False(options.IsOpen);
        RunUntil(() => !options.gameObject.activeSelf);
        Assert.Equal(new[] { "open", "opened", "close", "closed" }, log);
        Assert.Empty(errors);
    }

    [Fact]
    public void J02_DelayedOpen_WaitsForTheDelay()
    {
        SceneManager.LoadScene(Scenes.MenuScene);
        Debug.unityLogger.logEnabled = true;
        Manager.initalMenuOpenDelayTime = 1f;
        // 0.9 s is under the 1 s delay, so the initial menu must still be closed.
        EngineHost.RunFor(0.9f);
        Assert.False(Manager.intialMenu.IsOpen);
        RunUntil(() => Manager.intialMenu.IsOpen, 10);
        MenuMain main = (MenuMain)Manager.intialMenu;
        RunUntil(() => Account.IsUserLoggedIn() && main.IsInteractable());
        GameEngineMenu options = Manager.menuOptions;
        options.openDelayTime = 0.5f;
        Manager.ShowMenu(options);
        // 0.4 s is under the 0.5 s open delay.
        EngineHost.RunFor(0.4f);
        Assert.False(options.IsOpen);
        RunUntil(() => options.IsOpen, 10);
        Assert.Empty(errors);
    }

    [Fact]
    public void J02_PushWhileItCloses_RunsTheCloseCallbacksOnce()
    {
        StartGame();
        GameEngineMenu profile = Manager.menuPlayerProfile;
        int closed = 0;
        Manager.PushMenu(profile, null, null, null, () => closed++);
        RunUntilOpen<MenuPlayerProfile>();
        Manager.PopMenu();
        EngineHost.RunFrame();
        // Pushing the menu again while it is still closing must not run its close callback a
        // second time, neither now nor after it reopens.
        Manager.PushMenu(profile);
        Assert.Equal(1, closed);
        RunUntilOpen<MenuPlayerProfile>();
        Assert.Equal(1, closed);
        Assert.Empty(errors);
    }

    [Fact]
    public void J02_BackChain_NeverLoops()
    {
        MenuMain main = StartGame();
        GameEngineMenu options = Manager.menuOptions, profile = Manager.menuPlayerProfile;
        Manager.ShowMenu(options);
        Manager.ShowMenu(profile);
        // Showing main again must not make it its own back target; its back link stays null, so
        // the chain cannot loop.
        Manager.ShowMenu(main);
        RunUntilOpen<MenuMain>();
        Assert.Null(main.previousMenu);
        Assert.Same(options, profile.previousMenu);

        Manager.ShowMenu(profile, false);
        Manager.BackMenu();
        Manager.BackMenu();
        Assert.Same(main, Manager.CurrentMenu);
        RunUntilOpen<MenuMain>();
        Assert.Empty(errors);
    }

    [Fact]
    public void J02_BackWithoutBackLink_BeforeADelayedOpen_LeavesNoMenuAndBackAgainDoesNothing()
    {
        StartGame();
        MenuLoginZendator login = Manager.menuLoginZendator;
        login.openDelayTime = 0.5f;
        // A pushed menu has no back link: its back button closes it before the delayed open fires.
        Manager.PushMenu(login);
        login.OnBackClicked();
        EngineHost.RunFor(1f);
        Assert.Null(Manager.CurrentMenu);
        Assert.False(login.IsOpen);
        // A second back on a menu that is already closed must leave no current menu and log
        // nothing.
        login.OnBackClicked();
        Assert.Null(Manager.CurrentMenu);
        Assert.Empty(errors);
    }
}
