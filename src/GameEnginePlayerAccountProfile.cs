/*
 * Keeps one player's account profile: identity, picture, PlayFab account info, currencies,
 * statistics, user data, inventory and granted rewards. Reset empties it and restores the default
 * picture. The ID methods read linked-account IDs from the account info for the local user and,
 * for Facebook only, from user data for other players. The Is...Account checks build on those ID
 * methods, and IsRegisteredAccount combines them.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using ExitGames.Client.Photon;

public class GameEnginePlayerAccountProfile
{
    public bool                                         isLocalUser;
    // user core
    public string                                       userDisplayName;
    public string                                       userPlayerAccountID;
    public Sprite                                       userProfilePicture;
    public string                                       userCountryCode; // ISO 3166-1 alpha-2 code
    public UserAccountInfo                              userAccountInfo;
    // user data
    public Dictionary<string, int>                      userVirtualCurrency;
    public Dictionary<string, VirtualCurrencyRechargeTime>  userVirtualCurrencyRechargeTimes;
    public Dictionary<string, int>                      userStatistics;
    public Dictionary<string, string>                   userData;
    public List<ItemInstance>                           userInventory;
    // cloudscript functions
    public List<PlayerAccountRewards>                   grantedRewardItems;


    /// <summary>
    /// isLocalUser is set before Reset because Reset reads it to decide whether to load the cached
    /// picture.
    /// </summary>
    public GameEnginePlayerAccountProfile(bool _isLocalUser = false)
    {
        isLocalUser = _isLocalUser;

        Reset();
    }

    /// <summary>
    /// Replaces every collection with a new empty one rather than clearing it, so references taken
    /// earlier keep their old contents; userPlayerAccountID and userCountryCode are not touched.
    /// </summary>
    public void Reset()
    {
        grantedRewardItems = new List<PlayerAccountRewards>();

        userDisplayName = string.Empty;

        // The default picture is set first and then, for the local user only, this profile is
        // passed to GetCachedProfilePicture.
        userProfilePicture = GameEngineSingleton<PlayerAccount>.Instance.userDefaultProfilePicture;
        if(isLocalUser)
            GameEngineSingleton<PlayerAccount>.Instance.GetCachedProfilePicture(this);

        userAccountInfo = new UserAccountInfo();

        userVirtualCurrency = new Dictionary<string, int>();
        userVirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>();
        userStatistics = new Dictionary<string, int>();
        userData = new Dictionary<string, string>();
        userInventory = new List<ItemInstance>();
    }

    public string FacebookID()
    {
        // The local user profile has facebook info
        if(isLocalUser == true)
        {
            // Empty and "0" both count as no ID, so a profile whose FacebookId is "0" gets null
            // and IsFacebookAccount returns false.
            if(userAccountInfo != null && userAccountInfo.FacebookInfo != null && !string.IsNullOrEmpty(userAccountInfo.FacebookInfo.FacebookId) && userAccountInfo.FacebookInfo.FacebookId != "0")
                return userAccountInfo.FacebookInfo.FacebookId;
        }
        // The other user profiles will have to extract the facebook info from the user data since we don't
        // have access to private info of other users (at least in the client scripts)
        else
        {
            // Other players' ID comes from the "FacebookID" user data key, with the same empty and
            // "0" rule.
            if(userData != null && userData.ContainsKey("FacebookID") == true && !string.IsNullOrEmpty(userData["FacebookID"]) && userData["FacebookID"] != "0")
            {
                return userData["FacebookID"];
            }
        }

        return null;
    }

    /// <summary>
    /// Only the local profile can yield an ID; other profiles always get null.
    /// </summary>
    public string GooglePlayID()
    {
        // The local user profile has googleplay info
        if(isLocalUser == true)
        {
            if(userAccountInfo != null && userAccountInfo.GoogleInfo != null && !string.IsNullOrEmpty(userAccountInfo.GoogleInfo.GoogleId) && userAccountInfo.GoogleInfo.GoogleId != "0")
                return userAccountInfo.GoogleInfo.GoogleId;
        }
        // The other user profiles doesn't have googleplay info so return null
        else
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// Same rule as GooglePlayID: empty or "0" counts as none, and non-local profiles get null.
    /// </summary>
    public string GameCenterID()
    {
        // The local user profile has gamecenter info
        if(isLocalUser == true)
        {
            if(userAccountInfo != null && userAccountInfo.GameCenterInfo != null && !string.IsNullOrEmpty(userAccountInfo.GameCenterInfo.GameCenterId) && userAccountInfo.GameCenterInfo.GameCenterId != "0")
                return userAccountInfo.GameCenterInfo.GameCenterId;
        }
        // The other user profiles doesn't have gamecenter info so return null
        else
        {
            return null;
        }

        return null;
    }

    public bool IsFacebookAccount()
    {
        string facebookID = FacebookID();
        if(!string.IsNullOrEmpty(facebookID))
            return true;

        return false; 
    }

    public bool IsGooglePlayAccount()
    {
        string googleplayID = GooglePlayID();
        if(!string.IsNullOrEmpty(googleplayID))
            return true;

        return false; 
    }

    public bool IsGameCenterAccount()
    {
        string gamecenterID = GameCenterID();
        if(!string.IsNullOrEmpty(gamecenterID))
            return true;

        return false; 
    }

    /// <summary>
    /// Facebook accounts are ruled out first, so a Facebook-linked account with an email returns
    /// false; otherwise any non-empty private email counts.
    /// </summary>
    public bool IsZendatorAccount()
    {
        if(IsFacebookAccount() == true)
            return false;

        if(userAccountInfo != null && userAccountInfo.PrivateInfo != null && !string.IsNullOrEmpty(userAccountInfo.PrivateInfo.Email))
            return true;

        return false;   
    }

    /// <summary>
    /// True if any of the four account checks passes; they run in order and stop at the first true.
    /// </summary>
    public bool IsRegisteredAccount()
    {
        if(IsFacebookAccount() == true)
            return true;

        if(IsZendatorAccount() == true)
            return true;

        if(IsGooglePlayAccount() == true)
            return true;
        
        if(IsGameCenterAccount() == true)
            return true;

        return false;   
    }
}
