using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J09_BuyTests : GameTest
{
    [Fact]
    public void J09_BuyWithCoins_PaysOwnsAndShowsTheRewardPopup()
    {
        MenuShop shop = J08_ShopTests.OpenCategory(StartGame(), 0);
        GameEngineShopItemPurchasable board = (GameEngineShopItemPurchasable)shop.showPanelItems.items[0];

        board.OnPurchaseClicked();
        GameEngineRewardPopup popup = RunUntilOpen<MenuRewardPopup>();
        // The board costs the whole coin balance: the server and the client's copy both read 0.
        Assert.Equal(0, PlayFabServerStandIn.currentPlayer.Currency["CN"]);
        Assert.Equal(0, Account.GetVirtualCurrencyBalance("CN"));
        Assert.True(board.storeItem.itemDefinition.unlocked);
        Assert.Equal("YOU GOT IT", popup.labelTitle.text);
        Assert.Equal("Pro Board", popup.listContent.GetComponentInChildren<GameEngineRewardPopupNode>().label.text);

        popup.OnActionClicked();
        RunUntilOpen<MenuShop>();
        // Owned once: the node says so and a second purchase is not sent.
        Assert.True(board.buttonOwn.gameObject.activeSelf);
        Assert.Equal("YOURS", board.buttonOwn.labelHint.text);
        Assert.False(board.buttonPurchase.gameObject.activeSelf);
        // Refilled so that only the owned state can stop a second purchase.
        PlayFabServerStandIn.currentPlayer.Currency["CN"] = 1000;
        board.OnPurchaseClicked();
        EngineHost.RunFrames(10);
        // One PurchaseItem in all: the second click sent nothing.
        Assert.Single(PlayFabServerStandIn.calls, c => c == "PurchaseItem");
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(0, 1, "CN", "COINS", "INSUFFICIENT COINS")]
    [InlineData(1, 1, "CA", "CASH", "INSUFFICIENT CASH")]
    public void J09_TooLittleMoney_OpensThatCurrencysPage(int category, int item, string currency, string header, string subHeader)
    {
        MenuShop shop = J08_ShopTests.OpenCategory(StartGame(), category);
        // A balance of 1 is below the price of the chosen item.
        PlayFabServerStandIn.currentPlayer.Currency[currency] = 1;
        // Coin-priced items are on the items panel of category 0; the other category's item is on
        // the currency panel.
        GameEngineShopItemPurchasable node = (GameEngineShopItemPurchasable)(category == 0 ? shop.showPanelItems : shop.shopPanelCurrency).items[item];

        node.OnPurchaseClicked();
        RunUntil(() => shop.labelHeaderSmall.text == subHeader);
        Assert.Equal(header, shop.labelHeader.text);
        // CN leads to the store "Coins", CA to "Cash"; that store's panel is the one shown.
        Assert.True(shop.shopCategoryOverview.shopCategoryNodes.Single(n => n.storeID == (currency == "CN" ? "Coins" : "Cash")).shopPanel.gameObject.activeInHierarchy);
        Assert.False(shop.IsSpinnerActive());
        Assert.False(node.storeItem.itemDefinition.unlocked);
        Assert.Same(shop, Manager.CurrentMenu);
        Assert.Empty(errors);
    }
}
