// Stand-in for the PlayFab client SDK's models (PlayFab.ClientModels): the requests, results and records of the calls the game makes.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    // Accounts and login
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; public string TitleId; }
    public class LoginWithPlayFabRequest { public string Username; public string Password; public string TitleId; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; public string TitleId; }
    public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; public string TitleId; }
    public class LoginResult { public bool NewlyCreated; }
    public class LinkCustomIDRequest { public string CustomId; public bool? ForceLink; }
    public class LinkCustomIDResult { }
    public class AddUsernamePasswordRequest { public string Username; public string Password; public string Email; }
    public class AddUsernamePasswordResult { }
    public class SendAccountRecoveryEmailRequest { public string Email; public string TitleId; }
    public class SendAccountRecoveryEmailResult { }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { }

    public class GetAccountInfoRequest { public string PlayFabId; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserFacebookInfo FacebookInfo;
        public UserGoogleInfo GoogleInfo;
        public UserGameCenterInfo GameCenterInfo;
    }
    public class UserTitleInfo { public string DisplayName; public string AvatarUrl; }
    public class UserPrivateAccountInfo { public string Email; }
    public class UserFacebookInfo { public string FacebookId; }
    public class UserGoogleInfo { public string GoogleId; }
    public class UserGameCenterInfo { public string GameCenterId; }

    // Player profiles
    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowAvatarUrl; public bool ShowStatistics; public bool ShowLocations; }
    public class GetPlayerProfileRequest { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public string PlayerId; public string DisplayName; public string AvatarUrl; public List<StatisticModel> Statistics; public List<LocationModel> Locations; }
    public class StatisticModel { public string Name; public int Value; }
    public class LocationModel { public string CountryCode; }

    // User data
    public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateUserDataResult { }

    // Inventory, currency, catalog and stores
    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }
    public class VirtualCurrencyRechargeTime { public DateTime RechargeTime; }
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public DateTime? Expiration;
        public int? RemainingUses;
        public Dictionary<string, string> CustomData;
    }
    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public List<string> Tags;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemContainerInfo Container;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
    }
    public class CatalogItemConsumableInfo { public uint? UsageCount; public uint? UsagePeriod; }
    public class CatalogItemContainerInfo { public string KeyItemId; public List<string> ItemContents; public Dictionary<string, uint> VirtualCurrencyContents; }
    public class CatalogItemBundleInfo { public List<string> BundledItems; public Dictionary<string, uint> BundledVirtualCurrencies; }
    public class GetStoreItemsRequest { public string StoreId; }
    public class GetStoreItemsResult { public List<StoreItem> Store; }
    public class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; public object CustomData; }
    public class PurchaseItemRequest { public string ItemId; public string VirtualCurrency; public int Price; public string StoreId; }
    public class PurchaseItemResult { }
    public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson; public string Signature; public string CurrencyCode; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult { }

    // Cloud script
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
        public ScriptExecutionError Error;
    }
    public class ScriptExecutionError { public string Error; public string Message; }

    // Statistics and leaderboards
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; public PlayerProfileModel Profile; }

    // Friends
    public class GetFriendsListRequest { public bool? IncludeFacebookFriends; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId; public string Username; public string TitleDisplayName; public UserFacebookInfo FacebookInfo; }
    public class AddFriendRequest { public string FriendPlayFabId; public string FriendUsername; public string FriendEmail; public string FriendTitleDisplayName; }
    public class AddFriendResult { }
    public class RemoveFriendRequest { public string FriendPlayFabId; }
    public class RemoveFriendResult { }

    // Events and title data
    public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
    public class WriteEventResponse { }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
    public class GetTitleNewsRequest { public int? Count; }
    public class GetTitleNewsResult { public List<TitleNewsItem> News; }
    public class TitleNewsItem { public string NewsId; public string Title; public string Body; public DateTime Timestamp; }
}
