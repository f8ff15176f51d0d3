using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
#if UNITY_IOS && OFFLINE
using UnityEngine.iOS;
#endif
using UnityEngine;
using Facebook.Unity;
#if IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
#endif
using Rewired.Utils.Platforms.Windows;
using PlayFab.Json;

#pragma warning disable 0114

public class PlayerAccount : GameEnginePlayerAccount<PlayerAccount>
{
    public Dictionary<string, object> lastFinishedEvaluateResultArguments;
	public PlayerAccountSpinConfigurations spinConfigurations;

	#region Events

	public static event Action onSpinWheelConfigurationReceived;

	#endregion

	public override void Awake()
    {
        spinConfigurations = new PlayerAccountSpinConfigurations();

        base.Awake();
    }

    public override void OnPlayerLoggedIn(GameEnginePlayerAccountLoginResult loginResult)
    {
        base.OnPlayerLoggedIn(loginResult);
    }

    public override void OnPlayerLogin(GameEnginePlayerAccountLoginResult result)
    {
        base.OnPlayerLogin(result);

        SpinUpdateConfigurations();
    }

    public override void OnAccountInfoUpdated()
    {
        base.OnAccountInfoUpdated();

        if (Instance.IsUserLoggedIn())
        {
            if (Instance.IsGuest())
            {
                GameEngineAnalytics.Instance.SetCustomDimension(1, "Guest");
            }
            else
            {
                GameEngineAnalytics.Instance.SetCustomDimension(1, "Registered");
            }
            GameEngineAnalytics.Instance.SetCustomDimension(2, GameProfile.Instance.rankDefinition.GetRankInfo(Instance.userProfile.xp).league.name);
        }
    }

    public void PrepareStartEvent(EventConfiguration eventConfiguration, bool checkFundsOnly, Action onReadyToStart, Action onInsufficientCoins, Action _error)
    {
        string functionName = "PrepareStartEvent";

        Dictionary<string, object> functionParameters = new Dictionary<string, object>();
        functionParameters.Add("Fee", eventConfiguration.Fee);
        functionParameters.Add("Currency", "CN");
        functionParameters.Add("CheckFundsOnly", checkFundsOnly);
        functionParameters.Add("UniqueEventID", eventConfiguration.UniqueEventID);

        ExecuteCloudScript(
            functionName,
            functionParameters,
            (result, resultArguments) => {
                if (resultArguments != null && resultArguments.ContainsKey("InsufficientFunds"))
                {
                    onInsufficientCoins();
                }
                else
                {
                    if (resultArguments != null && resultArguments.ContainsKey("DisableDisconnectRefunds"))
                    {
                        GameProfile.Instance.refundDisconnectDisabled = (bool)resultArguments["DisableDisconnectRefunds"];
                    }

                    onReadyToStart();
                }
            },
            error => { if (_error != null) { _error(); } });
    }

    public void StartEvent(EventConfiguration eventConfiguration, NetworkPlayer opponentPlayer, EventReason eventReason, Action onReadyToStart, Action onInsufficientCoins, Action _error)
    {
        string functionName = "StartEvent";

        Dictionary<string, object> functionParameters = new Dictionary<string, object>();
        functionParameters.Add("Fee", eventConfiguration.Fee);
        functionParameters.Add("Prize", eventConfiguration.Prize);
        functionParameters.Add("Currency", "CN");
        functionParameters.Add("Event", eventConfiguration.eventDefinition.eventID);
        functionParameters.Add("XPWin", eventConfiguration.XPWin);
        functionParameters.Add("XPLose", eventConfiguration.XPLose);
        functionParameters.Add("OpponentName", opponentPlayer.name);
        functionParameters.Add("OpponentID", opponentPlayer.playFabId);
        functionParameters.Add("EventReason", eventReason.ToString());
        functionParameters.Add("UniqueEventID", eventConfiguration.UniqueEventID);

        ExecuteCloudScript(
            functionName,
            functionParameters,
            (result, resultArguments) => {
                if (resultArguments != null && resultArguments.ContainsKey("InsufficientFunds"))
                {
                    Debug.Log("InsufficientCoins");
                    onInsufficientCoins();
                }
                else
                {
                    GameEngineAnalytics.Instance.VirtualCurrencyChanged(-eventConfiguration.Fee, "CN", null, "Event", eventConfiguration.eventDefinition.eventName);
                    onReadyToStart();
                }
            },
            error => { if (_error != null) { _error(); } });
    }

