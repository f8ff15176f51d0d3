using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

//Cloud code
public class GameEnginePlayerAccountErrorExecuteCloudScript : GameEnginePlayerAccountError
{
	public GameEnginePlayerAccountErrorExecuteCloudScript()
	{
	}
}

//Cloud code
public class GameEnginePlayerAccountExecuteCloudScriptResult
{
	public GameEnginePlayerAccountExecuteCloudScriptResult()
	{
	}
}
[System.Serializable]
public class GameEnginePlayerAccountCurrencyConfiguration
{
	public string name;
	public string shortName;
	public Sprite sprite;
	public Sprite spriteStack;
}

public class GameEnginePlayerAccountCurrencyLabelRepresentation : MonoBehaviour
{
	public Text labelValue;
	public Image imageCurrency;
	public bool showStack = false;

	public GameEnginePlayerAccountCurrencyLabelRepresentation()
	{
	}

	public void SetVirtualCurrency(string currencyCode, int amount)
	{
		if (imageCurrency != null)
		{
			// An unknown currency code hides the icon but still shows the amount.
			GameEnginePlayerAccountCurrencyConfiguration configuration = GameEngineSingleton<PlayerAccount>.Instance.GetCurrencyConfiguration(currencyCode);
			if (configuration == null)
			{
				imageCurrency.gameObject.SetActive(false);
			}
			else
			{
				imageCurrency.gameObject.SetActive(true);
				if (showStack)
				{
					// Falls back to the single sprite when no stack sprite is assigned.
					if (configuration.spriteStack)
					{
						imageCurrency.sprite = configuration.spriteStack;
					}
					else
					{
						imageCurrency.sprite = configuration.sprite;
					}
				}
				else
				{
					imageCurrency.sprite = configuration.sprite;
				}
			}
		}
		// "N0" formats with group separators and no decimals under the current culture, for
		// example 12345 becomes "12,345" in en-US.
		labelValue.text = amount.ToString("N0");
	}

	public void SetVirtualCurrency(GameEngineStoreItemPrices virtualPrices)
	{
		SetVirtualCurrency(virtualPrices.purchaseCurrencyID, virtualPrices.purchasePrice);
	}

	/// <summary>
	/// Each matching currency overwrites the same label and icon, so with several currencies in the
	/// bundle, the last one in currencyConfiguration order is the one shown.
	/// </summary>
	public void SetVirtualCurrency(Dictionary<string, uint> bundledCurrencies)
	{
		foreach (GameEnginePlayerAccountCurrencyConfiguration configuration in GameEngineSingleton<PlayerAccount>.Instance.currencyConfiguration)
		{
			if (bundledCurrencies.ContainsKey(configuration.shortName))
			{
				// uint values above int.MaxValue do not fit this cast.
				SetVirtualCurrency(configuration.shortName, (int)bundledCurrencies[configuration.shortName]);
			}
		}
	}

	public void SetRealCurrencyForInApp(string inAppProduct)
	{
		// "BUY NOW" stays as the label when the product is not found, for example before store
		// products have loaded.
		labelValue.text = "BUY NOW";
		GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier(inAppProduct);
		if (product != null)
		{
			labelValue.text = product.formattedPrice;
		}
		// imageCurrency is used here without a null check, unlike in SetVirtualCurrency.
		imageCurrency.gameObject.SetActive(false);
	}
}

//Cloud code
public class GameEnginePlayerAccountGrantItemResult
{
	public GameEnginePlayerAccountGrantItemResult()
	{
	}
}

//Cloud code
public class GameEnginePurchaseItemResult
{
	public GameEnginePurchaseItemResult()
	{
	}
}


public class GameEnginePlayerAccountErrorPurchase : GameEnginePlayerAccountError
{
	public bool insufficientFunds;

	public GameEnginePlayerAccountErrorPurchase()
	{
	}
}


public class PlayerAccountRewards
{
	public string item;
	public string rewardText;
	public string rewardHeader;
	public string currency;
	public int value;
	public GameEngineItemDefinition itemDefinition;
	
}


public class GameEnginePlayerAccountGetCombinedLeaderboardResult
{
	public GetLeaderboardResult Leaderboard;
	public GetLeaderboardAroundPlayerResult Player;
	public string Location;
}


//History Data
public class GameEnginePlayerAccountGetHistoryGame
{
	public string Name;
	public string ID;
	public string Country;
	public string Avatar;

	public int Result;
	public int Score;
	public int ScoreOp;
}

public class GameEnginePlayerAccountGetHistoryResult
{
	public GameEnginePlayerAccountGetHistoryGame[] Games;
	public GameEnginePlayerAccountGetHistoryResult()
	{
	}
}


public class GameEnginePlayerAccountLeaderboardEntry
{
	public string playerID;
	public string userDisplayName;

