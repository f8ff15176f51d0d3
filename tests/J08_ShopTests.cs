using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class J08_ShopTests : GameTest
{
    readonly ITestOutputHelper output;
    public J08_ShopTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void J08_Explore()
    {
        MenuMain main = StartGame();
        main.menuHeader.OnShopClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        output.WriteLine("overview active " + shop.shopCategoryOverview.gameObject.activeSelf + " header " + shop.labelHeader.text);
        foreach (var n in shop.shopCategoryOverview.shopCategoryNodes) output.WriteLine(n.name + " avail " + n.panelItemsAvailable.gameObject.activeSelf);
        Click(shop.shopCategoryOverview.shopCategoryNodes[0].GetComponent<Button>());
        EngineHost.RunFrames(30);
        var panel = shop.showPanelItems;
        output.WriteLine("header " + shop.labelHeader.text + " items " + panel.items.Count);
        foreach (GameEngineShopItem it in panel.items)
        {
            var p = it as GameEngineShopItemPurchasable;
            output.WriteLine(it.name + " active " + it.gameObject.activeSelf + " label " + it.labelName.text + " price " + (p.buttonPurchase.price != null ? p.buttonPurchase.price.gameObject.activeSelf + ":" + p.buttonPurchase.price.GetType() : "null") + " buy " + p.buttonPurchase.gameObject.activeSelf);
        }
        Click(shop.buttonBack);
        shop.OnBackClicked();
        EngineHost.RunFrames(30);
        shop.ShowCurrency("CN");
        foreach (GameEngineShopItem it in shop.shopPanelCurrency.items) output.WriteLine(it.name + " active " + it.gameObject.activeSelf + " " + it.GetType());
        foreach (var e in errors) output.WriteLine("ERR " + e);
    }
}
