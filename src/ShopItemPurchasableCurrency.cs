/*
 * Fills a currency bundle's shop tile with its base, free and total amounts read from the item's
 * custom store data. It also shows a stack image only when the player account returns a currency
 * configuration for the bundled currencies.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopItemPurchasableCurrency : ShopItemPurchasable {

	[Header ("Currency")]
	public Text labelBaseCoins;
	public Text labelFree;
	public Text labelTotalCoins;
	public Image imageCurrencyStack;

	public override void SetStoreItem(GameEngineStoreItem storeItem_) {
		base.SetStoreItem(storeItem_);
		// All three keys must be present; otherwise none of the three labels is written and each
		// keeps its previous text.
		if (storeItem.itemDefinition.itemCustomStoreData != null && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Base") && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Total") && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Free")) {
			// Base and Total are parsed as integers and formatted N0 with group separators, so
			// "12500" shows as 12,500 in an English culture; Free is shown as stored.
			labelBaseCoins.text = int.Parse((string)storeItem.itemDefinition.itemCustomStoreData["Base"]).ToString("N0");
			labelFree.text = storeItem.itemDefinition.itemCustomStoreData["Free"].ToString();
			labelTotalCoins.text = int.Parse((string)storeItem.itemDefinition.itemCustomStoreData["Total"]).ToString("N0");

		}
		if (imageCurrencyStack != null) {
			// The image is hidden first, so it stays hidden when no configuration is found.
			imageCurrencyStack.gameObject.SetActive (false);
			GameEnginePlayerAccountCurrencyConfiguration config = null;
			config = GameEngineSingleton<PlayerAccount>.Instance.GetCurrencyConfiguration (storeItem.itemDefinition.bundledVirtualCurrencies); 
			if (config != null) {
				imageCurrencyStack.gameObject.SetActive (true);
				imageCurrencyStack.sprite = config.spriteStack;
			}
				


		}

	}

}
