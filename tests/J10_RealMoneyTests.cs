using System.Linq;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class J10_RealMoneyTests : GameTest
{
    static bool Recorded(string design)
    {
        // A design event matches on its first value, the event name.
        return GameAnalytics.RecordedEvents.Any(e => e.Key == "NewDesignEvent" && (string)e.Value[0] == design);
    }

    [Fact]
    public void J10_RealMoney_DeclinedPurchaseFailsAndAPaidOneGrantsTheProduct()
    {
        MenuMain main = StartGame();
        GameEngineInAppPurchase iap = GameEngineInAppPurchase.Instance;
        // The offered products follow the build configuration's in-app list, in the same order.
        Assert.Equal(GameEngine.buildConfiguration.inAppProducts.Select(p => p.identifier), iap.availableProducts.Select(p => p.productIdentifier));
        Assert.All(iap.availableProducts, p => Assert.Equal("$0.99", p.formattedPrice));
        main.menuHeader.OnAddCashClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        GameEngineShopItemPurchasable pack = (GameEngineShopItemPurchasable)shop.shopPanelCurrency.items[0];
        Assert.Equal("cash_pack_1", pack.storeItem.itemDefinition.itemID);

        // The billing stand-in declines: the spinner goes, nothing is granted, the failure is written and reported.
        pack.OnPurchaseClicked();
        // The spinner shows as soon as the click is made, before the store answers.
        Assert.True(shop.IsSpinnerActive());
        RunUntil(() => PlayFabServerStandIn.playerEvents.Any(e => e.EventName == "player_purchase_failed" && (string)e.Body["Note"] == "IAP, PaymentDeclined"));
        Assert.False(shop.IsSpinnerActive());
        // Cash stays at the starting 10 after the decline.
        Assert.Equal(10, PlayFabServerStandIn.currentPlayer.Currency["CA"]);
        Assert.True(Recorded("Purchase:Failed:PaymentDeclined:cash_pack_1"));
        Assert.Same(shop, Manager.CurrentMenu);

        BillingStandIn.SetPays(true);
        pack.OnPurchaseClicked();
        GameEngineRewardPopup popup = RunUntilOpen<MenuRewardPopup>();
        // The pack adds 10: 10 + 10 = 20, on the server and in the client's copy.
        Assert.Equal(20, PlayFabServerStandIn.currentPlayer.Currency["CA"]);
        Assert.Equal(20, Account.GetVirtualCurrencyBalance("CA"));
        Assert.Equal("BALANCE PIMPED!", popup.labelTitle.text);
        Assert.Equal(10u, popup.listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>().amount);
        // The paid purchase is completed, so none is left pending.
        Assert.Empty(iap.pendingPurchases);
        RunUntil(() => PlayFabServerStandIn.playerEvents.Any(e => e.EventName == "player_purchase_succeeded"));
        Assert.True(Recorded("Purchase:Success:cash_pack_1"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J10_FailedStoreInitialization_StopsPurchases()
    {
        StartGame();
        GameEngineInAppPurchase iap = GameEngineInAppPurchase.Instance;
        string status = null;
        // The store answers a configuration without products with OnInitializeFailed.
        UnityPurchasing.Initialize(iap, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
        // One frame lets the failed initialization reach the purchaser.
        EngineHost.RunFrame();

        Assert.False(iap.PurchaseProduct("coins_pack_1", ref status));
        Assert.Equal("Billing not supported", status);
        // The purchase is refused before a request is ever reported.
        Assert.False(Recorded("Purchase:Request:coins_pack_1"));
        Assert.Empty(errors);
    }
}
