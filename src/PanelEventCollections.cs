/*
 * Builds and maintains the event collection buttons under this transform for the online challenges
 * menu. While the menu is open it rebuilds the whole list whenever the account raises
 * onEventCollectionsUpdated and refreshes every button twice a second. OnMenuOpened and
 * OnMenuClose must be called in pairs so the repeating invoke and the static event handler don't
 * outlive the menu. Selection goes through OnEventCollectionSelect, which deselects the other
 * buttons and forwards the choice to the menu. Every child is expected to carry an
 * EventCollectionButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelEventCollections : MonoBehaviour
{
/* Fields */
	public MenuOnlineChallenges menuOnlineChallenges;
	public EventCollectionButton prefabEventCollectionButton;
	public bool isUpdating;
	public GameEngineScrollView scrollView;

/* Methods */
	public void Awake()
	{
		// Removes any children already in the scene so only built buttons remain.
		GameEngineMisc.DestroyChildGameObjects(transform);
	}

	public void OnMenuOpened()
	{
		InvokeRepeating("UpdateEventCollections", 0.5f, 0.5f);
		// The event is static, so the matching removal in OnMenuClose is what stops rebuilds after
		// the menu closes.
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated += BuildEventCollection;
	}

	public void OnMenuClose()
	{
		CancelInvoke("UpdateEventCollections");
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated -= BuildEventCollection;
	}

