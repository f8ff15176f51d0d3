using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class J11_OfferNodeTests : GameTest
{
    // The title's "GrantItem" cloud script as the server runs it: grants the item the call names.
    internal static void AnswerGrantItem()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("GrantItem", a =>
        {
            // The call's arguments arrive as a dictionary; only its "ItemId" is read.
            PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, (string)((Dictionary<string, object>)a)["ItemId"]);
            return null;
        });
    }

    // Watches a rewarded video to its end: the debug build's mock ad screen (the only video there is), completed.
    internal static void WatchVideo(Action start)
    {
        // Set only around the start call; the finally clears it so the rest of the test and other
        // tests run as a release build.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
        // Completes the mock ad screen that the start call opened.
        try { start(); Find<GameEngineRewardedCanvas>().OnClickComplete(); }
        finally { Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null); }
    }

    // An offer of that type in the Coins store giving 100 coins, priced 1 of currency (null: free).
    static void AddOffer(GameEngineItemDefinition.ItemType type, string currency = null)
    {
        GameEngineItemDefinition offer = ScriptableObject.CreateInstance<GameEngineItemDefinition>();
        // The same text serves as ID and name; the node shows the name upper-cased, as "OFFER_" +
        // type.
        offer.itemID = offer.itemName = "offer_" + type;
        offer.itemCategory = "Coins";
        offer.itemType = type;
        Resources.Load<GameProfile>("GameProfile").rewardDefinitions.Add(offer);
        // No currency gives an empty price list; the 100 bundled coins are what the node shows as
        // its value.
        PlayFabServerStandIn.catalog.Add(new CatalogItem { ItemId = offer.itemID, VirtualCurrencyPrices = currency == null ? new Dictionary<string, uint>() : new Dictionary<string, uint> { { currency, 1 } },
            Bundle = new CatalogItemBundleInfo { BundledVirtualCurrencies = new Dictionary<string, uint> { { "CN", 100 } } } });
        PlayFabServerStandIn.stores["Coins"].Add(new StoreItem { ItemId = offer.itemID });
    }

    // The shop's coins page from the header's "+", and the offer node of that name on it.
    GameEngineShopItemOffer OpenOffer(string name)
    {
        // Answered before the game starts, so any grant the page sends finds the script.
        AnswerGrantItem();
        StartGame().menuHeader.OnAddCoinsClicked();
        // Single fails if no node or more than one node has that name.
        return (GameEngineShopItemOffer)RunUntilOpen<MenuShop>().shopPanelCurrency.items.Single(i => i.labelName.text == name);
    }

    [Fact]
    public void J11_OfferNode_WatchVideo_GrantsTheVideoReward()
    {
        GameEngineShopItemOffer node = OpenOffer("FREE COINS");
        Assert.True(node.buttonVideo.gameObject.activeSelf);
        // A release build has no video to show: nothing happens.
        node.OnButtonClicked();
        EngineHost.RunFrames(10);
        Assert.Null(Find<GameEngineRewardedCanvas>());

        WatchVideo(node.OnButtonClicked);
        GameEngineRewardPopup popup = RunUntilOpen<MenuRewardPopup>();
        // 500 starting coins + 50 for the video = 550.
        Assert.Equal(550, Account.GetVirtualCurrencyBalance("CN"));
        // The video's reward is granted through the script as the item "video_coins".
        Assert.Equal("video_coins", ((Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == "GrantItem").Args)["ItemId"]);
        Assert.Equal("BALANCE PIMPED!", popup.labelTitle.text);
        Assert.Equal(50u, popup.listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>().amount);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(GameEngineItemDefinition.ItemType.FacebookLike, "https://www.facebook.com/Zendator")]
    [InlineData(GameEngineItemDefinition.ItemType.TwitterLike, "https://www.twitter.com/zendator")]
    [InlineData(GameEngineItemDefinition.ItemType.RateApp, "market://")]
    public void J11_OfferNode_LikeFollowRate_OpenTheirPageAndGrant(GameEngineItemDefinition.ItemType type, string url)
    {
        AddOffer(type);
        GameEngineShopItemOffer node = OpenOffer("OFFER_" + type.ToString().ToUpper());
        Assert.Equal("100", node.price.labelValue.text);

        node.OnButtonClicked();
        RunUntilOpen<MenuRewardPopup>();
        // Exactly one page was opened; only the start of its URL is checked.
        Assert.StartsWith(url, EngineHost.openedURLs.Single());
        // 500 + the offer's 100 = 600.
        Assert.Equal(600, Account.GetVirtualCurrencyBalance("CN"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J11_OfferNode_LinkFacebook_WithoutFacebookAccountAsksToLogInAndGrantsNothing()
    {
        AddOffer(GameEngineItemDefinition.ItemType.FacebookAccount);
        GameEngineShopItemOffer node = OpenOffer("OFFER_FACEBOOKACCOUNT");
        Assert.Equal("LOGIN", node.buttonLinkFacebook.labelHint.text);

        node.OnButtonClicked();
        MenuLoginZendator login = RunUntilOpen<MenuLoginZendator>();
        // Gives the Facebook sign-in time to fail before the checks.
        EngineHost.RunFrames(30);
        // The Facebook sign-in was tried and failed (the stand-in never signs in).
        Assert.False(login.IsSpinnerActive());
        Assert.NotEmpty(login.labelStatusLogin.text);
        Assert.True(Account.IsGuest());
        // No grant for the Facebook offer was sent, so the balance stays at the starting 500.
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "GrantItem" && (string)((Dictionary<string, object>)c.Args)["ItemType"] == "FacebookAccount");
        Assert.Equal(500, Account.GetVirtualCurrencyBalance("CN"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J11_OfferNode_RechargingGrant_CollectsThenCountsDown()
    {
        // One FC to start, recharging by 1 up to 1: exactly the offer's price, once.
        PlayFabServerStandIn.currencies["FC"] = new PlayFabServerStandIn.VirtualCurrency { InitialDeposit = 1, RechargeRate = 1, RechargeMax = 1 };
        AddOffer(GameEngineItemDefinition.ItemType.RechargeGrantable, "FC");
        GameEngineShopItemOffer node = OpenOffer("OFFER_RECHARGEGRANTABLE");
        Assert.Equal("COLLECT", node.buttonGrantable.labelHint.text);

        node.OnButtonClicked();
        RunUntilOpen<MenuRewardPopup>().OnActionClicked();
        RunUntilOpen<MenuShop>();
        Assert.Equal(600, Account.GetVirtualCurrencyBalance("CN"));
        // Collecting spent the single FC.
        Assert.Equal(0, Account.GetVirtualCurrencyBalance("FC"));
        // Recharges once a day: the next grant is a day away.
        Assert.InRange(node.storeItem.itemDefinition.availableInSeconds, 86000, 86400);
        // A second later the hint counts down from a day: 23:59:xx.
        EngineHost.RunFor(1f);
        Assert.StartsWith("NEXT IN\n23:59:", node.buttonGrantable.labelHint.text);
        node.OnButtonClicked();
        EngineHost.RunFrames(10);
        // The click while counting down sends no second purchase.
        Assert.Single(PlayFabServerStandIn.calls, c => c == "PurchaseItem");
        Assert.Empty(errors);
    }
}
