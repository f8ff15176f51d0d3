// The start: does the engine's part of starting the game. It registers the scenes, builds the menu scene, runs frames
// until the game quits or the frame count (first argument if a number, default 600) is reached, and prints what it sees.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        // Other arguments (e.g. "AutoPlay") are the game's: it reads them from the command line itself.
        int frames;
        if (args.Length == 0 || !int.TryParse(args[0], out frames)) frames = 600;
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuScene);
        string last = null;
        for (int frame = 0; frame < frames && !EngineHost.quitRequested; frame++)
        {
            EngineHost.RunFrame();
            string now = Status();
            if (now != last) Console.WriteLine("[frame " + Time.frameCount + "] " + now);
            last = now;
        }
        Console.WriteLine(EngineHost.quitRequested ? "[end] the game quit" : "[end] " + frames + " frames run");
        return 0;
    }

    // What the running game shows: the scene, the open menu, the login, the header's labels.
    static string Status()
    {
        GameEngineMenuManager manager = GameEngineMenuManager.menuManager;
        GameEngineMenu menu = manager != null ? manager.CurrentMenu : null;
        string text = "scene " + SceneManager.GetActiveScene().name + ", menu " + (menu != null ? menu.name + (menu.IsOpen ? " (open)" : "") : "none");
        if (PlayerAccount.IsAwake)
            text += ", " + (PlayerAccount.Instance.IsUserLoggedIn() ? "logged in as " + PlayerAccount.Instance.userProfile.userDisplayName : "not logged in");
        MenuHeader header = menu != null ? menu.menuHeader : null;
        if (header != null)
            text += ", header: coins " + header.labelCoins.text + ", rank " + header.rankStatus.labelRank.text;
        return text;
    }
}
