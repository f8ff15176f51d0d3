/*
 * Extends the engine's purchasable shop item with three additions: an info panel header and text,
 * a lock based on a player rank, and a helper that sizes a stat bar. The required rank and an
 * optional replacement info text come from the item's custom store data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Rewired;

public class ShopItemPurchasable : GameEngineShopItemPurchasable {

	public Text labelInfoPanelHeader;
	public Text labelInfoPanelText;

	public override void ShowInfoPanel() {
		base.ShowInfoPanel();
		if (labelInfoPanelHeader != null) {
			labelInfoPanelHeader.text = storeItem.itemDefinition.itemName.ToUpper();
		}
		if (labelInfoPanelText != null) {
			labelInfoPanelText.text = string.Empty;
			string infoText = storeItem.itemDefinition.itemInfo;
			// A custom store data entry named InfoText replaces itemInfo. If the chosen text is
			// null or empty, the label ends up empty.
			if (storeItem.itemDefinition.itemCustomStoreData != null && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("InfoText")) {
				infoText = (string)storeItem.itemDefinition.itemCustomStoreData["InfoText"];
			}
			if (!string.IsNullOrEmpty(infoText)) {
				labelInfoPanelText.text = infoText;
			} else {
				labelInfoPanelText.text = string.Empty;
			}
		}
	}

	public override bool IsLocked () {
		if (storeItem.itemDefinition.itemCustomStoreData == null) {
			return false;
		}

		if (storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Rank")) {
			// The rank is stored as a string and parsed here; int.Parse throws on a value that is
			// not a number.
			int requiredRank = int.Parse ((string)storeItem.itemDefinition.itemCustomStoreData ["Rank"]);
			int currentRank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;

			// The locked label is written whenever a Rank entry exists, even when the player
			// already meets the rank.
			labelLockedText.text = "Rank " + requiredRank;
			return currentRank < requiredRank;
		}

		return false;
	}

	public void UpdateGraph(float min, float max, float v, RectTransform frame, RectTransform fill) {
		// The source range is min to max scaled by 100. The target range runs from 15 percent of
		// the frame width, truncated to an int, up to the full width; a 200-wide frame gives a
		// lower target of 30.
		float size = GameEngineMath.ScaleValueWithSource(v * 100.0f, min * 100.0f, max * 100.0f, (int)(frame.rect.width / 100.0 * 15.0), frame.rect.width);
		fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
	}
}
