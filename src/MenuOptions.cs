/*
 * Drives the options screen. Awake sets the label texts once. Every open, and every quality or
 * sound change, repaints the five setting buttons so that only the current choices use the active
 * colour. Quality and mute state are read from and written to the shared engine singletons, so the
 * buttons show whatever those hold at that moment. Each handler plays a click sound first, and
 * Back goes to the game-mode menu through the menu manager.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class MenuOptions : Menu
{
	public Transform panelRestorePurchases;
	public Dialog prefabDialog;
	public Image imageQualityLow;
	public Image imageQualityMedium;
	public Image imageQualityHigh;
	public Image imageSoundOn;
	public Image imageSoundOff;
	/// <summary>
	/// Tint for a button whose setting is not selected; UpdateOptions first puts it on all five
	/// buttons before marking the selected ones.
	/// </summary>
	public Color colorInactiveSettingsButton;
	public Color colorActiveSettingsButton;
	public Menu menuGameMode;

	public override void Awake()
	{
		base.Awake();
		// The labels are set once per instance, here rather than on each open, by looking up
		// descendants by name.
		Translate();
	}

	public override void OnMenuOpen()
    {
		base.OnMenuOpen();
		UpdateOptions();

		if(!GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps() || GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled", false))
		{
			panelRestorePurchases.gameObject.SetActive(false);
		}
		else
		{
			panelRestorePurchases.gameObject.SetActive(true);
		}
		panelRestorePurchases.gameObject.SetActive(false);
	}

    public override void OnMenuClosed()
    {
		base.OnMenuClosed();
    }

	public void UpdateOptions()
	{
		// All five are reset to inactive first, so a choice made earlier does not stay highlighted
		// next to the new one.
		imageQualityLow.color = colorInactiveSettingsButton;
		imageQualityMedium.color = colorInactiveSettingsButton;
		imageQualityHigh.color = colorInactiveSettingsButton;
		imageSoundOn.color = colorInactiveSettingsButton;
		imageSoundOff.color = colorInactiveSettingsButton;

		// Exactly one of the two sound buttons ends up active, taken from the shared mute flag.
		if(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			imageSoundOff.color = colorActiveSettingsButton;
		}
		else
		{
			imageSoundOn.color = colorActiveSettingsButton;
		}

		// If the level is none of Low, Medium or High, no quality button is highlighted.
		if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Low)
		{
			imageQualityLow.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Medium)
		{
			imageQualityMedium.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High)
		{
			imageQualityHigh.color = colorActiveSettingsButton;
		}
	}

	/// <summary>
	/// The number goes straight to the engine; UpdateOptions then reads the level back, so the
	/// highlight shows what the engine kept rather than the argument itself.
	/// </summary>
	public void OnQualityChanged(int quality)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineQuality>.Instance.SetQualityLevel(quality);
		UpdateOptions();
	}

	public void OnAudioChanged(bool muted)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The flag becomes the opposite of the argument: passing true sets muteAllAudio to false
		// and starts music, and passing false mutes it and stops music.
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !muted;
		// The buttons are repainted before the music call, from the flag just written.
		UpdateOptions();
		if(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		}
	}

	public void OnRestorePurchases()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.RestorePurchases();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuGameMode, null, null, null, null);
	}

	public void ResetGameProgress()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}

	private void Translate()
	{
		// Each line finds a child by name and overwrites its text; the last three take the first
		// Text below that child, counting inactive ones.
		FindchildWithCondition.Instance.FindDescendant(transform, "LabelGameSettings").GetComponent<Text>().text = "选项";
		FindchildWithCondition.Instance.FindDescendant(transform, "LabelSelectTeams").GetComponent<Text>().text = "配置";
		FindchildWithCondition.Instance.FindDescendant(transform, "ButtonBack").GetComponentInChildren<Text>(true).text = "返回";
		FindchildWithCondition.Instance.FindDescendant(transform, "GraphicsQuality").GetComponentInChildren<Text>(true).text = "画面质量";
		FindchildWithCondition.Instance.FindDescendant(transform, "Sound").GetComponentInChildren<Text>(true).text = "声音";
	}
}
