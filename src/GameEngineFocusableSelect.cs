using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Names the Selectable that gets the focus when navigation reaches this node.
/// </summary>
public class GameEngineFocusableSelect : MonoBehaviour
{
	public Selectable focusable;

	/// <summary>
	/// ifActiveOnly: null unless the Selectable is active in the hierarchy.
	/// </summary>
	public virtual Selectable GetFocusable(bool ifActiveOnly = false)
	{
		if (ifActiveOnly && (focusable == null || !focusable.gameObject.activeInHierarchy))
			return null;
		return focusable;
	}
}
