using System.Collections.Generic;

/// <summary>
/// One entry of a store: the item with the store's own prices and custom data. The checks hand on to the item
/// definition with these prices.
/// </summary>
public class GameEngineStoreItem
{
    public string storeID;
    public GameEngineItemDefinition itemDefinition;
    public GameEngineStoreItemPrices prices;
    public Dictionary<string, object> customData;

    /// <summary>
    /// Whether the item is shown in its store now, by its availability rule.
    /// </summary>
    public bool visible
    {
        get { return itemDefinition.IsAvailable(prices); }
    }

    public bool CanPurchaseItem()
    {
        return itemDefinition.CanPurchaseItem(prices);
    }

    public bool IsMaximumOwned()
    {
        return itemDefinition.IsMaximumOwned(prices);
    }

    public bool IsFundable()
    {
        return itemDefinition.IsFundable(prices);
    }

    public bool IsPurchasableWithRealCurrency()
    {
        return itemDefinition.IsPurchasableWithRealCurrency(prices);
    }

    public bool IsPurchasableWithVirtualCurrency()
    {
        return itemDefinition.IsPurchasableWithVirtualCurrency(prices);
    }

    public bool CanPurchaseWithVirtualCurrency(List<string> virtualCurrencies = null)
    {
        return itemDefinition.CanPurchaseWithVirtualCurrency(prices, virtualCurrencies);
    }
}
