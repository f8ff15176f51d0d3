using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry in the event list. It shows time left, the lock state and the new/updated badges.
/// </summary>
public class EventCollectionButton : MonoBehaviour
{
	public Text labelEventName;
	public Text labelEventTime;
	public Image imageSelected;

	public EventCollection eventCollection;
	public PanelEventCollections panelEventCollections;

	public RectTransform panelLocked;
	public RectTransform panelLockedShutImage;
	public Text labelLockedRank;
	public GameEnginePlayerAccountCurrencyLabelRepresentation labelLockedCurrency;
	public Image imageSpinner;
	public RectTransform panelNew;
	public RectTransform panelUpdated;
	public Image imageButton;

	public RectTransform panelUpdating;

	public RectTransform panelEventDetails;

    public int DEBUG_ForceExpireOffset = 0;

    // -----------------------------------------------------------------------------------
    // SetEventCollection
    // -----------------------------------------------------------------------------------
    public void SetEventCollection(EventCollection eventCollection_)
	{
		eventCollection = eventCollection_;
		labelEventName.text = eventCollection.Name;

		imageSelected.gameObject.SetActive(false);

		// The button's own Image is fetched again here, which replaces any value assigned in the
		// Inspector.
		imageButton = GetComponent<Image>();
	}

	// -----------------------------------------------------------------------------------
	// UpdateEventCollection
	// -----------------------------------------------------------------------------------
	public void UpdateEventCollection()
	{
		string textTimeLeftUntilReset;
		// The details are shown only while time remains and the collection has not expired.
		// Otherwise the entry shows as updating.
		if (eventCollection.GetTimeUntilExpiration(eventCollection.ResetNext, out textTimeLeftUntilReset) > 0 && !eventCollection.HasExpired())
		{
			labelEventTime.text = textTimeLeftUntilReset;
			panelEventDetails.gameObject.SetActive(true);
			panelUpdating.gameObject.SetActive(false);

			GameEnginePlayerAccountTitleDataEventCollection.LockRule lockRule;
			if (eventCollection.IsLocked(out lockRule))
			{
				// Show as locked
				panelLocked.gameObject.SetActive(true);
				panelLockedShutImage.gameObject.SetActive(true);

				labelLockedCurrency.gameObject.SetActive(false);
				labelLockedRank.gameObject.SetActive(false);

				// Only the Rank and Coins lock families have a label. Any other family shows the
				// shut panel with no text.
				switch (lockRule.Family)
				{
					case "Rank":
						labelLockedRank.gameObject.SetActive(true);
						labelLockedRank.text = "RANK " + lockRule.Value;
						break;
					case "Coins":
						labelLockedCurrency.gameObject.SetActive(true);
						labelLockedCurrency.SetVirtualCurrency("CN", lockRule.Value);
						break;
				}

				// Hide time
				labelEventTime.text = string.Empty;
			}
			else
			{
				panelLocked.gameObject.SetActive(false);
			}
		}
		else
		{
			panelEventDetails.gameObject.SetActive(false);
			panelUpdating.gameObject.SetActive(true);
			// An expired entry also activates the locked panel, so IsLocked returns true for it.
			panelLocked.gameObject.SetActive(true);
			panelLockedShutImage.gameObject.SetActive(false);
		}

		// A locked or expired entry makes the button image fully transparent.
		if (panelLocked.gameObject.activeSelf)
		{
			imageButton.color = new Color(1, 1, 1, 0);
		}
		else
		{
			imageButton.color = new Color(1, 1, 1, 1);
		}

		// If the selected entry has become locked, selection moves to the first entry that can
		// still be selected.
		if (IsLocked() && IsSelected())
		{
			panelEventCollections.OnEventCollectionSelectFirstSelectable();
		}

		panelNew.gameObject.SetActive(false);
		if (!IsLocked() && !eventCollection.IsDisabled())
		{
			panelNew.gameObject.SetActive(eventCollection.IsNew());
		}

		panelUpdated.gameObject.SetActive(false);
		// The "updated" badge never appears together with the "new" badge, because "new" takes
		// priority.
		if (!IsLocked() && !eventCollection.IsDisabled() && !panelNew.gameObject.activeSelf)
		{
			panelUpdated.gameObject.SetActive(eventCollection.IsNewerThanLastPlayedResetTime());
		}
	}

	// -----------------------------------------------------------------------------------
	// IsLocked
	// -----------------------------------------------------------------------------------
	public bool IsLocked()
	{
		// The lock state is read from the panel, so it is only valid after UpdateEventCollection
		// has run.
		return panelLocked.gameObject.activeSelf;
	}

    public bool HasExpired()
    {
        return panelUpdating.gameObject.activeSelf;
    }

	// -----------------------------------------------------------------------------------
	// Update
	// -----------------------------------------------------------------------------------
	public void Update()
	{
		if (IsLocked())
		{
			// Turns the spinner half a revolution per second, clockwise.
			imageSpinner.transform.Rotate(new Vector3(0, 0, -360.0f * (Time.deltaTime / 2.0f)));
		}
	}

	// -----------------------------------------------------------------------------------
	// IsSelectable
	// -----------------------------------------------------------------------------------
	public bool IsSelectable()
	{
		if (IsLocked())
		{
			return false;
		}
		return true;
	}

	// -----------------------------------------------------------------------------------
	// IsSelected
	// -----------------------------------------------------------------------------------
	public bool IsSelected()
	{
		return imageSelected.gameObject.activeSelf;
	}

	// -----------------------------------------------------------------------------------
	// Select
	// -----------------------------------------------------------------------------------
	public void Select(bool select)
	{
		imageSelected.gameObject.SetActive(select);
	}

	// -----------------------------------------------------------------------------------
	// OnSelect
	// -----------------------------------------------------------------------------------
	public void OnSelect()
	{
		panelEventCollections.OnEventCollectionSelect(this);
	}

	// -----------------------------------------------------------------------------------
	// OnClicked
	// -----------------------------------------------------------------------------------
	public void OnClicked()
	{
		// Clicking a locked entry opens its info instead of selecting it.
		if (panelLocked.gameObject.activeSelf)
		{
			panelEventCollections.menuOnlineChallenges.OnEventCollectionInfoClicked(eventCollection);
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click();
			OnSelect();
		}
	}

	public void OnInfoClicked()
	{
		panelEventCollections.menuOnlineChallenges.OnEventCollectionInfoClicked(eventCollection);
	}
}
