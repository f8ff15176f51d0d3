// The fixture every test starts from: a reset engine and stand-ins, a fresh storage folder, the start's scenes; and
// helpers to start the game as the start does, find menus, click buttons and run frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public abstract class GameTest : IDisposable
{
    // Errors, exceptions and failed assertions the engine logged (from StartGame on, when the game has turned its log off).
    protected readonly List<string> errors = new List<string>();
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Restart();
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Application.logMessageReceived += OnLog;
    }

    /// <summary>The engine and stand-ins as a new process of the app finds them (the storage folder stays): reset,
    /// no quitting flags (a quit sets them), no handlers on the game's static events (they belong to destroyed
    /// objects), the start's scenes registered.</summary>
    protected static void Restart()
    {
        EngineHost.Reset();
        foreach (Type t in typeof(GameEngine).Assembly.GetTypes())
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && !b.ContainsGenericParameters && b.GetField("quitting", BindingFlags.NonPublic | BindingFlags.Static) != null)
                    b.GetField("quitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        foreach (Type t in typeof(GameEngine).Assembly.GetTypes())
            for (Type b = t; b != null && b.Assembly == t.Assembly && !b.ContainsGenericParameters; b = b.BaseType)
                foreach (EventInfo e in b.GetEvents(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    if (b.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static) != null)
                        b.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.RegisterAll();
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
        Directory.Delete(dataPath, true);
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Log && type != LogType.Warning) errors.Add(type + ": " + condition);
    }

    /// <summary>Starts the game as the start does: builds the menu scene and runs frames until the main menu is open
    /// and the guest is logged in; then the notification that pops up by itself (the server's welcome) is closed, as a
    /// player closes it, unless asked to stay. The engine log (turned off by the menu manager) is turned back on to see errors.</summary>
    protected MenuMain StartGame(bool closeNotification = true)
    {
        SceneManager.LoadScene(Scenes.MenuScene);
        Debug.unityLogger.logEnabled = true;
        RunUntil(() => Manager.CurrentMenu is MenuMain && Manager.CurrentMenu.IsOpen && Account.IsUserLoggedIn() && !Manager.CurrentMenu.IsSpinnerActive());
        if (closeNotification && EngineHost.RunUntil(() => Manager.menuNotificationPopup.IsOpen, 30))
        {
            RunUntilOpen<MenuNotificationPopup>().OnBackClicked();
            RunUntilOpen<MenuMain>();
        }
        return (MenuMain)Manager.menuMain;
    }

    /// <summary>Starts the game, then the level of the mode (Tutorial: the tutorial level, else the free-ride level) as
    /// the menus do (GameProfile.SetSelectedLevelDefinition, MenuManager.StartGame), and runs frames until the local
    /// skater is placed. Training shows MenuPrepare: Global.global.hud.menuPrepare.OnPlayClicked() starts the countdown.</summary>
    protected Game StartLevel(GameMode mode = GameMode.Training)
    {
        StartGame();
        LevelDefinition level = Profile.levelDefinitions.Find(l => mode == GameMode.Tutorial ? l.levelName == "Tutorial" : l.isFreeRideLevel);
        Profile.SetSelectedLevelDefinition(level, mode);
        Manager.StartGame(Manager.CurrentMenu, level.sceneName);
        RunUntil(() => SceneManager.GetActiveScene().name == level.sceneName && Global.global.game.skater != null);
        Debug.unityLogger.logEnabled = true;
        return Global.global.game;
    }

    protected static MenuManager Manager { get { return (MenuManager)GameEngineMenuManager.menuManager; } }
    protected static PlayerAccount Account { get { return PlayerAccount.Instance; } }
    protected static GameProfile Profile { get { return GameProfile.Instance; } }

    // The object (or menu) of that type under an active root, active or not.
    protected static T Find<T>() where T : Component
    {
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            T found = t.root.GetComponentInChildren<T>(true);
            if (found != null) return found;
        }
        return null;
    }

    protected static void Click(Button button) { button.onClick.Invoke(); }

    // Runs frames until the condition holds (fails the test after maxFrames).
    protected static void RunUntil(Func<bool> condition, int maxFrames = 600)
    {
        Assert.True(EngineHost.RunUntil(condition, maxFrames), "condition not met in " + maxFrames + " frames");
    }

    // Runs frames until the menu of that type is the open current menu, and returns it.
    protected static T RunUntilOpen<T>(int maxFrames = 600) where T : GameEngineMenu
    {
        RunUntil(() => Manager.CurrentMenu is T && Manager.CurrentMenu.IsOpen && Manager.CurrentMenu.IsInteractable(), maxFrames);
        return (T)Manager.CurrentMenu;
    }
}
