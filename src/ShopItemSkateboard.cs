/*
 * Shop tile for a skateboard item. Setting the item hides the description label and runs the
 * layout step, which runs again whenever the tile's rect size changes. The layout step returns
 * early while no store item or Items singleton exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemSkateboard : ShopItemPurchasable {
	public RectTransform barSpeedFrame;
	public RectTransform barSpeedFill;
	public RectTransform barGroundFrame;
	public RectTransform barGroundFill;
	public RectTransform barAirFrame;
	public RectTransform barAirFill;

	public override void SetStoreItem(GameEngineStoreItem storeItem_) {
		base.SetStoreItem(storeItem_);
		labelDescription.gameObject.SetActive(false);
		UpdateLayout();
	}

	void OnRectTransformDimensionsChange() {
		UpdateLayout();
	}

	void UpdateLayout() {
		if (storeItem == null || GameEngineSingleton<Items>.Instance == null) {
			return;
		}
	}
}
