/*
 * Shows a trick's info by rebuilding the PanelInfoTrick panel, skipping the base info panel
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemTrick : ShopItemPurchasable {
	public override void ShowInfoPanel() {
		panelInfo.GetComponent<PanelInfoTrick>().Rebuild ((TrickDefinition)storeItem.itemDefinition);
	}
}
