using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gamepad focus links of the Selectable on the same object: SetNavigation* make its navigation
/// explicit and link it to the given neighbour (null: no move that way). While a menu has its
/// navigation disabled (disableNavigation, mode None) the links are still stored, and the mode the
/// menu restores (savedNavigation) becomes Explicit.
/// </summary>
public class GameEngineFocusable : MonoBehaviour
{
	[HideInInspector]
	public Navigation.Mode savedNavigation;
	[HideInInspector]
	public bool disableNavigation;
	/// <summary>
	/// Whether automatic navigation may move focus up/down from here; the first and last rows of a
	/// list turn them off so focus does not wrap around. Only explicit links move focus in this
	/// build, so nothing reads them.
	/// </summary>
	public bool upAuto = true;
	public bool downAuto = true;

	/// <summary>
	/// True for a live Selectable that can take focus.
	/// </summary>
	public static bool IsSelectable(Selectable selectable)
	{
		return selectable != null && selectable.IsActive() && selectable.IsInteractable();
	}

	public void SetNavigationUp(Selectable selectable)
	{
		Navigation nav = BeginNavigation();
		nav.selectOnUp = selectable;
		EndNavigation(nav);
	}

	public void SetNavigationDown(Selectable selectable)
	{
		Navigation nav = BeginNavigation();
		nav.selectOnDown = selectable;
		EndNavigation(nav);
	}

	public void SetNavigationLeft(Selectable selectable)
	{
		Navigation nav = BeginNavigation();
		nav.selectOnLeft = selectable;
		EndNavigation(nav);
	}

	public void SetNavigationRight(Selectable selectable)
	{
		Navigation nav = BeginNavigation();
		nav.selectOnRight = selectable;
		EndNavigation(nav);
	}

	Navigation BeginNavigation()
	{
		return GetComponent<Selectable>().navigation;
	}

	void EndNavigation(Navigation nav)
	{
		if (disableNavigation)
			savedNavigation = Navigation.Mode.Explicit;
		else
			nav.mode = Navigation.Mode.Explicit;
		GetComponent<Selectable>().navigation = nav;
	}
}