/* Methods */
	public EventCollectionButton FindFirstSelectableEventCollection()
	{
		// Returns the first selectable button in child order, or null if none is selectable.
		foreach (Transform child in transform)
		{
			EventCollectionButton eventCollectionButton = child.GetComponent<EventCollectionButton>();
			if (eventCollectionButton.IsSelectable())
			{
				return eventCollectionButton;
			}
		}
		return null;
	}

	public void BuildEventCollection()
	{
		EventCollectionButton lastPlayedEventCollectionButton = null;
		EventCollectionButton firstEventCollectionButton = null;
		GameEngineMisc.DestroyChildGameObjects(transform);
		foreach (EventCollection eventCollection in GameEngineSingleton<PlayerAccount>.Instance.titleData.EventCollections)
		{
			if (eventCollection.IsDisabled())
			{
				continue;
			}

			// An expired collection still gets a button; it only asks the menu to fetch inventory
			// for its reward.
			if (eventCollection.HasJustExpired())
			{
				menuOnlineChallenges.EnableInventoryFetchForReward();
			}

			EventCollectionButton eventCollectionButton = GameObject.Instantiate(prefabEventCollectionButton.gameObject, transform).GetComponent<EventCollectionButton>();
			// Each button's right navigation leads into the events scroll view.
			eventCollectionButton.GetComponent<GameEngineFocusable>().SetNavigationRight(menuOnlineChallenges.scrollViewEvents.GetComponent<Selectable>());
			eventCollectionButton.panelEventCollections = this;
			eventCollectionButton.SetEventCollection(eventCollection);
			eventCollectionButton.UpdateEventCollection();

			if (firstEventCollectionButton == null)
			{
				firstEventCollectionButton = eventCollectionButton;
			}

			// Only the first button whose collection name matches the profile's last played
			// collection is kept.
			if (lastPlayedEventCollectionButton == null)
			if (GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection() == eventCollection.Name)
			{
				lastPlayedEventCollectionButton = eventCollectionButton;
			}
		}

		// With a pending challenge, the first button whose collection holds the requested
		// UniqueEventID decides the outcome: if it is not selectable the challenge is declined
		// with a locked or not playable reason and cleared; otherwise that button wins selection
		// over the last played one.
		if (menuOnlineChallenges.challengeRequest != null)
		{
			foreach (Transform child in transform)
			{
				EventCollectionButton eventCollectionButton = child.GetComponent<EventCollectionButton>();
				EventConfiguration eventConfiguration = eventCollectionButton.eventCollection.GetEventConfigurationForUniqueEventID((string)menuOnlineChallenges.challengeRequest.data["UniqueEventID"]);
				if (eventConfiguration != null)
				{
					if (!eventCollectionButton.IsSelectable())
					{
						if (eventCollectionButton.IsLocked())
						{
							GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(menuOnlineChallenges.challengeRequest, "Event is locked for opponent");
						}
						else
						{
							GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(menuOnlineChallenges.challengeRequest, "Event is not playable for opponent");
						}
						menuOnlineChallenges.challengeRequest = null;
					}
					else
					{
						lastPlayedEventCollectionButton = eventCollectionButton;
					}
					break;
				}
			}
		}

		// Selection order: challenge or last played button, then the first button built, which is
		// checked for selectability itself rather than searched; otherwise the menu is told
		// nothing is selected.
		if (lastPlayedEventCollectionButton != null && lastPlayedEventCollectionButton.IsSelectable())
		{
			lastPlayedEventCollectionButton.OnSelect();
		}
		else
		if (firstEventCollectionButton != null && firstEventCollectionButton.IsSelectable())
		{
			firstEventCollectionButton.OnSelect();
		}
		else
		{
			menuOnlineChallenges.OnEventCollectionSelect(null);
		}

		// Navigation is rebuilt once all buttons exist; scrolling to the top comes before
		// EnsureVisible so the selected button stays in view.
		scrollView.RebuildNavigation();
		scrollView.Scroll(GameEngineScrollView.ScrollTo.Top);

		if (menuOnlineChallenges.selectedEventCollectionButton != null)
		{
			scrollView.EnsureVisible(menuOnlineChallenges.selectedEventCollectionButton.gameObject);
		}

		if (menuOnlineChallenges.selectedEventCollectionButton != null)
		{
			// The events list's left navigation leads back to the selected button, or is cleared
			// when none is selected.
			menuOnlineChallenges.scrollViewEvents.GetComponent<GameEngineFocusable>().SetNavigationLeft(menuOnlineChallenges.selectedEventCollectionButton.GetComponent<Selectable>());
		}
		else
		{
			menuOnlineChallenges.scrollViewEvents.GetComponent<GameEngineFocusable>().SetNavigationLeft(null);
		}
	}

	/// <summary>
	/// Called every 0.5 s; after refreshing each button, if nothing is selected it selects the
	/// first selectable one, so a button that became selectable gets picked up.
	/// </summary>
	public void UpdateEventCollections()
	{
		EventCollectionButton firstEventCollectionButton = null;
		foreach (Transform child in transform)
		{
			EventCollectionButton eventCollectionButton = child.GetComponent<EventCollectionButton>();

			if (firstEventCollectionButton == null)
			{
				firstEventCollectionButton = eventCollectionButton;
			}
			eventCollectionButton.UpdateEventCollection();
		}

		if (menuOnlineChallenges.selectedEventCollectionButton == null)
		{
			EventCollectionButton eventCollectionButton = FindFirstSelectableEventCollection();
			if (eventCollectionButton != null)
			{
				eventCollectionButton.OnSelect();
			}
		}
	}

	public void OnEventCollectionSelect(EventCollectionButton eventCollectionButton)
	{
		foreach (Transform child in transform)
		{
			EventCollectionButton eventCollectionButton_ = child.GetComponent<EventCollectionButton>();
			// The given button is left as it is and every other child is deselected; passing null
			// deselects them all.
			if (eventCollectionButton_ == eventCollectionButton)
			{
			}
			else
			{
				eventCollectionButton_.Select(false);
			}
		}

		menuOnlineChallenges.OnEventCollectionSelect(eventCollectionButton);
	}

	public void OnEventCollectionSelectFirstSelectable()
	{
		// Walks the children in order, deselecting non-selectable ones until the first selectable,
		// which is selected; buttons after it are left untouched.
		foreach (Transform child in transform)
		{
			EventCollectionButton eventCollectionButton = child.GetComponent<EventCollectionButton>();
			if (eventCollectionButton.IsSelectable())
			{
				eventCollectionButton.OnSelect();
				return;
			}
			else
			{
				eventCollectionButton.Select(false);
			}
		}

		menuOnlineChallenges.OnEventCollectionSelect(null);
	}
}
