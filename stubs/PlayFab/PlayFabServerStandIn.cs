// Stand-in for the game's PlayFab title (the server behind PlayFabClientAPI): in-memory accounts, currencies, inventory, statistics, friends and events; catalog, stores and title data from Data/*.json; a host/test API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabServerStandIn
    {
        public class Player
        {
            public string PlayFabId, CustomId, Username, Password, Email, DisplayName, AvatarUrl, CountryCode, FacebookId, GoogleId;
            public bool Banned;
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
            public Dictionary<string, DateTime> RechargeFrom = new Dictionary<string, DateTime>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
            public List<string> Friends = new List<string>();
        }
        public class CloudScriptCall { public string FunctionName; public object Args; }
        public class PlayerEvent { public string EventName; public Dictionary<string, object> Body; }
        public class VirtualCurrency { public int InitialDeposit; public int RechargeRate; public int RechargeMax; }

        class Refused : Exception { public PlayFabError error; }

        // The host/test API: set the server unreachable, read what the client sent, edit accounts and the title's data.
        public static bool unreachable;
        public static string currentPlayFabId;   // the player this client is logged in as (null: no session)
        public static readonly List<string> calls = new List<string>();
        public static readonly List<CloudScriptCall> cloudScriptCalls = new List<CloudScriptCall>();
        public static readonly List<PlayerEvent> playerEvents = new List<PlayerEvent>();
        public static readonly List<string> recoveryMails = new List<string>();
        public static readonly List<Player> players = new List<Player>();
        public static Dictionary<string, string> titleData;
        public static List<CatalogItem> catalog;
        public static Dictionary<string, List<StoreItem>> stores;
        public static Dictionary<string, VirtualCurrency> currencies;
        public static Dictionary<string, string> statisticResetIntervals;   // "Hour", "Day", "Week" or "Month"
        public static List<TitleNewsItem> news;

        static readonly Dictionary<string, Func<object, object>> answers = new Dictionary<string, Func<object, object>>();
        static readonly Dictionary<string, DateTime> statisticResets = new Dictionary<string, DateTime>();
        static readonly HashSet<string> usedReceipts = new HashSet<string>();
        static List<Action> pending = new List<Action>();
        static long lastId;

        static PlayFabServerStandIn()
        {
            EngineHost.BeforeUpdate += Deliver;
            EngineHost.Resetting += Reset;
            Reset();
        }

        /// <summary>Drops every account, recording, answer and pending answer, and reads the title's data files again.</summary>
        public static void Reset()
        {
            unreachable = false;
            currentPlayFabId = null;
            calls.Clear(); cloudScriptCalls.Clear(); playerEvents.Clear(); recoveryMails.Clear(); players.Clear();
            answers.Clear(); statisticResets.Clear(); usedReceipts.Clear(); pending.Clear();
            lastId = 0;

            titleData = new Dictionary<string, string>();
            foreach (JProperty property in ((JObject)ReadData("TitleData.json", "{}")).Properties())
            {
                titleData[property.Name] = property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Formatting.None);
            }
            catalog = new List<CatalogItem>();
            foreach (JObject item in ReadData("Catalog.json", "[]"))
            {
                if (item["CustomData"] != null && item["CustomData"].Type == JTokenType.Object)
                {
                    item["CustomData"] = item["CustomData"].ToString(Formatting.None);
                }
                catalog.Add(item.ToObject<CatalogItem>());
            }
            stores = ReadData("Stores.json", "{}").ToObject<Dictionary<string, List<StoreItem>>>();
            JToken title = ReadData("Title.json", "{}");
            currencies = (title["VirtualCurrencies"] ?? new JObject()).ToObject<Dictionary<string, VirtualCurrency>>();
            statisticResetIntervals = (title["Statistics"] ?? new JObject()).ToObject<Dictionary<string, string>>();
            news = (title["News"] ?? new JArray()).ToObject<List<TitleNewsItem>>();
        }

        static JToken ReadData(string file, string empty)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "Data", file);
            return JToken.Parse(File.Exists(path) ? File.ReadAllText(path) : empty);
        }

        /// <summary>Answers cloud-script calls of that function name with answer(FunctionParameter) (null: an empty result); an exception it throws becomes the script's Error.</summary>
        public static void SetCloudScriptAnswer(string functionName, Func<object, object> answer)
        {
            answers[functionName] = answer;
        }

        /// <summary>A new account (as a device login would create it), with the currencies' initial deposits.</summary>
        public static Player AddPlayer(string displayName = null)
        {
            Player player = new Player { PlayFabId = NewId(), DisplayName = displayName };
            foreach (KeyValuePair<string, VirtualCurrency> currency in currencies)
            {
                player.Currency[currency.Key] = currency.Value.InitialDeposit;
            }
            players.Add(player);
            return player;
        }

        /// <summary>The account this client is logged in as (null: none).</summary>
        public static Player currentPlayer { get { return FindPlayer(currentPlayFabId); } }

        public static Player FindPlayer(string playFabId)
        {
            return players.Find(p => p.PlayFabId == playFabId);
        }

        /// <summary>Grants a catalog item as the server does (bundles unpacked, stackable uses added); gives the new or changed instances.</summary>
        public static List<ItemInstance> GrantItem(string playFabId, string itemId)
        {
            return Grant(FindPlayer(playFabId), itemId);
        }

        internal static void Queue<T>(string api, bool needsLogin, Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            calls.Add(api);
            pending.Add(() =>
            {
                T result = default(T);
                PlayFabError error = null;
                if (unreachable)
                {
                    error = new PlayFabError { Error = PlayFabErrorCode.ConnectionError, ErrorMessage = "Could not connect to the server" };
                }
                else if (needsLogin && FindPlayer(currentPlayFabId) == null)
                {
                    error = new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "This API method requires a logged-in player" };
                }
                else
                {
                    try
                    {
                        Tick();
                        result = work();
                    }
                    catch (Refused refused)
                    {
                        error = refused.error;
                    }
                }
                if (error != null)
                {
                    if (errorCallback != null) errorCallback(error);
                }
                else if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }

        static void Deliver()
        {
            List<Action> due = pending;
            pending = new List<Action>();
            foreach (Action answer in due)
            {
                answer();
            }
        }

        static Refused Fail(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null)
        {
            return new Refused { error = new PlayFabError { Error = code, ErrorMessage = message, ErrorDetails = details } };
        }

        static string NewId()
        {
            return (0x5A00000000000000L + ++lastId).ToString("X16");
        }

        static T Clone<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        static Player Target(string playFabId)
        {
            Player player = playFabId == null ? currentPlayer : FindPlayer(playFabId);
            if (player == null) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            return player;
        }

        static bool IsEmail(string email)
        {
            int at = email == null ? -1 : email.IndexOf('@');
            return at > 0 && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".");
        }

        static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // Time-driven bookkeeping, done before each call: statistic versions that reached their reset, currency recharge.
        static void Tick()
        {
            DateTime now = DateTime.UtcNow;
            foreach (KeyValuePair<string, string> interval in statisticResetIntervals)
            {
                DateTime resetAt;
                bool known = statisticResets.TryGetValue(interval.Key, out resetAt);
                if (known && now < resetAt) continue;
                if (known) players.ForEach(p => p.Statistics.Remove(interval.Key));
                statisticResets[interval.Key] = NextBoundary(interval.Value, now);
            }
            foreach (Player player in players)
            {
                foreach (KeyValuePair<string, VirtualCurrency> currency in currencies)
                {
                    if (currency.Value.RechargeRate <= 0) continue;
                    DateTime from;
                    int balance = Balance(player, currency.Key);
                    if (balance >= currency.Value.RechargeMax || !player.RechargeFrom.TryGetValue(currency.Key, out from))
                    {
                        player.RechargeFrom[currency.Key] = now;
                        continue;
                    }
                    double period = 86400.0 / currency.Value.RechargeRate;
                    int gained = (int)((now - from).TotalSeconds / period);
                    if (gained > 0)
                    {
                        player.Currency[currency.Key] = Math.Min(currency.Value.RechargeMax, balance + gained);
                        player.RechargeFrom[currency.Key] = from.AddSeconds(gained * period);
                    }
                }
            }
        }

        static DateTime NextBoundary(string interval, DateTime now)
        {
            DateTime day = now.Date;
            switch (interval)
            {
                case "Hour": return day.AddHours(now.Hour + 1);
                case "Day": return day.AddDays(1);
                case "Week": return day.AddDays(7 - ((int)day.DayOfWeek + 6) % 7);
                case "Month": return new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
            }
            return DateTime.MaxValue;
        }

        static DateTime? NextReset(string statistic)
        {
            DateTime resetAt;
            return statisticResets.TryGetValue(statistic ?? string.Empty, out resetAt) ? resetAt : (DateTime?)null;
        }

        static int Balance(Player player, string currency)
        {
            int balance;
            return player.Currency.TryGetValue(currency, out balance) ? balance : 0;
        }

        static CatalogItem CatalogEntry(string itemId)
        {
            return catalog.Find(c => c.ItemId == itemId);
        }

        static List<ItemInstance> Grant(Player player, string itemId)
        {
            CatalogItem item = CatalogEntry(itemId);
            if (item == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + itemId + " not found in the catalog");
            uint? uses = item.Consumable != null ? item.Consumable.UsageCount : null;
            ItemInstance instance = item.IsStackable ? player.Inventory.Find(i => i.ItemId == itemId) : null;
            if (instance != null)
            {
                if (uses != null) instance.RemainingUses = (instance.RemainingUses ?? 0) + (int)uses;
            }
            else
            {
                instance = new ItemInstance
                {
                    ItemId = itemId, ItemInstanceId = NewId(), RemainingUses = (int?)uses,
                    Expiration = item.Consumable != null && item.Consumable.UsagePeriod != null ? DateTime.UtcNow.AddSeconds((double)item.Consumable.UsagePeriod) : (DateTime?)null
                };
                player.Inventory.Add(instance);
            }
            List<ItemInstance> granted = new List<ItemInstance> { instance };
            if (item.Bundle != null)
            {
                foreach (string bundled in item.Bundle.BundledItems ?? new List<string>())
                {
                    granted.AddRange(Grant(player, bundled));
                }
                foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                {
                    player.Currency[currency.Key] = Balance(player, currency.Key) + (int)currency.Value;
                }
            }
            return granted;
        }

        static PlayerProfileModel Profile(Player player, PlayerProfileViewConstraints show)
        {
            PlayerProfileModel profile = new PlayerProfileModel { PlayerId = player.PlayFabId };
            if (show == null) return profile;
            if (show.ShowDisplayName) profile.DisplayName = player.DisplayName;
            if (show.ShowAvatarUrl) profile.AvatarUrl = player.AvatarUrl;
            if (show.ShowLocations && player.CountryCode != null) profile.Locations = new List<LocationModel> { new LocationModel { CountryCode = player.CountryCode } };
            if (show.ShowStatistics) profile.Statistics = player.Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList();
            return profile;
        }

        static List<Player> Ranked(string statistic)
        {
            return players.Where(p => statistic != null && p.Statistics.ContainsKey(statistic)).OrderByDescending(p => p.Statistics[statistic]).ToList();
        }

        static List<PlayerLeaderboardEntry> Entries(List<Player> ranked, string statistic, int start, int count, PlayerProfileViewConstraints show)
        {
            return ranked.Skip(start).Take(count).Select((p, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[statistic], Position = start + i, Profile = Profile(p, show)
            }).ToList();
        }

        static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data, List<string> keys)
        {
            return data.Where(d => keys == null || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
        }

        static LoginResult Login(Player player, bool created)
        {
            if (player.Banned) throw Fail(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            currentPlayFabId = player.PlayFabId;
            return new LoginResult { NewlyCreated = created };
        }

        // The calls, as the server handles them.
        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
        {
            if (string.IsNullOrEmpty(request.CustomId))
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters", new Dictionary<string, List<string>> { { "CustomId", new List<string> { "The CustomId field is required." } } });
            Player player = players.Find(p => p.CustomId == request.CustomId);
            if (player != null) return Login(player, false);
            if (request.CreateAccount != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            player = AddPlayer();
            player.CustomId = request.CustomId;
            return Login(player, true);
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            if (string.IsNullOrEmpty(request.Username)) details["Username"] = new List<string> { "The Username field is required." };
            if (string.IsNullOrEmpty(request.Password)) details["Password"] = new List<string> { "The Password field is required." };
            if (details.Count > 0) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters", details);
            Player player = players.Find(p => Same(p.Username, request.Username));
            if (player == null || player.Password != request.Password) throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            return Login(player, false);
        }

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
        {
            throw Fail(PlayFabErrorCode.InvalidFacebookToken, "The Facebook access token could not be verified");
        }

        internal static LoginResult LoginWithGoogleAccount(LoginWithGoogleAccountRequest request)
        {
            throw Fail(PlayFabErrorCode.InvalidGoogleToken, "The Google server auth code could not be verified");
        }

        internal static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest request)
        {
            Player owner = players.Find(p => p.CustomId == request.CustomId);
            if (owner != null && owner != currentPlayer)
            {
                if (request.ForceLink != true) throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This custom ID is already linked to another account");
                owner.CustomId = null;
            }
            currentPlayer.CustomId = request.CustomId;
            return new LinkCustomIDResult();
        }

        internal static AddUsernamePasswordResult AddUsernamePassword(AddUsernamePasswordRequest request)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            if (request.Username == null || request.Username.Length < 3 || request.Username.Length > 20) details["Username"] = new List<string> { "The Username must be between 3 and 20 characters." };
            if (request.Password == null || request.Password.Length < 6 || request.Password.Length > 100) details["Password"] = new List<string> { "The Password must be between 6 and 100 characters." };
            if (!IsEmail(request.Email)) details["Email"] = new List<string> { "The Email field is not a valid e-mail address." };
            if (details.Count > 0) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters", details);
            if (currentPlayer.Username != null) throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "The account already has a username and password");
            if (players.Exists(p => Same(p.Username, request.Username))) throw Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            if (players.Exists(p => Same(p.Email, request.Email))) throw Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            currentPlayer.Username = request.Username;
            currentPlayer.Password = request.Password;
            currentPlayer.Email = request.Email;
            return new AddUsernamePasswordResult();
        }

        internal static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request)
        {
            if (!IsEmail(request.Email)) throw Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
            if (!players.Exists(p => Same(p.Email, request.Email))) throw Fail(PlayFabErrorCode.AccountNotFound, "No account has this email address");
            recoveryMails.Add(request.Email);
            return new SendAccountRecoveryEmailResult();
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
        {
            if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters", new Dictionary<string, List<string>> { { "DisplayName", new List<string> { "The DisplayName must be between 3 and 25 characters." } } });
            currentPlayer.DisplayName = request.DisplayName;
            return new UpdateUserTitleDisplayNameResult();
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            Player player = Target(request.PlayFabId);
            return new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = player.PlayFabId, Username = player.Username,
                    TitleInfo = new UserTitleInfo { DisplayName = player.DisplayName, AvatarUrl = player.AvatarUrl },
                    PrivateInfo = player == currentPlayer ? new UserPrivateAccountInfo { Email = player.Email } : null,
                    FacebookInfo = player.FacebookId == null ? null : new UserFacebookInfo { FacebookId = player.FacebookId },
                    GoogleInfo = player.GoogleId == null ? null : new UserGoogleInfo { GoogleId = player.GoogleId }
                }
            };
        }

        internal static GetPlayerProfileResult GetPlayerProfile(GetPlayerProfileRequest request)
        {
            return new GetPlayerProfileResult { PlayerProfile = Profile(Target(request.PlayFabId), request.ProfileConstraints) };
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            return new GetUserDataResult { Data = Records(Target(request.PlayFabId).Data, request.Keys) };
        }

        internal static GetUserDataResult GetUserReadOnlyData(GetUserDataRequest request)
        {
            return new GetUserDataResult { Data = Records(Target(request.PlayFabId).ReadOnlyData, request.Keys) };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            foreach (KeyValuePair<string, string> entry in request.Data ?? new Dictionary<string, string>())
            {
                if (entry.Value == null) currentPlayer.Data.Remove(entry.Key);
                else currentPlayer.Data[entry.Key] = entry.Value;
            }
            foreach (string key in request.KeysToRemove ?? new List<string>())
            {
                currentPlayer.Data.Remove(key);
            }
            return new UpdateUserDataResult();
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest request)
        {
            Player me = currentPlayer;
            GetUserInventoryResult result = new GetUserInventoryResult
            {
                Inventory = Clone(me.Inventory),
                VirtualCurrency = currencies.Keys.Union(me.Currency.Keys).ToDictionary(c => c, c => Balance(me, c)),
                VirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>()
            };
            foreach (KeyValuePair<string, VirtualCurrency> currency in currencies.Where(c => c.Value.RechargeRate > 0))
            {
                DateTime now = DateTime.UtcNow;
                DateTime rechargeTime = Balance(me, currency.Key) >= currency.Value.RechargeMax ? now : me.RechargeFrom[currency.Key].AddSeconds(86400.0 / currency.Value.RechargeRate);
                result.VirtualCurrencyRechargeTimes[currency.Key] = new VirtualCurrencyRechargeTime
                {
                    RechargeTime = rechargeTime
                };
            }
            return result;
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            return new GetCatalogItemsResult { Catalog = Clone(catalog) };
        }

        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest request)
        {
            List<StoreItem> store;
            if (request.StoreId == null || !stores.TryGetValue(request.StoreId, out store)) throw Fail(PlayFabErrorCode.StoreNotFound, "Store " + request.StoreId + " not found");
            store = Clone(store);
            foreach (StoreItem item in store)
            {
                CatalogItem entry = CatalogEntry(item.ItemId);
                if (item.VirtualCurrencyPrices == null && entry != null) item.VirtualCurrencyPrices = entry.VirtualCurrencyPrices;
            }
            return new GetStoreItemsResult { Store = store };
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
        {
            CatalogItem item = CatalogEntry(request.ItemId);
            if (item == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " not found in the catalog");
            Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
            if (request.StoreId != null)
            {
                StoreItem storeItem = GetStoreItems(new GetStoreItemsRequest { StoreId = request.StoreId }).Store.Find(s => s.ItemId == request.ItemId);
                if (storeItem == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " is not in store " + request.StoreId);
                prices = storeItem.VirtualCurrencyPrices;
            }
            uint price = 0;
            if (prices == null || request.VirtualCurrency == null || request.VirtualCurrency == "RM" || !prices.TryGetValue(request.VirtualCurrency, out price))
                throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "The item cannot be bought with " + request.VirtualCurrency);
            if (price != request.Price) throw Fail(PlayFabErrorCode.WrongPrice, "The price does not match the item's current price of " + price);
            int balance = Balance(currentPlayer, request.VirtualCurrency);
            if (balance < price) throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            currentPlayer.Currency[request.VirtualCurrency] = balance - (int)price;
            Grant(currentPlayer, item.ItemId);
            return new PurchaseItemResult();
        }

        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request)
        {
            string productId = null;
            try
            {
                productId = request.ReceiptJson == null ? null : (string)JObject.Parse(request.ReceiptJson)["productId"];
            }
            catch (JsonException)
            {
            }
            if (productId == null || CatalogEntry(productId) == null) throw Fail(PlayFabErrorCode.InvalidReceipt, "The receipt is not valid");
            if (!usedReceipts.Add(request.ReceiptJson)) throw Fail(PlayFabErrorCode.ReceiptAlreadyUsed, "The receipt has already been used");
            Grant(currentPlayer, productId);
            return new ValidateGooglePlayPurchaseResult();
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
        {
            cloudScriptCalls.Add(new CloudScriptCall { FunctionName = request.FunctionName, Args = request.FunctionParameter });
            ExecuteCloudScriptResult result = new ExecuteCloudScriptResult();
            Func<object, object> answer;
            if (request.FunctionName != null && answers.TryGetValue(request.FunctionName, out answer))
            {
                try
                {
                    object value = answer(request.FunctionParameter);
                    result.FunctionResult = value == null ? null : JToken.FromObject(value);
                }
                catch (Exception e)
                {
                    result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message };
                }
            }
            return result;
        }

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
        {
            List<Player> ranked = Ranked(request.StatisticName);
            return new GetLeaderboardResult
            {
                Leaderboard = Entries(ranked, request.StatisticName, Math.Max(0, request.StartPosition), request.MaxResultsCount ?? 10, request.ProfileConstraints),
                NextReset = NextReset(request.StatisticName)
            };
        }

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request)
        {
            List<Player> ranked = Ranked(request.StatisticName);
            int count = request.MaxResultsCount ?? 10;
            string playFabId = Target(request.PlayFabId).PlayFabId;
            int index = ranked.FindIndex(p => p.PlayFabId == playFabId);
            int start = Math.Max(0, Math.Min(index - count / 2, ranked.Count - count));
            return new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = index < 0 ? new List<PlayerLeaderboardEntry>() : Entries(ranked, request.StatisticName, start, count, request.ProfileConstraints)
            };
        }

        internal static GetFriendsListResult GetFriendsList(GetFriendsListRequest request)
        {
            return new GetFriendsListResult
            {
                Friends = currentPlayer.Friends.Select(FindPlayer).Where(f => f != null).Select(f => new FriendInfo
                {
                    FriendPlayFabId = f.PlayFabId, Username = f.Username, TitleDisplayName = f.DisplayName,
                    FacebookInfo = f.FacebookId == null ? null : new UserFacebookInfo { FacebookId = f.FacebookId }
                }).ToList()
            };
        }

        internal static AddFriendResult AddFriend(AddFriendRequest request)
        {
            Player friend = players.Find(p => p.PlayFabId == request.FriendPlayFabId || Same(p.Username, request.FriendUsername)
                || Same(p.Email, request.FriendEmail) || Same(p.DisplayName, request.FriendTitleDisplayName));
            if (friend == null || friend == currentPlayer) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            if (currentPlayer.Friends.Contains(friend.PlayFabId)) throw Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
            currentPlayer.Friends.Add(friend.PlayFabId);
            return new AddFriendResult();
        }

        internal static RemoveFriendResult RemoveFriend(RemoveFriendRequest request)
        {
            if (!currentPlayer.Friends.Remove(request.FriendPlayFabId)) throw Fail(PlayFabErrorCode.AccountNotFound, "Friend not found");
            return new RemoveFriendResult();
        }

        internal static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest request)
        {
            if (string.IsNullOrEmpty(request.EventName))
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters", new Dictionary<string, List<string>> { { "EventName", new List<string> { "The EventName field is required." } } });
            playerEvents.Add(new PlayerEvent { EventName = request.EventName, Body = request.Body });
            return new WriteEventResponse();
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            return new GetTitleDataResult { Data = titleData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) };
        }

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest request)
        {
            return new GetTitleNewsResult { News = news.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10).ToList() };
        }
    }
}
