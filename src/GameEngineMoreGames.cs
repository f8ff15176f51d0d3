/*
 * Holds the list of other games shown in the more-games menu, each with per-platform store and
 * trailer links, and can sort the list by priority from the editor context menu.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class GameEngineMoreGamesDefinition {
  public string gameName;
  public int priority;
  public PlatformSpecificString storeLink;
  public PlatformSpecificString trailerLink;
  public string description;
  public Sprite previewSprite;
}

[ExecuteInEditMode]
[Prefab]
public class GameEngineMoreGames : GameEngineSingleton<GameEngineMoreGames> {
  public GameEngineMoreGamesDefinition[] definitions;

  [ContextMenu("Sort by Priority")]
  public void OnSort () {
    Array.Sort(definitions, SortArray);
  }
  /// <summary>
  /// Puts higher priority first. Array.Sort is not stable, so entries with equal priority may
  /// change order.
  /// </summary>
  public int SortArray (GameEngineMoreGamesDefinition a, GameEngineMoreGamesDefinition b) {
    if (a.priority == b.priority) {
      return 0;
    }
    if (a.priority > b.priority) {
      return -1;
    }
    return 1;
  }
}
