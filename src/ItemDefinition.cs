using System;
using System.Collections.Generic;

public class ItemDefinition : GameEngineItemDefinition
{
    public int itemSortOrder;

    /// <summary>
    /// Adds a rank gate on top of the base purchase checks.
    /// </summary>
    public override bool CanPurchaseItem(GameEngineStoreItemPrices prices = null)
    {
        if (!base.CanPurchaseItem(prices))
        {
            return false;
        }

        // The Rank value is stored as a string. For example, Rank "5" blocks a player whose rank
        // is 4 and allows one whose rank is 5.
        if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("Rank"))
        {
            int rankRequired = int.Parse((String)itemCustomStoreData["Rank"]);
            int rank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
            if (rank < rankRequired)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the same rank gate as CanPurchaseItem, applied to virtual currency purchases.
    /// </summary>
    public override bool CanPurchaseWithVirtualCurrency(GameEngineStoreItemPrices prices = null, List<string> virtualCurrencies = null)
    {
        if (!base.CanPurchaseWithVirtualCurrency(prices, virtualCurrencies))
        {
            return false;
        }

        if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("Rank"))
        {
            int rankRequired = int.Parse((String)itemCustomStoreData["Rank"]);
            int rank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
            if (rank < rankRequired)
            {
                return false;
            }
        }

        return true;
    }
}
