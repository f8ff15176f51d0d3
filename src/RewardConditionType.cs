/// <summary>
/// What GameEngineItems.AccountForReward counts toward a reward item's unlock.
/// </summary>
public enum RewardConditionType
{
    NONE,
    GamesPlayed,
    TutorialStarted,
    OpenedRewardMenu
}
