/*
 * One clickable tile in the more-games grid. The menu fills in its fields, and clicks open the
 * store or trailer link.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineMoreGamesEntry : MonoBehaviour {
  private GameEngineMenuManager menuManager;
  public Text labelDescription;
  public string gameName;
  public Image imagePreview;
  public Image imageGet;
  [HideInInspector]
  public string link;
  [HideInInspector]
  public string trailerLink;
  public Image imagePlayVideo;

  public void Start () {
    menuManager = GameEngineMenuManager.menuManager;
    // The get badge depends on the device platform: Amazon gets its own sprite, and every other
    // platform gets the Android one.
    if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.Amazon)
      imageGet.sprite = Resources.Load<Sprite>("GameEngineMoreGamesMenuGetAmazon");
    else
      imageGet.sprite = Resources.Load<Sprite>("GameEngineMoreGamesMenuGetAndroid");
  }
  public void OnClick () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click();
    GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Moregames:Click:" + gameName);
    // The store link goes through GameEngine.MakeAffiliateLink before opening; it is built once
    // for the log and again for the URL.
    Debug.Log("open url: " + GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(link));
    Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(link));
  }

  public void OnPlayVideoClicked () {
    // An empty trailer link does nothing, not even the click sound.
    if (string.IsNullOrEmpty(trailerLink))
      return;
    GameEngineSingleton<GameEngineAudio>.Instance.Click();
    Application.OpenURL(trailerLink);
  }
}