    public void StartFreeRide(LevelDefinition levelDefinition, Action onReadyToStart, Action onInsufficientCoins, Action _error)
    {
        string functionName = "StartEvent";

        Dictionary<string, object> functionParameters = new Dictionary<string, object>();
        functionParameters.Add("Fee", levelDefinition.fee);
        functionParameters.Add("Currency", "CN");
        functionParameters.Add("Level", levelDefinition.levelName);

        ExecuteCloudScript(
            functionName,
            functionParameters,
            (result, resultArguments) => {
                if (resultArguments != null && resultArguments.ContainsKey("InsufficientFunds"))
                {
                    Debug.Log("InsufficientCoins");
                    onInsufficientCoins();
                }
                else
                {
                    if (levelDefinition.fee > 0)
                    {
                        GameEngineAnalytics.Instance.VirtualCurrencyChanged(-levelDefinition.fee, "CN", null, "Training", levelDefinition.levelName);
                    }
                    onReadyToStart();
                }
            },
            error => { if (_error != null) { _error(); } });
    }

    public void GrantTestBoard(string boardID, Action _result, Action _error)
    {
        if (!String.IsNullOrEmpty(boardID))
        {
            string functionName = "GrantTestBoard";

            Dictionary<string, object> functionParameters = new Dictionary<string, object>();

            functionParameters.Add("BoardID", boardID);

            ExecuteCloudScript(
                functionName,
                functionParameters,
                (resultGrantTestBoard, resultArgumentsGrantTestBoard) => {
                    if (_result != null) { _result(); }
                },
                (errorGrantTestBoard) => {
                    if (_error != null) { _error(); }
                });
        }
    }

    public void FinishedEvent(EventConfiguration eventConfiguration, MultiplayerResult multiplayerResult, bool doRefund, string testBoard, Action _result, Action _error)
    {
        lastFinishedEvaluateResultArguments = null;

        int lastXP = GameEnginePlayerAccount<PlayerAccount>.Instance.userProfile.xp;

        int pot = 0;
        int result = 0;
        int xp = 0;
        if (doRefund)
        {
            xp = 0;
            pot = eventConfiguration.Fee;
            result = 1;
        }
        else
        if (multiplayerResult.win)
        {
            xp = eventConfiguration.XPWin;
            pot = eventConfiguration.Prize;
            result = 2;
        }
        else if (multiplayerResult.draw)
        {
            xp = eventConfiguration.XPLose;
            pot = eventConfiguration.Fee;
            result = 1;
        }
        else
        {
            xp = eventConfiguration.XPLose;
            pot = 0;
            result = 0;
        }
        if (multiplayerResult.xpLoss)
        {
            xp = 0;
        }

        bool rankedUp = false;

        RankInfo rankInfo = GameProfile.Instance.rankDefinition.GetRankInfo(GameEnginePlayerAccount<PlayerAccount>.Instance.userProfile.xp);
        RankInfo rankInfoNew = GameProfile.Instance.rankDefinition.GetRankInfo(GameEnginePlayerAccount<PlayerAccount>.Instance.userProfile.xp + xp);

        if(rankInfo.rank != rankInfoNew.rank)
        {
            rankedUp = true;
        }

        string functionName = "FinishedEvent";

        Dictionary<string, object> functionParameters = new Dictionary<string, object>();
        functionParameters.Add("XP", xp);
        functionParameters.Add("Result", result);
        functionParameters.Add("Event", eventConfiguration.eventDefinition.eventID);
        functionParameters.Add("Score", multiplayerResult.score.Value);
        functionParameters.Add("ScoreOpponent", multiplayerResult.opponentScore.Value);
        functionParameters.Add("Pot", pot);
        functionParameters.Add("Currency", "CN");
        functionParameters.Add("Rank", rankInfoNew.rank);
        functionParameters.Add("LastRank", rankInfo.rank);
        functionParameters.Add("LastXP", lastXP);
        functionParameters.Add("RankedUp", rankedUp);
        functionParameters.Add("LastLeague", rankInfo.league.name);
        functionParameters.Add("League", rankInfoNew.league.name);
        functionParameters.Add("XPLoss", multiplayerResult.xpLoss);
        functionParameters.Add("OpponentName", multiplayerResult.opponentName);
        functionParameters.Add("OpponentID", multiplayerResult.opponentPlayerID);
        functionParameters.Add("OpponentCountry", multiplayerResult.opponentCountry);
        functionParameters.Add("OpponentAvatar", multiplayerResult.opponentAvatarURL);
        functionParameters.Add("EventReason", GameProfile.Instance.selectedEventReason.ToString());
        functionParameters.Add("UniqueEventID", eventConfiguration.UniqueEventID);
        functionParameters.Add("RefundableDisconnect", multiplayerResult.refundableDisconnect);

        if (!String.IsNullOrEmpty(testBoard))
        {
            functionParameters.Add("TestBoard", testBoard);
        }

        ExecuteCloudScript(
            functionName,
            functionParameters,
            (resultFinishedEvent, resultArgumentsFinishedEvent) => {

                ExecuteCloudScript(
                    "FinishedEventEvaluate",
                    functionParameters,
                    (resultFinishedEventEvaluate, resultArgumentsEvaluate) => {

                        lastFinishedEvaluateResultArguments = resultArgumentsEvaluate;

                        if (pot > 0)
                        {
                            GameEngineAnalytics.Instance.VirtualCurrencyChanged(pot, "CN", null, "Event", eventConfiguration.eventDefinition.eventName);
                        }

                        if (rankedUp)
                        {
                            UpdateStores();
                        }

                        RankInfo rankInfoUnlockCheck = GameProfile.Instance.rankDefinition.GetRankInfo(GameEnginePlayerAccount<PlayerAccount>.Instance.userProfile.xp);
                        GameEngineGameCenter.Instance.UnlockAchievement(rankInfoUnlockCheck.league.achievementIndex);

                        if (_result != null) { _result(); }
                    },
                    (errorFinishedEventEvaluate) => {
                        if (_error != null) { _error(); }
                    });
                },
            (error) => {
                if (_error != null) { _error(); }
            });
    }

