using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J36_NewsTests : GameTest
{
    // The files the game downloads (UNITY_WWW_ROOT): a picture at https://news.example.com/pic.png (8 x 4).
    readonly string root = Path.Combine(Path.GetTempPath(), "www-" + Guid.NewGuid().ToString("N"));

    public J36_NewsTests()
    {
        Directory.CreateDirectory(Path.Combine(root, "news.example.com"));
        // An 8 x 4 picture, so the popup's sprite width of 8 proves that this file was loaded.
        File.WriteAllBytes(Path.Combine(root, "news.example.com", "pic.png"), new Texture2D(8, 4).EncodeToPNG());
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", root);
    }

    public override void Dispose()
    {
        // The variable is cleared before the base teardown and the folder is removed last, so
        // nothing downloads from it afterwards.
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", null);
        base.Dispose();
        Directory.Delete(root, true);
    }

    static Dictionary<string, object> Completed(string id)
    {
        // Null when the id was never reported; SingleOrDefault throws if it was reported twice, so
        // a single report is also checked.
        return PlayFabServerStandIn.cloudScriptCalls.Where(c => c.FunctionName == "CompleteNotification").Select(c => (Dictionary<string, object>)c.Args).SingleOrDefault(a => (string)a["Id"] == id);
    }

    static MenuMessageCenter OpenMessageCenter()
    {
        Manager.menuMain.menuHeader.OnMessageClicked();
        return RunUntilOpen<MenuMessageCenter>();
    }

    [Fact]
    public void J36_MessageCenter_ListsNotificationsAndPopupPerformsItsAction()
    {
        PlayFabServerStandIn.titleData["Notifications"] = "[{\"Id\":\"n1\",\"Title\":\"Big sale\",\"Message\":\"Coins cheaper\",\"TopHeader\":\"NEWS\"," +
            "\"ActionLabel\":\"GO\",\"Action\":\"StoreCoin\",\"Image\":\"sale\",\"Sound\":\"ding\",\"MessageCenter\":true}]";
        PlayFabServerStandIn.news.Add(new PlayFab.ClientModels.TitleNewsItem { NewsId = "t1", Title = "Hello", Body = "Welcome", Timestamp = DateTime.UtcNow });
        StartGame(false);
        MenuNotificationPopup popup = Manager.menuNotificationPopup;
        // The popup finds its image and sound by the names "sale" and "ding" given in the
        // notification.
        popup.images = new List<MenuTitleNewsImages> { new MenuTitleNewsImages { name = "sale", sprite = new Sprite { name = "Sale" } } };
        popup.sounds = new List<MenuTitleNewsSounds> { new MenuTitleNewsSounds { name = "ding", audioClip = AudioClip.Create("Ding", 44100, 1, 44100, false) } };

        // The main menu pops up the title news by itself, then the notification.
        Assert.Equal("Hello", RunUntilOpen<MenuNotificationPopup>().labelHeader.text);
        popup.OnBackClicked();
        // After the title news is closed, the popup is filled with the notification before it
        // opens again.
        RunUntil(() => popup.notification.Id == "n1");
        RunUntilOpen<MenuNotificationPopup>();
        Assert.Equal("NEWS|Big sale|Coins cheaper|GO", popup.labelTopHeader.text + "|" + popup.labelHeader.text + "|" + popup.labelDescription.text + "|" + popup.labelAction.text);
        Assert.Equal("Sale", popup.image.sprite.name);
        // The notification's sound plays on the exclusive audio source.
        Assert.True(GameEngineAudio.Instance.audioSourceExclusive.isPlaying);
        Assert.True(popup.notification.IsRead());
        popup.OnActionClicked();
        RunUntilOpen<MenuShop>();
        // Performing the action reports the notification with Completed true.
        Assert.Equal(true, Completed("n1")["Completed"]);

        // The message center lists both, read; title news is read but never reported complete.
        NewsEntry[] rows = OpenMessageCenter().content.GetComponentsInChildren<NewsEntry>();
        // Title news comes first; a notification's title is prefixed by its TopHeader and " - ".
        Assert.Equal(new[] { "Hello: Welcome", "NEWS - Big sale: Coins cheaper" }, rows.Select(r => r.labelTitle.text + ": " + r.labelMessage.text));
        Assert.Equal("Sale", rows[1].image.sprite.name);
        // Read entries hide their "new" mark.
        Assert.False(rows[1].imageNew.gameObject.activeSelf);
        rows[0].OnClicked();
        RunUntilOpen<MenuNotificationPopup>().OnBackClicked();
        RunUntilOpen<MenuMessageCenter>();
        // Opening title news from the message center still reports nothing.
        Assert.Null(Completed("t1"));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("OpenURL", typeof(MenuMain), true)]
    [InlineData("LoginUser", typeof(MenuLoginZendator), true)]
    [InlineData("LinkToFacebook", typeof(MenuLoginZendator), true)]
    [InlineData("WatchVideo", typeof(MenuMain), false)]
    [InlineData("Back", typeof(MenuMain), false)]
    public void J36_NotificationPopup_ActionsAndBack(string action, Type menu, bool completed)
    {
        // A picture downloaded from this machine; the notification pops up once it is in.
        PlayFabServerStandIn.titleData["Notifications"] = "[{\"Id\":\"n2\",\"Title\":\"Pic\",\"ActionLabel\":\"OPEN\",\"Action\":\"" + action + "\"," +
            "\"ActionParam\":\"https://example.com/page\",\"ImageURL\":\"https://news.example.com/pic.png\",\"MessageCenter\":true}]";
        StartGame(false);
        MenuNotificationPopup popup = RunUntilOpen<MenuNotificationPopup>();
        Assert.Equal(8, popup.image.sprite.texture.width);

        if (action == "Back") popup.OnBackClicked();
        else popup.OnActionClicked();
        // Both the target menu and the report are awaited, since either can come first.
        RunUntil(() => menu.IsInstanceOfType(Manager.CurrentMenu) && Completed("n2") != null);
        Assert.Equal(completed, Completed("n2")["Completed"]);
        // Only OpenURL opens ActionParam.
        Assert.Equal(action == "OpenURL", EngineHost.openedURLs.Contains("https://example.com/page"));
        Assert.Empty(errors);
    }

    // The app config (https://appconfig.s3.amazonaws.com/appconfig_v1.android.plist) with one feed showing the picture.
    void WriteAppConfig(string settings)
    {
        Directory.CreateDirectory(Path.Combine(root, "appconfig.s3.amazonaws.com"));
        // The name follows appconfig_v<version>.<platform>.plist for version 1 on Android.
        File.WriteAllText(Path.Combine(root, "appconfig.s3.amazonaws.com", "appconfig_v1.android.plist"),
            "<plist version=\"1.0\"><dict><key>Newsfeed</key><dict><key>Enabled</key><true/>" + settings + "<key>Feeds</key><array><dict>" +
            "<key>Enabled</key><true/><key>Name</key><string>Bike</string><key>Link</key><string>https://example.com/bike</string>" +
            "<key>ImageLocalFileNameLandscape</key><string>bike.png</string><key>ImageURLLandscape</key><string>https://news.example.com/pic.png</string>" +
            "</dict></array></dict></dict></plist>");
    }

    /// <summary>
    /// The feed picture is cached under its ImageLocalFileNameLandscape in the Newsfeed folder.
    /// </summary>
    static bool ImageCached() { return File.Exists(Path.Combine(Application.persistentDataPath, "Newsfeed", "bike.png")); }

    [Fact]
    public void J36_Newsfeed_ShowsFeedFromThisMachineOpensItsLinkAndWaits()
    {
        WriteAppConfig("<key>ShowEverySeconds</key><integer>600</integer>");
        SceneManager.LoadScene(Scenes.MenuScene);
        Debug.unityLogger.logEnabled = true;
        GameEngineNewsfeedMenu news = RunUntilOpen<GameEngineNewsfeedMenu>();
        Assert.True(ImageCached());
        Assert.Equal(1024, news.image.sprite.texture.width);

        news.OnClicked();
        RunUntilOpen<MenuMain>();
        Assert.Equal("https://example.com/bike", EngineHost.openedURLs.Single());
        // The click is logged as "Newsfeed:Click:" followed by the feed's Name.
        Assert.Contains(GameAnalytics.RecordedEvents, e => e.Value[0].Equals("Newsfeed:Click:Bike"));
        // The next feed waits ShowEverySeconds: opening another menu shows none.
        Manager.ShowMenu(Manager.menuOptions);
        RunUntilOpen<MenuOptions>();
        // 30 frames are far below the 600 s of ShowEverySeconds.
        EngineHost.RunFrames(30);
        Assert.IsType<MenuOptions>(Manager.CurrentMenu);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("<key>ShowLocations</key><string>Game</string>")]
    [InlineData("<key>HideLocations</key><string>Game</string><key>Pacing</key><dict><key>FirstNewsfeedAfterMinutes</key><integer>30</integer></dict>")]
    public void J36_Newsfeed_HeldBackOutsideItsLocationsAndAfterInstall(string settings)
    {
        WriteAppConfig(settings);
        StartGame();
        // Waiting for the cached picture means the feed is ready, so an absent feed is being held
        // back rather than still loading.
        RunUntil(ImageCached);
        EngineHost.RunFor(1f);
        Assert.IsType<MenuMain>(Manager.CurrentMenu);
        Assert.False(GameEngineNewsfeed.Instance.isShowing);
        Assert.Empty(errors);
    }
}
