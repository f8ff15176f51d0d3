/*
 * Reward item type whose handling of a received PlayFab catalog item is empty.
 */
using UnityEngine;
using PlayFab.ClientModels;

[System.Serializable]
public class GameEngineRewardItem : GameEngineItemDefinition {
	public override void OnCatalogItemReceived( CatalogItem catalogItem ) {
	}
}
