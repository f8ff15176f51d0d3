using System;
using UnityEngine;

/// <summary>
/// The game's root singleton: the build configuration, the current location (the menu or scene the
/// player is in), screen change notices, the rate-app prompt and affiliate links.
/// </summary>
[Prefab]
public class GameEngine : GameEngineSingleton<GameEngine>
{
	public GameEngineBuildConfiguration configuration;

	public static event Action screenPropertiesChanged;
	public static event Action<string> locationChangedEvent;

	string _location = string.Empty;
	int screenWidth;
	int screenHeight;

	public static GameEngineBuildConfiguration buildConfiguration
	{
		get { return Instance.configuration; }
	}

	/// <summary>
	/// Setting a different location raises locationChangedEvent with the new one.
	/// </summary>
	public string location
	{
		get { return _location; }
		set
		{
			if (_location == value)
				return;
			_location = value;
			if (locationChangedEvent != null)
				locationChangedEvent(value);
		}
	}

	void Awake()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		// The engine's services come up with it.
		GameEngineSingleton<GameEngineStorage>.Initialize();
		GameEngineSingleton<GameEngineQuality>.Initialize();
		GameEngineSingleton<GameEngineAppConfig>.Initialize();
		GameEngineSingleton<GameEngineAnalytics>.Initialize();
		GameEngineSingleton<GameEngineInAppPurchase>.Initialize();
	}

	void Update()
	{
		if (Screen.width != screenWidth || Screen.height != screenHeight)
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			if (screenPropertiesChanged != null)
				screenPropertiesChanged();
		}
	}

	/// <summary>
	/// Opens the store page of the app once; force asks again even if it was asked before.
	/// </summary>
	public void AskToRateApp(bool force)
	{
		if (!force && PlayerPrefs.GetInt("AskedToRateApp", 0) == 1)
			return;
		PlayerPrefs.SetInt("AskedToRateApp", 1);
		PlayerPrefs.Save();
		Application.OpenURL(MakeAffiliateLink("market://details?id=" + Application.identifier));
	}

	/// <summary>
	/// Forgets that the player was asked to rate (a new version asks again).
	/// </summary>
	public static void ResetAskToRateApp()
	{
		PlayerPrefs.SetInt("AskedToRateApp", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The link to open for a store or web link (this build adds no affiliate parameter).
	/// </summary>
	public string MakeAffiliateLink(string link)
	{
		return link;
	}
}