	public int value;
	public int position;
	public string avatarURL;
	public Sprite avatarSprite;
	public int rank;
	public string countryCode;
}

public class GameEnginePlayerAccountLeaderboardResults
{
	public List<GameEnginePlayerAccountLeaderboardEntry> entries;
	public GameEnginePlayerAccountLeaderboardEntry playerEntry;

	public DateTime? nextReset; //The time the next leaderboard version will become active.
	public DateTime? timeCached; //Time cached
}

public class GameEnginePlayerAccountFriendsListEntry
{
	public string playerID;
	public string userDisplayName;
	public string facebookID;
}


public class GameEnginePlayerAccountFriendsListResults
{
	public List<GameEnginePlayerAccountFriendsListEntry> entries;
}


public class GameEnginePlayerAccountLoginResult
{
	public bool newPlayerAccount = false;
	public GameEnginePlayerAccountError error;

	public GameEnginePlayerAccountLoginResult(PlayFabError error_)
	{
		error = GameEngineSingleton<PlayerAccount>.Instance.FormatError(error_);
	}

	public bool IsInvalidVersion()
	{
		// Only the PlayFab ClientOutOfDate code counts as an invalid version; any other error, or
		// no error at all, returns false.
		if (error != null && error.playFabError != null&& error.playFabError.Error == PlayFabErrorCode.ClientOutOfDate) {
			return true;
		}

		return false;
	}

	public GameEnginePlayerAccountLoginResult()
	{
	}
}


public class GameEnginePlayerAccountAddZendatorIDResult
{
	public GameEnginePlayerAccountAddZendatorIDResult()
	{
	}
}

public class GameEnginePlayerAccountLogOutResult
{
	public GameEnginePlayerAccountLogOutResult()
	{
	}
}
public class GameEnginePlayerAccountSendRecoveryMailResult
{
	public GameEnginePlayerAccountSendRecoveryMailResult()
	{
	}
}
/// <summary>
/// CloudScript handling of notifications
/// </summary>

public class GameEnginePlayerAccountNotification
{
	public enum NotificationType
	{
		Notification=1,
		Reward=2,
		Offer=4,
		Wheel=8,
		News=16,
		Challenge=32
	};

	public string Id;
	public NotificationType Type=NotificationType.Notification;
	public string Title;
	public string Message;
	public string TopHeader;
	public string RewardCurrency;
	public int RewardCurrencyValue;
	public string RewardItem;
	public string PurchaseItem;
	public string PurchaseStoreId;
	public string PurchaseOpenStoreId=string.Empty;
	public string PurchaseOriginalStoreId;
	public string PurchaseOriginalItem;
	public string SkipItem;
	public bool ShowOriginalPrice;
	public bool ShowBundleContents = true;
	public bool Test=false;

	public GameEngineItemDefinition ItemDefinition;		//Available after CanShowNotification
	public GameEngineStoreItem StoreItem;		//Available after CanShowNotification
	public GameEngineItemDefinition ItemDefinitionOriginal;		//Available after CanShowNotification
	public GameEngineStoreItem StoreItemOriginal;		//Available after CanShowNotification
	public string OriginalPriceOverride;

	public string ActionLabel;
	public string Action=String.Empty;
	public string ActionParam;
	public string Sound;
	public string Image;
	public string ImageURL;
	public int ShowAgain;
	public string Location;
	public string Platform;	//Android, iOS, null=both
	public int MinRank;
	public string GameVersionMin;     //Minimum Game version
	public string GameVersionMax;		//Max game version

	public string AnalyticsName;

	public Texture2D texture;


	public bool IsTitleNews = false;
	public DateTime Timestamp;

	bool DebugNotification = false;
	public bool MessageCenter;
	public string MessageCenterText;
	public string MessageCenterTitle;
	public string MessageCenterHeader;

	//cached results of "Is eligible"
	bool isEligible = false;

	//cached results of "ConfigureStore"
	bool storeConfigured = false;

	/// <summary>
	/// Result is cached only when true; a false result is recomputed on every call, so a
	/// notification can become eligible later (for example after the player ranks up). Once true it
	/// stays true for the life of this object.
	/// </summary>
	public bool IsEligible()
	{
		if (isEligible)
			return true;

		// Only an empty Platform or this build's platform ("Android", or "iOS" in an iOS build)
		// passes; any other value makes the notification ineligible.
#if UNITY_IOS
		if (string.IsNullOrEmpty(this.Platform) == false && Platform!="iOS")
#else
		if (string.IsNullOrEmpty(this.Platform) == false && Platform!="Android")
#endif
		{
			return false;
		}
		if (string.IsNullOrEmpty(this.GameVersionMin) == false)
		{
			// System.Version throws on strings it cannot parse (for example "1.2.x" or a single
			// number like "2"), so GameVersionMin, GameVersionMax and the build's gameVersion must
			// be dotted numeric versions.
			System.Version min = new System.Version(GameVersionMin);
			System.Version current = new System.Version(GameEngine.buildConfiguration.gameVersion);
			if (current.CompareTo(min)<0)
				return false;
		}
		if (string.IsNullOrEmpty(this.GameVersionMax) == false)
		{
			System.Version max = new System.Version(GameVersionMax);
			System.Version current = new System.Version(GameEngine.buildConfiguration.gameVersion);
			// Both bounds are inclusive: with min "1.2" and max "1.4", versions 1.2, 1.3 and 1.4
			// pass, while 1.1 and 1.5 fail.
			if (max.CompareTo(current) < 0)
				return false;
		}

		if (MinRank > 0)
		{
			int currentXP = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
			RankInfo currentRank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(currentXP);
			if (currentRank.rank < MinRank)
				return false;
		}

		isEligible = true;
		return true;
	}

