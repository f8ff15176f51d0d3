using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeTutorial : MenuButtonGameMode
{
    public LevelDefinition levelDefinitionTutorial;
    // -----------------------------------------------------------------------------------
    // Start
    // -----------------------------------------------------------------------------------
    public override void Start()
    {
        base.Start();
        // Weight 0 for autoplay.
        autoPlayWeight = 0;
        FindchildWithCondition.Instance.FindDescendant(transform, "LabelTitle").GetComponent<Text>().text = "教学";
    }

	// -----------------------------------------------------------------------------------
	// OnClicked
	// -----------------------------------------------------------------------------------
	public override void OnClicked()
	{
		base.OnClicked();
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("100", null);
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        gameProfile.SetSelectedLevelDefinition(levelDefinitionTutorial, GameMode.Tutorial);
        // Stores the current menu so the game returns to it after the tutorial.
        gameProfile.returnToMenuAfterGame = GameEngineMenuManager.menuManager.CurrentMenu.name;
        menuGameMode.OnStartTutorial(levelDefinitionTutorial.sceneName);
    }

	// -----------------------------------------------------------------------------------
	// OnUpdate
	// -----------------------------------------------------------------------------------
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
			if (!menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
			{
				// Fades the header until the tutorial has been played.
				menuGameMode.menuHeader.FadeOutPanel(0.3f);
			}
			else
			{
					if (!menuGameMode.rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked)
					{
						DisableItem();
					}
			}
		}
	}
}
