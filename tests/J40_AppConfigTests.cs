using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class J40_AppConfigTests : GameTest
{
    // This machine's copy of the config bucket (UNITY_WWW_ROOT/<host>/<path>).
    readonly string www = Path.Combine(Path.GetTempPath(), "www-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The folder is named after the host, as UNITY_WWW_ROOT maps URLs to
    /// &lt;host&gt;/&lt;path&gt;.
    /// </summary>
    string Bucket { get { return Path.Combine(www, "appconfig.s3.amazonaws.com"); } }

    public J40_AppConfigTests()
    {
        Directory.CreateDirectory(Bucket);
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", www);
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", null);
        base.Dispose();
        Directory.Delete(www, true);
    }

    // The build's app config (appconfig_v<appConfigVersion>.<platform>.plist) and patch.
    void WriteFiles()
    {
        const string head = "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict>";
        File.WriteAllText(Path.Combine(Bucket, "appconfig_v1.android.plist"), head + "<key>Pricing</key><dict><key>AppIsFreeOnAppStore</key><true/></dict></dict></plist>");
        File.WriteAllText(Path.Combine(Bucket, "patch_v1.plist"), head + "<key>Game</key><dict><key>Rounds</key><integer>5</integer><key>Snow</key><true/></dict></dict></plist>");
    }

    /// <summary>
    /// True when any design event's first value is the path.
    /// </summary>
    static bool Designed(string path) { return GameAnalytics.RecordedEvents.Any(e => e.Key == "NewDesignEvent" && (string)e.Value[0] == path); }

    [Fact]
    public void J40_AppConfig_DownloadsAtMostHourlyTellsItsListenersAndPatchesValues()
    {
        WriteFiles();
        StartGame();
        GameEngineAppConfig config = GameEngineAppConfig.Instance;
        // The app config and the patch download separately; both must finish.
        RunUntil(() => config.hasDownloaded && Patch.Instance.hasDownloaded);
        Assert.True(config.appConfig.getBool("Pricing/AppIsFreeOnAppStore"));
        // AppIsFreeOnAppStore true makes the first install FREE.
        Assert.Equal(GameEngineStorage.InstallType.FREE, GameEngineStorage.Instance.appFirstInstallType);
        Assert.True(Designed("App:Install:Version:1.0.0:Free") && Designed("App:AppConfig:Download:Success"));

        // A late listener is told at once; within the hour a new check downloads nothing.
        int told = 0;
        // Already downloaded, so subscribing calls the listener at once, making told 1 before any
        // check.
        GameEngineAppConfig.AppConfigDownloadedDelegate listener = () => told++;
        GameEngineAppConfig.appConfigDownloadedEvent += listener;
        Assert.Equal(1, told);
        config.CheckForDownload("Resume");
        Assert.False(config.isDownloading);
        // An hour later it downloads again and tells the listener.
        GameEngineStorage.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now.AddMinutes(-61));
        // A last download 61 minutes back passes the one-hour limit, so this check downloads.
        config.CheckForDownload("Resume");
        Assert.True(config.isDownloading);
        RunUntil(() => !config.isDownloading);
        GameEngineAppConfig.appConfigDownloadedEvent -= listener;
        Assert.Equal(2, told);

        // The patch's values reach the patchable fields; a path the patch lacks keeps the default.
        Assert.Equal(5, new GameEngineSerializablePatchableInt { patchString = "Game/Rounds", defaultValue = 3 }.value);
        Assert.True(new GameEngineSerializablePatchableBool { patchString = "Game/Snow" }.value);
        // Game/Lives is absent from the patch, so the default 7 stays.
        Assert.Equal(7, new GameEngineSerializablePatchableInt { patchString = "Game/Lives", defaultValue = 7 }.value);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J40_AppConfig_LevelStartedAloneDownloadsWithoutListenersOrKeepsDefaults(bool filesThere)
    {
        if (filesThere) WriteFiles();
        // A fresh process: nobody listens for the app config.
        typeof(GameEngineAppConfig).GetField("_appConfigDownloadedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // With the static event cleared by reflection, the download must run without any listener.
        GameEngineSingleton<GameEngine>.Initialize();   // as HUD.Awake does in a level scene
        GameEngineSingleton<GameEnginePatch>.Initialize();
        RunUntil(() => !GameEngineAppConfig.Instance.isDownloading && !GameEnginePatch.Instance.isDownloading);

        Assert.Equal(filesThere, GameEngineAppConfig.Instance.hasDownloaded);
        Assert.Equal(filesThere, GameEngineAppConfig.Instance.appConfig.getBool("Pricing/AppIsFreeOnAppStore"));
        Assert.Equal(filesThere ? GameEngineStorage.InstallType.FREE : GameEngineStorage.InstallType.UNKNOWN, GameEngineStorage.Instance.appFirstInstallType);
        // Without the patch file, Rounds keeps its default 3.
        Assert.Equal(filesThere ? 5 : 3, new GameEngineSerializablePatchableInt { patchString = "Game/Rounds", defaultValue = 3 }.value);
        Assert.Equal(!filesThere, Designed("App:AppConfig:Download:Fail:" + WWW.OfflineError));
        Assert.Empty(errors);
    }
}
