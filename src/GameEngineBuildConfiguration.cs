using System;

/// <summary>
/// The build's settings (version, names, store products, service switches). The values live in the
/// GameEngine prefab data (Resources/GameEngine.json) and are read through GameEngine.buildConfiguration.
/// </summary>
[Serializable]
public class GameEngineBuildConfiguration
{
	public string gameVersion;
	public string appName;
	public string appConfigBucket;
	public string appConfigVersion;
	public string android_googleLicenseKey;
	public GameEngineInAppProductDefinition[] inAppProducts;
	public string[] leaderboards;
	public string[] achievements;
	public bool inAppSupported;
	public bool isFacebookSDKSupported;
	public bool isWebBrowserSupported;
	public bool moreGamesSupported;
	public bool supportsPatchDownload;
	public bool touchSupported;
}
