/*
 * Downloads a remote plist of app settings and passes it to the rest of the game. Awake builds a
 * platform-specific address with a cache-busting query and starts the first download.
 * CheckForDownload blocks overlapping requests and, after one success, any new fetch within an
 * hour. The DownloadAppConfig coroutine parses the reply into appConfig, then notifies
 * GameEngineStorage and the subscribers of appConfigDownloadedEvent. Each request, failure and
 * success is reported as a design event, and hasDownloaded and isDownloading hold the state these
 * steps share.
 */
using UnityEngine;
using System.Collections;
using System;

[Prefab]
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
	public delegate void AppConfigDownloadedDelegate();
	private static event AppConfigDownloadedDelegate _appConfigDownloadedEvent;
	
	/// <summary>
	/// Subscribing after a successful download invokes the new handler at once, so a late
	/// subscriber still sees the current config, besides any later downloads.
	/// </summary>
	public static event AppConfigDownloadedDelegate appConfigDownloadedEvent
	{
		add
		{
			_appConfigDownloadedEvent += value;

			if (GameEngineSingleton<GameEngineAppConfig>.Instance.hasDownloaded)
			{
				value();
			}
		}
		
		remove
		{
			_appConfigDownloadedEvent -= value;
		}
	}
	
	public string appConfigFile;
	
	/// <summary>
	/// Replaced, not merged, on each successful download, so code holding the old reference keeps
	/// the old values.
	/// </summary>
	public GameEnginePropertyList appConfig = null;
	
	public bool hasDownloaded = false;
	public bool isDownloading = false;

	private IEnumerator DownloadAppConfig() 
	{ 
        WWW www = new WWW (appConfigFile);      
		
		yield return www;
		
		// On error, appConfig and hasDownloaded stay as they were; isDownloading is cleared on
		// both paths so a later call can retry.
		if (string.IsNullOrEmpty(www.error))
		{
			AppConfigDownloaded(www);
		}
		else
		{
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("App:AppConfig:Download:Fail:" + www.error);
			
			Debug.Log("GameEngineAppConfig: Failed to download appconfig, " + www.error);
		}
		
		isDownloading = false;
	}
	
	public void CheckForDownload(string reason)
	{
		if (appConfigFile == null)
		{
			return;
		}
		
		if (isDownloading)
		{
			return;
		}
		
		// The hourly throttle applies only after a successful download; until then each call
		// starts a new request.
		if (hasDownloaded)
		{
			DateTime appConfigLastDownloadDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("AppConfigLastDownloadDate", DateTime.MinValue);
			
			if (appConfigLastDownloadDate == DateTime.MinValue)
            {
                appConfigLastDownloadDate = DateTime.MinValue;
                GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", appConfigLastDownloadDate);
            }

  	        // 3600 seconds is one hour: a download stamped 20 minutes ago gives 1200 and returns
  	        // early.
  	        if (DateTime.Now.Subtract(appConfigLastDownloadDate).TotalSeconds < 3600.0f)
    	    {
                Debug.Log("GameEngineAppConfig: don't downloaded appconfig, too early");
				
        	    return;
      	    }        
        }
		
		isDownloading = true;
		
        // The timestamp is saved when the request starts, not when it succeeds.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now);

		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("App:AppConfig:Download:Request:" + reason);

		// Started by name, so renaming the coroutine requires changing this string as well.
		StartCoroutine("DownloadAppConfig");
	}
	
	// Use this for initialization
	void Awake ()
	{
		// Gives readers a non-null, empty config before any download finishes.
		appConfig = new GameEnginePropertyList();

		switch (GameEngineSingleton<GameEngineDevice>.Instance.platform)
			{
						case GameEngineDevice.Platform.Android:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
							break;

						case GameEngineDevice.Platform.Amazon:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
							break;

						case GameEngineDevice.Platform.WSA:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".windows" + ".plist";
							break;

						case GameEngineDevice.Platform.MacOS:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
							break;

						case GameEngineDevice.Platform.WebGL:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".webgl" + ".plist";
							// WebGL returns here, so it gets no nocache suffix and starts no
							// download from Awake.
							return;

						case GameEngineDevice.Platform.XboxOne:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".xboxone" + ".plist";
							break;

						default:
							appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/" + "appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".plist";
							break;

			}

		// Seconds since 1970 in local time, fraction included, make the query differ on each
		// launch so cached copies of the file are bypassed.
		var now = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
		appConfigFile += "?nocache=" + now.TotalSeconds;

		CheckForDownload("App Start");
	}
	
	// Use this for initialization
	void Start ()
	{	  
	}
	
	private void AppConfigDownloaded(WWW www)
	{
		hasDownloaded = true;
		
		appConfig = new GameEnginePropertyList();
		appConfig.LoadFromString(www.text);
		
		// Storage is notified before the event subscribers, so they run after it has seen the new
		// config.
		GameEngineSingleton<GameEngineStorage>.Instance.OnAppConfigDownloaded();
		
		if (_appConfigDownloadedEvent != null)
			_appConfigDownloadedEvent();
		
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("App:AppConfig:Download:Success");
	}
}
