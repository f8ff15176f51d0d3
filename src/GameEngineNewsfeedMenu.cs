using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu that shows a newsfeed entry (instantiated from GameEngineNewsfeed's prefab): the feed's image for the
/// screen's orientation; a click opens the feed's link. Closing it sets the next show date and destroys it.
/// </summary>
public class GameEngineNewsfeedMenu : Menu
{
	public Image image;
	public GameEngineNewsfeedFeed feed;

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		Texture2D texture = Screen.width > Screen.height ? feed.imageTextureLandscape : feed.imageTexturePortrait;
		image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	public void OnClicked()
	{
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Newsfeed:Click:" + feed.name);
		Application.OpenURL(feed.linkUrl);
		OnCloseClicked();
	}

	public void OnCloseClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		menuManager.PopMenu();
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		GameEngineSingleton<GameEngineNewsfeed>.Instance.OnCloseNewsfeed();
		Destroy(gameObject);
	}
}
