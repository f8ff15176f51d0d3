using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class J37_MoreGamesTests : GameTest
{
    // The more-games menu opened from the main menu; its tiles are built from GameEngineMoreGames' definitions on first open.
    GameEngineMoreGamesMenu Open(MenuMain main)
    {
        Manager.PushMenu(main.menuMoreGames);
        return RunUntilOpen<GameEngineMoreGamesMenu>();
    }

    static bool Recorded(string design) { return GameAnalytics.RecordedEvents.Any(e => e.Key == "NewDesignEvent" && e.Value[0].Equals(design)); }

    [Fact]
    public void J37_MoreGames_TilesOpenStoreTrailerAndFacebookLinks()
    {
        GameEngineMoreGamesMenu menu = Open(StartGame());
        GameEngineMoreGamesEntry[] tiles = menu.entriesList.GetComponentsInChildren<GameEngineMoreGamesEntry>();
        Assert.Equal(new[] { "BIKE GAME", "SURF GAME" }, tiles.Select(t => t.labelDescription.text));
        Assert.True(Recorded("Moregames:Show"));

        tiles[0].OnClick();
        tiles[0].OnPlayVideoClicked();
        menu.OnFacebookClicked();
        menu.OnGetItClicked("market://details?id=com.example.surf");
        Assert.Equal(new[] { "market://details?id=com.example.bike", "https://video.example.com/bike", "https://www.facebook.com/ExampleGameStudio",
            "market://details?id=com.example.surf" },
            EngineHost.openedURLs);
        Assert.True(Recorded("Moregames:Click:Bike Game"));

        menu.OnCloseClicked();
        RunUntilOpen<MenuMain>();
        Assert.Empty(errors);
    }

    [Fact]
    public void J37_MoreGames_HidesTileWithoutStoreLinkAndVideoWithoutTrailer()
    {
        MenuMain main = StartGame();
        // This platform's store link of the first game is missing.
        main.menuMoreGames.prefabGameEngineMoreGames.definitions[0].storeLink.android = null;
        GameEngineMoreGamesEntry[] tiles = Open(main).entriesList.GetComponentsInChildren<GameEngineMoreGamesEntry>(true);
        Assert.Equal(2, tiles.Length);
        Assert.False(tiles[0].gameObject.activeSelf);
        Assert.True(tiles[1].gameObject.activeSelf);
        // The second game has no trailer: no video button, and its click opens nothing.
        Assert.False(tiles[1].imagePlayVideo.gameObject.activeSelf);
        tiles[1].OnPlayVideoClicked();
        Assert.Empty(EngineHost.openedURLs);
        Assert.Empty(errors);
    }
}
