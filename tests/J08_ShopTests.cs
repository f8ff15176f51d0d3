using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class J08_ShopTests : GameTest
{
    // The shop from the header's shop button, then the category of that overview node (0 items, 1 coins, 2 cash).
    internal static MenuShop OpenCategory(MenuMain main, int node)
    {
        main.menuHeader.OnShopClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        Click(shop.shopCategoryOverview.shopCategoryNodes[node].GetComponent<Button>());
        return shop;
    }

    // Each node's name and price label (purchasable: its price button, offer: the reward).
    static IEnumerable<string> Labels(GameEngineShopPanel panel)
    {
        return panel.items.Select(i => i.labelName.text + " " + (i is GameEngineShopItemOffer
            ? ((GameEngineShopItemOffer)i).price.labelValue.text : ((GameEngineShopItemPurchasable)i).buttonPurchase.price.labelValue.text));
    }

    [Fact]
    public void J08_BrowseShop_ListsEachStoreItemWithItsPrice()
    {
        MenuMain main = StartGame();
        main.menuHeader.OnShopClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        ShopCategoryNode[] nodes = shop.shopCategoryOverview.shopCategoryNodes;
        Assert.Equal("SHOP", shop.labelHeader.text);
        // Only the coins category has an item the player's 10 cash can buy (coins_for_cash, 5 cash).
        Assert.Equal(new[] { false, true, false }, nodes.Select(n => n.panelItemsAvailable.gameObject.activeSelf));
        // The category nodes fade in one after another.
        shop.ShowCategories();
        EngineHost.RunFrames(2);
        Assert.True(nodes[0].GetComponent<CanvasGroup>().alpha > 0 && nodes[2].GetComponent<CanvasGroup>().alpha == 0);

        Click(nodes[0].GetComponent<Button>());
        Assert.False(shop.shopCategoryOverview.gameObject.activeSelf);
        Assert.Equal("ITEMS", shop.labelHeader.text);
        Assert.Equal(new[] { "PRO BOARD 500", "KICKFLIP 200", "TRASH TALK 300" }, Labels(shop.showPanelItems));
        Click(nodes[1].GetComponent<Button>());
        Assert.False(shop.showPanelItems.gameObject.activeSelf);
        Assert.Equal(new[] { "BAG OF COINS $0.99", "STACK OF COINS 5", "FREE COINS 50" }, Labels(shop.shopPanelCurrency));
        Click(nodes[2].GetComponent<Button>());
        Assert.Equal(new[] { "PILE OF CASH $0.99" }, Labels(nodes[2].shopPanel));
        Assert.Empty(errors);
    }

    [Fact]
    public void J08_Shop_LocksRankGatedItemsAndHidesFilteredOnes()
    {
        PlayFabServerStandIn.catalog.Find(c => c.ItemId == "board_pro").CustomData = "{\"Rank\":\"3\"}";
        PlayFabServerStandIn.catalog.Find(c => c.ItemId == "trick_kickflip").CustomData = "{\"Filter\":[{\"platform\":\"Android\",\"minVersion\":\"2.0\"}]}";
        MenuShop shop = OpenCategory(StartGame(), 0);

        Assert.Equal(new[] { "PRO BOARD", "TRASH TALK" }, shop.showPanelItems.items.Select(i => i.labelName.text));
        ShopItemPurchasable board = (ShopItemPurchasable)shop.showPanelItems.items[0];
        Assert.True(board.panelLocked.gameObject.activeSelf);
        Assert.Equal("Rank 3", board.labelLockedText.text);
        Assert.False(board.buttonPurchase.gameObject.activeSelf);
        board.OnPurchaseClicked();
        EngineHost.RunFrames(10);
        Assert.DoesNotContain("PurchaseItem", PlayFabServerStandIn.calls);
        Assert.False(board.storeItem.itemDefinition.unlocked);
        Assert.Empty(errors);
    }

    [Fact]
    public void J08_DragEndsNearTheLastItem_SnapStopsAtTheScrollLimit()
    {
        MenuShop shop = OpenCategory(StartGame(), 0);
        EngineHost.RunFrames(10);
        // Laid out as the engine's layout would: a 400 high view over three 250 high nodes (content 750, scroll
        // range -175..175), the drag released at 170, where the view's centre is over the last node.
        ScrollRect scrollRect = shop.showPanelItems.scrollRect;
        scrollRect.viewport.sizeDelta = new Vector2(300f, 400f);
        scrollRect.content.sizeDelta = new Vector2(300f, 750f);
        int i = 0;
        foreach (RectTransform node in scrollRect.content)
        {
            node.sizeDelta = new Vector2(300f, 250f);
            node.anchoredPosition = new Vector2(0f, -125f - 250f * i++);
        }
        scrollRect.content.anchoredPosition = new Vector2(0f, 170f);

        shop.showPanelItems.scrollView.OnEndDrag(new PointerEventData(EventSystem.current));
        EngineHost.RunFrames(120);
        Assert.InRange(scrollRect.content.anchoredPosition.y, 174f, 175f);
        Assert.Empty(errors);
    }
}
