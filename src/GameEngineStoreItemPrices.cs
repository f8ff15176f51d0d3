/*
 * Holds the single price picked for a store item from a PlayFab currency-price map. A positive
 * real-money price under the key "RM" is preferred; otherwise one of the other virtual currency
 * prices is used.
 */
using System;
using System.Collections.Generic;

using PlayFab.ClientModels;


[Serializable]
public class GameEngineStoreItemPrices
{
    public bool purchaseWithVirtualCurrency;    // this is true when item.VirtualCurrencyPrices.Count>0, i.e. there are DIFFERENT virtual currencies other than the RM = cash version
    public bool purchaseWithRealCurrency;

    public string purchaseCurrencyID;
    public bool purchaseAble;
    public int purchasePrice;

    public void Reset()
    {
        purchaseWithRealCurrency=false;
        purchaseWithVirtualCurrency=false;
        purchaseCurrencyID = String.Empty;
        purchaseAble=false;
        purchasePrice=0;
    }

    public void SetFromVirtualCurrencyPrices(Dictionary<string,uint> VirtualCurrencyPrices)
    {
        // An "RM" price of 0 counts as no real-money price.
        if (VirtualCurrencyPrices.ContainsKey("RM") && VirtualCurrencyPrices["RM"]>0)
        {
            purchaseWithVirtualCurrency=false;
            purchaseWithRealCurrency = true;
            purchaseCurrencyID = "RM";
            purchasePrice=(int)VirtualCurrencyPrices[purchaseCurrencyID];
            purchaseAble = true;
        }
        else
        if (VirtualCurrencyPrices.Count>0)
        {
            // Each entry other than "RM" overwrites the previous one, so with several currencies
            // the last one enumerated is kept.
            foreach (KeyValuePair<string, uint> Price in VirtualCurrencyPrices)
            {
                if (Price.Key=="RM")
                    continue;

                purchaseWithVirtualCurrency=true;
                purchaseWithRealCurrency = false;
                purchaseCurrencyID = Price.Key;
                purchasePrice=(int)Price.Value;
                purchaseAble = true;
            }
        }
    }

    public void SetFromCatalogItem(CatalogItem catalogItem)
    {
        // If the map holds no usable price, the fields stay unchanged; only Reset clears them.
        SetFromVirtualCurrencyPrices(catalogItem.VirtualCurrencyPrices);
    }


}
