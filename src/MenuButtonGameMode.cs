using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for a game-mode button. Subclasses set their texts in Start and their lock rules in
/// OnUpdate.
/// </summary>
public class MenuButtonGameMode : MonoBehaviour
{
	protected GameProfile gameProfile;
	protected Button button;

	public MenuGameMode menuGameMode;
	public Menu menuToOpen;

	public bool hideIfLocked;
	public bool disableIfLocked;
	public bool lockIfOffline;

	public string slidingTextOnline;
	public string slidingTextOffline;
	public Text labelSlidingText;
	public bool isEnabled;

	CanvasGroup canvasGroup;

    public GameModeBadge promotionBadge;

    public int autoPlayWeight = 1;

    // -----------------------------------------------------------------------------------
    // Start
    // -----------------------------------------------------------------------------------
    public virtual void Start()
	{
		gameProfile = GameEngineSingleton<GameProfile>.Instance;
		button = GetComponent<Button>();
		button.onClick.AddListener(OnClicked);

		// canvasGroup may be null. EnableItem checks it before use.
		canvasGroup = GetComponent<CanvasGroup>();

		isEnabled = true;
	}

	// -----------------------------------------------------------------------------------
	// UpdateSlidingText
	// -----------------------------------------------------------------------------------
	public virtual void UpdateSlidingText()
	{
		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
			if (labelSlidingText != null)
			{
				labelSlidingText.text = slidingTextOnline;
			}
		}
		else
		{
			if (labelSlidingText != null)
			{
				labelSlidingText.text = slidingTextOffline;
			}
		}
	}

	// -----------------------------------------------------------------------------------
	// OnClicked
	// -----------------------------------------------------------------------------------
	public virtual void OnClicked()
	{
		if (menuToOpen != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click();
			GameEngineMenuManager.menuManager.ShowMenu(menuToOpen);
		}
	}

	// -----------------------------------------------------------------------------------
	// OnUpdate
	// -----------------------------------------------------------------------------------
	public virtual void OnUpdate()
	{
        if (promotionBadge != null)
        {
            promotionBadge.Configure();
        }

		UpdateSlidingText();
		// Both branches enable the item.
		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
            EnableItem();
        }
        else
		{
			EnableItem();
		}
	}

	#region disable item
	public void DisableItem()
	{
		// Buttons flagged hideIfLocked are hidden, those flagged disableIfLocked are faded and made
		// non-interactable.
		if (hideIfLocked)
		{
			gameObject.SetActive(false);
		}
		else if (disableIfLocked)
		{
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 0.5f;
				canvasGroup.interactable = false;
			}
		}

		isEnabled = false;
	}
	#endregion

	#region enable item
	public void EnableItem()
	{
		// Only buttons flagged hideIfLocked or disableIfLocked are reactivated and made
		// interactable.
		if (hideIfLocked)
		{
			gameObject.SetActive(true);
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 1.0f;
				canvasGroup.interactable = true;
			}
		}
		else if (disableIfLocked)
		{
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 1.0f;
				canvasGroup.interactable = true;
			}
			gameObject.SetActive(true);
		}

		isEnabled = true;
	}
	#endregion

    /// <summary>
    /// Clicks the button only if it is enabled and its GameObject is itself active.
    /// </summary>
    public void TryAutoplay()
    {
        if (isEnabled)
        {
            if (gameObject.GetActive())
            {
                OnClicked();
            }
        }
    }

    public virtual void OnClose()
    {
    }
}
