/*
 * Presents one event card in the online challenges menu. Assigning eventConfiguration fills the
 * logo, game mode badge, prize, fee, XP, promotion badge and hole list, then decides whether to
 * offer a rewarded video and what rank and prize to show. Rank and prize come from cached
 * leaderboard entries; UpdateLeaderboard fetches fresh ones, notifies menuOnlineChallenges and
 * redraws. Each frame the card fades by its horizontal distance from the viewport centre, and its
 * buttons hand off to menuOnlineChallenges, the audio click and the ads service.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelEventNode : MonoBehaviour {
  [HideInInspector]
  public int panelNodeIndex;

  public Image imageLogo;
  public Text labelEventName;
  public Text labelLevelName;
  public Text labelPrize;
  public Text labelFee;
  public Text labelPlayersOnline;
  public Text labelXPWin;
  public Text labelXPLose;
  public Text labelPlayers;
  public Text labelRegion;
  public Button buttonEventNode;
  public Button buttonInfo;
  public Button buttonNextEvent;
  public Button buttonPrevEvent;
  public RectTransform panelWatchVideo;
  public GameEnginePlayerAccountCurrencyLabelRepresentation labelWatchVideoPrice;
  public GameEngineItemDefinition itemFreeCoinsVideo;

  public RectTransform panelHole;
  public Text labelHole;

  public RectTransform panelLocked;
  public Text labelRankLocked;

  public Image imageGameMode;
  public DateTime nextReset;

  public string badgeText;

  public RectTransform panelBadge;
  public Text labelBadge;

  public GameModeDefinition gameModeDefinition;

  public RectTransform viewport;
  public RectTransform rectTransform;
  public CanvasGroup canvasGroup;

  public MenuOnlineChallenges menuOnlineChallenges;

  public RectTransform panelRank;
  public RectTransform panelPrize;
  public RectTransform panelEventStats;
  public Text labelEventRank;
  public Text labelEventPrizeFront;
  public Text labelEventPrizeBack;
  public GameEnginePlayerAccountCurrencyLabelRepresentation labelEventPrize;

  private EventConfiguration eventConfiguration_;

  /// <summary>
  /// Setting this populates the card. The setter reads eventDefinition directly, so the
  /// configuration and its definition must both be present.
  /// </summary>
  public EventConfiguration eventConfiguration {
    get {
      return eventConfiguration_;
    }

    set {
      eventConfiguration_ = value;

      if (eventConfiguration_.eventDefinition.spriteLogo != null) {
        imageLogo.sprite = eventConfiguration_.eventDefinition.spriteLogo;
      }

      // Hidden first so that a mode without a badge sprite leaves no icon from an earlier event.
      imageGameMode.gameObject.SetActive (false);
      GameModeDefinition gameModeDefinition = GameEngineSingleton<GameProfile>.Instance.GetGameModeDefinition (eventConfiguration_.eventDefinition.eventGameMode);
      if (gameModeDefinition != null && gameModeDefinition.gameModeBadge != null) {
        imageGameMode.gameObject.SetActive (true);
        imageGameMode.sprite = gameModeDefinition.gameModeBadge;
      }

      labelEventName.text = eventConfiguration_.eventDefinition.eventName;
      labelPrize.text = eventConfiguration_.Prize.ToString ("N0");
      labelFee.text = eventConfiguration_.Fee.ToString ("N0");
      labelXPWin.text = "+" + eventConfiguration_.XPWin + " XP Win";
      labelXPLose.text = "+" + eventConfiguration_.XPLose + " XP Lose";

      panelBadge.gameObject.SetActive (false);
      if (!string.IsNullOrEmpty (eventConfiguration_.PromotionText)) {
        panelBadge.gameObject.SetActive (true);
        labelBadge.text = eventConfiguration_.PromotionText;
      }

      labelPlayers.text = string.Empty;
      // The player count text is cleared, and its visibility follows the title data's network
      // setting.
      labelPlayers.gameObject.SetActive (GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.ShowPlayerCount);

      labelRankLocked.text = "Rank " + eventConfiguration_.LockRank;

      // Tees are zero-based indices shown one-based: tees {0, 2} give "Hole: 1, 3".
      if (eventConfiguration.Tees.Count > 0) {
        panelHole.gameObject.SetActive (true);
        labelHole.text = "Hole: ";

        bool first = true;
        foreach (var tee in eventConfiguration.Tees) {
          if (first) {
            labelHole.text += string.Empty + (tee + 1);
          } else {
            labelHole.text += ", " + (tee + 1);
          }
          first = false;
        }
      } else {
        panelHole.gameObject.SetActive (false);
      }

      // These run last because they read the fee, the prize list and the leaderboard of the
      // configuration just stored.
      UpdateVideoWatch ();

      Refresh ();
    }
  }

  private bool isLocked_;
  
  /// <summary>
  /// Setting this also shows or hides the lock overlay to match.
  /// </summary>
  public bool isLocked {
    get {
      return isLocked_;
    }

    set {
      isLocked_ = value;
      panelLocked.gameObject.SetActive (isLocked_);
    }
  }

  public void Refresh () {
    UpdateEventStats ();
  }

  public void Awake () {
    labelRegion.text = string.Empty;
    labelPlayers.text = string.Empty;
    panelBadge.gameObject.SetActive (false);

    // Cached for Update, which reads its rect every frame.
    rectTransform = this.GetComponent<RectTransform> ();
  }

  public void Update () {
    if (viewport != null) {
      var width = rectTransform.rect.width;
      var distanceToCenter = Mathf.Abs (rectTransform.position.x - viewport.position.x);
      // Alpha falls linearly with distance from the viewport centre, with a floor of 0.3. A width
      // of 400 and a distance of 100 give 0.75; a distance of 280 or more gives 0.3.
      var value = Mathf.Max (0.3f, 1f - 1f / width * distanceToCenter);
      canvasGroup.alpha = value;
    }
  }

  public void OnInfoClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click ();
  }

  public void OnNextEventClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click ();
    menuOnlineChallenges.SelectNextEvent ();
  }

  public void OnPrevEventClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click ();
    menuOnlineChallenges.SelectPrevEvent ();
  }

  /// <summary>
  /// Requests fresh entries for this event's leaderboard. On success the menu is told first, then
  /// rank and prize are redrawn from the updated cache; errors are ignored.
  /// </summary>
  public void UpdateLeaderboard (bool scrollToTop = true) {
    GameEngineSingleton<PlayerAccount>.Instance.GetLeaderboardEntries (
      eventConfiguration.Leaderboard,
      true,
      (result) => {
        // The reply arrives after the request call has returned, so the same guard as in
        // UpdateEventStats is checked again before the menu is touched.
        if (eventConfiguration == null || panelEventStats == null) {
          return;
        }

        menuOnlineChallenges.LeaderboardUpdated (this, scrollToTop);

        UpdateEventStats ();

      },
      (error) => {

      }
    );
  }

  /// <summary>
  /// The stats and rank panels start hidden and are shown only when the data below supports them,
  /// so a redraw never keeps an old rank.
  /// </summary>
  public void UpdateEventStats () {
    if (eventConfiguration == null || panelEventStats == null) {
      return;
    }

    // -1 means there is no player entry; it fails the position > 0 test below and selects the
    // teaser branch.
    var position = -1;
    panelEventStats.gameObject.SetActive (false);
    panelRank.gameObject.SetActive (false);
    var results = GameEngineSingleton<PlayerAccount>.Instance.GetCachedLeaderboardEntries (eventConfiguration.Leaderboard);
    if (results != null) {
      if (results.playerEntry != null) {
        panelEventStats.gameObject.SetActive (true);
        panelRank.gameObject.SetActive (true);
        position = results.playerEntry.position;
        labelEventRank.text = string.Empty + position;
      }
    }

    if (eventConfiguration.Prizes != null && eventConfiguration.Prizes.Count > 0) {
      panelEventStats.gameObject.SetActive (true);
      panelPrize.gameObject.SetActive (true);

      // With 5 prizes and rank 3, Prizes[2] is shown with no framing text; rank 7, or no rank at
      // all, falls through to the teaser.
      if (position > 0 && ((position - 1) < eventConfiguration.Prizes.Count)) {
        ShowEventPrizes (true);
        labelEventPrize.SetVirtualCurrency ("CN", eventConfiguration.Prizes[position - 1]);
        labelEventPrizeFront.text = string.Empty;
        labelEventPrizeBack.text = string.Empty;
      } else {
        // The teaser advertises the top prize and stays hidden when that prize is zero or less.
        var show = eventConfiguration.Prizes[0] > 0;
        ShowEventPrizes (show);
        if (show) {
          labelEventPrizeFront.text = "Rank up to win up to";
          labelEventPrizeBack.text = "in this event";
          labelEventPrize.SetVirtualCurrency ("CN", eventConfiguration.Prizes[0]);
        }
      }
    } else {
      panelPrize.gameObject.SetActive (false);
    }
  }

  private void ShowEventPrizes (bool show) {
    labelEventPrizeFront.gameObject.SetActive (show);
    labelEventPrizeBack.gameObject.SetActive (show);
    labelEventPrize.gameObject.SetActive (show);
  }


  public void OnEventStatsClicked () {
    menuOnlineChallenges.OnEventInfoClicked ();
  }

  /// <summary>
  /// The video offer appears only when the event allows it and the player's coins are below the
  /// fee. A fee of 500 with 300 coins shows it; 500 coins hides it.
  /// </summary>
  public void UpdateVideoWatch () {
    panelWatchVideo.gameObject.SetActive (false);
    if (eventConfiguration.ShowVideoButton) {
      var show = false;
      int eventFee = eventConfiguration.Fee;
      int coins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
      if (coins < eventFee) {
        show = true;
      }
      if (show) {
        panelWatchVideo.gameObject.SetActive (true);
        labelWatchVideoPrice.SetVirtualCurrency (itemFreeCoinsVideo.bundledVirtualCurrencies);
      }
    }
  }

  public void OnWatchVideoClicke () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click ();
    GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo (
      OnVideoWatched
    );
  }

  /// <summary>
  /// Runs as the rewarded-video callback. It logs the currency for analytics, then grants the item
  /// behind a spinner, which is hidden on both success and error. On success UpdateVideoWatch
  /// compares coins with the fee again, so the offer disappears once the player can pay.
  /// </summary>
  public void OnVideoWatched () {
    GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency (itemFreeCoinsVideo, "Offer");
    menuOnlineChallenges.ShowSpinner ();
    GameEngineSingleton<PlayerAccount>.Instance.GrantItem (
      itemFreeCoinsVideo,
      (result) => {
        UpdateVideoWatch ();
        menuOnlineChallenges.HideSpinner ();
      },
      (error) => {
        menuOnlineChallenges.HideSpinner ();
      }
    );
  }
}
