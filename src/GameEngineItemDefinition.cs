/*
 * Describes one shop or reward item as a Unity asset: fields set in the inspector, plus state
 * filled in from a PlayFab catalog entry and from the player's owned PlayFab item instances.
 * InitItem resets the runtime state. OnCatalogItemReceived then copies in prices, bundle contents,
 * display text, tags and the JSON custom data, and finishes by calling the ParseAttributes hook.
 * AddInstance and ConsumeInstance keep the instances list, claimedInstances and instancesCount in
 * step with each other. The query methods combine these with catalogPrices and the
 * itemAvailable/itemPurchasable rules to decide whether the item is unlocked, expiring, available
 * or purchasable, while offline unlocks and the active flag are stored in GameEngineStorage's
 * plist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab.ClientModels;
using Stores;
using PlayFab.Json;

[Serializable]
[CreateAssetMenu(fileName = "GameEngineItemDefinition", menuName = "Zendator/Create GameEngineItemDefinition", order = 1)]
public class GameEngineItemDefinition : ScriptableObject
{
	/// <summary>
	/// Rule values for itemAvailable (read by IsAvailable) and itemPurchasable (read by
	/// IsMaximumOwned and CanPurchaseWithVirtualCurrency); each reader handles only some of these
	/// values and treats the rest as not matching.
	/// </summary>
	public enum ItemAvailable
	{
		Always,
		OwnsInstance,
		DoesntOwnInstance,
		HasVirtualCurrency,
		DoesntOwnInstanceAndHasVirtualCurrency,
		Never
	}

	/// <summary>
	/// AlwaysUnlocked short-circuits unlocked and every purchase check in this class; Offer and
	/// Reward are the types GameEngineItems filters on for its offer and reward lists.
	/// </summary>
	public enum ItemType
	{
		AlwaysUnlocked,
		Purchasable,
		Rewardable,
		VideoWatch,
		FacebookLike,
		TwitterLike,
		RateApp,
		Spin,
		Grantable,
		FacebookAccount,
		RechargeGrantable,
		Offer,
		Reward
	}

	[Header("Base Item")]
	public string itemID;

	public string itemName;
	public string itemCategory;
	public ItemType itemType;
	public bool itemIsCloudEnabled;
	public List<string> tags;
	public string itemInfo;

	[Header("Achivements")]
	public int achievementID = -1;

	[Header("Analytics")]
	public string itemAnalyticsName;
	public string itemAnalyticsType;

	[Header("Item Representation")]
	[Multiline]
	public string itemDescription;

	public bool showItemDescriptionInShop;
	public Sprite itemSprite;
	public string itemSpriteText;
	public Color itemSpriteTextColor;
	public bool itemIsActivatable;
	public bool itemActivatedOnUnlock;
	public string itemGroupTag;
	public Color itemNodeColorOverride;
	public AudioClip audioClipPurchased;
	public GameEngineShopItem prefabNodeItem;
	/// <summary>
	/// Replaced by OnCatalogItemReceived with the parsed catalog CustomData JSON, but only when
	/// that text is non-empty, so an empty CustomData keeps the previous dictionary; the keys read
	/// from it are Filter, InAppItem, the two count templates, PurchaseHint and Attributes.
	/// </summary>
	public Dictionary<string, object> itemCustomStoreData = new Dictionary<string, object>();

	[Header("Shop Node Hints")]
	public string consumableCountTemplate;

	public string consumablePurchaseCountTemplate;
	public string purchaseHint;

	[Header("Available Definition")]
	public GameEnginePlatformFilterKey[] filter;

	public ItemAvailable itemAvailable;
	public ItemAvailable itemPurchasable;

	[Header("Reward Definition")]
	public RewardCondition rewardCondition;

	public bool rewardShowMessageOnUnlock;

	[HideInInspector]
	public bool rewardUnlockedInThisSession;

	[Header("Purchase Definition")]
	public GameEngineStoreItemPrices catalogPrices;

	public Dictionary<string, uint> bundledVirtualCurrencies;
	public List<GameEngineItemDefinition> bundledItems;
	/// <summary>
	/// When non-empty, GetInAppItem returns this instead of itemID.
	/// </summary>
	public string inappItem;
	[Header("Offline")]
	public bool cacheUnlockForOffline;
	public bool omitSpinUpdate = false;

	public virtual List<GameEngineItemAttribute> attributes
	{
		get
		{
			return this._attributes;
		}
		set
		{
			this._attributes = value;
		}
	}

	[HideInInspector]
	public bool configurationReceived;

	[ReadOnly]
	public int instancesCount;
	[ReadOnly]
	public List<GameEngineItemInstance> instances;
	[ReadOnly]
	public List<string> claimedInstances;

	[ReadOnly]
	public bool isStackable;

	/// <summary>
	/// Last catalog entry received; the bundle, container, remaining-use and purchasable-count
	/// queries read it, and GetPurchasableCount dereferences it without a null check, so it must
	/// follow OnCatalogItemReceived.
	/// </summary>
	public CatalogItem _catalogItem;

	[HideInInspector]
	protected List<GameEngineItemAttribute> _attributes;

	/// <summary>
	/// True for AlwaysUnlocked items or when at least one instance is held; a null instances list
	/// counts as none.
	/// </summary>
	public bool unlocked
	{
		get
		{
			if (itemType == ItemType.AlwaysUnlocked)
			{
				return true;
			}
			else if (instances != null && instances.Count > 0)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// When nothing is held, falls back to the "RewardOfflineCache_" + itemID plist flag written by
	/// SetCacheUnlockForOffline.
	/// </summary>
	public bool unlockedOrOfflineCacheUnlocked
	{
		get
		{
			if (unlocked)
			{
				return unlocked;
			}
			if (itemType == ItemType.AlwaysUnlocked)
			{
				return true;
			}
			return GameEngineStorage.Instance.plist.getBool("RewardOfflineCache_" + this.itemID);
		}
	}

    /// <summary>
    /// Writes and saves storage at once, so the unlock persists even if the session ends before the
    /// granted instance is loaded.
    /// </summary>
    public void SetCacheUnlockForOffline()
    {
        if(this.cacheUnlockForOffline)
        {
            Debug.Log("GameEngineItemDefinition: Save offline unlocked for " + this.itemID);
            
            GameEngineStorage.Instance.plist.setBool("RewardOfflineCache_" + this.itemID, true);
            GameEngineStorage.Instance.Save();
        }
    }
    
	/// <summary>
	/// Called by GameEngineItems.AddItem when the item is registered. It wipes instances, tags and
	/// bundle data, so calling it again later discards everything set by OnCatalogItemReceived and
	/// AddInstance. The attributes list is created first so that ParseAttributes, run last, can add
	/// to it.
	/// </summary>
	public void InitItem()
	{
		attributes = new List<GameEngineItemAttribute>();
		configurationReceived = false;
		// offered not inited, 
		if (catalogPrices == null) {
			catalogPrices = new GameEngineStoreItemPrices ();
		}
		this.catalogPrices.Reset();

		// No reward definition so far
		if (rewardCondition == null) {
			rewardCondition = new RewardCondition ();
		}
		// Back-reference the reward condition uses to reach this item.
		rewardCondition.item = this;
		rewardUnlockedInThisSession = false;

		// remove memory values
		active_ = false;
		tags = new List<string>();
		RemoveAllInstances();
		claimedInstances = new List<string>();
		bundledVirtualCurrencies = new Dictionary<string, uint>();
		bundledItems = new List<GameEngineItemDefinition>();
		ParseAttributes();
	}

    /// <summary>
    /// Hook run at the end of both InitItem and OnCatalogItemReceived; at the InitItem call,
    /// itemCustomStoreData still holds whatever it held before.
    /// </summary>
    public virtual void ParseAttributes()
    {

    }

	/// <summary>
	/// Forwards to rewardCondition, which exists only after InitItem.
	/// </summary>
	public void Sync(int value) 
	{
		rewardCondition.Sync (value);
	}


	private bool active_ = false;
	public bool active
	{
		get { return this.active_; }
		// Stored under "ItemActive_" plus the asset's object name rather than itemID, and without
		// calling Save.
		set { this.active_ = value; GameEngineStorage.Instance.plist.setBool("ItemActive_" + this.name, value);  }
	}

	/// <summary>
	/// True only for items with an id, a type other than AlwaysUnlocked or Purchasable, and a
	/// positive valueRequired; for example, a Rewardable item needing 5 returns true, and the same
	/// item needing 0 returns false.
	/// </summary>
	public bool ShouldSyncItem()
	{
		if (string.IsNullOrEmpty(this.itemID))
		{
			return false;
		}

		switch (itemType)
		{
			case ItemType.AlwaysUnlocked:
			case ItemType.Purchasable:
				return false;
		}

		if (this.rewardCondition.valueRequired > 0)
		{
			return true;
		}

		return false;
	}

    public virtual void RemoveAllInstances()
    {
		this.instances = new List<GameEngineItemInstance>();
		this.instancesCount = 0;
    }

	/// <summary>
	/// Returns the first instance in list order with usageLeft above zero, or null.
	/// </summary>
	public virtual GameEngineItemInstance GetConsumableItemInstance() 
	{
		if (this.instances == null)
			return null;

		foreach (GameEngineItemInstance item in this.instances)
		{
			if (item.usageLeft > 0)
				return item;
		}

		return null;
	}

	/// <summary>
	/// A non-stackable instance is removed at once and its id is recorded as claimed. A stackable
	/// instance loses one use, is clamped at 0, and is removed and claimed only on reaching 0:
	/// usageLeft 3 becomes 2 and stays, while 1 becomes 0 and is removed. claimedInstances must be
	/// non-null, which InitItem ensures.
	/// </summary>
	public virtual void ConsumeInstance(GameEngineItemInstance itemInstance)
    {
        if (!this.isStackable)
        {
            if (this.instances.Contains(itemInstance))
            {
                this.instances.Remove(itemInstance);
            }
            if (!this.claimedInstances.Contains(itemInstance.instanceId))
            {
                this.claimedInstances.Add(itemInstance.instanceId);
            }
        }
        else
        {
            itemInstance.usageLeft--;
            if (itemInstance.usageLeft < 0)
            {
                Debug.LogError("GameEngineItemDefinition: ConsumeInstance with negative usage left " + itemInstance.usageLeft);
                itemInstance.usageLeft = 0;
            }

            if (itemInstance.usageLeft == 0)
            {
                if (this.instances.Contains(itemInstance))
                {
                    this.instances.Remove(itemInstance);
                }
                if (!this.claimedInstances.Contains(itemInstance.instanceId))
                {
                    this.claimedInstances.Add(itemInstance.instanceId);
                }
            }
        }

        // Resynchronised in both branches so instancesCount never lags behind the list.
        this.instancesCount = this.instances.Count;
    }

    /// <summary>
    /// Wraps a PlayFab ItemInstance in a GameEngineItemInstance owned by this definition; a null
    /// RemainingUses is stored as 0 uses.
    /// </summary>
    public virtual void AddInstance(ItemInstance itemInstance)
    {
        if (!this.isStackable)
        {
            if (this.claimedInstances.Contains(itemInstance.ItemInstanceId))
            {
                Debug.LogWarning("GameEngineItemDefinition: skip already claimed item instance " + itemInstance.ItemInstanceId);
                return; // already claimed something like a DLC or TreasureMino, do not let PF restore it.
            }
        }
        
		// A matching id only refreshes the use count and returns, so loading the same inventory
		// twice does not duplicate instances; a refresh to 0 does not remove a stackable instance.
		foreach(GameEngineItemInstance remember in this.instances)
		{
			if (remember.instanceId == itemInstance.ItemInstanceId)
			{
				// already there, most likely by consuming it, maybe there is new usage count from PF
				remember.usageLeft = itemInstance.RemainingUses ?? 0;

				Debug.LogWarning("GameEngineItemDefinition: skip already added item instance " + itemInstance.ItemInstanceId);
				return;
			}
		}
		
		GameEngineItemInstance instance = new GameEngineItemInstance();
		instance.itemDefinition = this;
		instance.customData = itemInstance.CustomData;
		instance.instanceId = itemInstance.ItemInstanceId;
		instance.usageLeft = itemInstance.RemainingUses ?? 0;
		instance.expiration = itemInstance.Expiration;
		this.instances.Add(instance);
		this.instancesCount = this.instances.Count;

    }

	/// <summary>
	/// Applies a catalog entry to this definition. Bundle item ids are resolved through
	/// Items.Instance, so those definitions must already be registered; unknown ids are dropped,
	/// and repeated ids are added once per occurrence. Name and description are overwritten only by
	/// non-empty catalog values.
	/// </summary>
	public virtual void OnCatalogItemReceived(PlayFab.ClientModels.CatalogItem catalogItem)
	{
		this.catalogPrices.SetFromCatalogItem (catalogItem);

		if (catalogItem.Bundle != null && catalogItem.Bundle.BundledVirtualCurrencies != null) {
			// Replaced only when the catalog supplies currencies, so an earlier dictionary stays
			// otherwise.
			this.bundledVirtualCurrencies = catalogItem.Bundle.BundledVirtualCurrencies;
		}

		// Add Items in bundle to definition for easier access
		this.bundledItems = new List<GameEngineItemDefinition>();
		if (catalogItem.Bundle != null && catalogItem.Bundle.BundledItems != null) {
			foreach (string item in catalogItem.Bundle.BundledItems) {
				GameEngineItemDefinition item_def = Items.Instance.GetItemDefinitionByID (item);
				if (item_def != null) {
					this.bundledItems.Add (item_def);
				}
			}
		}

		if (!string.IsNullOrEmpty (catalogItem.DisplayName)) {
			this.itemName = catalogItem.DisplayName;
		}
		if (!string.IsNullOrEmpty (catalogItem.Description)) {
			this.itemDescription = catalogItem.Description;
		}
        // Cleared before parsing, so an entry without a Filter key ends up with no filter rules at
        // all.
        this.filter = null;
        
		if (!string.IsNullOrEmpty(catalogItem.CustomData)){
			// The string keys below are read with (string) casts, so their JSON values must be
			// strings or the cast throws.
			this.itemCustomStoreData = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<Dictionary<string,object>> (catalogItem.CustomData);
	
	        if(this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey("Filter"))
	        {    
                // The nested JSON value is turned back into text with ToString and parsed again as
                // a filter-key array.
                this.filter = PlayFabSimpleJson.DeserializeObject<GameEnginePlatformFilterKey[]>(this.itemCustomStoreData["Filter"].ToString());
	        }

			if(this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey("InAppItem"))
			{    
				this.inappItem = (string)this.itemCustomStoreData["InAppItem"];
			}

			if(this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey("ConsumableCountTemplate"))
			{    
				this.consumableCountTemplate = (string)this.itemCustomStoreData["ConsumableCountTemplate"];
			}

			if(this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey("ConsumablePurchaseCountTemplate"))
			{    
				this.consumablePurchaseCountTemplate = (string)this.itemCustomStoreData["ConsumablePurchaseCountTemplate"];
			}

			if(this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey("PurchaseHint"))
			{    
				this.purchaseHint = (string)this.itemCustomStoreData["PurchaseHint"];
			}
        }
		// A null tag list from the catalog is replaced below by an empty one, so callers can
		// iterate tags without a null check.
		this.tags = catalogItem.Tags;

		if (tags == null) {
			this.tags = new List<string>();
		}

		this.isStackable = catalogItem.IsStackable;

		this.configurationReceived = true;

		this._catalogItem = catalogItem;

		// Runs last, so overrides see the new custom data and _catalogItem.
		this.ParseAttributes();
	}

	/// <summary>
	/// For a bundle whose item ids are all the same, such as three copies of one id, it returns
	/// that item's own count, provided that item is not itself a bundle; this also bounds the
	/// recursion. Bundles with mixed ids, or only currencies, give 0. Otherwise it sums usageLeft
	/// over held instances, so uses of 2 and 3 give 5.
	/// </summary>
	public int RemainingUses()
    {
		int remainingUses = 0;
		if (this.HasBundleContent()) {
			if (this._catalogItem.Bundle.BundledItems != null && this._catalogItem.Bundle.BundledItems.Count > 0) {
				string firstBundleItemId = this._catalogItem.Bundle.BundledItems[0];
				bool allBundledItemsHasEqualItemId = true;
				foreach (string bundledItemId in this._catalogItem.Bundle.BundledItems) {
					if (bundledItemId != firstBundleItemId) {
						allBundledItemsHasEqualItemId = false;
						break;
					}
				}

				// A bundle of one type of item is equal to that item, also take into consideration expandability
				// This method only handles that the bundled item doesn't have a number.
				if (allBundledItemsHasEqualItemId) {
					GameEngineItemDefinition bundledItem = Items.Instance.GetItemDefinitionByID(firstBundleItemId);
					if (bundledItem != null && bundledItem.HasBundleContent() == false) {
						return bundledItem.RemainingUses();
					}
				}
			}
		} else {

			foreach(GameEngineItemInstance instance in this.instances)
			{
				remainingUses = remainingUses + instance.usageLeft;
			}
		}

        return remainingUses;
    }

	/// <summary>
	/// Only the first held instance's expiration is inspected.
	/// </summary>
	public bool Expires()
	{
		if (this.isStackable)
		{
			return false; // stackable items does not suppot expiration
		}
		if (this.instances.Count > 0)
		{
			return this.instances[0].expiration != null;
		}
		return false;
	}

	/// <summary>
	/// -1 means no expiry information: the item is stackable, no instance is held, or the first
	/// instance has no expiration. Otherwise it returns whole seconds until that expiration,
	/// measured against UtcNow, truncated and clamped at 0.
	/// </summary>
	public int ExpiresInSeconds()
	{
		if (this.isStackable)
		{
			return -1; // stackable items does not suppot expiration
		}
		if (this.instances.Count > 0)
		{		
			if (this.instances[0].expiration == null)
				return -1;
			
			DateTime now = DateTime.UtcNow;
			int expiresInSeconds = (int)((DateTime)this.instances[0].expiration - now).TotalSeconds;
			if(expiresInSeconds < 0)
				expiresInSeconds = 0;
			
			return expiresInSeconds;
		}
		return -1;
	}

	/// <summary>
	/// Hours include whole days: 93784 seconds (1 day, 2:03:04) gives "26:03:04" and true. Both -1
	/// and 0 give "00:00:00" and false.
	/// </summary>
	public bool ExpireTimeLeft(out string stringTimeLeft)
	{
		int expiresInSeconds = this.ExpiresInSeconds ();
		
		if (expiresInSeconds == -1) {
			stringTimeLeft = "00:00:00";
		} else if (expiresInSeconds == 0) {
			stringTimeLeft = "00:00:00";
		} else {
			TimeSpan TimeRemaining = TimeSpan.FromSeconds(expiresInSeconds);
			
			stringTimeLeft = String.Format("{0:00}", TimeRemaining.Hours + (TimeRemaining.Days * 24)) + ":" + 
				String.Format("{0:00}", TimeRemaining.Minutes) + ":" + String.Format("{0:00}", TimeRemaining.Seconds);

			return true;
		}
		return false;
	}

	/// <summary>
	/// Only Always, OwnsInstance and DoesntOwnInstance are handled; every other itemAvailable
	/// value, including HasVirtualCurrency and Never, yields false.
	/// </summary>
	public virtual bool IsAvailable(GameEngineStoreItemPrices prices = null)
	{
		if (prices == null)
			prices = this.catalogPrices;

		switch (this.itemAvailable)
		{
			case ItemAvailable.Always:
				return true;
			case ItemAvailable.OwnsInstance:
				return this.instances.Count > 0;
			case ItemAvailable.DoesntOwnInstance:
				return this.instances.Count == 0;
		}

		return false;
	}

	/// <summary>
	/// True means no further purchase is allowed. A non-stackable item counts as owned while it has
	/// unexpired time or remaining uses, so a held instance with 1 use returns true. A stackable
	/// item reaches the itemPurchasable switch, which blocks it only when a DoesntOwnInstance rule
	/// meets at least one instance.
	/// </summary>
	public virtual bool IsMaximumOwned(GameEngineStoreItemPrices prices = null)
	{
		if(itemType == ItemType.AlwaysUnlocked)
		{
			return true;
		}
		
		if (prices == null)
			prices = this.catalogPrices;

		if (this.ExpiresInSeconds() > 0 && !isStackable)
			return true;

		if (this.RemainingUses () > 0 && !isStackable)
			return true;
		
		switch (this.itemPurchasable)
		{
		    case ItemAvailable.DoesntOwnInstance:
                if (this.instances.Count > 0)
                    return true;
                break;
				case ItemAvailable.DoesntOwnInstanceAndHasVirtualCurrency:
                if (this.instances.Count > 0)
                    return true;
                break;
		}

		return false;
	}
	/// <summary>
	/// If a currency list is passed, the price's currency must appear in it, so an empty list
	/// always refuses; the final balance check is left to PlayerAccount.IsItemFundable.
	/// </summary>
	public virtual bool CanPurchaseWithVirtualCurrency(GameEngineStoreItemPrices prices = null, List<string> virtualCurrencies = null)
	{
		if(itemType == ItemType.AlwaysUnlocked)
			return false;
		
		if (prices == null)
			prices = this.catalogPrices;
		
		if (!prices.purchaseAble || !prices.purchaseWithVirtualCurrency) 
			return false;
		
		if (virtualCurrencies != null)
		{
			bool haveCurrency = false;
			foreach (string key in virtualCurrencies)
			{
				if (key == prices.purchaseCurrencyID)
				{
					haveCurrency = true;
					break;
				}
			}
			if (!haveCurrency)
				return false;
		}
		
		if (this.itemPurchasable == ItemAvailable.DoesntOwnInstanceAndHasVirtualCurrency && this.instances.Count > 0) 
			return false;

		if (this.IsMaximumOwned (prices))
			return false;

		return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable(this, prices);
	}

	/// <summary>
	/// When both currency flags are set, the virtual-currency balance decides, not the
	/// real-currency flag.
	/// </summary>
	public virtual bool IsFundable(GameEngineStoreItemPrices prices = null)
	{
		if (prices == null)
			prices = this.catalogPrices;

		if(prices.purchaseWithVirtualCurrency)
		{
			return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable(this, prices);
		}
		else if(prices.purchaseWithRealCurrency)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Virtual-currency prices must also pass CanPurchaseWithVirtualCurrency; prices with only the
	/// real-currency flag, or neither flag, return true once purchaseAble and IsMaximumOwned allow
	/// it.
	/// </summary>
	public virtual bool CanPurchaseItem(GameEngineStoreItemPrices prices = null)
	{
		if(itemType == ItemType.AlwaysUnlocked)
			return false;

		if (prices == null)
		{
			prices = this.catalogPrices;
		}
		
		if (!prices.purchaseAble)
			return false;
		
		// for consumable items we don't stop purchasing if already owned
		if (this.IsMaximumOwned(prices))
			return false;
		
		if (prices.purchaseWithVirtualCurrency)
		{
			if (!this.CanPurchaseWithVirtualCurrency(prices))
				return false;
			
			return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable(this, prices);
		}
		
		if (prices.purchaseWithRealCurrency)
		{
			// Real currency purchases can always be made
		}
		
		return true;
	}

	/// <summary>
	/// Checks only the item type and price flags, with no ownership or balance check, unlike
	/// CanPurchaseItem.
	/// </summary>
	public virtual bool IsPurchasableWithRealCurrency(GameEngineStoreItemPrices prices = null)
	{
		if(itemType == ItemType.AlwaysUnlocked)
			return false;
		
		if (prices == null)
			prices = this.catalogPrices;
		
		if (!prices.purchaseAble)
			return false;
		
		if (!prices.purchaseWithRealCurrency)
			return false;
		
		return true;
	}

	/// <summary>
	/// Same flag-only check as above, for the virtual-currency flag.
	/// </summary>
	public virtual bool IsPurchasableWithVirtualCurrency(GameEngineStoreItemPrices prices = null)
	{
		if(itemType == ItemType.AlwaysUnlocked)
			return false;
		
		if (prices == null)
			prices = this.catalogPrices;
		
		if (!prices.purchaseAble)
			return false;
		
		if (!prices.purchaseWithVirtualCurrency)
			return false;
		
		return true;
	}

	/// <summary>
	/// Returns 0 when the balance covers a non-zero price, -1 for a free item, and seconds until
	/// the price currency's recharge time when it is short, clamped at 0. For example, balance 2,
	/// price 5 and recharge in 90.5 s give 90. It returns -1 when no recharge entry exists.
	/// </summary>
	public int availableInSeconds
	{
		get
		{
			if (GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance(catalogPrices.purchaseCurrencyID) >= catalogPrices.purchasePrice)
			{
				if (catalogPrices.purchasePrice == 0) 
				{
					return -1;
				} else {
					return 0;
				}
			} 
			else
			{
				if(GameEngineSingleton<PlayerAccount>.Instance.userProfile.userVirtualCurrencyRechargeTimes.ContainsKey(catalogPrices.purchaseCurrencyID))
				{
					System.DateTime rechargeTime = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userVirtualCurrencyRechargeTimes[catalogPrices.purchaseCurrencyID].RechargeTime;
					System.DateTime now = System.DateTime.UtcNow;
					int expirationSeconds = (int)(rechargeTime - now).TotalSeconds;

					return System.Math.Max(expirationSeconds, 0);
				}

				return -1;
			}
		}
	}

	/// <summary>
	/// GameEngineItems.GetItemDefinitionByInAppItem matches store product ids against this value.
	/// </summary>
	public string GetInAppItem()
	{
		if (!string.IsNullOrEmpty (this.inappItem))
			return this.inappItem;

		return this.itemID;
	}

	/// <summary>
	/// Adds the attribute to the list once, then looks up attributeName under the "Attributes"
	/// custom data key. A matching entry must contain "Value" and "Display", or the indexer throws,
	/// while "Name" is optional. A failed TryParse still overwrites the field with 0 or false. The
	/// attributes list must exist, which InitItem ensures.
	/// </summary>
	public void ParseAttribute(string attributeName, GameEngineItemAttribute attribute)
	{
		if (!this.attributes.Contains (attribute)) {
			this.attributes.Add (attribute);
		}

		if (this.itemCustomStoreData != null && this.itemCustomStoreData.ContainsKey ("Attributes")) {
			Dictionary<string, Dictionary<string, object>> attributes = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<Dictionary<string, Dictionary<string, object>>> (this.itemCustomStoreData ["Attributes"] .ToString());			
			
			foreach (KeyValuePair<string, Dictionary<string, object>> entry in attributes) {

				if (entry.Key == attributeName) {
					float.TryParse(entry.Value["Value"].ToString(), out attribute.value);
					bool.TryParse(entry.Value["Display"].ToString(), out attribute.display);
					if (entry.Value.ContainsKey("Name")) {
						attribute.name = (string)entry.Value ["Name"];
					}
				}
			}
		}

		attribute.UpdateMinMax (this);
	}

	/// <summary>
	/// True when the catalog entry's container holds any items or currencies; false before a
	/// catalog entry arrives.
	/// </summary>
	public virtual bool HasContainerContent() {
		if (this._catalogItem != null && this._catalogItem.Container != null) {
			if ((this._catalogItem.Container.ItemContents != null && this._catalogItem.Container.ItemContents.Count > 0) ||
			    (this._catalogItem.Container.VirtualCurrencyContents != null && this._catalogItem.Container.VirtualCurrencyContents.Count > 0)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the catalog entry's bundle holds any items or currencies; false before a catalog
	/// entry arrives.
	/// </summary>
	public virtual bool HasBundleContent() {
		if (this._catalogItem != null && this._catalogItem.Bundle != null) {
			if ((this._catalogItem.Bundle.BundledItems != null && this._catalogItem.Bundle.BundledItems.Count > 0) ||
			    (this._catalogItem.Bundle.BundledVirtualCurrencies != null && this._catalogItem.Bundle.BundledVirtualCurrencies.Count > 0)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A consumable usage count wins; otherwise it is the number of bundled item ids, duplicates
	/// included, else 0.
	/// </summary>
	public virtual int GetPurchasableCount() {
		if (this._catalogItem.Consumable != null && this._catalogItem.Consumable.UsageCount != null) {
			return (int)this._catalogItem.Consumable.UsageCount;
		} else if (this.HasBundleContent() && this._catalogItem.Bundle.BundledItems != null) {
			return this._catalogItem.Bundle.BundledItems.Count;
		}
		return 0;
	}

	/// <summary>
	/// Only rules whose comma-separated platform list matches "Android" count. Such a rule filters
	/// the item out when the build version is below minVersion or above maxVersion, or when it
	/// names neither bound; min "1.2" against build "1.1.5" filters out. System.Version throws on
	/// strings with fewer than two components.
	/// </summary>
	public virtual bool DisabledByFilterRules() {
		bool filteredOut = false;

		if (this.filter != null) {
			foreach (GameEnginePlatformFilterKey rule in this.filter) {
				if (GameEngineMisc.CommaSeparatedStringMatches(rule.platform,"Android")) {
					if (!string.IsNullOrEmpty (rule.minVersion)) {
						Version minTargetVersion = new Version (rule.minVersion);
						Version buildVersion = new Version (GameEngine.buildConfiguration.gameVersion);

						if (buildVersion.CompareTo (minTargetVersion) < 0) {
							filteredOut = true;
							break;
						}
					}
					if (!string.IsNullOrEmpty (rule.maxVersion)) {
						Version maxTargetVersion = new Version (rule.maxVersion);
						Version buildVersion = new Version (GameEngine.buildConfiguration.gameVersion);

						if (buildVersion.CompareTo (maxTargetVersion) > 0) {
							filteredOut = true;
							break;
						}
					}
					if (string.IsNullOrEmpty (rule.minVersion) && string.IsNullOrEmpty (rule.maxVersion)) {
						filteredOut = true;
						break;
					}
				}

			}
		}

		return filteredOut;
	}
}
