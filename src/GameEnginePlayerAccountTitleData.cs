/*
 * Holds title configuration: network settings, version lists, stores and event collections.
 * OnTitleDataReceived pushes the network values into the PlayerAccount and NetworkManager
 * singletons and into PhotonNetwork. An event collection works out expiry from its own ResetNext
 * and from its configurations. It applies lock and disable rules, which SolveRule checks against
 * rank, coins, build type or game version. It keeps "new" badge and last-played reset time values
 * in storage keyed by its Name.
 */
using System.Collections.Generic;
using System;
using PlayFab;

public class GameEnginePlayerAccountTitleDataNetwork
{
    public int                                          ReLoginTimeout          = 0;

    public CloudRegionCode                              PhotonCloudRegionCode   = CloudRegionCode.none;
    /// <summary>
    /// Resolved through GetValue in OnTitleDataReceived, which falls back to Udp when the list is
    /// null or empty or nothing matches.
    /// </summary>
    public List<GameEnginePlayerAccountAppSpecificData<ExitGames.Client.Photon.ConnectionProtocol>>   PhotonProtocol;
    public int                                          LeaderboardMaxAge       = 15;
    public int                                          EventsUpdateRate        = 15;
    public int                                          PhotonMaxResendsBeforeDisconnect = 7;
    public int                                          PhotonQuickResends      = 2;
    public bool                                         ShowPlayerCount         = false;
    public float                                        PhotonBackgroundTimeout = 0;
}

public class GameEnginePlayerAccountTitleDataVersion
{
    public List<GameEnginePlayerAccountAppSpecificData<string>>    MinimumRequiredGameVersion;
    public List<GameEnginePlayerAccountAppSpecificData<string>>    RecommendedGameVersion;
}

public class GameEnginePlayerAccountTitleData
{
    public GameEnginePlayerAccountTitleDataNetwork                  Network;
    public GameEnginePlayerAccountTitleDataVersion                  Version;

    public List<string>                                             Stores;
    public List<EventCollection>                               EventCollections;

    /// <summary>
    /// Copies the re-login timeout, region, protocol and resend settings into the singletons and
    /// PhotonNetwork; Network must be set before this is called.
    /// </summary>
    public virtual void OnTitleDataReceived()
    {
        GameEngineSingleton<PlayerAccount>.Instance.loginSessionDurationInSeconds = Network.ReLoginTimeout;

        GameEngineSingleton<NetworkManager>.Instance.connectRegionCode = Network.PhotonCloudRegionCode;
        GameEngineSingleton<NetworkManager>.Instance.connectProtocol = GameEnginePlayerAccountAppSpecificData<ExitGames.Client.Photon.ConnectionProtocol>.GetValue(Network.PhotonProtocol,ExitGames.Client.Photon.ConnectionProtocol.Udp);

        PhotonNetwork.MaxResendsBeforeDisconnect = Network.PhotonMaxResendsBeforeDisconnect;
        PhotonNetwork.QuickResends = Network.PhotonQuickResends;

    }
}

public class GameEnginePlayerAccountTitleDataEventCollection
{
    public class LockRule
    {
        public string Family;
        public string Type;
        public string Condition;
        public int Value;
        public string Version;
    }

    public string Name;
    public string Info;
    /// <summary>
    /// When null, the collection cannot expire by time on its own; only the debug list or its
    /// configurations can expire it.
    /// </summary>
    public DateTime? ResetNext = default(DateTime?);
    public string Reset;
    public int DisableRankLower;
    public int DisableRankHigher;

    public List<EventConfiguration> EventConfigurations;

    // Internal stuff

    private bool hasJustExpired = true;

    public bool hasChanged;

    // Promotion
    public bool HidePrizes;
    public bool HideLeaderboard;
    public bool HideChallenges;
    public List<LockRule> LockRules;

    /// <summary>
    /// Any Reset value other than exactly "Never", including null, counts as having a reset time.
    /// </summary>
    public bool HasResetTime()
    {
        if(Reset == "Never")
            return false;

        return true;
    }

