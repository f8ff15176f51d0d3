using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Facebook.Unity;

/// <summary>
/// The game's client for its PlayFab title. It logs in (as a guest by a GUID kept in storage, or with a Zendator ID,
/// Facebook or Google Play), keeps userProfile and titleData current, hands the catalog, stores and inventory to the
/// item system, wraps purchases, grants, cloud scripts, friends and leaderboards, and raises the static events named
/// after what happened. Without a login the player uses the offline account kept in storage.
/// </summary>
[Prefab]
public class GameEnginePlayerAccount<T> : GameEngineSingleton<T> where T : GameEngineSingleton<T>
{
    #region Events

    public static event Action onPlayerLogin;
    public static event Action onAccountInfoUpdated;
    public static event Action onVirtualCurrencyChanged;
    public static event Action onOfferChanged;
    public static event Action onReLoginRequired;
    public static event Action onInventoryUpdated;
    public static event Action onOfferReceived;
    public static event Action onRewardReceived;
    public static event Action onEventCollectionsUpdated;
    public static event Action<GameEnginePlayerAccountNotification> onNotificationReceived;

    #endregion

    const string GuestIDKey = "PlayerAccount_GuestID";
    const string AvatarURLKey = "PlayerAccount_AvatarURL";
    const string OfflineNameKey = "OfflineAccount_DisplayName";
    const string OfflineCurrencyKey = "OfflineAccount_Currency_";

    public List<GameEnginePlayerAccountCurrencyConfiguration> currencyConfiguration;
    public Sprite userDefaultProfilePicture;
    public List<string> DEBUG_ExpireEvents;

    [NonSerialized] public PlayerAccountProfile userProfile;
    [NonSerialized] public PlayerAccountTitleData titleData;
    [NonSerialized] public GameEngineOfferItem activeOffer;
    [NonSerialized] public List<GameEnginePlayerAccountNotification> notifications;
    [NonSerialized] public List<string> notificationShownInSession;
    [NonSerialized] public int loginSessionDurationInSeconds;
    [NonSerialized] public string requiredGameVersion;

    bool loggedIn;
    float loginTime;
    bool reloginRequested;
    float offerShownSince;
    Dictionary<string, string> titleDataValues;
    List<CatalogItem> catalogItems = new List<CatalogItem>();
    Dictionary<string, GameEngineStore> stores = new Dictionary<string, GameEngineStore>();
    Dictionary<string, GameEnginePlayerAccountLeaderboardResults> leaderboards = new Dictionary<string, GameEnginePlayerAccountLeaderboardResults>();
    Dictionary<string, DateTime?> resetTimes = new Dictionary<string, DateTime?>();
    HashSet<string> knownOffers = new HashSet<string>();
    HashSet<string> knownRewards = new HashSet<string>();
    HashSet<string> rewardsShownInSession = new HashSet<string>();
    GameEngineItemDefinition inAppItem;
    Action<GameEnginePurchaseItemResult> inAppResult;
    Action<GameEnginePlayerAccountErrorPurchase> inAppError;
    static Dictionary<string, Sprite> avatars = new Dictionary<string, Sprite>();

    public virtual void Awake()
    {
        if (currencyConfiguration == null)
            currencyConfiguration = new List<GameEnginePlayerAccountCurrencyConfiguration>();
        if (DEBUG_ExpireEvents == null)
            DEBUG_ExpireEvents = new List<string>();
        notifications = new List<GameEnginePlayerAccountNotification>();
        notificationShownInSession = new List<string>();
        userProfile = new PlayerAccountProfile(true);
        titleData = new PlayerAccountTitleData(); // empty until a login brings the title's, so the offline account reads no null

        // The purchase events are static, so the handlers are removed in OnDestroy; otherwise a
        // destroyed instance would still be called.
        GameEngineInAppPurchase.productPurchasedEvent += OnInAppProductPurchased;
        GameEngineInAppPurchase.productFailedEvent += OnInAppProductFailed;
    }

    void OnDestroy()
    {
        GameEngineInAppPurchase.productPurchasedEvent -= OnInAppProductPurchased;
        GameEngineInAppPurchase.productFailedEvent -= OnInAppProductFailed;
    }

    void Update()
    {
        // reloginRequested makes onReLoginRequired fire once per login; OnPlayerLoggedIn resets
        // it.
        if (IsUserLoggedIn() && !reloginRequested && IsReLoginRequired())
        {
            reloginRequested = true;
            if (onReLoginRequired != null) onReLoginRequired();
        }

        // With several offers, the header's offer button switches between them.
        int switchDelay = titleData != null && titleData.Offers != null ? titleData.Offers.OfferButtonSwitchDelay : 0;
        // A delay of 0 turns switching off. The timer restarts each period even when there is only
        // one offer.
        if (activeOffer != null && switchDelay > 0 && Time.realtimeSinceStartup - offerShownSince >= switchDelay)
        {
            offerShownSince = Time.realtimeSinceStartup;
            GameEngineOfferItem next = GetNextOffer(activeOffer);
            // With a single eligible offer the next one is the same, so no change is announced.
            if (next != activeOffer)
            {
                activeOffer = next;
                if (onOfferChanged != null) onOfferChanged();
            }
        }
    }

    #region Login

