using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class J16_FreeCoinsTests : GameTest
{
    MenuGameMode OpenGameModes(MenuMain main)
    {
        main.OnPlayClicked();
        return RunUntilOpen<MenuGameMode>();
    }

    [Fact]
    public void J16_FreeCoinsTile_VideoGrantsTheVideoReward()
    {
        J11_OfferNodeTests.AnswerGrantItem();
        // Tile 3 is the free-coins tile; the cast throws if the order of tiles changes.
        MenuButtonGameModeFreeCoins tile = (MenuButtonGameModeFreeCoins)OpenGameModes(StartGame()).menuButtonGameModes[3];

        // The tile's video handler (its button is non-interactable, so autoplay's TryAutoplay is what calls it).
        J11_OfferNodeTests.WatchVideo(tile.OnClicked);
        RunUntil(() => Account.GetVirtualCurrencyBalance("CN") == 550);
        // The video reward comes from a single GrantItem of "video_coins".
        Assert.Equal("video_coins", ((Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Single(c => c.FunctionName == "GrantItem").Args)["ItemId"]);
        Assert.Equal(20, tile.coinMover.count);
        Assert.Empty(errors);
    }

    [Fact]
    public void J16_EventNodeVideo_OfferedWhenTheFeeIsTooHigh_GrantsTheVideoReward()
    {
        // 10 coins is below the 50 fee, so the node offers the video; after it the balance is 10 +
        // 50 = 60.
        PlayFabServerStandIn.currencies["CN"].InitialDeposit = 10;
        J11_OfferNodeTests.AnswerGrantItem();
        OpenGameModes(StartGame()).menuButtonGameModes[2].OnClicked();
        MenuOnlineChallenges online = RunUntilOpen<MenuOnlineChallenges>();
        online.OnNextClicked();
        PanelEventNode node = online.selectedEventConfigurationNode;
        Assert.True(node.panelWatchVideo.gameObject.activeSelf);
        Assert.Equal("50", node.labelWatchVideoPrice.labelValue.text);

        J11_OfferNodeTests.WatchVideo(node.OnWatchVideoClicke);
        RunUntil(() => !online.IsSpinnerActive());
        Assert.Equal(60, Account.GetVirtualCurrencyBalance("CN"));
        // The coins now cover the 50 fee: the video is no longer offered.
        Assert.False(node.panelWatchVideo.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    // What the device saved: the storage file as it is on disk.
    static int SavedOfflineCoins()
    {
        GameEnginePropertyList saved = new GameEnginePropertyList();
        // Loaded from the file, not the in-memory list, so the test proves the coins were written
        // to disk.
        Assert.True(saved.LoadFromFile(Path.Combine(Application.persistentDataPath, "gameData.plist"), null));
        // 100 when the key is missing; the 150 below is 100 plus the 50 free coins.
        return saved.getInt("OfflineAccount_Currency_CN", 100);
    }

    [Fact]
    public void J16_FreeCoinsTileTap_OnlyTheDeviceGrantRuns_FiftyOfflineCoinsSaved()
    {
        MenuMain main = StartGame();
        MenuGameMode modes = OpenGameModes(main);
        // MenuGameMode makes the tile's button non-interactable: a tap reaches only the tile's own click handler.
        ExecuteEvents.Execute(modes.menuButtonGameModes[3].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        RunUntil(() => Account.GetOfflineCurrency("CN") == 150);
        Assert.Equal(150, SavedOfflineCoins());
        Assert.Equal("150", main.menuHeader.labelCoins.text);
        Assert.Same(modes, Manager.CurrentMenu);
        // No GrantItem call: the tap grants on the device only.
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "GrantItem");
        Assert.Empty(errors);
    }

    [Fact]
    public void J16_ShopFreeCoinButton_AddsFiftyOfflineCoinsAndSavesThem()
    {
        MenuMain main = StartGame();
        main.menuHeader.OnAddCoinsClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        // Single throws unless exactly one button shows that label.
        Button free = shop.shopPanelCurrency.scrollRect.content.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == "FREE GET COIN");

        Click(free);
        RunUntil(() => Account.GetOfflineCurrency("CN") == 150);
        Assert.Equal("150", main.menuHeader.labelCoins.text);
        Assert.Equal(150, SavedOfflineCoins());
        Assert.Empty(errors);
    }
}