    public override void OnCatalogItemsReceived()
    {
        Items.Instance.OnCatalogItemsReceived();

        base.OnCatalogItemsReceived();
    }

    public override void ExecuteCloudScriptParseResultArguments(Dictionary<string, object> dictionary)
    {
        base.ExecuteCloudScriptParseResultArguments(dictionary);
    }

    public virtual void CheckNotifications()
    {
		CheckForNotifications(() => {
			int freeSpins;
			int premiumSpins;
			if (!SpinCanSpin(out freeSpins, out premiumSpins)) {
				int balanceSpinsFree = GameEnginePlayerAccount<PlayerAccount>.Instance.GetVirtualCurrencyBalance("SF");
				if (balanceSpinsFree > 0) 
                {
					SpinUpdateConfigurations(() => {
						if (SpinCanSpin(out freeSpins, out premiumSpins))
						{
							OnInventoryUpdated();
						}
					});
				}
			}
		});
    }

    public override void OnItemPurchased(GameEngineItemDefinition item)
    {
        base.OnItemPurchased(item);

        if (!item.omitSpinUpdate)
        {
            PlayerAccount.Instance.SpinUpdateConfigurations(
                () => {
                },
                (error) => {
                });
        }
    }

    public VideoReward GetVideoReward()
    {
        VideoReward result = null;

        List<VideoReward> videoRewards = titleData.VideoRewards;
        if (videoRewards != null)
        {
            RankInfo rankInfo = GameProfile.Instance.rankDefinition.GetRankInfo(userProfile.xp);

            foreach(VideoReward videoReward in videoRewards)
            {
                if (videoReward.MinRank <= rankInfo.rank)
                {
                    if (result != null)
                    {
                        if ((rankInfo.rank - videoReward.MinRank) < (rankInfo.rank - result.MinRank))
                        {
                            result = videoReward;
                        }
                    }
                    else
                    {
                        result = videoReward;
                    }
                }
            }
        }

        return result;
    }

    public GameEngineItemDefinition GetReward(string id)
    {
        foreach (GameEngineItemDefinition item in GameProfile.Instance.rewardDefinitions)
        {
            if (item.itemID == id)
            {
                return item;
            }
        }

        return null;
    }

    #region Spins

