using System;
using UnityEngine;

/// <summary>
/// Ads: rewarded videos, interstitials and the banner. This build carries no ad network, so this
/// is a plain stand-in for one. The only video it can show is the game's own mock ad screen,
/// GameEngineRewardedCanvas (its debug rewarded interstitial, the Resources prefab of that name),
/// and only in a debug build; there a video is available, the screen's Complete gives the reward
/// and Abort gives none. Elsewhere no video is available and ShowRewardedVideo returns false. No
/// interstitial is ever available, so ShouldShowInterstitial never calls back, and no banner is
/// shown.
/// </summary>
public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{
	Action onRewarded;
	bool interstitialShowing;
	bool bannerForceHidden;

	public bool IsRewardedVideoAvailable()
	{
		return Debug.isDebugBuild && !interstitialShowing && Resources.Load("GameEngineRewardedCanvas") != null;
	}

	/// <summary>
	/// Nothing to fetch: the mock screen is part of the build.
	/// </summary>
	public void FetchRewardedVideo()
	{
	}

	/// <summary>
	/// Shows a video; onRewarded runs once it was watched to the end. False if none can start.
	/// </summary>
	public bool ShowRewardedVideo(Action onRewarded)
	{
		if (!IsRewardedVideoAvailable())
		{
			Debug.Log("GameEngineAds: no rewarded video available");
			return false;
		}
		this.onRewarded = onRewarded;
		Instantiate(Resources.Load("GameEngineRewardedCanvas"));
		return true;
	}

	/// <summary>
	/// The ad screen reports a video watched to the end.
	/// </summary>
	public void RewardedInterstitialComplete()
	{
		Action reward = onRewarded;
		onRewarded = null;
		if (reward != null)
			reward();
	}

	public void WillShowInterstitial()
	{
		interstitialShowing = true;
	}

	public void WillHideInterstitial()
	{
		interstitialShowing = false;
		onRewarded = null;
	}

	/// <summary>
	/// Calls show when an interstitial should be shown at this location; with no ad network there
	/// never is one.
	/// </summary>
	public void ShouldShowInterstitial(string location, Action show)
	{
	}

	public void ShowInterstitial(string location)
	{
		Debug.Log("GameEngineAds: no interstitial available for " + location);
	}

	/// <summary>
	/// show true keeps the banner hidden (while a full-screen menu is up), false lets it show again.
	/// </summary>
	public void ForceHideBanner(bool show = true)
	{
		bannerForceHidden = show;
	}
}
