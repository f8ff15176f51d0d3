/*
 * Builds UI navigation links between the active direct children of content. RebuildNavigation
 * first refreshes focusableNodes, then links each node up, down, left and right. The links form a
 * grid when content has a GameEngineFlowLayoutGroup and a vertical list otherwise. Each link is
 * set on every GameEngineFocusable under a node, and its target is the Selectable chosen by
 * GetFocusable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineNavigatableContent : MonoBehaviour {
  public RectTransform content;
  [HideInInspector]
  public List<Transform> focusableNodes;

  public virtual void Awake () {
    if (content == null) {
      Debug.LogError("Warning: content of GameEngineNavigatableContent not set");
    }
  }
  /// <summary>
  /// A GameEngineFocusableSelect on the node decides which Selectable receives focus. Otherwise the
  /// node's own Selectable is used, or null if it has none.
  /// </summary>
  public Selectable GetFocusable (Transform rect) {
    GameEngineFocusableSelect focusableSelect = rect.GetComponent<GameEngineFocusableSelect>();
    if (focusableSelect) {
      return focusableSelect.GetFocusable();
    }
    return rect.GetComponent<Selectable>();
  }
  /// <summary>
  /// The index overloads need focusableNodes filled by RebuildFocusableNodesList and silently do
  /// nothing when an index is out of range. The list loop relies on this for the first node's up
  /// link and the last node's down link.
  /// </summary>
  public virtual void SetNavigationDown (int from, int to) {
    if (from < 0 || from >= focusableNodes.Count) {
      return;
    }
    if (to < 0 || to >= focusableNodes.Count) {
      return;
    }
    Transform fromNode = focusableNodes[from];
    Transform toNode = focusableNodes[to];
    SetNavigationDown(fromNode, GetFocusable(toNode));
  }
  public virtual void SetNavigationDown (int from, Selectable selectable) {
    if (from < 0 || from >= focusableNodes.Count) {
      return;
    }
    Transform fromNode = focusableNodes[from];
    SetNavigationDown(fromNode, selectable);
  }
  /// <summary>
  /// Acts only if the transform itself carries a GameEngineFocusable. The link is then set on it
  /// and on every GameEngineFocusable below it.
  /// </summary>
  public virtual void SetNavigationDown (Transform selectable, int to) {
    GameEngineFocusable focusable = selectable.GetComponent<GameEngineFocusable>();
    if (focusable == null) {
      return;
    }
    if (to < 0 || to >= focusableNodes.Count) {
      return;
    }
    Transform toNode = focusableNodes[to];
    SetNavigationDown(focusable.GetComponent<Transform>(), GetFocusable(toNode));
  }
  public virtual void SetNavigationUp (int from, int to) {
    if (from < 0 || from >= focusableNodes.Count) {
      return;
    }
    if (to < 0 || to >= focusableNodes.Count) {
      return;
    }
    Transform fromNode = focusableNodes[from];
    Transform toNode = focusableNodes[to];
    SetNavigationUp(fromNode, GetFocusable(toNode));
  }
  public virtual void SetNavigationUp (int from, Selectable selectable) {
    if (from < 0 || from >= focusableNodes.Count) {
      return;
    }
    Transform fromNode = focusableNodes[from];
    SetNavigationUp(fromNode, selectable);
  }
  public virtual void SetNavigationUp (Selectable selectable, int to) {
    GameEngineFocusable focusable = selectable.GetComponent<GameEngineFocusable>();
    if (focusable == null) {
      return;
    }
    if (to < 0 || to >= focusableNodes.Count) {
      return;
    }
    Transform toNode = focusableNodes[to];
    SetNavigationUp(focusable.GetComponent<RectTransform>(), GetFocusable(toNode));
  }
  /// <summary>
  /// Sets the link on every GameEngineFocusable in rect's hierarchy, rect included.
  /// GetComponentsInChildren skips inactive objects by default.
  /// </summary>
  public virtual void SetNavigationUp (Transform rect, Selectable next) {
    GameEngineFocusable[] componentsInChildren = rect.GetComponentsInChildren<GameEngineFocusable>();
    foreach (GameEngineFocusable gameEngineFocusable in componentsInChildren) {
      gameEngineFocusable.SetNavigationUp(next);
    }
  }
  public virtual void SetNavigationDown (Transform rect, Selectable next) {
    GameEngineFocusable[] componentsInChildren = rect.GetComponentsInChildren<GameEngineFocusable>();
    foreach (GameEngineFocusable gameEngineFocusable in componentsInChildren) {
      gameEngineFocusable.SetNavigationDown(next);
    }
  }
  public virtual void SetNavigationLeft (Transform rect, Selectable next) {
    GameEngineFocusable[] componentsInChildren = rect.GetComponentsInChildren<GameEngineFocusable>();
    foreach (GameEngineFocusable gameEngineFocusable in componentsInChildren) {
      gameEngineFocusable.SetNavigationLeft(next);
    }
  }
  public virtual void SetNavigationRight (Transform rect, Selectable next) {
    GameEngineFocusable[] componentsInChildren = rect.GetComponentsInChildren<GameEngineFocusable>();
    foreach (GameEngineFocusable gameEngineFocusable in componentsInChildren) {
      gameEngineFocusable.SetNavigationRight(next);
    }
  }
  public virtual void RebuildFocusableNodesList () {
    focusableNodes = new List<Transform>();
    // Only direct children count, and only those that are themselves active, so hidden entries are
    // left out and indices follow the visible order.
    foreach (Transform item in content) {
      if (item.gameObject.activeSelf) {
        focusableNodes.Add(item);
      }
    }
  }
  public virtual void RebuildNavigation () {
    RebuildFocusableNodesList();
    GameEngineFlowLayoutGroup flowLayout = content.GetComponent<GameEngineFlowLayoutGroup>();
    if (flowLayout != null) {
      // A columnCount of zero or less leaves all links untouched after the list is refreshed.
      int columnCount = flowLayout.columnCount;
      if (columnCount <= 0) {
        return;
      }
      for (int i = 0; i < focusableNodes.Count; i++) {
        // Up and down move a whole row, clamped at the ends. With 3 columns, node 1 goes up to
        // node 0, and with 7 nodes, node 5 goes down to node 6.
        SetNavigationUp(focusableNodes[i].transform, GetFocusable(focusableNodes[Mathf.Max(0, i - columnCount)]));
        SetNavigationDown(focusableNodes[i].transform, GetFocusable(focusableNodes[Mathf.Min(focusableNodes.Count - 1, i + columnCount)]));
        // A right link is set only when the next column index is larger, meaning the node is not
        // in the last column; a left link only when it is not in the first. With 3 columns, node 2
        // gets a left link to node 1 but no right link, and node 3 gets a right link to node 4 but
        // no left link. The last node's right link clamps to itself, and a single column gets no
        // side links.
        int column = i % columnCount;
        int nextColumn = (i + 1) % columnCount;
        int previousColumn = (i - 1 + columnCount) % columnCount;
        if (nextColumn > column) {
          SetNavigationRight(focusableNodes[i].transform, GetFocusable(focusableNodes[Mathf.Min(focusableNodes.Count - 1, i + 1)]));
        }
        if (previousColumn < column) {
          SetNavigationLeft(focusableNodes[i].transform, GetFocusable(focusableNodes[Mathf.Max(0, i - 1)]));
        }
      }
    }
    else {
      // Without a flow layout, the children form a vertical list: each node links down to the next
      // and up to the previous.
      for (int j = 0; j < focusableNodes.Count; j++) {
        SetNavigationDown(j, j + 1);
        SetNavigationUp(j, j - 1);
      }
    }
  }
}
public class GameEngineChatFriend {
  public string userID;
  public int onlineStatus;
}
