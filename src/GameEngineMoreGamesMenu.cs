/*
 * Shows other games in a scrolling grid. On Start it clones the first child of the scroll content
 * once per definition in the GameEngineMoreGames prefab, then destroys that template. Each time
 * the menu opens, it subscribes to GameEngine.screenPropertiesChanged and lays the grid out for
 * the current orientation; it unsubscribes again on close. OnMenuOpened calls ForceHideBanner(),
 * and Close calls it with show: false before popping the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineMoreGamesMenu : Menu {
  private AudioSource audioSource;
  public ScrollRect scrollRect;
  public RectTransform entriesList;

  public GameEngineMoreGames prefabGameEngineMoreGames;

  public GameEngineMoreGamesEntry sourceEntry;
  public GridLayoutGroup gridLayoutGroup;

  public override void Awake () {
    audioSource = GetComponent<AudioSource>();
    base.Awake();
  }
  public override void Start () {
    base.Start();
    // The first child of the scroll content is the template; its clones get their fields from each
    // definition below.
    sourceEntry = scrollRect.content.GetChild(0).GetComponent<GameEngineMoreGamesEntry>();
    GameEngineMoreGamesDefinition[] definitions = prefabGameEngineMoreGames.definitions;
    foreach(GameEngineMoreGamesDefinition gameDef in definitions) {
      GameObject entryGO = Instantiate(sourceEntry.gameObject);
      GameEngineMoreGamesEntry entry = entryGO.GetComponent<GameEngineMoreGamesEntry>();
      entry.transform.SetParent(entriesList, false);
      entry.gameName = gameDef.gameName;
      entry.link = gameDef.storeLink.get();
      entry.imagePreview.sprite = gameDef.previewSprite;
      entry.labelDescription.text = gameDef.gameName.ToUpper();
      // Entries without a trailer hide their play-video button.
      if (string.IsNullOrEmpty(gameDef.trailerLink.get())) {
        entry.imagePlayVideo.gameObject.SetActive(false);
      }
      else {
        entry.imagePlayVideo.gameObject.SetActive(true);
        entry.trailerLink = gameDef.trailerLink.get();
      }
      // Entries with no store link for this platform are created but deactivated, so the grid
      // skips them.
      if (string.IsNullOrEmpty(entry.link)) {
        entry.gameObject.SetActive(false);
      }
    }

    // DestroyImmediate removes the template now rather than at the end of the frame, so it never
    // appears as a grid cell.
    DestroyImmediate(sourceEntry.gameObject);
  }
  /// <summary>
  /// In landscape, the grid scrolls horizontally in 2 rows, with cells a third of the view wide and
  /// half as high, so three columns fit on screen. In portrait, it scrolls vertically in 2 columns,
  /// with cells half as wide and a third as high. Afterwards the snap view is rebuilt so it picks
  /// up the new cell sizes.
  /// </summary>
  public void OnScreenPropertiesChanged () {
    RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
    if (Screen.width > Screen.height) {
      scrollRect.vertical = false;
      scrollRect.horizontal = true;
      gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
      gridLayoutGroup.constraintCount = 2;
      gridLayoutGroup.cellSize = new Vector2(scrollRectTransform.rect.size.x / 3f, scrollRectTransform.rect.size.y / 2f);
      gridLayoutGroup.spacing = new Vector2(0f, 0f);
      gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
    }
    else {
      scrollRect.vertical = true;
      scrollRect.horizontal = false;
      gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
      gridLayoutGroup.constraintCount = 2;
      gridLayoutGroup.cellSize = new Vector2(scrollRectTransform.rect.size.x / 2f, scrollRectTransform.rect.size.y / 3f);
      gridLayoutGroup.spacing = new Vector2(0f, 0f);
      gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
    }
    scrollRect.GetComponent<GameEngineSnapScrollView>().RebuildContent();
  }

  public override void OnMenuOpen () {
    base.OnMenuOpen();
    GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;
    OnScreenPropertiesChanged();
    // A value of 1 is the top of the vertical scroll range.
    scrollRect.verticalNormalizedPosition = 1.0f;
    GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Moregames:Show");
    // FixupScroll applies the layout and resets the scroll position again 0.1 s later.
    Invoke("FixupScroll", 0.1f);
  }

  public void FixupScroll () {
    OnScreenPropertiesChanged();
    scrollRect.verticalNormalizedPosition = 1.0f;
  }

  public override void OnMenuOpened () {
    GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner();
    base.OnMenuOpened();
  }

  public override void OnMenuClosed () {
    base.OnMenuClosed();
    // Balances the += in OnMenuOpen. Without it, a closed menu keeps reacting to screen changes,
    // and repeated opens add duplicate handlers.
    GameEngine.screenPropertiesChanged -= OnScreenPropertiesChanged;
  }
  private void Close () {
    GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(show: false);
    GameEngineMenuManager.menuManager.PopMenu();
  }
  public void OnCloseClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click();
    Close();
  }
  /// <summary>
  /// Plays this menu's own AudioSource rather than the shared click sound.
  /// </summary>
  public void OnGetItClicked (string url) {
    audioSource.Play();
    Application.OpenURL(url);
  }
  public void OnTrailersClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click();
    Application.OpenURL("https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID");
  }
  public void OnFacebookClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click();
    Application.OpenURL("https://www.facebook.com/ExampleGameStudio");
  }
  public void EnsureVisible (GameEngineMoreGamesEntry entry) {
    scrollRect.GetComponent<GameEngineSnapScrollView>().EnsureVisible(entry.transform);
  }
}
