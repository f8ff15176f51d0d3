using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeOnline : MenuButtonGameMode
{
	public Text labelHeader;

    // -----------------------------------------------------------------------------------
    // Start
    // -----------------------------------------------------------------------------------
    public override void Start()
	{
        base.Start();
        // Weight 30 for autoplay.
        autoPlayWeight = 30;
        slidingTextOffline = "即将到来!!!";
		slidingTextOnline = "即将到来!!!";

        FindchildWithCondition.Instance.FindDescendant(transform, "LabelTitle").GetComponent<Text>().text = "实时演练";
    }

	// -----------------------------------------------------------------------------------
	// OnUpdate
	// -----------------------------------------------------------------------------------
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
				if (!menuGameMode.rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked || !menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
				{
					DisableItem();
				}
		}
		else
		{
			if (!menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
			{
				DisableItem();
			}
		}
	}
}
