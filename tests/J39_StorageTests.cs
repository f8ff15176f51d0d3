using System;
using System.IO;
using PlayFab;
using UnityEngine;
using Xunit;

public class J39_StorageTests : GameTest
{
    static GameEngineStorage Storage { get { return GameEngineStorage.Instance; } }

    // The engine stops and starts again on the same device folder.
    void RestartGame()
    {
        Restart();
        StartGame();
    }

    [Fact]
    public void J39_Storage_InstallVersionAndPlayTimeAreKeptAcrossRestarts()
    {
        StartGame();
        // A new install: this version counts as an upgrade from "0.0", installed now, install type unknown until the app config says.
        Assert.Equal("1.0.0", Storage.plist.getString("LastPlayedVersion"));
        Assert.Equal(GameEngineStorage.InstallType.UNKNOWN, Storage.appFirstInstallType);
        Assert.InRange((DateTime.Now - Storage.installDate).TotalSeconds, 0, 60);
        GameEngine.Instance.AskToRateApp(false);
        Assert.Single(EngineHost.openedURLs);

        // An hour played before; going to the background saves the play time on the device and with the account.
        Storage.lastPlayedSeconds = 3600;
        EngineHost.Pause(true);
        RunUntil(() => PlayFabServerStandIn.currentPlayer.Data.ContainsKey("PlayTimeSeconds"));
        Assert.InRange(int.Parse(PlayFabServerStandIn.currentPlayer.Data["PlayTimeSeconds"]), 3600, 3660);
        EngineHost.Pause(false);

        // Same version again: no upgrade, the rate prompt is not asked twice, the play time is read back.
        RestartGame();
        DateTime installDate = Storage.installDate, versionDate = Storage.installVersionDate;
        Assert.InRange(Storage.lastPlayedSeconds, 3600, 3660);
        GameEngine.Instance.AskToRateApp(false);
        Assert.Empty(EngineHost.openedURLs);

        // A save written by an older version: the next start is an upgrade, which asks for a rating again.
        Storage.plist.setString("LastPlayedVersion", "0.9");
        Storage.plist.setDate("InstallVersionDate", versionDate.AddDays(-30));
        Storage.Save();
        RestartGame();
        Assert.Equal("1.0.0", Storage.plist.getString("LastPlayedVersion"));
        Assert.Equal(installDate, Storage.installDate);
        Assert.InRange((DateTime.Now - Storage.installVersionDate).TotalSeconds, 0, 60);
        Assert.Equal(0, PlayerPrefs.GetInt("AskedToRateApp", -1));

        // Quitting saves the play time too.
        EngineHost.Quit();
        GameEnginePropertyList saved = new GameEnginePropertyList();
        Assert.True(saved.LoadFromFile(Path.Combine(Application.persistentDataPath, "gameData.plist"), null));
        Assert.InRange(saved.getInt("PlayTimeSeconds"), 3600, 3660);
        Assert.Empty(errors);
    }
}
