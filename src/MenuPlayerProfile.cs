/*
 * Shows the signed-in player's profile along with the account-link buttons that fit. A guest sees
 * only the link button and a hint. Any other account sees unlink, plus a Facebook link where that
 * SDK is supported and the account is not already a Facebook one. While the menu is open it
 * listens for login and account-info events, repainting on each event and whenever a menu pushed
 * on top is popped.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using PlayFab.ClientModels;

public class MenuPlayerProfile : Menu
{
	public MenuLoginZendator menuLoginZendator;
	public Button buttonLinkToFacebook;
	public Button buttonLinkZendatorID;
	public Button buttonUnlinkZendatorID;
	public Text labelHint;
	public PanelProfile panelProfile;

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
    {
		base.OnMenuOpen();
		// Added on open and removed in OnMenuClosed; C# events keep every +=, so dropping either
		// half would stack handlers across repeated opens.
		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin += OnPlayerLogin;
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated += UpdateProfile;
		// The data request goes out, and UpdateProfile paints at once from the current profile;
		// later account-info events repaint it while the menu is open.
		GameEngineSingleton<PlayerAccount>.Instance.UpdateAccountData(null, null);
		UpdateProfile();
	}

    public override void OnMenuClosed()
    {
		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin -= OnPlayerLogin;
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated -= UpdateProfile;
		base.OnMenuClosed();
    }

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.BackMenu();
	}

	public void OnPlayerLogin()
	{
		HideSpinner();
		UpdateProfile();
	}

	public void UpdateProfile()
	{
		panelProfile.ShowProfile(GameEngineSingleton<PlayerAccount>.Instance.userProfile);

		// The guest branch sets all three buttons and the hint; the other branch decides the
		// Facebook button by SDK support first, then by account type.
		if(GameEngineSingleton<PlayerAccount>.Instance.IsGuest())
		{
			buttonLinkToFacebook.gameObject.SetActive(false);
			buttonLinkZendatorID.gameObject.SetActive(true);
			buttonUnlinkZendatorID.gameObject.SetActive(false);
			labelHint.text = "LOGIN TO SAVE/RESTORE YOUR PROGRESS AND USE A PLAYER NAME AND AVATAR";
		}
		else
		{
			buttonLinkZendatorID.gameObject.SetActive(false);
			buttonUnlinkZendatorID.gameObject.SetActive(true);
			labelHint.text = string.Empty;

			if(!GameEngine.buildConfiguration.isFacebookSDKSupported)
			{
				buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else if(GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
			{
				buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else
			{
				buttonLinkToFacebook.gameObject.SetActive(true);
			}
		}

		// Pending purchases are processed on every repaint, so on open, on each account event, on
		// login and after a popped menu.
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.ProcessPendingPurchases();
	}

	public void OnLinkZendatorID()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.PushMenu(menuLoginZendator, null, null, null, null);
	}

	public void OnUnlinkZendatorID()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The spinner has no label; -1 is passed through as given.
		ShowSpinner(null, -1f);

		// Only the error path hides the spinner here; the other HideSpinner call in this class is
		// in OnPlayerLogin.
		GameEngineSingleton<PlayerAccount>.Instance.LogOut((result) =>
		{
		},
		(error) =>
		{
			HideSpinner();
		});
	}

    public override void OnMenuPopped(GameEngineMenu poppedMenu = null)
    {
        base.OnMenuPopped(poppedMenu);
		UpdateProfile();
    }

	public void OnLinkToFacebook()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The third argument starts the Facebook login inside the pushed login menu; the last one
		// re-checks the profile and shows the Facebook button only if the account is still not a
		// Facebook one.
		menuManager.PushMenu(menuLoginZendator, null, () => {

			menuLoginZendator.OnLoginFacebook();

        }, null, () => {

			if(GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
			{
				buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else
			{
				buttonLinkToFacebook.gameObject.SetActive(true);
			}

        });
	}
}
