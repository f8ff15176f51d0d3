/*
 * Exposes a player's statistics and currency balances as read-only properties. Each one queries
 * the PlayerAccount singleton on every read and passes this profile, so values are never stored
 * here and always reflect the account's current data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAccountProfile : GameEnginePlayerAccountProfile {

  public PlayerAccountProfile (bool _isLocalUser = false) : base (_isLocalUser) {

  }

  public int xp {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("XP", 0, this);
    }
  }

  /// <summary>
  /// Derived from xp through the rank definition, so each read costs one statistic lookup plus one
  /// rank computation.
  /// </summary>
  public int rank {
    get {
      var rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo (xp);
      return rankInfo.rank;
    }
  }

  public int coins {
    get {
      // Coins come from the "CN" balance, the same code the event panels use for prize amounts.
      return GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance ("CN", this);
    }
  }

  public int cash {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance ("CA", this);
    }
  }

  public int winsTotal {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("Wins", 0, this);
    }
  }

  /// <summary>
  /// The sum of weekly, daily and league tournament wins.
  /// </summary>
  public int wonTournaments {
    get {
      return
      GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("WonWeeklyTournaments", 0, this) +
      GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("WonDailyTournaments", 0, this) +
      GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("WonLeagueTournaments", 0, this);
    }
  }

  public int wonEvents {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("WonEvents", 0, this);
    }
  }

  public int losesTotal {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("Loses", 0, this);
    }
  }

  public int wonCoinsTotal {
    get {
      return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue ("WonCoinsTotal", 0, this);
    }
  }
}