    public void SpinUpdateConfigurations(System.Action _result = null, System.Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error = null)
	{
		spinConfigurations = new PlayerAccountSpinConfigurations();

		if (IsUserLoggedIn()) 
        {
            if (ErrorOnInvalidState(_error))
            {
                return;
            }

			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript(
				"UpdateSpins",
				null,
				(result, resultArguments) => {

					if (resultArguments.ContainsKey("Spins"))
					{
						SpinGotConfiguration(resultArguments["Spins"].ToString());
					}

					if (_result != null) { _result(); }
				},
				(error) => {
                    if (_error != null) { _error(error); }
                });
		}
	}

	public void SpinWatchedVideo(System.Action _result = null, System.Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error = null)
	{
		GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript(
			"UpdateSpinsVideoWatched",
			null,
			(result, resultArguments) => {

				if (resultArguments.ContainsKey("Spins"))
				{
					SpinGotConfiguration(resultArguments["Spins"].ToString());
				}

				if (_result != null) { _result(); }
			},
			(error) => {
                if (_error != null) { _error(error); }
            });
	}

	public void SpinGotConfiguration(string json)
	{
		if (String.IsNullOrEmpty(json))
		{
			spinConfigurations = null;
		}
		else
		{
			spinConfigurations = JsonWrapper.DeserializeObject<PlayerAccountSpinConfigurations>(json);
		}

		if (spinConfigurations == null)
		{
			spinConfigurations = new PlayerAccountSpinConfigurations();
		}

		if (onSpinWheelConfigurationReceived != null) { onSpinWheelConfigurationReceived(); }
	}

	public bool SpinCanSpin(out int freeSpins, out int premiumSpins)
	{
		freeSpins = Instance.GetVirtualCurrencyBalance("SF");
		premiumSpins = Instance.GetVirtualCurrencyBalance("SP");

		if (spinConfigurations.Premium.CanSpin)
		{
			return true;
		}

		if (spinConfigurations.Free.CanSpin)
		{
			return true;
		}

		return false;
	}

	public PlayerAccountSpinConfiguration SpinGetSpinnable()
	{
		if (spinConfigurations.Premium.CanSpin)
		{
			return spinConfigurations.Premium;
		}

		if (spinConfigurations.Free.CanSpin)
		{
			return spinConfigurations.Free;
		}

		return null;
	}

	#endregion
}

public class PlayerAccountSpinConfigurationPie
{
	public string Type;
	public int Value;

	public PlayerAccountSpinConfigurationPie()
	{
	}
}

public class PlayerAccountSpinConfiguration
{
	public int Target;
	public bool Premium;
	public List<PlayerAccountSpinConfigurationPie> Pies;
	public bool CanSpin;
	public bool VideoSpinAvailable;
	public bool cancelled;

	public PlayerAccountSpinConfiguration()
	{
		Pies = new List<PlayerAccountSpinConfigurationPie>();
	}
}

public class PlayerAccountSpinConfigurations
{
	public PlayerAccountSpinConfiguration Free;
	public PlayerAccountSpinConfiguration Premium;

	public PlayerAccountSpinConfigurations()
	{
		Free = new PlayerAccountSpinConfiguration();
		Premium = new PlayerAccountSpinConfiguration();
		Premium.Premium = true;
	}
}

public class PlayerAccountTitleDataBoardTesting 
{
    public int MinRank;
    public int MaxRank;
    public int MinGamesBetweenTests;
    public int MinConsecutiveLosses;
    public int MinGamesBetweenOffers;
    public int MaxBetterBoardIndex;
    public int MaxTestsPerItem;
    public string ShownTestDuration;
    public string DialogButtonYes;
    public string DialogButtonNo;

}

public class PlayerAccountTitleDataTournamentConfiguration 
{
    public int[] Ranks;
    public string StatisticName;
    public DateTime? resetTime;
    public string ShortName;
    public bool ShowInHeader;

}

public class PlayerAccountTitleDataTournamentsConfiguration 
{

    public PlayerAccountTitleDataTournamentConfiguration WeeklyTournament;
    public PlayerAccountTitleDataTournamentConfiguration DailyTournament;

    public PlayerAccountTitleDataTournamentConfiguration LeagueRookie;
    public PlayerAccountTitleDataTournamentConfiguration LeagueTalented;
    public PlayerAccountTitleDataTournamentConfiguration LeagueSkilled;
    public PlayerAccountTitleDataTournamentConfiguration LeagueIntermediate;
    public PlayerAccountTitleDataTournamentConfiguration LeagueSeasoned;
    public PlayerAccountTitleDataTournamentConfiguration LeagueProficient;
    public PlayerAccountTitleDataTournamentConfiguration LeagueExperienced;
    public PlayerAccountTitleDataTournamentConfiguration LeagueAdvanced;
    public PlayerAccountTitleDataTournamentConfiguration LeagueSenior;
    public PlayerAccountTitleDataTournamentConfiguration LeagueExpert;
}

