/*
 * Reads the newsfeed settings when the app config arrives and gets each enabled feed's landscape
 * and portrait images, from files under persistentDataPath/Newsfeed or by coroutine download. It
 * then shows one feed as a pushed menu when conditions allow. OnShowNewsfeed is the single gate:
 * it runs after config load, after each successful image download and on every location change. It
 * refuses while a feed is showing or an image is downloading. Closing a feed through
 * OnCloseNewsfeed stores the next show date, which Awake reads back, so the interval holds across
 * restarts.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[PrefabAttribute]
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed>
{
	/// <summary>
	/// Default gap between shows, 3600 s (one hour); replaced by ShowEverySeconds from the config.
	/// </summary>
	int showEverySeconds = 3600;
	/// <summary>
	/// Null until the config arrives, and OnShowNewsfeed does nothing while it is null; feeds keep
	/// config order, so the first one with a suitable texture wins.
	/// </summary>
	ArrayList feeds;
	public GameObject gameEngineNewsFeedMenuPrefab;
	GameEngineNewsfeedMenu gameEngineNewsFeedMenu;
	DateTime nextShowDate;
	/// <summary>
	/// Comma-separated location lists from the config; an empty or null show list lets every
	/// location pass.
	/// </summary>
	string showLocations = null;
	string hideLocations = null;
	[HideInInspector]
	public bool isShowing = false;
	/// <summary>
	/// Minutes after the install date during which ShouldPace holds shows back; 0 turns the hold
	/// off.
	/// </summary>
	public int pacingFirstInterstitialAfterMinutes = 0;
	public bool imageIsDownloadingPortrait = false;
	public bool imageIsDownloadingLandscape = false;
	// Downloads still running for each orientation; a flag is cleared only when its last one finishes.
	int downloadsPortrait = 0;
	int downloadsLandscape = 0;

	private void Awake()
	{
		GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
		GameEngine.locationChangedEvent += OnLocationChanged;
		// DateTime.MinValue, used when nothing is stored, means the first show is not held back by
		// date.
		nextShowDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue);
	}
	
	public void OnLocationChanged(string location)
	{
		OnShowNewsfeed();
	}

	/// <summary>
	/// The texture is re-encoded as JPG when the file name contains ".jpg" and as PNG otherwise,
	/// then scaled to 1024x1024 and written out; the cached file therefore holds the scaled image
	/// that OnAppConfigDownloaded loads directly next time.
	/// </summary>
	public Texture2D DownloadNewsfeedImage(WWW www, string filename, string filepath)
	{
		Texture2D tex = null;
		byte[] bytes;
		if (filename.Contains(".jpg"))
		{
			bytes = www.texture.EncodeToJPG();
		}
		else
		{
			bytes = www.texture.EncodeToPNG();
		}

		// Create a new tex for resizing
		tex = new Texture2D(4, 4);
		// LoadImage resizes the 4x4 placeholder to the image's own size.
		tex.LoadImage(bytes);
		
		GameEngineTextureScale.Bilinear(tex, 1024, 1024);
		
		if (filename.Contains(".jpg"))
		{
			bytes = tex.EncodeToJPG();
		}
		else
		{
			bytes = tex.EncodeToPNG();
		}
		
		File.WriteAllBytes(filepath, bytes);

		Debug.Log("GameEngineNewsfeed: Saving downloaded image " + filename + " to " + filepath);

		return tex;
	}
	
	IEnumerator DownloadLandscapeNewsfeedImage(GameEngineNewsfeedFeed feed)
	{
		Debug.Log("GameEngineNewsfeed: Downloading landscape newsfeed image " + feed.imageUrlLandscape);

		WWW www = new WWW(feed.imageUrlLandscape);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
			feed.imageTextureLandscape = DownloadNewsfeedImage(www, feed.imageLocalFileNameLandscape, feed.imageLocalFilePathLandscape);

			// Pre-decrement keeps the flag true while other landscape downloads run: with two
			// pending, the first to finish gives 1 > 0 (true), the second gives 0 (false).
			imageIsDownloadingLandscape = --downloadsLandscape > 0;

			if (feed.imageTextureLandscape != null)
			{
				// Call show again in case it was scheduled
				OnShowNewsfeed();
			}
			else
			{
				GameEngineAnalytics.Instance.DesignEvent("Newsfeed:Error:ImageFetchFailed:Unknown Error");
			}
		}
		else
		{
			// A failed download also counts down, so the flag can clear, but no show is attempted
			// from here.
			imageIsDownloadingLandscape = --downloadsLandscape > 0;

			GameEngineAnalytics.Instance.DesignEvent("Newsfeed:Error:ImageFetchFailed:" + www.error);

			Debug.Log("GameEngineNewsfeed: Failed to download landscape image " + www.error);
		}
	}

	/// <summary>
	/// Same steps as the landscape download, using the portrait fields and counter.
	/// </summary>
	IEnumerator DownloadPortraitNewsfeedImage(GameEngineNewsfeedFeed feed)
	{
		Debug.Log("GameEngineNewsfeed: Downloading portrait newsfeed image " + feed.imageUrlPortrait);

		WWW www = new WWW(feed.imageUrlPortrait);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
			feed.imageTexturePortrait = DownloadNewsfeedImage(www, feed.imageLocalFileNamePortrait, feed.imageLocalFilePathPortrait);
			
			imageIsDownloadingPortrait = --downloadsPortrait > 0;

			if (feed.imageTexturePortrait != null)
			{
				// Call show again in case it was scheduled
				OnShowNewsfeed();
			}
			else
			{
				GameEngineAnalytics.Instance.DesignEvent("Newsfeed:Error:ImageFetchFailed:Unknown Error");
			}
		}
		else
		{
			imageIsDownloadingPortrait = --downloadsPortrait > 0;
			
			GameEngineAnalytics.Instance.DesignEvent("Newsfeed:Error:ImageFetchFailed:" + www.error);

			Debug.Log("GameEngineNewsfeed: Failed to download portrait image " + www.error);
		}
	}

	void OnAppConfigDownloaded()
	{
		if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig == null)
		{
			return;
		}

		// Rebuilt on every config download, dropping any earlier feeds.
		feeds = new ArrayList();

		string localFilePath;
		string localFilePathPortrait;

		GameEnginePropertyList newsFeedConfig = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed");
		if (newsFeedConfig != null)
		{
			// When the Newsfeed entry is missing or disabled, feeds stays empty: OnShowNewsfeed
			// passes its null check but finds nothing to show.
			if (newsFeedConfig.getBool("Enabled", false) == true)
			{
				showLocations = newsFeedConfig.getString("ShowLocations", showLocations);
				hideLocations = newsFeedConfig.getString("HideLocations", hideLocations);
				showEverySeconds = newsFeedConfig.getInt("ShowEverySeconds", showEverySeconds);
				GameEnginePropertyList pacingPropertyList = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed/Pacing");
				if (pacingPropertyList != null)
				{
					pacingFirstInterstitialAfterMinutes = pacingPropertyList.getInt("FirstNewsfeedAfterMinutes", 0);
				}
				
				ArrayList feedList = newsFeedConfig.GetValueForPath("Feeds") as ArrayList;
				// A missing Feeds list gives an empty loop.
				foreach (GameEnginePropertyList feedProperties in feedList ?? new ArrayList())
				{
					if (feedProperties.getBool("Enabled", false) == false)
					{
						continue;
					}
					
					GameEngineNewsfeedFeed feed = new GameEngineNewsfeedFeed();
					
					feed.isEnabled = true;
					feed.name = feedProperties.getString("Name", "Unknown");
					
					feed.linkUrl = feedProperties.getString("Link", null);
					// A feed with no Link is skipped entirely, even when enabled.
					if (feed.linkUrl == null)
					{
						continue;
					}
					
					feed.linkAnalyticsUrl = feedProperties.getString("LinkAnalytics", null);

					feed.imageLocalFileNameLandscape = feedProperties.getString("ImageLocalFileNameLandscape", null);
					feed.imageLocalFileNamePortrait = feedProperties.getString("ImageLocalFileNamePortrait", null);

					if (feed.imageLocalFileNameLandscape != null)
					{
						localFilePath = Path.Combine(Application.persistentDataPath, "Newsfeed");
						// CreateDirectory succeeds when the folder already exists, so repeating it
						// for each feed is harmless.
						Directory.CreateDirectory(localFilePath);
						localFilePath = Path.Combine(localFilePath, feed.imageLocalFileNameLandscape);
						feed.imageLocalFilePathLandscape = localFilePath;
					}
					else
					{
						feed.imageLocalFilePathLandscape = null;
					}
					
					if (feed.imageLocalFileNamePortrait != null)
					{
						localFilePathPortrait = Path.Combine(Application.persistentDataPath, "Newsfeed");
						Directory.CreateDirectory(localFilePathPortrait);
						localFilePathPortrait = Path.Combine(localFilePathPortrait, feed.imageLocalFileNamePortrait);
						feed.imageLocalFilePathPortrait = localFilePathPortrait;
					}
					else
					{
						feed.imageLocalFilePathPortrait = null;
					}

					feed.imageUrlLandscape = feedProperties.getString("ImageURLLandscape", null);
					feed.imageUrlPortrait = feedProperties.getString("ImageURLPortrait", null);

					// Added before its images are ready, so a feed can sit in the list with null
					// textures until its download completes.
					feeds.Add(feed);
					
					if (string.IsNullOrEmpty(feed.imageLocalFilePathLandscape) == false)
					{
						if (File.Exists(feed.imageLocalFilePathLandscape))
						{
							Debug.Log("GameEngineNewsfeed: Loading cached landscape image from " + feed.imageLocalFilePathLandscape);

							// Image is already cached, no need to download
							byte[] bytes = File.ReadAllBytes(feed.imageLocalFilePathLandscape);
							feed.imageTextureLandscape = new Texture2D(4, 4);
							feed.imageTextureLandscape.LoadImage(bytes);
						}
						else
						{
							// The flag and counter are set before the coroutine starts, so the
							// OnShowNewsfeed call at the end of this method is held back until the
							// download finishes.
							imageIsDownloadingLandscape = true;
							downloadsLandscape++;
							
							// Needs to be downloaded
							StartCoroutine("DownloadLandscapeNewsfeedImage", feed);
						}
					}

					if (string.IsNullOrEmpty(feed.imageLocalFilePathPortrait) == false)
					{
						if (File.Exists(feed.imageLocalFilePathPortrait))
						{
							Debug.Log("GameEngineNewsfeed: Loading cached portrait image from " + feed.imageLocalFilePathPortrait);
							
							// Image is already cached, no need to download
							byte[] bytes = File.ReadAllBytes(feed.imageLocalFilePathPortrait);
							feed.imageTexturePortrait = new Texture2D(4, 4);
							feed.imageTexturePortrait.LoadImage(bytes);
						}
						else
						{
							imageIsDownloadingPortrait = true;
							downloadsPortrait++;
							
							// Needs to be downloaded
							StartCoroutine("DownloadPortraitNewsfeedImage", feed);
						}
					}
				}
			}
		}

		// Call show again in case it was scheduled
		OnShowNewsfeed();
	}
	
	void ShowNewsfeed(GameEngineNewsfeedFeed feed)
	{
		// Stays true until OnCloseNewsfeed runs; nothing else here clears it.
		isShowing = true;
		gameEngineNewsFeedMenu = Instantiate(gameEngineNewsFeedMenuPrefab).GetComponent<GameEngineNewsfeedMenu>();
		gameEngineNewsFeedMenu.feed = feed;
		GameEngineMenuManager.menuManager.PushMenu(gameEngineNewsFeedMenu);
		GameEngineAnalytics.Instance.DesignEvent("Newsfeed:Show:" + feed.name);
	}
	
	public void SetNextShowDate()
	{
		// Local time; with showEverySeconds at 3600, closing at time t blocks shows until t plus
		// one hour. The value is saved at once so a restart keeps it.
		nextShowDate = DateTime.Now.AddSeconds(showEverySeconds);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("NewsfeedNextShownDate", nextShowDate);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	public void OnCloseNewsfeed()
	{
		SetNextShowDate();
		isShowing = false;
	}

	public bool ShouldPace()
	{
		// Example: with 30 minutes and an install 10 minutes ago, the threshold is 20 minutes
		// away, so this returns true.
		if (pacingFirstInterstitialAfterMinutes > 0)
		{
			DateTime showFirstInterstitialAfterTime = GameEngineSingleton<GameEngineStorage>.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes);

			// A positive result means the threshold still lies in the future.
			if (DateTime.Compare(showFirstInterstitialAfterTime, DateTime.Now) > 0)
			{
				// Too soon after install, hold it back
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Shows the first feed whose image for the screen's orientation is loaded, unless one is showing, an
	/// image is still downloading, the next show date or the first minutes after install have not passed,
	/// or the location (the engine's current one by default) is not in ShowLocations or is in HideLocations.
	/// </summary>
	public void OnShowNewsfeed(string location = null)
	{
		if (location == null)
			location = GameEngineSingleton<GameEngine>.Instance.location;

		if (isShowing || feeds == null || imageIsDownloadingLandscape || imageIsDownloadingPortrait || DateTime.Now < nextShowDate || ShouldPace())
			return;

		// The show list is checked only when non-empty; the hide list is checked in every case.
		if ((!string.IsNullOrEmpty(showLocations) && !GameEngineMisc.CommaSeparatedStringMatches(showLocations, location)) || GameEngineMisc.CommaSeparatedStringMatches(hideLocations, location))
			return;

		foreach (GameEngineNewsfeedFeed feed in feeds)
		{
			// Landscape only when the width is strictly greater than the height; a square screen
			// uses the portrait image.
			if ((Screen.width > Screen.height ? feed.imageTextureLandscape : feed.imageTexturePortrait) != null)
			{
				ShowNewsfeed(feed);
				return;
			}
		}
	}
}
