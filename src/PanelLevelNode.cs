/*
 * Shows one level card: name, logo, the rank needed and the entry fee, with a lock overlay when
 * the player's rank is below the level's lockRankFreeRide. Level names go through a static table
 * that the first Awake fills and all instances share, so Awake must have run before
 * levelDefinition is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PanelLevelNode : MonoBehaviour {
  public Image imageLogo;
  public Text labelLevelName;
  public Text labelLockRank;
  public Text labelFee;
  public RectTransform panelLocked;
  public Action onWatchVideoClicked;
  public RectTransform panelFee;
  public GameModeDefinition gameMode;
  public EventDefinition eventDefinition;

  private LevelDefinition levelDefinition_;

  /// <summary>
  /// Keys are level names from LevelDefinition. The indexer in the levelDefinition setter throws
  /// for a name that isn't listed.
  /// </summary>
  private static Dictionary<string, string> maps = new Dictionary<string, string>();

  public LevelDefinition levelDefinition {
    get {
      return levelDefinition_;
    }

    set {
      levelDefinition_ = value;

      if (levelDefinition_.logo != null) {
        imageLogo.sprite = levelDefinition_.logo;
      }

      labelLevelName.text = maps[levelDefinition_.levelName];
      labelLockRank.text = "Rank " + levelDefinition.lockRankFreeRide;
      labelFee.text = string.Empty + levelDefinition.fee.ToString ("N0");

      // Levels with a fee of 0 hide the fee panel.
      if (levelDefinition.fee == 0) {
        panelFee.gameObject.SetActive (false);
      } else {
        panelFee.gameObject.SetActive (true);
      }

      Refresh ();
    }
  }

  private bool isLocked_;

  /// <summary>
  /// When no user is logged in, the node is read and stored as unlocked whatever the rank.
  /// </summary>
  public bool isLocked {
    get {
      if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn ()) {
        return false;
      }

      return isLocked_;
    }

    set {
      if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn ()) {
        value = false;
      }

      isLocked_ = value;
      panelLocked.gameObject.SetActive (isLocked_);
    }
  }

  public void TestRefreshProgress () {
    Refresh ();
  }

  public void Refresh () {
    // The lock follows the player's current rank.
    isLocked = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank < levelDefinition.lockRankFreeRide;
  }

  public void Awake () {
    // Filled once per run because the dictionary is static; later instances skip this step.
    if (maps.Count == 0) {
      maps.Add ("Plaza", "广场");
      maps.Add ("Pool", "泳池");
      maps.Add ("Combination", "混合场");
      maps.Add ("The Wave", "波形场地");
      maps.Add ("Battle Arena", "竞技场");
      maps.Add ("Playground", "游乐场");
      maps.Add ("Workout", "训练场");
      maps.Add ("The Ramp", "坡道");
      maps.Add ("Parcours", "跑酷");
      maps.Add ("Halfpipe", "半管道");
      maps.Add ("Grand Theft", "迷你训练场");
      maps.Add ("Ramp Zone", "冲锋地带");

    }
    // Sets fixed header text on the descendant named LabelFeeHeader.
    var feeHeader = FindchildWithCondition.Instance.FindDescendant (this.transform, "LabelFeeHeader");
    feeHeader.GetComponent<Text> ().text = "入场费";
  }

  public void OnWatchVideoClicked () {
    if (onWatchVideoClicked != null) {
      onWatchVideoClicked ();
    }
  }
}
