/*
 * Forwards game telemetry to the GameAnalytics SDK through its static calls. The reporting methods
 * check GameProfile switches first: disableAnalytics stops the method, and debugAnalytics adds
 * console logs. In the editor without sendAnalyticsInEditorMode, or in debug builds, they return
 * just before the SDK call. Purchase methods also record to PlayerAccount and then call
 * DesignEvent with a colon-separated path. AddVirtualCurrency splits a bundle into
 * VirtualCurrencyChanged calls, and SetCustomDimension keeps a cache for each slot so repeated
 * values are not resent.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;

[Prefab]
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
	/// <summary>
	/// Template cloned in Awake; it is read only there.
	/// </summary>
	public GameAnalytics gameAnalyticsPrefab;

	/// <summary>
	/// Holds the clone made from the prefab, or null in debug builds; the SDK calls below are
	/// static and do not go through it.
	/// </summary>
	private GameAnalytics gameAnalytics;

	/// <summary>
	/// Last value passed for each of the three custom dimension slots, starting empty, compared in
	/// SetCustomDimension to skip resends.
	/// </summary>
	private string customDimension01 = string.Empty;
	private string customDimension02 = string.Empty;
	private string customDimension03 = string.Empty;

	public void Awake()
	{
		// Debug builds get no SDK object in the scene, matching the isDebugBuild checks that stop
		// sending in the reporting methods.
		if (!GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			gameAnalytics = Instantiate(gameAnalyticsPrefab.gameObject).GetComponent<GameAnalytics>();
		}
		else 
		{
			gameAnalytics = null;
		}
	}

	public void PurchaseSuccess(GameEngineInAppPurchaseProductResult purchaseResult, string receipt, string signature = null)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		// The store product id is swapped for the item's display name when the catalog knows it;
		// the name only reaches the log and the business event, while the purchase record and
		// design event keep the raw id.
		string product = purchaseResult.productId;
		GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(product);
		
		if (itemDefinition != null)
		{
			product = itemDefinition.itemName;
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.debugAnalytics)
		{
			Debug.Log("GameEngineAnalytics: PurchaseSuccess for " + product);
		}
		
		// Written before the editor/debug gate, so the player's purchase record is kept even when
		// nothing is sent to GameAnalytics.
		GameEngineSingleton<PlayerAccount>.Instance.WritePurchaseEvent(true, purchaseResult.productId, "IAP, Success");
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		// The price is sent in minor units: localizedPrice is multiplied by 100 and truncated to
		// int, so 4.99 becomes 499.
		GameAnalytics.NewBusinessEventGooglePlay(
			purchaseResult.product.metadata.isoCurrencyCode,
			(int)(purchaseResult.product.metadata.localizedPrice * 100),
			purchaseResult.productDefinition.productTypeTag,
			product,
			"Shop",
			receipt,
			signature
			);
		
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Purchase:Success:" + purchaseResult.productId);
	}
	
	public void PurchaseFailed(string product, string reason)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		// As in PurchaseSuccess, the record is written even when the SDK send is skipped; reason
		// Cancelled and product gems give the path Purchase:Failed:Cancelled:gems.
		GameEngineSingleton<PlayerAccount>.Instance.WritePurchaseEvent(false, product, "IAP, " + reason);
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Purchase:Failed:" + reason + ":" + product);
	}
	
	public void PurchaseRequest(string product)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Purchase:Request:" + product);
	}
	
	public void VirtualCurrencyChanged(int amount, string currency, GameEngineItemDefinition item = null, string itemType = null, string itemName = null)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		// An explicit itemName wins; otherwise the item's analytics name, then its plain name, and
		// finally Unspecified with a warning, so the SDK never gets an empty item id.
		string name = itemName;
		
		if (string.IsNullOrEmpty(name))
		{
			if (item != null)
			{
				name = item.itemAnalyticsName;
				
				if (string.IsNullOrEmpty(name))
				{
					name = item.itemName;
				}
			}
			
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogWarning("GameEngineAnalytics: UseVirtualCurrency, itemName = null");
				name = "Unspecified";
			}
		}
		
		// The type follows the same fallback chain: itemType argument, the item's analytics type,
		// its category, then Unspecified.
		string type = itemType;
		
		if (string.IsNullOrEmpty(type))
		{
			if (item != null)
			{
				type = item.itemAnalyticsType;
				
				if (string.IsNullOrEmpty(type))
				{
					type = item.itemCategory;
				}
			}
			
			if (string.IsNullOrEmpty(type))
			{
				Debug.LogWarning("GameEngineAnalytics: UseVirtualCurrency, itemType = null");
				type = "Unspecified";
			}
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.debugAnalytics)
		{
			Debug.Log("GameEngineAnalytics: VirtualCurrencyChanged for " + currency + " " + amount + " type: " + type + ", item: " + name);
		}
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		string itemId = name;
		
		// The sign picks the flow: positive amounts are a Source, zero or negative a Sink, and the
		// SDK gets the absolute value, so -50 is sent as a Sink of 50.
		if (amount > 0)
		{
			GameAnalytics.NewResourceEvent(
				GAResourceFlowType.Source,
				currency,
				System.Math.Abs(amount),
				type,
				itemId
				);
		}
		else 
		{
			GameAnalytics.NewResourceEvent(
				GAResourceFlowType.Sink,
				currency,
				System.Math.Abs(amount),
				type,
				itemId
				);
		}
	}
	
	public void AddVirtualCurrency(GameEngineItemDefinition purchasedItem, string itemType = null)
	{
		// A null item or a missing bundle list reports nothing.
		if (purchasedItem != null && purchasedItem.bundledVirtualCurrencies != null)
		{
			foreach (KeyValuePair<string, uint> bundleItem in purchasedItem.bundledVirtualCurrencies)
			{
				string currency = bundleItem.Key;
				uint amount = bundleItem.Value;
				
				// Each bundled currency is reported as a gain, with name and type resolved from
				// the item; the uint is cast to int, so an amount above int.MaxValue turns
				// negative and is sent as a Sink.
				GameEngineSingleton<GameEngineAnalytics>.Instance.VirtualCurrencyChanged((int)amount, currency, purchasedItem, itemType);
			}
		}
	}
	
	public void SetCustomDimension(int index, string value)
	{
		// Only slots 1 to 3 exist; other indexes return without touching the cache.
		if (index < 1 || index > 3)
		{
			return;
		}
		
		// cache index and only update if it has changed, might save traffic
		switch (index)
		{
			// The cache is updated before the disableAnalytics and editor/debug checks, so a value
			// stored while sending is off counts as already sent, and a later identical call
			// returns here.
			case 1:
			if (customDimension01 != value) { customDimension01 = value; }
			else { return; }
			break;
			case 2:
			if (customDimension02 != value) { customDimension02 = value; }
			else { return; }
			break;
			case 3:
			if (customDimension03 != value) { customDimension03 = value; }
			else { return; }
			break;
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.debugAnalytics)
		{
			Debug.Log("GameEngineAnalytics: SetCustomDimension" + index + " -> " + value);
		}
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		switch (index)
		{
			case 1: GameAnalytics.SetCustomDimension01(value); break;
			case 2: GameAnalytics.SetCustomDimension02(value); break;
			case 3: GameAnalytics.SetCustomDimension03(value); break;
		}
	}
	
	public void DesignEvent(string path)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.debugAnalytics)
		{
			Debug.Log("GameEngineAnalytics: DesignEvent: " + path);
		}
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		GameAnalytics.NewDesignEvent(path);
	}
	
	public void DesignEvent(string path, float value)
	{
		if (GameEngineSingleton<GameProfile>.Instance.disableAnalytics)
		{
			return;
		}
		
		if (GameEngineSingleton<GameProfile>.Instance.debugAnalytics)
		{
			Debug.Log("GameEngineAnalytics: DesignEvent: " + path + " -> " + value);
		}
		
		if ((Application.isEditor && !GameEngineSingleton<GameProfile>.Instance.sendAnalyticsInEditorMode) || GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return;
		}
		
		// Same gating as the single-argument overload, with a numeric value attached to the event.
		GameAnalytics.NewDesignEvent(path, value);
	}
}