	/// <summary>
	/// Message, Title and ActionLabel must all be non-null here, or Replace throws on the first
	/// null one.
	/// </summary>
	void Replace()
	{
		if (ItemDefinition != null)
		{
			Message = Message.Replace("$ITEMNAME$", ItemDefinition.itemName);
			Title = Title.Replace("$ITEMNAME$", ItemDefinition.itemName);
			ActionLabel = ActionLabel.Replace("$ITEMNAME$", ItemDefinition.itemName);
		}

		if (ItemDefinitionOriginal != null)
		{
			Message = Message.Replace("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
			Title = Title.Replace("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
			ActionLabel = ActionLabel.Replace("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
		}
	}

	/// <summary>
	/// Resolves the linked store and reward items and caches success only. A missing store or item
	/// returns false without caching, so the lookup is retried on the next call once the store has
	/// loaded.
	/// </summary>
	bool ConfigureStore()
	{
		if (storeConfigured)
			return true;

		// If the player already owns SkipItem (instancesCount > 0), the notification is
		// suppressed. This check runs before any item lookups.
		if (string.IsNullOrEmpty(this.SkipItem) == false && string.IsNullOrEmpty(this.PurchaseStoreId) == false)
		{
			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore(this.PurchaseStoreId);
			if (store != null)
			{
				GameEngineStoreItem item = store.GetStoreItem(this.SkipItem);
				if (item != null)
				{
					GameEngineItemDefinition itemDefinition = item.itemDefinition;
					if (itemDefinition != null && itemDefinition.instancesCount > 0)
					{
						if (DebugNotification)
							Debug.Log(string.Empty + this.Id + "(" + this.Title + "): SkipItem '"+this.SkipItem+"' already owned");
						return false;
					}
				}
			}
		}

		// The purchase item takes priority. RewardItem below is used only when no PurchaseItem
		// resolved an ItemDefinition.
		if (ItemDefinition == null && string.IsNullOrEmpty(this.PurchaseItem) == false)
		{
			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore(this.PurchaseStoreId);
			if (store == null)
			{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): PurchaseStoreId '"+PurchaseStoreId+"' not (yet) available");
				return false;
			}

			this.StoreItem = store.GetStoreItem(this.PurchaseItem);
			if (this.StoreItem == null)
			{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): PurchaseItem '" + PurchaseItem + "' from PurchaseStoreId '"+PurchaseStoreId+"' not (yet) available");
				return false;
			}

			ItemDefinition = this.StoreItem.itemDefinition;
			// Replace is run after each resolution. Placeholders whose item is still unresolved
			// are kept for a later pass.
			Replace();
		}

		if (ItemDefinitionOriginal == null && string.IsNullOrEmpty(this.PurchaseOriginalItem) == false)
		{
			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore(this.PurchaseOriginalStoreId);
			if (store == null)
			{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): PurchaseOriginalStoreId '" + PurchaseOriginalStoreId + "' not (yet) available");
				return false;
			}

			this.StoreItemOriginal = store.GetStoreItem(this.PurchaseOriginalItem);
			if (this.StoreItemOriginal == null)
			{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): PurchaseItem '" + PurchaseOriginalItem + "' from PurchaseStoreId '" + PurchaseOriginalStoreId + "' not (yet) available");
				return false;
			}

			ItemDefinitionOriginal = this.StoreItemOriginal.itemDefinition;
			Replace();
		}