public class PlayerAccountTitleDataMatchRankingRule
{
    public int RankMin;
    public int RankMax;
    public List<string> Events;
    public int RangeMin;
    public int RangeMax;
    public int TimeoutInSeconds;
}

public class PlayerAccountTitleDataMatchRanking
{
    public float EquipmentLevelFactor;
    public List<PlayerAccountTitleDataMatchRankingRule> Rules;
}

public class PlayerAccountTitleDataEvent 
{
    public int prize;
    public int fee;
    public int xpWin;
    public int xpLose;
    public int rank;
    public bool disabled;

    public string promotionText;
    public string promotionTime;
}

public class PlayerAccountTitleDataGameMode
{
    public string promotionText;
    public string promotionTime;
}

public class PlayerAccountTitleDataLevel
{
    public int rank;
    public bool disabled;
    public int fee;
}

public class PlayerAccountTitleDataOffers
{
    public int OfferButtonSwitchDelay;
}

public class PlayerAccountTitleDataGameConfigurationDisconnectRefunds
{
    public float MinSecondsPlayed;
    public int MaxConsecutiveRefunds;
    public int MaxTotalRefunds;
}

public class PlayerAccountTitleDataGameConfiguration
{
    public PlayerAccountTitleDataGameConfigurationDisconnectRefunds DisconnectRefunds;
    public int DoubleCoinsMaxPot;
    public int TrainingTime;
}

public class VideoReward
{
    public int MinRank;
    public string Reward;
    public string Text;
}

public class PlayerAccountTitleData : GameEnginePlayerAccountTitleData {

	public PlayerAccountTitleDataBoardTesting BoardTesting;
    public Dictionary<string, PlayerAccountTitleDataGameMode> GameMode;

    public Dictionary<String, PlayerAccountTitleDataLevel> Levels;
    public PlayerAccountTitleDataOffers Offers;
    public PlayerAccountTitleDataTournamentsConfiguration Tournaments;
	public int[] XP;
	public List<string> Tips;
    public PlayerAccountTitleDataMatchRanking MatchRanking;
    public PlayerAccountTitleDataGameConfiguration GameConfiguration;
    public List<VideoReward> VideoRewards;

    public override void OnTitleDataReceived()
    {
        base.OnTitleDataReceived();

        if (MatchRanking.Rules == null)
        {
            MatchRanking.Rules = new List<PlayerAccountTitleDataMatchRankingRule>();
        }

        GameProfile.Instance.rankDefinition.UpdateRankDefinition();

        if (Levels != null)
        {
            foreach (KeyValuePair<string, PlayerAccountTitleDataLevel> keyValuePair in Levels)
            {
                LevelDefinition levelDefinition = GameProfile.Instance.GetLevelDefinitionByName(keyValuePair.Key);
                if (levelDefinition != null)
                {
                    levelDefinition.lockRankFreeRide = keyValuePair.Value.rank;
                    levelDefinition.disabled = keyValuePair.Value.disabled;
                    levelDefinition.fee = keyValuePair.Value.fee;
                }
            }
        }

        GameProfile.Instance.tips = Tips;

        UpdateResetTimes();
    }

    public bool updatingWeekly;
    public bool updatingDaily;

    public void UpdateResetTimes()
    {

        if (!updatingWeekly)
        {
            updatingWeekly = true;
            PlayerAccount.Instance.GetResetTime(Tournaments.WeeklyTournament.StatisticName, result =>
            {
                Tournaments.WeeklyTournament.resetTime = result;
                updatingWeekly = false;
            }, error =>
            {
                updatingWeekly = false;
            });
        }
        if (!updatingDaily)
        {
            updatingDaily = true;
            PlayerAccount.Instance.GetResetTime(Tournaments.DailyTournament.StatisticName, result =>
            {
                updatingDaily = false;
                Tournaments.DailyTournament.resetTime = result;
            }, error =>
            {
                updatingDaily = false;
            });
        }
    }
}
