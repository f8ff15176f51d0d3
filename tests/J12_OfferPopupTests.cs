using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class J12_OfferPopupTests : GameTest
{
    // The server puts the offers into the player's inventory; the main menu pops the first up by itself.
    MenuOfferPopup ShowOffer(params string[] offers)
    {
        // Granted on the server only; the client sees them after the inventory update.
        foreach (string offer in offers) PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, offer);
        Account.UpdateUserInventory();
        return RunUntilOpen<MenuOfferPopup>();
    }

    static bool Event(string name) { return PlayFabServerStandIn.playerEvents.Any(e => e.EventName == name); }

    [Fact]
    public void J12_OfferPopup_ShowsPriceAndCountdown_BuyingDeclinedThenPaid()
    {
        MenuMain main = StartGame();
        MenuOfferPopup popup = ShowOffer("offer_starter");
        Assert.Equal("offer_starter", popup.offerItem.itemID);
        Assert.Equal("$0.99", popup.labelButton.text);
        Assert.True(popup.panelTime.gameObject.activeSelf);
        // The countdown starts at about 48 hours left.
        Assert.StartsWith("47:59:", popup.labelTime.text);
        // With one offer there is no next button.
        Assert.False(popup.buttonNext.gameObject.activeSelf);

        // Declined by the store: PurchaseOffer ran, the popup closes, the failure names the in-app item.
        popup.OnActionClicked();
        RunUntil(() => Event("player_offer_purchasing_failed"));
        RunUntilOpen<MenuMain>();
        // The failure event names the offer's in-app item, not the offer itself.
        Assert.Equal("offer_starter_inapp", PlayFabServerStandIn.playerEvents.Single(e => e.EventName == "player_offer_purchasing_failed").Body["UnlockInAppItem"]);
        // Nothing is confirmed to the server after a declined payment.
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "PurchasedOffer");

        BillingStandIn.SetPays(true);
        // The declined offer is still there to be opened again from the header.
        main.menuHeader.OnOfferClicked();
        RunUntilOpen<MenuOfferPopup>().OnActionClicked();
        GameEngineRewardPopup reward = RunUntilOpen<MenuRewardPopup>();
        Assert.Equal("YOU GOT NEW STUFF!", reward.labelTitle.text);
        Assert.Equal(1000u, reward.listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>().amount);
        Assert.Contains(reward.listContent.GetComponentsInChildren<GameEngineRewardPopupNode>(), n => n.label.text == "Pro Board");
        // 500 starting coins + the offer's 1000 = 1500.
        Assert.Equal(1500, PlayFabServerStandIn.currentPlayer.Currency["CN"]);
        Assert.True(Items.Instance.GetItemDefinitionByID("board_pro").unlocked);
        // PurchaseOffer runs once for each attempt, declined and paid; PurchasedOffer runs only
        // after the paid one.
        Assert.Equal(new[] { "PurchaseOffer", "PurchaseOffer", "PurchasedOffer" }, PlayFabServerStandIn.cloudScriptCalls.Select(c => c.FunctionName).Where(f => f.Contains("Offer")));
        RunUntil(() => Event("player_offer_validate_success"));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("PurchaseOffer", "player_offer_purchase_request_failed")]
    [InlineData("PurchasedOffer", "player_offer_validate_failed")]
    public void J12_OfferPopup_RefusedByTheServer_ClosesWithoutReward(string script, string expectedEvent)
    {
        BillingStandIn.SetPays(true);
        PlayFabServerStandIn.SetCloudScriptAnswer(script, a =>
        {
            // PurchaseOffer is refused with an error; PurchasedOffer answers with a false result.
            if (script == "PurchaseOffer") throw new InvalidOperationException("offer not eligible");
            return new Dictionary<string, object> { { "Result", false } };
        });
        StartGame();
        ShowOffer("offer_starter").OnActionClicked();

        RunUntil(() => Event(expectedEvent));
        RunUntilOpen<MenuMain>();
        Assert.False(Event("player_offer_validate_success"));
        Assert.False(Manager.menuRewardPopup.IsOpen);
        // A refused PurchaseOffer leaves the 500; when validation is refused, the 1000 coins are
        // already on the server and only the reward popup is held back.
        Assert.Equal(script == "PurchaseOffer" ? 500 : 1500, PlayFabServerStandIn.currentPlayer.Currency["CN"]);
        Assert.Empty(errors);
    }

    [Fact]
    public void J12_OfferPopup_NextPreviousIgnoreAndExpiry()
    {
        GameEngineOfferItem link = ScriptableObject.CreateInstance<GameEngineOfferItem>();
        link.itemID = "offer_partner";
        link.itemType = GameEngineItemDefinition.ItemType.Offer;
        link.actionURL = "https://partner.example/offer";
        link.stringButtonTemplate = "GET IT";
        // One layout shared by all three rects.
        link.rectTime = link.rectButton = link.rectTimeLabel = new GameEngineOfferItem.Layout();
        Resources.Load<GameProfile>("GameProfile").rewardDefinitions.Add(link);
        // An "Offer" with no prices, so it has no time panel and no store price.
        PlayFabServerStandIn.catalog.Add(new CatalogItem { ItemId = "offer_partner", ItemClass = "Offer", VirtualCurrencyPrices = new Dictionary<string, uint>(), Container = new CatalogItemContainerInfo() });
        MenuMain main = StartGame();
        MenuOfferPopup popup = ShowOffer("offer_starter", "offer_partner");
        // With two offers both browse buttons show.
        Assert.True(popup.buttonNext.gameObject.activeSelf && popup.buttonPrev.gameObject.activeSelf);

        popup.OnNextOfferClicked();
        Assert.Same(link, popup.offerItem);
        Assert.Equal("GET IT", popup.labelButton.text);
        Assert.False(popup.panelTime.gameObject.activeSelf);
        // An offer without expiry stays up (the first offer's countdown does not go on over it).
        EngineHost.RunFor(2f);
        Assert.True(popup.IsOpen);
        popup.OnPrevOfferClicked();
        Assert.Equal("offer_starter", popup.offerItem.itemID);

        popup.OnBackClicked();
        // Closing with back reports the offer as ignored.
        RunUntil(() => Event("player_offer_ignored"));
        Assert.Same(main, Manager.CurrentMenu);

        main.menuHeader.OnOfferClicked();
        popup = RunUntilOpen<MenuOfferPopup>();
        // Expiry set to now: the next countdown update shows EXPIRED and closes the popup.
        popup.offerItem.instances[0].expiration = DateTime.UtcNow;
        EngineHost.RunFor(1f);
        Assert.Equal("EXPIRED", popup.labelTime.text);
        RunUntilOpen<MenuMain>();
        // The expired offer is dropped, leaving the partner offer.
        Assert.Equal(1, Account.GetCountOffers());
        Assert.Empty(errors);
    }
}