    /// <summary>
    /// A Name listed in DEBUG_ExpireEvents forces expiry and sets ResetNext to DateTime.MinValue,
    /// which affects later reads of ResetNext; otherwise the collection has expired once ResetNext
    /// is at or before the current UTC time.
    /// </summary>
    public bool HasEventCollectionExpired()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.DEBUG_ExpireEvents.Contains(Name))
        {
            ResetNext = DateTime.MinValue;
            return true;
        }

        if (ResetNext.HasValue)
        {
            DateTime current = DateTime.UtcNow;

            if (ResetNext.Value.CompareTo(current)<=0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Collections with Reset "Never" ignore their configurations' expiry; otherwise one expired
    /// configuration is enough.
    /// </summary>
    public bool HasEventConfigurationExpired()
    {
        if(HasResetTime() == false)
            return false;

        foreach (EventConfiguration eventConfiguration in EventConfigurations)
        {
            if (eventConfiguration.HasExpired() == true)
                return true;
        }

        return false;
    }

    public bool HasExpired()
    {
        if (HasEventCollectionExpired() == true || HasEventConfigurationExpired() == true)
            return true;

        return false;
    }

    /// <summary>
    /// Returns true only the first time HasExpired is seen true. The private flag starts true, is
    /// cleared here and is never set back in this class, so later calls return false even while the
    /// collection is still expired.
    /// </summary>
    public bool HasJustExpired()
    {
        if(HasExpired() == false)
            return false;

        if(hasJustExpired == true)
        {
            hasJustExpired = false;

            return true;
        }

        return false;
    }

    public double GetTimeUntilExpiration(DateTime? utcTime, out string timeRemaining)
    {
        return GameEngineMisc.GetTimeUntilString(utcTime, out timeRemaining);
    }

    public EventConfiguration GetEventConfigurationForUniqueEventID(string uniqueEventID)
    {
        foreach(EventConfiguration eventConfiguration in EventConfigurations)
        {
            if(eventConfiguration.UniqueEventID == uniqueEventID)
                return eventConfiguration;
        }

        return null;
    }

    /// <summary>
    /// Evaluates one rule of the given type ("Lock" or "Disable" in the callers). Family picks the
    /// compared value: Rank or Coins from the user profile, 0 for Generic, and any other family
    /// fails. Higher and Lower compare strictly with Value, e.g. Rank 5 with Lower and Value 10
    /// gives true. True and False give fixed results, and unknown conditions give false.
    /// </summary>
    public bool SolveRule(LockRule rule, string type)
    {
        int val = 0;

        // Only rules of the requested type
        if (rule.Type != type)
        {
            return false;
        }

        // Select our 'X'
        switch (rule.Family)
        {
            case "Rank":
                {
                    val = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
                }
                break;
            case "Coins":
                {
                    val = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
                }
                break;
            case "Generic":
                {
                    val = 0;
                }
                break;
            default:
                return false;
        }

        // X control statement
        switch (rule.Condition)
        {
            case "Higher":
                {
                    if (val > rule.Value)
                        return true;
                }
                break;

            case "Lower":
                {
                    if (val < rule.Value)
                        return true;
                }
                break;

            case "True":
                return true;

            case "False":
                return false;
            case "DebugBuild":
                // Compares the debug-build flag with val converted to bool: Generic gives 0, so
                // the rule fires on non-debug builds, while a non-zero rank or coin total makes it
                // fire on debug builds.
                return GameEngineSingleton<GameProfile>.Instance.isDebugBuild == Convert.ToBoolean(val);

            // Remote version checking (for rolling events) 
            case "MinVersion":
                // These return the negation of the version helper called with the rule's Version;
                // Value and the family's number play no part beyond passing the family check.
                return !GameEngineMisc.IsVersionGreaterOrEqual(rule.Version);
            case "MaxVersion":
                return !GameEngineMisc.IsVersionLowerOrEqual(rule.Version);
            default:
                return false;
        }

        return false;
    }

    // Check locking peroperties
    public bool IsLocked()
    {
        // This is our debuger Override for Event Collections
        if (GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
            return false;

        // The overload repeats the debug-build check, so this wrapper only discards the matched
        // rule.
        LockRule rule;
        return IsLocked(out rule);
    }

    /// <summary>
    /// Debug builds are never locked. Rules are tried in list order, and the first Lock rule that
    /// SolveRule accepts is returned through ruleLocked; a null LockRules means unlocked.
    /// </summary>
    public bool IsLocked(out LockRule ruleLocked)
    {
        ruleLocked = null;

        // This is our debuger Override for Event Collections
        if (GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
            return false;

        // Split this up into we need to check the family, each problem family shoudl solve it's own condition
        if (LockRules != null)
        {
            foreach (LockRule rule in LockRules)
            {
                if(SolveRule(rule,"Lock"))
                {
                    ruleLocked = rule;
                    return true;
                }              
            }
        }

        return false;
    }

    public bool IsDisabled()
    {
        LockRule rule;
        return IsDisabled(out rule);
    }

    /// <summary>
    /// Same scan as IsLocked, but for Disable rules and with no debug-build override.
    /// </summary>
    public bool IsDisabled(out LockRule ruleDisabled)
    {
        ruleDisabled = null;

        // Split this up into we need to check the family, each problem family shoudl solve it's own condition
        if (LockRules != null)
        {
            foreach (LockRule rule in LockRules)
            {
                if (SolveRule(rule,"Disable"))
                {
                    ruleDisabled = rule;
                    return true;
                }
                
            }
        }

        return false;
    }

    public void SetCachedExpireTimeForEvents()
    {
        foreach(EventConfiguration eventConfiguration in EventConfigurations)
        {
            eventConfiguration.SetCachedExpireTime();
        }
    }

    // Is "NEW" badge?
    public bool IsNew()
    {
        // Stored per collection Name; a missing key reads as true, so a collection shows as new
        // until SetNew(false) is saved.
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("EventCollectionNew_" + Name, true);
    }

    // Sets "NEW" badge
    public void SetNew(bool isNew)
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("EventCollectionNew_" + Name, isNew);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    /// <summary>
    /// True when the stored reset time, read as UTC with DateTime.MinValue as the default, differs
    /// from ResetNext. A null ResetNext compares as smaller, so that case also returns true.
    /// SetLastPlayedResetTime stores the current ResetNext, which makes this false until ResetNext
    /// changes.
    /// </summary>
    public bool IsNewerThanLastPlayedResetTime()
    {
        if (!HasResetTime())
            return false;

        string storageName = "EventCollectionLastPlayedResetTime_" + Name;
        DateTime timestamp = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate(storageName, DateTime.MinValue);
        
        timestamp = timestamp.ToUniversalTime();
        if (timestamp.CompareTo(ResetNext) != 0)
            return true;

        return false;
    }

    public void SetLastPlayedResetTime()
    {
        if (!HasResetTime())
            return;

        GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("EventCollectionLastPlayedResetTime_" + Name, ResetNext.Value.ToUniversalTime());
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }
}