    /// <summary>
    /// Logs in as the device's guest (the account is created on the first login); on success the title data,
    /// account, catalog, stores and inventory are loaded before onLoggedIn and onPlayerLogin.
    /// </summary>
    public void Login(Action<GameEnginePlayerAccountLoginResult> onLoggedIn = null, Action<GameEnginePlayerAccountLoginResult> onFailed = null)
    {
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = GetGuestID(), CreateAccount = true, TitleId = PlayFabSettings.TitleId },
            result => OnLoginSucceeded(result, onLoggedIn, onFailed),
            error => OnLoginFailed(error, onFailed));
    }

    public void LoginWithZendatorID(string userName, string password, Action<GameEnginePlayerAccountLoginResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = userName, Password = password, TitleId = PlayFabSettings.TitleId },
            result => LinkDevice(result, onResult, onError),
            error => onError(FormatError(error)));
    }

    public void LoginWithFacebook(Action<GameEnginePlayerAccountLoginResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        // Facebook is initialized only once; later logins go straight to the login dialog.
        if (FB.IsInitialized)
        {
            FacebookLogIn(onResult, onError);
            return;
        }
        FB.Init(() =>
        {
            if (FB.IsInitialized)
                FacebookLogIn(onResult, onError);
            else
                onError(NewError<GameEnginePlayerAccountError>("Facebook could not be initialized"));
        });
    }

    void FacebookLogIn(Action<GameEnginePlayerAccountLoginResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, result =>
        {
            // A missing result or an error text both count as a failure; a cancelled dialog or one
            // without a token (159) is reported separately.
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                onError(NewError<GameEnginePlayerAccountError>(result == null ? "Facebook login failed" : result.Error));
            }
            else if (result.Cancelled || result.AccessToken == null)
            {
                onError(NewError<GameEnginePlayerAccountError>("Facebook login cancelled"));
            }
            else
            {
                PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = result.AccessToken.TokenString, CreateAccount = true, TitleId = PlayFabSettings.TitleId },
                    login => LinkDevice(login, onResult, onError),
                    error => onError(FormatError(error)));
            }
        });
    }

    public void LoginWithGooglePlay(Action<GameEnginePlayerAccountLoginResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        GameEngineSingleton<GameEngineGameCenter>.Instance.GetGooglePlayAccessToken(
            serverAuthCode => PlayFabClientAPI.LoginWithGoogleAccount(new LoginWithGoogleAccountRequest { ServerAuthCode = serverAuthCode, CreateAccount = true, TitleId = PlayFabSettings.TitleId },
                login => LinkDevice(login, onResult, onError),
                error => onError(FormatError(error))),
            message => onError(NewError<GameEnginePlayerAccountError>(message)));
    }

    /// <summary>
    /// After a login by name or platform, this device's guest ID is moved to that account, so the next start logs
    /// into it.
    /// </summary>
    void LinkDevice(LoginResult login, Action<GameEnginePlayerAccountLoginResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        // ForceLink takes the guest ID away from any account it was linked to before, so this
        // device's next guest login reaches the account just logged into. If linking fails, the
        // login that succeeded is discarded as well.
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest { CustomId = GetGuestID(), ForceLink = true },
            linked => OnLoginSucceeded(login, onResult, failed => onError(failed.error)),
            error => OnLoginFailed(error, failed => onError(failed.error)));
    }

    public void AddZendatorID(string userName, string password, string email, Action<GameEnginePlayerAccountAddZendatorIDResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest { Username = userName, Password = password, Email = email }, result =>
        {
            // onResult runs whether the display name and the account refresh succeed or not,
            // because the user name and password are already added.
            Action done = () => UpdateAccountData(data => onResult(new GameEnginePlayerAccountAddZendatorIDResult()), error => onResult(new GameEnginePlayerAccountAddZendatorIDResult()));
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = userName }, named => done(), error => done());
        }, error => onError(FormatError(error)));
    }

    public void SendRecoveryMail(string email, Action<GameEnginePlayerAccountSendRecoveryMailResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        PlayFabClientAPI.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest { Email = email, TitleId = PlayFabSettings.TitleId },
            result => onResult(new GameEnginePlayerAccountSendRecoveryMailResult()),
            error => onError(FormatError(error)));
    }

    /// <summary>
    /// Leaves the account and logs in as a new guest of this device.
    /// </summary>
    public void LogOut(Action<GameEnginePlayerAccountLogOutResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        // Credentials and all cached account state go first, so nothing of the old account is
        // shown while the new guest logs in.
        PlayFabClientAPI.ForgetAllCredentials();
        loggedIn = false;
        userProfile.Reset();
        stores.Clear();
        leaderboards.Clear();
        resetTimes.Clear();
        notifications.Clear();
        // Item instances of the old account are removed from the item definitions.
        GameEngineSingleton<Items>.Instance.RemoveAllInstances();
        activeOffer = null;

        GameEngineStorage storage = GameEngineSingleton<GameEngineStorage>.Instance;
        // A new guest ID is stored before Login reads it. The old ID stays with the account it
        // belonged to, and Login (CreateAccount = true) then makes a fresh guest account.
        storage.plist.setString(GuestIDKey, Guid.NewGuid().ToString("N"));
        storage.Save();

        Login(result => { if (onResult != null) onResult(new GameEnginePlayerAccountLogOutResult()); },
            result => { if (onError != null) onError(result.error); });
    }

    /// <summary>
    /// Goes back to the given menu (the main menu), which logs in again as it opens.
    /// </summary>
    public void Relogin(MenuManager menuManager, Menu menu)
    {
        menuManager.ShowMenu(menu);
    }

    /// <summary>
    /// The device's guest ID is made once, 32 hex digits without hyphens, and saved at once, so
    /// later starts log into the same guest account.
    /// </summary>
    string GetGuestID()
    {
        GameEngineStorage storage = GameEngineSingleton<GameEngineStorage>.Instance;
        string guestID = storage.plist.getString(GuestIDKey, string.Empty);
        if (guestID == string.Empty)
        {
            guestID = Guid.NewGuid().ToString("N");
            storage.plist.setString(GuestIDKey, guestID);
            storage.Save();
        }
        return guestID;
    }

    /// <summary>
    /// Any login failure leaves no session behind, so no half-loaded account stays logged in.
    /// </summary>
    void OnLoginFailed(PlayFabError error, Action<GameEnginePlayerAccountLoginResult> onFailed)
    {
        loggedIn = false;
        PlayFabClientAPI.ForgetAllCredentials();
        if (onFailed != null) onFailed(new GameEnginePlayerAccountLoginResult(error));
    }

    void OnLoginSucceeded(LoginResult login, Action<GameEnginePlayerAccountLoginResult> onLoggedIn, Action<GameEnginePlayerAccountLoginResult> onFailed)
    {
        GameEnginePlayerAccountLoginResult loginResult = new GameEnginePlayerAccountLoginResult();
        loginResult.newPlayerAccount = login.NewlyCreated;
        // loggedIn becomes true here, before any data has loaded; a failure later in the chain
        // sets it back to false.
        OnPlayerLoggedIn(loginResult);

        Action<PlayFabError> failed = error => OnLoginFailed(error, onFailed);
        // Title data loads first because UpdateStores reads titleData.Stores and the event
        // configurations come from it. The inventory loads last, after the catalog and stores. Any
        // failure along the chain goes to OnLoginFailed, which undoes the login.
        UpdateTitleData(() =>
            UpdateAccountData(accountData =>
                UpdateCatalog(() =>
                    UpdateStores(() =>
                        UpdateUserInventory(() =>
                        {
                            OnPlayerLogin(loginResult);
                            if (onLoggedIn != null) onLoggedIn(loginResult);
                        }, failed), failed), failed),
                error => failed(error.playFabError)), failed);
    }

    /// <summary>
    /// The PlayFab session has started; the account's data is not loaded yet.
    /// </summary>
    public virtual void OnPlayerLoggedIn(GameEnginePlayerAccountLoginResult loginResult)
    {
        loggedIn = true;
        loginTime = Time.realtimeSinceStartup;
        reloginRequested = false;
    }

    /// <summary>
    /// The login is complete: title data, account, catalog, stores and inventory are loaded.
    /// </summary>
    public virtual void OnPlayerLogin(GameEnginePlayerAccountLoginResult result)
    {
        if (onPlayerLogin != null) onPlayerLogin();
    }

    public bool IsUserLoggedIn()
    {
        return loggedIn;
    }

    /// <summary>
    /// A logged-in player without a linked login (Zendator ID with email, Facebook, Google Play, Game Center).
    /// </summary>
    public bool IsGuest()
    {
        return IsUserLoggedIn() && !userProfile.IsRegisteredAccount();
    }

    /// <summary>
    /// True when the login session has run out (title data Network.ReLoginTimeout, 0 = never) or, for an online
    /// match, when there is no login at all. checkSessionTime false only asks about the latter.
    /// </summary>
    public bool IsReLoginRequired(bool onlineMatch = false, bool checkSessionTime = true)
    {
        if (!IsUserLoggedIn())
            return onlineMatch;

        // With a duration of 1800 seconds, a session that started 1801 seconds ago has run out; a
        // duration of 0 never runs out.
        return checkSessionTime && loginSessionDurationInSeconds > 0 && Time.realtimeSinceStartup - loginTime > loginSessionDurationInSeconds;
    }

    /// <summary>
    /// True (and _error told) when a server call can't be made now: no login, or the session has run out.
    /// </summary>
    public bool ErrorOnInvalidState(Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error = null)
    {
        if (IsUserLoggedIn() && !IsReLoginRequired())
            return false;

        // The message tells the two cases apart: a session that ran out, or no login at all.
        if (_error != null) _error(NewError<GameEnginePlayerAccountErrorExecuteCloudScript>(IsUserLoggedIn() ? "Login session expired" : "Not logged in"));
        return true;
    }

    /// <summary>
    /// The error with its message and the details of each field, one a line.
    /// </summary>
    public GameEnginePlayerAccountError FormatError(PlayFabError error)
    {
        return FormatError<GameEnginePlayerAccountError>(error);
    }

    TError FormatError<TError>(PlayFabError error) where TError : GameEnginePlayerAccountError, new()
    {
        if (error == null)
            return null;

        TError result = NewError<TError>(error.ErrorMessage);
        result.playFabError = error;
        if (error.ErrorDetails != null)
        {
            foreach (KeyValuePair<string, List<string>> detail in error.ErrorDetails)
            {
                foreach (string message in detail.Value)
                {
                    // Each field message goes on its own line, for example "Invalid
                    // input\nUsername too short".
                    result.errorMessage += "\n" + message;
                }
            }
        }
        return result;
    }

    static TError NewError<TError>(string message) where TError : GameEnginePlayerAccountError, new()
    {
        TError error = new TError();
        error.errorMessage = message;
        return error;
    }

    public string GetOfflineUserDisplayName()
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(OfflineNameKey, "GUEST");
    }

    /// <summary>
    /// Stores the play time with the account (on pause and quit).
    /// </summary>
    public void SaveTime()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["PlayTimeSeconds"] = GameEngineSingleton<GameEngineStorage>.Instance.playedSeconds.ToString();
        // The play time is sent without waiting for a result, and errors are ignored.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, null, null);
    }

    #endregion

    #region Title data and account data

    void UpdateTitleData(Action done, Action<PlayFabError> failed)
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
        {
            // Each title data value is a JSON text (or a plain string); together they make up the title data object.
            titleDataValues = result.Data ?? new Dictionary<string, string>();
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> entry in titleDataValues)
            {
                // A value that is not valid JSON stays a plain string.
                values[entry.Key] = ParseJson(entry.Value);
            }
            // The serialize and deserialize round trip turns the values into the typed title data
            // object.
            titleData = PlayFabSimpleJson.DeserializeObject<PlayerAccountTitleData>(PlayFabSimpleJson.SerializeObject(values));

            // System.Version compares part by part: game 1.9.0 against minimum 1.10 is lower and
            // fails, while 1.10.0 against 1.9 passes.
            string minimumVersion = titleData.Version == null ? null : GameEnginePlayerAccountAppSpecificData<string>.GetValue(titleData.Version.MinimumRequiredGameVersion, null);
            if (!string.IsNullOrEmpty(minimumVersion) && new Version(GameEngine.buildConfiguration.gameVersion).CompareTo(new Version(minimumVersion)) < 0)
            {
                // requiredGameVersion is set before failed runs so whoever handles the
                // ClientOutOfDate error can show the required version.
                requiredGameVersion = minimumVersion;
                failed(new PlayFabError { Error = PlayFabErrorCode.ClientOutOfDate, ErrorMessage = "Version " + minimumVersion + " of the game is required" });
                return;
            }

            titleData.OnTitleDataReceived();
            OnEventCollectionsReceived();
            done();
        }, failed);
    }

    static object ParseJson(string text)
    {
        try
        {
            return PlayFabSimpleJson.DeserializeObject<object>(text);
        }
        catch (Exception)
        {
            return text;
        }
    }

    /// <summary>
    /// Links each event configuration to its collection and to the game's event definition (configurations of
    /// unknown events are dropped) and fetches their leaderboards' reset times.
    /// </summary>
    void OnEventCollectionsReceived()
    {
        if (titleData.EventCollections == null)
            titleData.EventCollections = new List<EventCollection>();

        foreach (EventCollection eventCollection in titleData.EventCollections)
        {
            List<EventConfiguration> configurations = new List<EventConfiguration>();
            // Configurations without a game event definition are dropped from the collection, and
            // only the ones kept fetch their leaderboard reset time.
            foreach (EventConfiguration eventConfiguration in eventCollection.EventConfigurations ?? new List<EventConfiguration>())
            {
                eventConfiguration.eventCollection = eventCollection;
                eventConfiguration.eventDefinition = GameEngineSingleton<GameProfile>.Instance.GetOnlineEventDefinitionWithID(eventConfiguration.EventID);
                if (eventConfiguration.eventDefinition == null)
                {
                    Debug.LogWarning("GameEnginePlayerAccount: no event definition for event " + eventConfiguration.EventID);
                    continue;
                }
                configurations.Add(eventConfiguration);
                eventConfiguration.UpdateLeaderboardResetTime();
            }
            eventCollection.EventConfigurations = configurations;
        }

        // Raised even when there are no collections, so listeners can clear their lists.
        if (onEventCollectionsUpdated != null) onEventCollectionsUpdated();
    }

    public EventConfiguration GetEventConfigurationForUniqueEventID(string uniqueEventID)
    {
        if (titleData == null || titleData.EventCollections == null)
            return null;

        foreach (EventCollection eventCollection in titleData.EventCollections)
        {
            EventConfiguration eventConfiguration = eventCollection.GetEventConfigurationForUniqueEventID(uniqueEventID);
            if (eventConfiguration != null)
                return eventConfiguration;
        }
        return null;
    }

    /// <summary>
    /// Fetches the account info, profile (country, statistics) and user data into userProfile.
    /// </summary>
    public void UpdateAccountData(Action<GameEnginePlayerAccountUpdateAccountDataResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        Action<PlayFabError> failed = error => { if (onError != null) onError(FormatError(error)); };
        // The profile request needs the PlayFab ID from the account info. userProfile changes only
        // when all three calls have succeeded.
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), info =>
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = info.AccountInfo.PlayFabId, ProfileConstraints = ProfileConstraints() }, profile =>
                PlayFabClientAPI.GetUserData(new GetUserDataRequest(), data =>
                {
                    UserAccountInfo account = info.AccountInfo;
                    userProfile.userAccountInfo = account;
                    userProfile.userPlayerAccountID = account.PlayFabId;
                    userProfile.userDisplayName = DisplayName(account.TitleInfo == null ? null : account.TitleInfo.DisplayName, account.Username);
                    userProfile.userData = Values(data.Data);
                    ApplyProfile(userProfile, profile.PlayerProfile);
                    // The name is kept in storage so the offline account shows the last logged-in
                    // name.
                    GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(OfflineNameKey, userProfile.userDisplayName);
                    LoadProfilePicture(account);

                    OnAccountInfoUpdated();
                    if (onResult != null) onResult(new GameEnginePlayerAccountUpdateAccountDataResult());
                }, failed), failed), failed);
    }

    public virtual void OnAccountInfoUpdated()
    {
        if (onAccountInfoUpdated != null) onAccountInfoUpdated();
    }

    /// <summary>
    /// Another player's profile: name, avatar, country, statistics and user data.
    /// </summary>
    public void GetPlayerProfile(string playerID, Action<PlayerAccountProfile> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        Action<PlayFabError> failed = error => { if (onError != null) onError(FormatError(error)); };
        PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = playerID, ProfileConstraints = ProfileConstraints() }, result =>
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = playerID }, data =>
            {
                PlayerProfileModel model = result.PlayerProfile;
                PlayerAccountProfile profile = new PlayerAccountProfile();
                profile.userPlayerAccountID = model.PlayerId;
                profile.userDisplayName = DisplayName(model.DisplayName, null);
                // Another player has no account info here, so a minimal one is built from the
                // profile.
                profile.userAccountInfo = new UserAccountInfo { PlayFabId = model.PlayerId, TitleInfo = new UserTitleInfo { DisplayName = model.DisplayName, AvatarUrl = model.AvatarUrl } };
                profile.userData = Values(data.Data);
                ApplyProfile(profile, model);
                if (onResult != null) onResult(profile);
            }, failed), failed);
    }

    static PlayerProfileViewConstraints ProfileConstraints()
    {
        return new PlayerProfileViewConstraints { ShowDisplayName = true, ShowAvatarUrl = true, ShowStatistics = true, ShowLocations = true };
    }

    static string DisplayName(string displayName, string userName)
    {
        if (!string.IsNullOrEmpty(displayName))
            return displayName;

        // A player with neither display name nor user name shows as "GUEST".
        return string.IsNullOrEmpty(userName) ? "GUEST" : userName;
    }

    static Dictionary<string, string> Values(Dictionary<string, UserDataRecord> records)
    {
        return records == null ? new Dictionary<string, string>() : records.ToDictionary(r => r.Key, r => r.Value.Value);
    }

    static void ApplyProfile(GameEnginePlayerAccountProfile profile, PlayerProfileModel model)
    {
        profile.userCountryCode = Country(model);
        profile.userStatistics = Statistics(model);
    }

    static string Country(PlayerProfileModel model)
    {
        return model.Locations != null && model.Locations.Count > 0 ? model.Locations[0].CountryCode : null;
    }

    static Dictionary<string, int> Statistics(PlayerProfileModel model)
    {
        return model.Statistics == null ? new Dictionary<string, int>() : model.Statistics.ToDictionary(s => s.Name, s => s.Value);
    }

    public int GetPlayerStatisticValue(string statisticName, int defaultValue, GameEnginePlayerAccountProfile profile)
    {
        int value;
        return profile.userStatistics != null && profile.userStatistics.TryGetValue(statisticName, out value) ? value : defaultValue;
    }

    #endregion

    #region Avatars

    void LoadProfilePicture(UserAccountInfo account)
    {
        string url = account.TitleInfo == null ? null : account.TitleInfo.AvatarUrl;
        // A Facebook account without an avatar URL uses its Facebook picture.
        if (string.IsNullOrEmpty(url) && userProfile.IsFacebookAccount())
            url = FacebookAvatarURL(userProfile.FacebookID());

        // The URL is stored, empty when there is none, so GetCachedProfilePicture can find the
        // picture in the session cache.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(AvatarURLKey, url ?? string.Empty);
        GetAvatarFromURL(url, sprite =>
        {
            // A failed download keeps the previous picture.
            if (sprite != null)
            {
                userProfile.userProfilePicture = sprite;
                if (onAccountInfoUpdated != null) onAccountInfoUpdated();
            }
        });
    }

    /// <summary>
    /// Puts the local user's last avatar into the profile when it was downloaded in this session.
    /// </summary>
    public void GetCachedProfilePicture(GameEnginePlayerAccountProfile profile)
    {
        Sprite sprite;
        // The cache lives only in memory, so after a restart there is no picture until it has been
        // downloaded again.
        if (avatars.TryGetValue(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(AvatarURLKey, string.Empty), out sprite))
            profile.userProfilePicture = sprite;
    }

    /// <summary>
    /// Downloads an avatar image (once per URL) and gives it as a sprite, or null when there is none.
    /// </summary>
    public static void GetAvatarFromURL(string url, Action<Sprite> onResult)
    {
        Sprite sprite;
        if (string.IsNullOrEmpty(url))
            onResult(null);
        else if (avatars.TryGetValue(url, out sprite))
            onResult(sprite);
        else
            Instance.StartCoroutine(DownloadAvatar(url, onResult));
    }

    static IEnumerator DownloadAvatar(string url, Action<Sprite> onResult)
    {
        WWW www = new WWW(url);
        yield return www;

        Sprite sprite = null;
        // Only successful downloads are cached, so a failed URL is tried again on the next
        // request; the sprite pivot is the image centre.
        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            avatars[url] = sprite;
        }
        onResult(sprite);
    }

    public static void GetUserFacebookAvatar(string facebookID, Action<Sprite> onResult)
    {
        GetAvatarFromURL(FacebookAvatarURL(facebookID), onResult);
    }

    static string FacebookAvatarURL(string facebookID)
    {
        return "https://graph.facebook.com/" + facebookID + "/picture?type=square&width=128&height=128";
    }

    #endregion

    #region Currency

    /// <summary>
    /// The balance in a profile; the local user without a login has the offline account's balance.
    /// </summary>
    public int GetVirtualCurrencyBalance(string currencyCode, GameEnginePlayerAccountProfile profile = null)
    {
        if (profile == null)
            profile = userProfile;

        // The local user without a login reads the offline balance from storage.
        if (profile.isLocalUser && !IsUserLoggedIn())
            return GetOfflineCurrency(currencyCode);

        int balance;
        return profile.userVirtualCurrency != null && profile.userVirtualCurrency.TryGetValue(currencyCode, out balance) ? balance : 0;
    }

    /// <summary>
    /// The offline account's balance, kept in storage ("OfflineAccount_Currency_" + code; coins start at 100).
    /// </summary>
    public int GetOfflineCurrency(string currencyCode)
    {
        // A code with no stored balance reads 100 for "CN" and 0 for every other code.
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(OfflineCurrencyKey + currencyCode, currencyCode == "CN" ? 100 : 0);
    }

    /// <summary>
    /// Pays from the offline account; false when it has too little.
    /// </summary>
    public bool OfflineCoinUsage(string currencyCode, int amount)
    {
        int balance = GetOfflineCurrency(currencyCode);
        // A payment never takes the balance below zero: with 100 stored and 30 to pay, 70 is
        // saved.
        if (balance < amount)
            return false;

        GameEngineStorage storage = GameEngineSingleton<GameEngineStorage>.Instance;
        storage.plist.setInt(OfflineCurrencyKey + currencyCode, balance - amount);
        storage.Save();
        OnVirtualCurrencyChanged();
        return true;
    }

    public virtual void OnVirtualCurrencyChanged()
    {
        if (onVirtualCurrencyChanged != null) onVirtualCurrencyChanged();
    }

    public GameEnginePlayerAccountCurrencyConfiguration GetCurrencyConfiguration(string currencyCode)
    {
        return currencyConfiguration.Find(c => c.shortName == currencyCode);
    }

    /// <summary>
    /// The configuration of the first configured currency a bundle contains.
    /// </summary>
    public GameEnginePlayerAccountCurrencyConfiguration GetCurrencyConfiguration(Dictionary<string, uint> currencies)
    {
        // The first match follows the order of currencyConfiguration, not the bundle's order.
        return currencies == null ? null : currencyConfiguration.Find(c => currencies.ContainsKey(c.shortName));
    }

    public bool IsItemFundable(GameEngineItemDefinition item, GameEngineStoreItemPrices prices)
    {
        // Without store prices the catalog prices apply. A real-money price always counts as
        // fundable, since the store settles it.
        if (prices == null)
            prices = item.catalogPrices;

        if (prices.purchaseWithRealCurrency)
            return true;

        // For example, a price of 50 with a balance of 60 is fundable, and with a balance of 40 it
        // is not.
        return prices.purchaseWithVirtualCurrency && GetVirtualCurrencyBalance(prices.purchaseCurrencyID) >= prices.purchasePrice;
    }

    /// <summary>
    /// Whether any item of these stores (all stores by default) can be bought with cash now.
    /// </summary>
    public bool CanPurchaseAnyItemWithCashVirtualCurrency(List<string> storeIDs = null)
    {
        // Only the currency code "CA" is checked.
        List<string> cash = new List<string> { "CA" };
        foreach (string storeID in storeIDs ?? stores.Keys.ToList())
        {
            GameEngineStore store = GetStore(storeID);
            if (store != null && store.CanPurchaseAnyItemWithVirtualCurrency(null, cash))
                return true;
        }
        return false;
    }

    #endregion

    #region Catalog, stores and inventory

    void UpdateCatalog(Action done, Action<PlayFabError> failed)
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), result =>
        {
            catalogItems = result.Catalog ?? new List<CatalogItem>();
            OnCatalogItemsReceived();
            done();
        }, failed);
    }

    /// <summary>
    /// Hands each catalog item to the item definitions of its ID.
    /// </summary>
    public virtual void OnCatalogItemsReceived()
    {
        foreach (CatalogItem catalogItem in catalogItems)
        {
            // Distinct gives each definition the catalog item once, even when it is listed more
            // than once.
            foreach (GameEngineItemDefinition item in GameEngineSingleton<Items>.Instance.items.Distinct())
            {
                if (item.itemID == catalogItem.ItemId)
                    item.OnCatalogItemReceived(catalogItem);
            }
        }
    }

    public GameEngineStore GetStore(string storeID)
    {
        GameEngineStore store;
        return storeID != null && stores.TryGetValue(storeID, out store) ? store : null;
    }

    /// <summary>
    /// Fetches the stores the title data names; items the game has no definition of are left out.
    /// </summary>
    public void UpdateStores(Action done = null, Action<PlayFabError> failed = null)
    {
        List<string> storeIDs = titleData != null && titleData.Stores != null ? titleData.Stores : new List<string>();
        // waiting counts the stores whose answer is still missing.
        int waiting = storeIDs.Count;
        bool failedOnce = false;
        // With no stores named, done runs at once.
        if (waiting == 0 && done != null)
            done();

        foreach (string storeID in storeIDs)
        {
            // Each callback needs its own copy of the store ID.
            string id = storeID;
            PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = id }, result =>
            {
                GameEngineStore store = new GameEngineStore();
                store.storeID = id;
                store.storeItems = new List<GameEngineStoreItem>();
                foreach (StoreItem item in result.Store ?? new List<StoreItem>())
                {
                    GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(item.ItemId);
                    if (itemDefinition == null)
                        continue;

                    GameEngineStoreItem storeItem = new GameEngineStoreItem();
                    storeItem.storeID = id;
                    storeItem.itemDefinition = itemDefinition;
                    storeItem.prices = new GameEngineStoreItemPrices();
                    storeItem.prices.Reset();
                    if (item.VirtualCurrencyPrices != null)
                        storeItem.prices.SetFromVirtualCurrencyPrices(item.VirtualCurrencyPrices);
                    if (item.CustomData != null)
                        storeItem.customData = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(PlayFabSimpleJson.SerializeObject(item.CustomData));
                    store.storeItems.Add(storeItem);
                }
                stores[id] = store;

                // done runs only when every store has answered. A store that fails never counts
                // down, so after a failure done is not called, and failed is reported only for the
                // first error.
                if (--waiting == 0 && done != null)
                    done();
            }, error =>
            {
                if (!failedOnce && failed != null)
                    failed(error);
                failedOnce = true;
            });
        }
    }

    /// <summary>
    /// Fetches the inventory and balances; the instances go to their item definitions.
    /// </summary>
    public void UpdateUserInventory(Action done = null, Action<PlayFabError> failed = null)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            userProfile.userInventory = result.Inventory ?? new List<ItemInstance>();
            userProfile.userVirtualCurrency = result.VirtualCurrency ?? new Dictionary<string, int>();
            userProfile.userVirtualCurrencyRechargeTimes = result.VirtualCurrencyRechargeTimes ?? new Dictionary<string, VirtualCurrencyRechargeTime>();

            Items items = GameEngineSingleton<Items>.Instance;
            // Instances are removed before they are handed out again, so repeated refreshes do not
            // add them twice.
            items.RemoveAllInstances();
            foreach (ItemInstance instance in userProfile.userInventory)
            {
                // Distinct hands an instance to each definition once, even when the items list
                // holds that definition more than once.
                foreach (GameEngineItemDefinition item in items.items.Distinct())
                {
                    if (item.itemID == instance.ItemId)
                        item.AddInstance(instance);
                }
            }

            OnVirtualCurrencyChanged();
            OnInventoryUpdated();
            if (done != null) done();
        }, error =>
        {
            if (failed != null) failed(error);
        });
    }

    /// <summary>
    /// Tells the listeners about the inventory, and about offers and rewards that are new in it.
    /// </summary>
    public virtual void OnInventoryUpdated()
    {
        List<GameEngineOfferItem> offers = GetEligibleOffers();
        // An offer counts as received when it was not eligible at the last update. The known set
        // is replaced each time, so an offer that leaves and comes back is announced again. On the
        // first update every eligible offer is new.
        bool offerReceived = offers.Exists(o => !knownOffers.Contains(o.itemID));
        knownOffers = new HashSet<string>(offers.Select(o => o.itemID));

        GameEngineOfferItem previousOffer = activeOffer;
        // The shown offer is kept while it stays eligible; otherwise the first eligible offer, or
        // none, takes its place, and its display time restarts.
        if (activeOffer == null || !offers.Contains(activeOffer))
        {
            activeOffer = offers.Count > 0 ? offers[0] : null;
            offerShownSince = Time.realtimeSinceStartup;
        }

        bool rewardReceived = false;
        foreach (GameEngineRewardItem reward in GameEngineSingleton<Items>.Instance.GetAvailableRewardItems())
        {
            if (reward == null)
                continue;
            foreach (GameEngineItemInstance instance in reward.instances)
            {
                // HashSet.Add is true only for an instance ID not seen before, so each reward
                // instance is announced once for the life of this object.
                if (knownRewards.Add(instance.instanceId))
                    rewardReceived = true;
            }
        }

        // Listeners hear of the inventory first, then of a changed, new or rewarded offer.
        if (onInventoryUpdated != null) onInventoryUpdated();
        if (activeOffer != previousOffer && onOfferChanged != null) onOfferChanged();
        if (offerReceived && onOfferReceived != null) onOfferReceived();
        if (rewardReceived && onRewardReceived != null) onRewardReceived();
    }

    #endregion

    #region Purchases and grants

    public void PurchaseItem(GameEngineStoreItem storeItem, Action<GameEnginePurchaseItemResult> onResult, Action<GameEnginePlayerAccountErrorPurchase> onError)
    {
        PurchaseItem(storeItem.itemDefinition, storeItem.prices, storeItem.storeID, onResult, onError);
    }

    public void PurchaseItem(GameEngineItemDefinition item, Action<GameEnginePurchaseItemResult> onResult, Action<GameEnginePlayerAccountErrorPurchase> onError)
    {
        PurchaseItem(item, item.catalogPrices, null, onResult, onError);
    }

    /// <summary>
    /// Buys with virtual currency from the server, or with real money through the store (the receipt is then
    /// validated by the server, which grants the item).
    /// </summary>
    void PurchaseItem(GameEngineItemDefinition item, GameEngineStoreItemPrices prices, string storeID, Action<GameEnginePurchaseItemResult> onResult, Action<GameEnginePlayerAccountErrorPurchase> onError)
    {
        if (prices.purchaseWithRealCurrency)
        {
            PurchaseInApp(item, onResult, onError);
            return;
        }

        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = item.itemID, VirtualCurrency = prices.purchaseCurrencyID, Price = prices.purchasePrice, StoreId = storeID }, result =>
        {
            Action finish = () =>
            {
                OnItemPurchased(item);
                if (onResult != null) onResult(new GameEnginePurchaseItemResult());
            };
            // The inventory is fetched again before the caller hears of the purchase; a failed
            // refresh still reports success.
            UpdateUserInventory(finish, error => finish());
        }, error =>
        {
            GameEnginePlayerAccountErrorPurchase purchaseError = FormatError<GameEnginePlayerAccountErrorPurchase>(error);
            // insufficientFunds lets the caller tell a short balance apart from other purchase
            // errors.
            purchaseError.insufficientFunds = error.Error == PlayFabErrorCode.InsufficientFunds;
            if (onError != null) onError(purchaseError);
        });
    }

    public virtual void OnItemPurchased(GameEngineItemDefinition item)
    {
        if (item.itemActivatedOnUnlock)
            item.active = true;
    }

    void PurchaseInApp(GameEngineItemDefinition item, Action<GameEnginePurchaseItemResult> onResult, Action<GameEnginePlayerAccountErrorPurchase> onError)
    {
        inAppItem = item;
        inAppResult = onResult;
        inAppError = onError;

        string status = string.Empty;
        // PurchaseProduct can raise productFailedEvent before it returns, and FinishInAppPurchase
        // then clears inAppItem; checking inAppItem == item keeps the caller from getting a second
        // error for the same attempt.
        if (!GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(item.GetInAppItem(), ref status) && inAppItem == item)
        {
            FinishInAppPurchase(item.GetInAppItem(), NewError<GameEnginePlayerAccountErrorPurchase>(status));
        }
    }

    void OnInAppProductPurchased(GameEngineInAppPurchaseProductResult purchase)
    {
        // Without a login the purchase stays pending in the store and comes again later.
        if (!IsUserLoggedIn())
            return;

        string receiptJson = purchase.product.receipt;
        string signature = null;
        // The receipt is unwrapped to its Payload's "json" and "signature". If any part is missing
        // or does not parse, the whole receipt is sent as ReceiptJson with no signature.
        try
        {
            Dictionary<string, object> receipt = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(purchase.product.receipt);
            Dictionary<string, object> payload = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(receipt["Payload"].ToString());
            receiptJson = payload["json"].ToString();
            signature = payload["signature"].ToString();
        }
        catch (Exception)
        {
        }

        PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
        {
            ReceiptJson = receiptJson, Signature = signature,
            CurrencyCode = purchase.product.metadata.isoCurrencyCode, PurchasePrice = (uint)(purchase.product.metadata.localizedPrice * 100)
        }, result =>
        {
            // The store purchase is confirmed only after the server has validated it. When
            // validation fails it stays unconfirmed.
            GameEngineSingleton<GameEngineInAppPurchase>.Instance.ConfirmPurchase(purchase.product, purchase.productId);
            GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseSuccess(purchase, receiptJson, signature);
            Action finish = () =>
            {
                GameEngineItemDefinition item = GameEngineSingleton<Items>.Instance.GetItemDefinitionByInAppItem(purchase.productId);
                if (item != null)
                    OnItemPurchased(item);
                FinishInAppPurchase(purchase.productId, null);
            };
            // finish runs whether or not the inventory refresh works, because the purchase itself
            // has already gone through.
            UpdateUserInventory(finish, error => finish());
        }, error =>
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseFailed(purchase.productId, error.ErrorMessage);
            FinishInAppPurchase(purchase.productId, FormatError<GameEnginePlayerAccountErrorPurchase>(error));
        });
    }

    void OnInAppProductFailed(GameEngineInAppPurchaseProductResult purchase)
    {
        FinishInAppPurchase(purchase.productId, NewError<GameEnginePlayerAccountErrorPurchase>(purchase.error));
    }

    void FinishInAppPurchase(string productID, GameEnginePlayerAccountErrorPurchase error)
    {
        // Only the purchase started by PurchaseInApp gets an answer. Purchases of other products,
        // such as pending ones that arrive at startup, are still validated and granted, but nobody
        // is called back. A new PurchaseInApp replaces the stored callbacks, so only one purchase
        // can wait for an answer at a time.
        if (inAppItem == null || inAppItem.GetInAppItem() != productID)
            return;

        Action<GameEnginePurchaseItemResult> onResult = inAppResult;
        Action<GameEnginePlayerAccountErrorPurchase> onError = inAppError;
        // The pending purchase is cleared before the callbacks run, so a callback that starts
        // another purchase keeps that purchase's state.
        inAppItem = null;
        if (error == null && onResult != null)
            onResult(new GameEnginePurchaseItemResult());
        if (error != null && onError != null)
            onError(error);
    }

    /// <summary>
    /// Grants a free item (rewards, videos, likes) through the title's "GrantItem" cloud script, then fetches the
    /// inventory.
    /// </summary>
    public void GrantItem(GameEngineItemDefinition item, Action<GameEnginePlayerAccountGrantItemResult> onResult = null, Action<GameEnginePlayerAccountError> onError = null)
    {
        ExecuteCloudScript("GrantItem", new Dictionary<string, object> { { "ItemId", item.itemID }, { "ItemType", item.itemType.ToString() } }, (result, resultArguments) =>
        {
            Action finish = () => { if (onResult != null) onResult(new GameEnginePlayerAccountGrantItemResult()); };
            UpdateUserInventory(finish, error => finish());
        }, error => { if (onError != null) onError(error); });
    }

    #endregion

    #region Cloud script

    /// <summary>
    /// Runs a cloud-script function; its result object becomes the result arguments (empty when it gave none).
    /// </summary>
    public void ExecuteCloudScript(string functionName, Dictionary<string, object> arguments, Action<GameEnginePlayerAccountExecuteCloudScriptResult, Dictionary<string, object>> onResult, Action<GameEnginePlayerAccountErrorExecuteCloudScript> onError)
    {
        // Without a login, or after the session has run out, the script is not called and onError
        // is told why.
        if (ErrorOnInvalidState(onError))
            return;

        // Each script call also creates a PlayStream event.
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = arguments, GeneratePlayStreamEvent = true }, result =>
        {
            // The call reached the server but the script itself failed; the message reads function
            // name, error code, then message.
            if (result.Error != null)
            {
                if (onError != null) onError(NewError<GameEnginePlayerAccountErrorExecuteCloudScript>(functionName + ": " + result.Error.Error + ": " + result.Error.Message));
                return;
            }

            Dictionary<string, object> resultArguments = null;
            if (result.FunctionResult != null)
                resultArguments = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(PlayFabSimpleJson.SerializeObject(result.FunctionResult));
            if (resultArguments == null)
                resultArguments = new Dictionary<string, object>();

            // Balances, statistics and inventory are updated before onResult runs, so the caller
            // already sees the new values.
            ExecuteCloudScriptParseResultArguments(resultArguments);
            if (onResult != null) onResult(new GameEnginePlayerAccountExecuteCloudScriptResult(), resultArguments);
        }, error => { if (onError != null) onError(FormatError<GameEnginePlayerAccountErrorExecuteCloudScript>(error)); });
    }

    /// <summary>
    /// Applies what a script reports back: "VirtualCurrency" (new balances), "Statistics" (new values) and
    /// "UpdateInventory" (true: the inventory changed).
    /// </summary>
    public virtual void ExecuteCloudScriptParseResultArguments(Dictionary<string, object> dictionary)
    {
        object value;
        if (dictionary.TryGetValue("VirtualCurrency", out value) && value != null)
        {
            foreach (KeyValuePair<string, int> balance in PlayFabSimpleJson.DeserializeObject<Dictionary<string, int>>(value.ToString()))
            {
                // Only the currencies the script reports are overwritten; the others keep their
                // balance.
                userProfile.userVirtualCurrency[balance.Key] = balance.Value;
            }
            OnVirtualCurrencyChanged();
        }
        if (dictionary.TryGetValue("Statistics", out value) && value != null)
        {
            foreach (KeyValuePair<string, int> statistic in PlayFabSimpleJson.DeserializeObject<Dictionary<string, int>>(value.ToString()))
            {
                userProfile.userStatistics[statistic.Key] = statistic.Value;
            }
            OnAccountInfoUpdated();
        }
        // Only a JSON true triggers the refresh; a string "true" does not.
        if (dictionary.TryGetValue("UpdateInventory", out value) && value is bool && (bool)value)
        {
            UpdateUserInventory();
        }
    }

    #endregion

    #region Offers and rewards

    List<GameEngineOfferItem> GetEligibleOffers()
    {
        return GameEngineSingleton<Items>.Instance.GetAvailableOfferItems().Where(o => o != null && o.IsEligible()).ToList();
    }

    public int GetCountOffers()
    {
        return GetEligibleOffers().Count;
    }

    public GameEngineOfferItem GetNextOffer(GameEngineOfferItem offerItem)
    {
        List<GameEngineOfferItem> offers = GetEligibleOffers();
        // IndexOf gives -1 for an offer that is no longer eligible, so the first offer follows.
        // The list also wraps: with 3 offers, index 2 gives (2 + 1) % 3 = 0.
        return offers.Count == 0 ? null : offers[(offers.IndexOf(offerItem) + 1) % offers.Count];
    }

    public GameEngineOfferItem GetPrevOffer(GameEngineOfferItem offerItem)
    {
        List<GameEngineOfferItem> offers = GetEligibleOffers();
        int index = offers.IndexOf(offerItem);
        if (offers.Count == 0)
            return null;

        // An offer not in the list (index -1) or the first one (index 0) both step back to the
        // last offer.
        return offers[index <= 0 ? offers.Count - 1 : index - 1];
    }

    /// <summary>
    /// An offer that has not popped up in this session yet.
    /// </summary>
    public GameEngineOfferItem GetPopupableOffer()
    {
        return GetEligibleOffers().Find(o => !o.shownInSession);
    }

    /// <summary>
    /// The next reward instance in the inventory not shown in this session; its texts, currencies and items come
    /// from the instance's custom data ("Title", "Description", "Button", "Id", "Currency", "Items").
    /// </summary>
    public GameEnginePlayerAccountReward GetPopupableReward()
    {
        foreach (GameEngineRewardItem item in GameEngineSingleton<Items>.Instance.GetAvailableRewardItems())
        {
            if (item == null)
                continue;

            foreach (GameEngineItemInstance instance in item.instances)
            {
                // Add marks the instance shown as soon as it is returned, so each reward pops up
                // at most once a session, even if the popup is never displayed.
                if (!rewardsShownInSession.Add(instance.instanceId))
                    continue;

                Dictionary<string, string> data = instance.customData ?? new Dictionary<string, string>();
                GameEnginePlayerAccountReward reward = new GameEnginePlayerAccountReward();
                reward.Title = CustomValue(data, "Title", item.itemName);
                reward.Description = CustomValue(data, "Description", item.itemDescription);
                reward.Button = CustomValue(data, "Button", "COLLECT");
                reward.Id = CustomValue(data, "Id", item.itemID);
                // A missing "Currency" gives an empty dictionary, and a missing "Items" (1118)
                // gives an empty list.
                reward.Currency = PlayFabSimpleJson.DeserializeObject<Dictionary<string, uint>>(CustomValue(data, "Currency", "{}"));
                reward.Items = PlayFabSimpleJson.DeserializeObject<List<string>>(CustomValue(data, "Items", "[]"));
                reward.itemInstance = instance;
                return reward;
            }
        }
        return null;
    }

    static string CustomValue(Dictionary<string, string> data, string key, string defaultValue)
    {
        string value;
        return data.TryGetValue(key, out value) ? value : defaultValue;
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Collects the title news and the title data's "Notifications"; each new one that can show is announced.
    /// </summary>
    public void CheckForNotifications(Action onDone = null)
    {
        // Only the 10 newest news items are read.
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest { Count = 10 }, result =>
        {
            foreach (TitleNewsItem news in result.News ?? new List<TitleNewsItem>())
            {
                GameEnginePlayerAccountNotification notification = new GameEnginePlayerAccountNotification();
                notification.Id = news.NewsId;
                notification.Type = GameEnginePlayerAccountNotification.NotificationType.News;
                notification.IsTitleNews = true;
                notification.Title = news.Title;
                notification.Message = news.Body;
                notification.ActionLabel = "OK";
                notification.Timestamp = news.Timestamp;
                notification.MessageCenter = true;
                notification.MessageCenterTitle = news.Title;
                notification.MessageCenterText = news.Body;
                AddNotification(notification);
            }

            string json;
            if (titleDataValues != null && titleDataValues.TryGetValue("Notifications", out json))
            {
                foreach (GameEnginePlayerAccountNotification notification in PlayFabSimpleJson.DeserializeObject<List<GameEnginePlayerAccountNotification>>(json))
                {
                    AddNotification(notification);
                }
            }

            // onDone runs after a failure too, so the caller never waits forever.
            if (onDone != null) onDone();
        }, error => { if (onDone != null) onDone(); });
    }

    void AddNotification(GameEnginePlayerAccountNotification notification)
    {
        // Notifications are kept by Id, so checking again announces none twice; one that fails
        // InitNotification is dropped.
        if (notifications.Exists(n => n.Id == notification.Id) || !notification.InitNotification())
            return;

        notifications.Add(notification);
        UpdateNotification(notification);
    }

    /// <summary>
    /// Announces a notification that can show now (for example once its image has loaded).
    /// </summary>
    public void UpdateNotification(GameEnginePlayerAccountNotification notification)
    {
        // A notification that cannot show yet is kept and is announced later through
        // UpdateNotification.
        if (notification.CanShowNotification() && onNotificationReceived != null)
            onNotificationReceived(notification);
    }

    public GameEnginePlayerAccountNotification GetNotificationForTypes(GameEnginePlayerAccountNotification.NotificationType types)
    {
        // types is a set of flags, and a notification of any one of them matches.
        return notifications.Find(n => (n.Type & types) != 0 && n.CanShowNotification());
    }

    public bool HasUnreadMessageCenterNotifications()
    {
        return notifications.Exists(n => n.CanShowInMessageCenter() && !n.IsRead());
    }

    #endregion

    #region Friends

    public void GetFriendsList(Action<GameEnginePlayerAccountFriendsListResults> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest { IncludeFacebookFriends = true }, result =>
        {
            GameEnginePlayerAccountFriendsListResults friends = new GameEnginePlayerAccountFriendsListResults();
            friends.entries = new List<GameEnginePlayerAccountFriendsListEntry>();
            foreach (FriendInfo friend in result.Friends ?? new List<FriendInfo>())
            {
                GameEnginePlayerAccountFriendsListEntry entry = new GameEnginePlayerAccountFriendsListEntry();
                entry.playerID = friend.FriendPlayFabId;
                entry.userDisplayName = DisplayName(friend.TitleDisplayName, friend.Username);
                entry.facebookID = friend.FacebookInfo == null ? null : friend.FacebookInfo.FacebookId;
                friends.entries.Add(entry);
            }
            if (onResult != null) onResult(friends);
        }, error => { if (onError != null) onError(FormatError(error)); });
    }

    /// <summary>
    /// Adds a friend by PlayFab ID, else by user name, else by display name.
    /// </summary>
    public void AddFriend(string friend, Action onResult, Action<PlayFabError> onError)
    {
        AddFriend(new List<AddFriendRequest>
        {
            new AddFriendRequest { FriendPlayFabId = friend },
            new AddFriendRequest { FriendUsername = friend },
            new AddFriendRequest { FriendTitleDisplayName = friend }
        }, onResult, onError);
    }

    void AddFriend(List<AddFriendRequest> requests, Action onResult, Action<PlayFabError> onError)
    {
        // Each try moves on only when the account is not found, in the order PlayFab ID, user
        // name, display name. Any other error ends the search; when all three miss, the last error
        // is reported.
        PlayFabClientAPI.AddFriend(requests[0], result => { if (onResult != null) onResult(); }, error =>
        {
            if (error.Error == PlayFabErrorCode.AccountNotFound && requests.Count > 1)
                AddFriend(requests.GetRange(1, requests.Count - 1), onResult, onError);
            else if (onError != null)
                onError(error);
        });
    }

    public void RemoveFriend(string playerID, Action onResult, Action<PlayFabError> onError)
    {
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest { FriendPlayFabId = playerID },
            result => { if (onResult != null) onResult(); },
            error => { if (onError != null) onError(error); });
    }

    public void InviteFacebookFriends()
    {
        FB.AppRequest("Come and skate with me in " + GameEngine.buildConfiguration.appName + "!", null, null, null, null, string.Empty, "Invite friends", null);
    }

    #endregion

    #region Statistics and leaderboards

    /// <summary>
    /// The top of a statistic's leaderboard with the player's own entry; a cached copy younger than the title
    /// data's Network.LeaderboardMaxAge (seconds) is used when allowed.
    /// </summary>
    public void GetLeaderboardEntries(string statisticName, bool useCachedVersion, Action<GameEnginePlayerAccountLeaderboardResults> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        GameEnginePlayerAccountLeaderboardResults cached = GetCachedLeaderboardEntries(statisticName);
        int maxAge = titleData != null && titleData.Network != null ? titleData.Network.LeaderboardMaxAge : 15;
        // Without network settings in the title data a cached copy counts for 15 seconds. For
        // example, with maxAge 15, a copy cached 10 seconds ago is returned without a request.
        if (useCachedVersion && cached != null && (DateTime.UtcNow - cached.timeCached.Value).TotalSeconds < maxAge)
        {
            if (onResult != null) onResult(cached);
            return;
        }

        Action<PlayFabError> failed = error => { if (onError != null) onError(FormatError(error)); };
        GameEnginePlayerAccountGetCombinedLeaderboardResult combined = new GameEnginePlayerAccountGetCombinedLeaderboardResult();
        // Two requests: the first 100 places, then the player's own single entry.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, StartPosition = 0, MaxResultsCount = 100, ProfileConstraints = ProfileConstraints() }, leaderboard =>
        {
            combined.Leaderboard = leaderboard;
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = 1, ProfileConstraints = ProfileConstraints() }, player =>
            {
                combined.Player = player;
                combined.Location = userProfile.userCountryCode;

                GameEnginePlayerAccountLeaderboardResults results = new GameEnginePlayerAccountLeaderboardResults();
                results.entries = combined.Leaderboard.Leaderboard.Select(e => LeaderboardEntry(e)).ToList();
                // playerEntry is null when the player has no entry on this leaderboard.
                results.playerEntry = combined.Player.Leaderboard.Count > 0 ? LeaderboardEntry(combined.Player.Leaderboard[0]) : null;
                results.nextReset = combined.Leaderboard.NextReset;
                results.timeCached = DateTime.UtcNow;
                leaderboards[statisticName] = results;
                resetTimes[statisticName] = results.nextReset;

                if (onResult != null) onResult(results);
            }, failed);
        }, failed);
    }

    GameEnginePlayerAccountLeaderboardEntry LeaderboardEntry(PlayerLeaderboardEntry playerEntry)
    {
        GameEnginePlayerAccountLeaderboardEntry entry = new GameEnginePlayerAccountLeaderboardEntry();
        entry.playerID = playerEntry.PlayFabId;
        entry.userDisplayName = DisplayName(playerEntry.DisplayName, null);
        entry.value = playerEntry.StatValue;
        // PlayFab positions start at 0; entries show them from 1, so position 0 becomes 1.
        entry.position = playerEntry.Position + 1;
        if (playerEntry.Profile != null)
        {
            int xp;
            entry.avatarURL = playerEntry.Profile.AvatarUrl;
            entry.countryCode = Country(playerEntry.Profile);
            // A profile without an "XP" statistic leaves xp at 0, which gives the rank for 0 XP.
            Statistics(playerEntry.Profile).TryGetValue("XP", out xp);
            entry.rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(xp).rank;
        }
        return entry;
    }

    public GameEnginePlayerAccountLeaderboardResults GetCachedLeaderboardEntries(string statisticName)
    {
        GameEnginePlayerAccountLeaderboardResults results;
        return statisticName != null && leaderboards.TryGetValue(statisticName, out results) ? results : null;
    }

    public void ClearAndUpdateLeaderboard(string statisticName)
    {
        leaderboards.Remove(statisticName);
        // The refresh has no callbacks, so its errors go unreported.
        GetLeaderboardEntries(statisticName, false, null, null);
    }

    /// <summary>
    /// When the statistic's leaderboard resets next (null: it never resets).
    /// </summary>
    public void GetResetTime(string statisticName, Action<DateTime?> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        // One entry is enough, because only NextReset is read.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, MaxResultsCount = 1 }, result =>
        {
            resetTimes[statisticName] = result.NextReset;
            if (onResult != null) onResult(result.NextReset);
        }, error => { if (onError != null) onError(FormatError(error)); });
    }

    public DateTime? GetCachedResetTime(string statisticName)
    {
        DateTime? resetTime;
        return statisticName != null && resetTimes.TryGetValue(statisticName, out resetTime) ? resetTime : null;
    }

    /// <summary>
    /// The player's last games of an event, kept by the server in the read-only user data "History_" + event ID.
    /// </summary>
    public void GetEventHistory(string eventID, Action<GameEnginePlayerAccountGetHistoryResult> onResult, Action<GameEnginePlayerAccountError> onError)
    {
        string key = "History_" + eventID;
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest { Keys = new List<string> { key } }, result =>
        {
            UserDataRecord record;
            GameEnginePlayerAccountGetHistoryResult history = result.Data != null && result.Data.TryGetValue(key, out record)
                ? PlayFabSimpleJson.DeserializeObject<GameEnginePlayerAccountGetHistoryResult>(record.Value)
                : new GameEnginePlayerAccountGetHistoryResult();
            if (onResult != null) onResult(history);
        }, error => { if (onError != null) onError(FormatError(error)); });
    }

    #endregion

    #region Events

    public void WritePlayerEvent(string eventName, Dictionary<string, object> body)
    {
        // Without a login, events are dropped.
        if (!IsUserLoggedIn())
            return;

        PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest { EventName = eventName, Body = body }, null, null);
    }

    public void WritePurchaseEvent(bool success, string productID, string note)
    {
        WritePlayerEvent(success ? "player_purchase_succeeded" : "player_purchase_failed", new Dictionary<string, object> { { "ProductID", productID }, { "Note", note } });
    }

    public void WriteRewardEvent(string analyticsEvent, string playerEvent, string rewardID)
    {
        // The analytics event name reads "Reward:" + event + ":" + reward ID, for example
        // "Reward:Video:gift".
        GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Reward:" + analyticsEvent + ":" + rewardID);
        WritePlayerEvent(playerEvent, new Dictionary<string, object> { { "RewardID", rewardID } });
    }

    #endregion
}
