/*
 * Shows an event's name and a prize table with one row per prize, then fills player names from the
 * cached leaderboard. SetEventConfiguration must run first: it rebuilds the rows and sets
 * eventConfiguration and maxRank, which UpdateLeaderboard uses to map leaderboard positions onto
 * rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelEventInfo : MonoBehaviour {
  public Text labelEventName;
  public EventPrizeMoney prefabPrizeMoney;
  public GameEngineScrollView scrollViewTable;
  public ScrollRect scrollRectTable;

  /// <summary>
  /// One past the last prize rank; with 3 prizes it is 4.
  /// </summary>
  private int maxRank;
  private EventConfiguration eventConfiguration;

  public void SetEventConfiguration (EventConfiguration _eventConfiguration) {
    eventConfiguration = _eventConfiguration;

    labelEventName.text = eventConfiguration.eventCollection.Name + " - " + eventConfiguration.eventDefinition.eventName;

    // Removes old rows so that child index i always matches rank i + 1.
    GameEngineMisc.DestroyChildGameObjects (scrollRectTable.content.transform, true, true, true);
    int position = 1;

    foreach (var prize in eventConfiguration.Prizes) {
      EventPrizeMoney row = null;

      row = GameObject.Instantiate (prefabPrizeMoney.gameObject, scrollRectTable.content.transform).GetComponent<EventPrizeMoney> ();
      row.labelRank.text = string.Empty + position;
      // Each row shows its prize as a "CN" currency amount.
      row.labelPrize.SetVirtualCurrency ("CN", prize);
      row.labelName.text = "WAITING...";

      position++;
    }

    maxRank = position;
    scrollViewTable.Scroll (GameEngineScrollView.ScrollTo.Top, true);
  }


  public void UpdateLeaderboard () {
    GameEnginePlayerAccountLeaderboardResults results = GameEngineSingleton<PlayerAccount>.Instance.GetCachedLeaderboardEntries (eventConfiguration.Leaderboard);
    if (results != null) {
      // Every row is reset first so ranks missing from the new results don't keep stale names.
      foreach (Transform child in scrollRectTable.content.transform) {
        EventPrizeMoney row = child.GetComponent<EventPrizeMoney> ();
        row.labelName.text = "WAITING...";
      }
      foreach (var entry in results.entries) {
        // Positions are 1-based, so rank 2 lands on child index 1, and ranks past the prize list
        // are ignored.
        if (entry.position < maxRank) {
          EventPrizeMoney row = scrollRectTable.content.transform.GetChild (entry.position - 1).GetComponent<EventPrizeMoney> ();
          row.labelName.text = entry.userDisplayName;
        }
      }
    }
  }
}
