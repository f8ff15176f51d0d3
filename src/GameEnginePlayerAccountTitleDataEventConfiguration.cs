/*
 * Holds one event's settings from title data plus the reset time of its leaderboard. That time is
 * filled either from PlayerAccount's cache by SetCachedExpireTime or asynchronously by
 * UpdateLeaderboardResetTime, and HasExpired reads it.
 */
using System.Collections.Generic;
using System;
using PlayFab.ClientModels;

public class GameEnginePlayerAccountTitleDataEventConfiguration
{
	public bool             Disabled;

    // CMS data
    public string           EventID;
    public string           UniqueEventID;
    public string PromotionText = string.Empty;
    public int              Fee;
    public int              Prize;
    public int              XPWin;
    public int              XPLose;
    public int              LockRank;
    public string           Leaderboard;
    public List<int>        Prizes;
    public bool             ShowVideoButton;

    // Party
    public List<int>        Tees;

    public EventDefinition  eventDefinition;
    public EventCollection  eventCollection;

    public bool             joinedLobby = false;

    // Internal data
    private System.Nullable<DateTime> leaderboardResetTime = default(System.Nullable<DateTime>);
    public bool             updatingLeaderboard = false;

    /// <summary>
    /// Locked only when LockRank is positive and above the player's rank: LockRank 10 with rank 7
    /// is locked, but with rank 10 it is not.
    /// </summary>
    public bool IsLocked()
    {
        if (LockRank > 0 && LockRank > GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank)
            return true;

        return false;
    }

    public void FetchLeaderboard()
    {
        GameEngineSingleton<PlayerAccount>.Instance.ClearAndUpdateLeaderboard(Leaderboard);
    }

    /// <summary>
    /// A Leaderboard name in the debug expire list, or no known reset time, counts as expired; the
    /// event stays live only while the reset time is strictly later than the current UTC time.
    /// </summary>
    public bool HasExpired()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.DEBUG_ExpireEvents.Contains(Leaderboard))
        { 
            return true;
        }


        DateTime current = DateTime.UtcNow;

        if (leaderboardResetTime == null)
            return true;        
        if (leaderboardResetTime.Value.CompareTo(current)>0)
            return false;       

        return true;
    }

    public void UpdateLeaderboardResetTime()
    {
        // The flag drops repeat calls while a request is pending. Both callbacks clear it, and a
        // failure also clears the reset time, so HasExpired then reports true.
        if (updatingLeaderboard)
            return;

        updatingLeaderboard = true;

        GameEngineSingleton<PlayerAccount>.Instance.GetResetTime(Leaderboard,
        delegate (DateTime? result) {
            updatingLeaderboard = false;
            leaderboardResetTime = result;    
        },
        delegate (GameEnginePlayerAccountError error) {
            updatingLeaderboard = false;
            leaderboardResetTime = default(DateTime?);     
        });
    }

    public void SetCachedExpireTime()
    {
        leaderboardResetTime = GameEngineSingleton<PlayerAccount>.Instance.GetCachedResetTime(Leaderboard);
    }
}
