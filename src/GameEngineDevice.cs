using System;
using UnityEngine;

/// <summary>
/// The platform the game was built for (this is an Android build) and the kind of device.
/// </summary>
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
	public enum Platform
	{
		Android,
		Amazon,
		WSA,
		MacOS,
		WebGL,
		XboxOne
	}

	public Platform platform = Platform.Android;

	bool isAndroidTV;

	/// <summary>
	/// Lower-case platform name, as used in the app config file name ("android", "amazon", ...).
	/// </summary>
	public string platformName
	{
		get { return platform.ToString().ToLowerInvariant(); }
	}

	void Awake()
	{
#if UNITY_ANDROID
		// A TV reports UI mode type 4 (Configuration.UI_MODE_TYPE_TELEVISION). Off a device the Java
		// bridge answers nothing (or throws), which counts as no TV.
		try
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if (activity != null)
				{
					using (AndroidJavaObject uiModeManager = activity.Call<AndroidJavaObject>("getSystemService", "uimode"))
					{
						isAndroidTV = uiModeManager != null && uiModeManager.Call<int>("getCurrentModeType") == 4;
					}
				}
			}
		}
		catch (Exception)
		{
			isAndroidTV = false;
		}
#endif
	}

	public bool IsAndroidTV()
	{
		return isAndroidTV;
	}
}
