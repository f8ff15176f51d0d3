using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Purchasing;
using UnityEngine;
using Xunit;

public class J13_RewardPopupTests : GameTest
{
    // A reward the server drops into the inventory (its texts and contents in the instance's custom data); the main
    // menu, allowed reward notifications, pops it up when the inventory arrives. Gives the instance.
    ItemInstance ReceiveReward()
    {
        GameEngineRewardItem reward = ScriptableObject.CreateInstance<GameEngineRewardItem>();
        reward.itemID = "reward_login";
        reward.itemType = GameEngineItemDefinition.ItemType.Reward;
        // Known to both the game profile and the server catalog, with the "Reward" class.
        Resources.Load<GameProfile>("GameProfile").rewardDefinitions.Add(reward);
        PlayFabServerStandIn.catalog.Add(new CatalogItem { ItemId = "reward_login", ItemClass = "Reward", VirtualCurrencyPrices = new Dictionary<string, uint>() });
        // Started after the reward is defined and before it is granted.
        StartGame();
        ItemInstance instance = PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, "reward_login")[0];
        // Set before the inventory update so the client reads these texts. Currency holds 100 CN
        // and 2 SP; the item listed twice becomes a single node counted 2x.
        instance.CustomData = new Dictionary<string, string> { { "Title", "DAILY BONUS" }, { "Currency", "{\"CN\":100,\"SP\":2}" }, { "Items", "[\"board_pro\",\"board_pro\"]" } };
        Account.UpdateUserInventory();
        return instance;
    }

    static Dictionary<string, object> ConsumeArgs()
    {
        // Single: exactly one consume call was made.
        return (Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Single(c => c.FunctionName == "ConsumeReward").Args;
    }

    [Fact]
    public void J13_RewardPopup_ShowsTheReward_CollectConsumesItsInstance()
    {
        ItemInstance instance = ReceiveReward();
        GameEngineRewardPopup popup = RunUntilOpen<MenuRewardPopup>();
        Assert.Equal("DAILY BONUS", popup.labelTitle.text);
        Assert.Equal("COLLECT", popup.labelButton.text);
        GameEngineRewardPopupNodeCurrency coins = popup.listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>();
        Assert.Equal(100u, coins.amount);
        Assert.Equal("CN", coins.currency);
        // Apart from the coins, the spins come first and then the items.
        Assert.Equal(new[] { "2 Spins", "2x Pro Board" }, popup.listContent.GetComponentsInChildren<GameEngineRewardPopupNode>().Where(n => n != coins).Select(n => n.label.text));

        popup.OnActionClicked();
        RunUntilOpen<MenuMain>();
        // The consume call names the exact instance that was granted.
        Assert.Equal(instance.ItemInstanceId, ConsumeArgs()["ItemInstanceID"]);
        Assert.Contains(PlayFabServerStandIn.playerEvents, e => e.EventName == "player_reward_consume");
        Assert.Empty(errors);
    }

    [Fact]
    public void J13_RewardPopup_ConsumeRefused_ClosesAndReportsIt()
    {
        // The consume is refused, yet the popup still has to close.
        PlayFabServerStandIn.SetCloudScriptAnswer("ConsumeReward", a => { throw new InvalidOperationException("already consumed"); });
        ReceiveReward();
        RunUntilOpen<MenuRewardPopup>().OnActionClicked();

        RunUntil(() => PlayFabServerStandIn.playerEvents.Any(e => e.EventName == "player_reward_consume_failed"));
        Assert.IsType<MenuMain>(Manager.CurrentMenu);
        Assert.Empty(errors);
    }

    [Fact]
    public void J13_RewardPopup_VirtualCurrency_ListsItAndClosesWithoutTheServer()
    {
        StartGame();
        // Pushed first, then filled with the currency to show.
        Manager.PushMenu(Manager.menuRewardPopup);
        Manager.menuRewardPopup.ShowVirtualCurrency("CA", 5);
        GameEngineRewardPopup popup = RunUntilOpen<MenuRewardPopup>();
        GameEngineRewardPopupNodeCurrency cash = popup.listContent.GetComponentsInChildren<GameEngineRewardPopupNode>().OfType<GameEngineRewardPopupNodeCurrency>().Single();
        Assert.Equal(5u, cash.amount);
        Assert.Equal("CA", cash.currency);
        // A plain currency grant has no title.
        Assert.False(popup.labelTitle.gameObject.activeSelf);

        popup.OnActionClicked();
        RunUntilOpen<MenuMain>();
        // No inventory instance is behind it, so nothing is consumed on the server.
        Assert.DoesNotContain(PlayFabServerStandIn.cloudScriptCalls, c => c.FunctionName == "ConsumeReward");
        Assert.Empty(errors);
    }

    [Fact]
    public void J13_PurchasedCash_RevealPlaysTheCashParticles()
    {
        // A cash pack bought in the shop shows its node at once (no animation): the reveal plays the cash burst.
        MenuMain main = StartGame();
        main.menuHeader.OnAddCashClicked();
        MenuShop shop = RunUntilOpen<MenuShop>();
        BillingStandIn.SetPays(true);
        ((GameEngineShopItemPurchasable)shop.shopPanelCurrency.items[0]).OnPurchaseClicked();
        GameEngineRewardPopupNodeCurrency cash = RunUntilOpen<MenuRewardPopup>().listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>();
        // The pack's 10 cash shows as "10 Cash".
        Assert.Equal("10 Cash", cash.label.text);
        // Playing as soon as the popup is open, with no reveal animation before it.
        Assert.True(cash.transform.Find("particleSystemCash").GetComponent<ParticleSystem>().isPlaying);
        Assert.Empty(errors);
    }
}
