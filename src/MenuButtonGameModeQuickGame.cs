using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeQuickGame : MenuButtonGameMode
{
	public Text labelHeader;

	// -----------------------------------------------------------------------------------
	// Start
	// -----------------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();

        slidingTextOffline = "进行训练熟悉各种技巧";
	}

	// -----------------------------------------------------------------------------------
	// OnUpdate
	// -----------------------------------------------------------------------------------
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
			labelHeader.text = "训练";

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

			labelHeader.text = "训练";
		}
	}
}
