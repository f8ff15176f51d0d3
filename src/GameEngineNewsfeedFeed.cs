using UnityEngine;

/// <summary>
/// One newsfeed entry from the app config: its link and its landscape and portrait images (remote
/// URL, cached file and loaded texture).
/// </summary>
public class GameEngineNewsfeedFeed
{
	public bool isEnabled;
	public string name;
	public string linkUrl;
	public string linkAnalyticsUrl;

	public string imageUrlLandscape;
	public string imageLocalFileNameLandscape;
	public string imageLocalFilePathLandscape;
	public Texture2D imageTextureLandscape;

	public string imageUrlPortrait;
	public string imageLocalFileNamePortrait;
	public string imageLocalFilePathPortrait;
	public Texture2D imageTexturePortrait;
}