		if (ItemDefinition == null && string.IsNullOrEmpty(this.RewardItem) == false)
		{
			ItemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(this.RewardItem);
			if (ItemDefinition == null)
			{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): RewardItem '"+RewardItem+"' not available");
				return false;
			}
			Replace();
		}

		storeConfigured = true;
		return true;
	}

	public bool CanShowNotification()
	{
		if (!IsEligible())
		{
			if (DebugNotification)
				Debug.Log(string.Empty + this.Id + "(" + this.Title + "): Not eligible");
			return false;
		}

		// Location is a comma-separated list matched against the engine's current location; an
		// empty value means any location.
		if (string.IsNullOrEmpty(this.Location) == false && GameEngineMisc.CommaSeparatedStringMatches(this.Location, GameEngineSingleton<GameEngine>.Instance.location) == false)
			return false;

		if (GameEngineSingleton<PlayerAccount>.Instance.notificationShownInSession.Contains(this.Id))
		{
			if (DebugNotification)
				Debug.Log(string.Empty + this.Id + "(" + this.Title + "): Already shown in session");
			return false;
		}

		// A notification with an ImageURL stays hidden until LoadNewsImage has set the texture; on
		// a download failure it never shows.
		if (string.IsNullOrEmpty(this.ImageURL) == false && texture == null)
		{
			if (DebugNotification)
				Debug.Log(string.Empty + this.Id + "(" + this.Title + "): Image not yet loaded");
			return false;
		}

		// ConfigureStore runs after the cheaper session and image checks, so store lookups are
		// skipped for notifications already excluded.
		if (ConfigureStore()==false)
		{
			return false;
		}


		// Read state is stored per Id under "NotificationRead_" + Id. DateTime.MinValue means it
		// was never read.
		DateTime lastRead = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NotificationRead_" + this.Id, DateTime.MinValue);
		if (lastRead != DateTime.MinValue)
		{
			// ShowAgain 0 means once read, the notification never shows again as a popup.
			if (ShowAgain == 0)
				{
				if (DebugNotification)
					Debug.Log(string.Empty + this.Id + "(" + this.Title + "): Already shown, showAgain is 0");
				return false;
			}
			else if ((DateTime.Now - lastRead).TotalSeconds <= ShowAgain)
				return false;
		}
		return true;
	}


	/// <summary>
	/// The message center check ignores Location, session state, image loading and read state. Only
	/// the MessageCenter flag, eligibility and store resolution apply.
	/// </summary>
	public bool CanShowInMessageCenter()
	{
		if (!MessageCenter) return false;
		if (!IsEligible())
		{
			if (DebugNotification)
				Debug.Log(string.Empty + this.Id + "(" + this.Title + "): Not eligible");
			return false;
		}
		if (ConfigureStore()==false)
		{
			return false;
		}

		return true;
	}

	public bool IsRead()
	{
		DateTime lastRead = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NotificationRead_" + this.Id, DateTime.MinValue);
		if (lastRead == DateTime.MinValue)
			return false;
		return true;
	}

	/// <summary>
	/// The Id is recorded both for the session and persistently, and storage is saved right away so
	/// the read state survives a restart.
	/// </summary>
	public void MarkRead()
	{
		GameEngineSingleton<PlayerAccount>.Instance.notificationShownInSession.Add(this.Id);

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("NotificationRead_" + this.Id,DateTime.Now);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	/// <summary>
	/// Call this when a notification action has been performed, but the notification does remain (forever) in MessageCenter
	/// </summary>
	public void MarkComplete(bool completed)
	{
		// Title news is never reported to cloud code. For all others, success and failure
		// callbacks are both ignored, so the outcome is not observed.
		if (IsTitleNews) return;

		GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("CompleteNotification",
		new Dictionary<string, object>() { {"Id",Id},{"Completed",completed} },
		(GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments) =>
		{
		},
		(GameEnginePlayerAccountErrorExecuteCloudScript error) =>
		{
		});
	}

	public IEnumerator LoadNewsImage()
	{
		WWW www = new WWW(ImageURL);
		yield return www;
		if (string.IsNullOrEmpty(www.error) == false) {
			Debug.LogWarning("LoadNewsImage: failed to download '" + ImageURL + "' with " + www.error);
		} else {
			// On success the owner is told through UpdateNotification so it can re-check
			// CanShowNotification now that the texture exists.
			texture = www.texture;
			GameEngineSingleton<PlayerAccount>.Instance.UpdateNotification(this);
		}
	}

	/// <summary>
	/// Returns false for Test notifications so the caller can discard them. The original item and
	/// store ids default to the purchase ones first, so the original price lookup has a target even
	/// when not configured.
	/// </summary>
	public bool InitNotification()
	{
		if (String.IsNullOrEmpty(PurchaseOriginalItem) && !String.IsNullOrEmpty(PurchaseItem))
			PurchaseOriginalItem = PurchaseItem;
		if (String.IsNullOrEmpty(PurchaseOriginalStoreId) && !String.IsNullOrEmpty(PurchaseStoreId))
			PurchaseOriginalStoreId = PurchaseStoreId;

		if (this.Test)		//Test notifications always invalid
			return false;

		if (string.IsNullOrEmpty(ImageURL) == false)
		{
			GameEngineSingleton<PlayerAccount>.Instance.StartCoroutine(LoadNewsImage());
		}

		return true;
	}
}
