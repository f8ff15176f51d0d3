/*
 * Holds one store's items and looks them up: finds an item by its definition's ID, or checks
 * whether any item, optionally limited to matching categories, can be bought with virtual
 * currency.
 */
using System;
using System.Collections.Generic;

public class GameEngineStore
{
    public string storeID;
    public List<GameEngineStoreItem> storeItems;

    public GameEngineStoreItem GetStoreItem(string itemID)
    {
        if (storeItems==null)
            return null;

        foreach (GameEngineStoreItem item in storeItems)
        {
            // Returns the first item with a matching ID, or null when the list is null or nothing
            // matches.
            if (item.itemDefinition.itemID == itemID)
                return item;
        }

        return null;
    }

    public bool CanPurchaseAnyItemWithVirtualCurrency(string categoriesFilter = null, List<string> virtualCurrencies = null)
    {
        if (storeItems==null)
            return false;

        foreach (GameEngineStoreItem item in storeItems)
        {
            // A null or empty filter checks every item; otherwise an item is skipped unless its
            // category matches the comma-separated filter.
            if (!String.IsNullOrEmpty(categoriesFilter))
            {
                if (!GameEngineMisc.CommaSeparatedStringMatches(categoriesFilter, item.itemDefinition.itemCategory))
                    continue;
            }

            if (item.CanPurchaseWithVirtualCurrency(virtualCurrencies))
            {
                return true;
            }
        }

        return false;
    }
}
