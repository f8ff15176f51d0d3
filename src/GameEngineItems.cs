/*
 * A generic singleton that holds every registered item definition; items enter through AddItem,
 * which runs InitItem, and lookups by id or in-app id scan the list in order. AccountForReward
 * advances the reward counters of still-locked items for one condition type, and when a counter
 * reaches its requirement, RewardUnlocked grants the item, raises onItemUnlockedByReward and may
 * unlock an achievement. It also tracks per-category minimum and maximum attribute values, cleared
 * by OnCatalogItemsReceived and widened by UpdateMinMax.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using Stores;

public class GameEngineItemAttributeMinMax
{
    /// <summary>
    /// Starting at opposite extremes lets the first recorded value become both the minimum and the
    /// maximum.
    /// </summary>
    public float min = float.MaxValue;
    public float max = float.MinValue;
}

[Prefab("Items")]
public class GameEngineItems<T> : GameEngineSingleton<T> where T : GameEngineSingleton<T>
{
	/// <summary>
	/// Raised by RewardUnlocked after the grant is requested and the item is flagged.
	/// </summary>
	public event Action<GameEngineItemDefinition> onItemUnlockedByReward;

	public List<GameEngineItemDefinition>	items;
	private GameProfile gameProfile;
	/// <summary>
	/// Keyed by itemCategory + "_" + attribute name.
	/// </summary>
	private Dictionary<string, GameEngineItemAttributeMinMax> dictMinMaxAttributes;

	/// <summary>
	/// Persisted in the plist; neither accessor calls Save.
	/// </summary>
	public bool isNewRewardAvailable
    {
        set
        {
            GameEngineStorage.Instance.plist.setBool("NewRewardAvailable", value);
        }
        get
        {
            return GameEngineStorage.Instance.plist.getBool("NewRewardAvailable");
        }
    }

	/// <summary>
	/// Must run before AddItem or UpdateMinMax, which use these collections.
	/// </summary>
	public virtual void Awake()
	{
		this.items = new List<GameEngineItemDefinition>();
        this.dictMinMaxAttributes = new Dictionary<string, GameEngineItemAttributeMinMax>();
	}

	public virtual void AddItem(GameEngineItemDefinition item)
	{
		item.InitItem();
		this.items.Add(item);
	}

	/// <summary>
	/// Each matching call adds 1 to valueCurrent: with valueRequired 3, the third call unlocks the
	/// item. Items already unlocked or rewarded this session are skipped, so one item is not
	/// granted twice.
	/// </summary>
	public virtual void AccountForReward(RewardConditionType type, string optionalKey = null)
    {
        foreach(GameEngineItemDefinition item in this.items)
        {
			if (item.unlocked || item.rewardUnlockedInThisSession)
				continue;

			if(item.rewardCondition.rewardConditionType == type)
            {
                item.rewardCondition.valueCurrent = item.rewardCondition.valueCurrent + 1;
                int current = item.rewardCondition.valueCurrent;

                if(current  >= item.rewardCondition.valueRequired)
                {
					this.RewardUnlocked(item);
                }
            }
        }
    }

	/// <summary>
	/// The offline cache is written first, then the grant is requested and the session flag is set.
	/// byPlaying false skips the achievement, and achievementID -1 means there is none.
	/// </summary>
	protected virtual void RewardUnlocked(GameEngineItemDefinition rewardItem, bool byPlaying = true)
    {
        Debug.Log("GameEngineItemManager: Reward '" + rewardItem.itemID + "' unlocked");

        rewardItem.SetCacheUnlockForOffline();

		GameEngineSingleton<PlayerAccount>.Instance.GrantItem(rewardItem, null, null);
		rewardItem.rewardUnlockedInThisSession = true;
		this.isNewRewardAvailable = true;
		if (rewardItem.itemActivatedOnUnlock)
				rewardItem.active = true;
		if (this.onItemUnlockedByReward != null)
		{
			this.onItemUnlockedByReward(rewardItem);
		}
        
		if (byPlaying && rewardItem.achievementID != -1)
		{
			GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(rewardItem.achievementID);
		}
    }

	/// <summary>
	/// Gives "2 / 5 " followed by the condition text when more than one step is required, the bare
	/// text otherwise, and an empty string for NONE.
	/// </summary>
	public virtual string GetUnlockTextForItem(GameEngineItemDefinition rewardItem) 
	{
		string returnString = string.Empty;

		if (rewardItem.rewardCondition.rewardConditionType != RewardConditionType.NONE) 
		{
            string condText = rewardItem.rewardCondition.unlockDescriptionText;

			if(rewardItem.rewardCondition.valueRequired > 1)
			{
				returnString = returnString 
					+ rewardItem.rewardCondition.valueCurrent
					+ " / "
					+ rewardItem.rewardCondition.valueRequired
					+ " " + condText;
			}
			else
			{
				returnString = returnString + condText;
			}

			return returnString;
		}
		
		return returnString;
	}

	/// <summary>
	/// Percentage from 0 to 100, where 3 of 4 gives 75; it is not clamped if valueCurrent exceeds
	/// valueRequired.
	/// </summary>
	public virtual float GetUnlockProgressForItem(GameEngineItemDefinition rewardItem)
	{
		if(rewardItem.unlocked)
		{
			return 100f;
		}

		float unlockProgress = 0f;
		if (rewardItem.rewardCondition.rewardConditionType != RewardConditionType.NONE)
		{
			unlockProgress = ((100f / rewardItem.rewardCondition.valueRequired) * rewardItem.rewardCondition.valueCurrent); 
		}

		return unlockProgress;
	}

    /// <summary>
    /// First definition with an equal itemID, or null.
    /// </summary>
    public virtual GameEngineItemDefinition GetItemDefinitionByID(string itemID) 
    {
        foreach(GameEngineItemDefinition item in this.items)
        {
            if(item.itemID == itemID)
            {
                return item;
            }
        }
        return null;
    }

    public virtual GameEngineItemDefinition GetItemDefinitionByInAppItem(string inAppItem) 
    {
        foreach(GameEngineItemDefinition item in this.items)
        {
            if(item.GetInAppItem () == inAppItem)
            {
                return item;
            }
        }
        return null;
    }

	public virtual void RemoveAllInstances() 
	{
		foreach (GameEngineItemDefinition item in this.items) {
			item.RemoveAllInstances ();
		}
	}

	/// <summary>
	/// Offer items with at least one held instance; an Offer item that is not a GameEngineOfferItem
	/// enters the list as null.
	/// </summary>
	public virtual List<GameEngineOfferItem> GetAvailableOfferItems() 
	{
		List<GameEngineOfferItem> offerItems = new List<GameEngineOfferItem>();
		foreach (GameEngineItemDefinition item in this.items) {
			if (item.itemType == GameEngineItemDefinition.ItemType.Offer && item.instancesCount > 0) {
				offerItems.Add(item as GameEngineOfferItem);
			}
		}
		return offerItems;
	}

    /// <summary>
    /// Reward items with at least one held instance; an item that is not a GameEngineRewardItem
    /// enters as null.
    /// </summary>
    public virtual List<GameEngineRewardItem> GetAvailableRewardItems()
    {
        List<GameEngineRewardItem> rewardItems = new List<GameEngineRewardItem>();
        foreach (GameEngineItemDefinition item in this.items)
        {
            if (item.itemType == GameEngineItemDefinition.ItemType.Reward && item.instancesCount > 0)
            {
                rewardItems.Add(item as GameEngineRewardItem);
            }
        }
        return rewardItems;
    }

    /// <summary>
    /// Drops all recorded ranges so that a new catalog's values are not mixed with old ones.
    /// </summary>
    public void OnCatalogItemsReceived()
    {
        this.dictMinMaxAttributes = new Dictionary<string, GameEngineItemAttributeMinMax>();
    }

    // This method should be called after OnCatalogItemReceived is invoked (as CatalogItem may provide attributes that need updating minmax)
    public void UpdateMinMax(GameEngineItemDefinition itemDefinition, GameEngineItemAttribute attribute)
    {
        // Category "A" and attribute "speed" share the key "A_speed"; recording values 3, 7 and 5
        // leaves min 3 and max 7.
        string key = itemDefinition.itemCategory + "_" + attribute.name;

        GameEngineItemAttributeMinMax minMaxAttribute = null;

        if (dictMinMaxAttributes.ContainsKey(key))
        {
            minMaxAttribute = dictMinMaxAttributes[key];
        }
        else
        {
            minMaxAttribute = new GameEngineItemAttributeMinMax();
            dictMinMaxAttributes[key] = minMaxAttribute;
        }

        minMaxAttribute.min = Mathf.Min(minMaxAttribute.min, attribute.value);
        minMaxAttribute.max = Mathf.Max(minMaxAttribute.max, attribute.value);
    }

    /// <summary>
    /// Returns false, with min and max at their opposite extremes, when nothing was recorded for
    /// this category and attribute.
    /// </summary>
    public bool GetMinMaxForItemAndAttribute(GameEngineItemDefinition itemDefinition, GameEngineItemAttribute attribute, out float min, out float max)
    {
        string key = itemDefinition.itemCategory + "_" + attribute.name;

        GameEngineItemAttributeMinMax minMaxAttribute = null;

        if (dictMinMaxAttributes.ContainsKey(key))
        {
            minMaxAttribute = dictMinMaxAttributes[key];
            min = minMaxAttribute.min;
            max = minMaxAttribute.max;
            return true;
        }
        min = float.MaxValue;
        max = float.MinValue;
        return false;
    }
}
