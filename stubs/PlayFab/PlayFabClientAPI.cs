// Stand-in for the PlayFab client SDK's API (PlayFab.PlayFabClientAPI): each call goes to PlayFabServerStandIn, which answers through the callbacks on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void ForgetAllCredentials() { PlayFabServerStandIn.currentPlayFabId = null; }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("LoginWithCustomID", false, () => PlayFabServerStandIn.LoginWithCustomID(request), resultCallback, errorCallback); }
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("LoginWithPlayFab", false, () => PlayFabServerStandIn.LoginWithPlayFab(request), resultCallback, errorCallback); }
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("LoginWithFacebook", false, () => PlayFabServerStandIn.LoginWithFacebook(request), resultCallback, errorCallback); }
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("LoginWithGoogleAccount", false, () => PlayFabServerStandIn.LoginWithGoogleAccount(request), resultCallback, errorCallback); }
        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("LinkCustomID", true, () => PlayFabServerStandIn.LinkCustomID(request), resultCallback, errorCallback); }
        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("AddUsernamePassword", true, () => PlayFabServerStandIn.AddUsernamePassword(request), resultCallback, errorCallback); }
        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("SendAccountRecoveryEmail", false, () => PlayFabServerStandIn.SendAccountRecoveryEmail(request), resultCallback, errorCallback); }
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("UpdateUserTitleDisplayName", true, () => PlayFabServerStandIn.UpdateUserTitleDisplayName(request), resultCallback, errorCallback); }
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetAccountInfo", true, () => PlayFabServerStandIn.GetAccountInfo(request), resultCallback, errorCallback); }
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetPlayerProfile", true, () => PlayFabServerStandIn.GetPlayerProfile(request), resultCallback, errorCallback); }
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetUserData", true, () => PlayFabServerStandIn.GetUserData(request), resultCallback, errorCallback); }
        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetUserReadOnlyData", true, () => PlayFabServerStandIn.GetUserReadOnlyData(request), resultCallback, errorCallback); }
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("UpdateUserData", true, () => PlayFabServerStandIn.UpdateUserData(request), resultCallback, errorCallback); }
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetUserInventory", true, () => PlayFabServerStandIn.GetUserInventory(request), resultCallback, errorCallback); }
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetCatalogItems", true, () => PlayFabServerStandIn.GetCatalogItems(request), resultCallback, errorCallback); }
        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetStoreItems", true, () => PlayFabServerStandIn.GetStoreItems(request), resultCallback, errorCallback); }
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("PurchaseItem", true, () => PlayFabServerStandIn.PurchaseItem(request), resultCallback, errorCallback); }
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("ValidateGooglePlayPurchase", true, () => PlayFabServerStandIn.ValidateGooglePlayPurchase(request), resultCallback, errorCallback); }
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("ExecuteCloudScript", true, () => PlayFabServerStandIn.ExecuteCloudScript(request), resultCallback, errorCallback); }
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetLeaderboard", true, () => PlayFabServerStandIn.GetLeaderboard(request), resultCallback, errorCallback); }
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetLeaderboardAroundPlayer", true, () => PlayFabServerStandIn.GetLeaderboardAroundPlayer(request), resultCallback, errorCallback); }
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetFriendsList", true, () => PlayFabServerStandIn.GetFriendsList(request), resultCallback, errorCallback); }
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("AddFriend", true, () => PlayFabServerStandIn.AddFriend(request), resultCallback, errorCallback); }
        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("RemoveFriend", true, () => PlayFabServerStandIn.RemoveFriend(request), resultCallback, errorCallback); }
        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("WritePlayerEvent", true, () => PlayFabServerStandIn.WritePlayerEvent(request), resultCallback, errorCallback); }
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetTitleData", true, () => PlayFabServerStandIn.GetTitleData(request), resultCallback, errorCallback); }
        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { PlayFabServerStandIn.Queue("GetTitleNews", true, () => PlayFabServerStandIn.GetTitleNews(request), resultCallback, errorCallback); }
    }
}
