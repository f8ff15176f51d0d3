/*
 * Shows another player's profile, looked up by playerID, which has to be set before the menu opens
 * because each open fetches it again. While loading, the add-friend button is hidden. On success
 * it appears for anyone but the current user: disabled with "FRIENDS" if chat already lists them,
 * otherwise wired to send a friend request.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class MenuPlayerProfilePopup : Menu
{
	public PanelProfile panelProfile;
	public string playerID;
	public Button buttonAddAsFriend;
	public Text labelAddFriends;

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
    {
		base.OnMenuOpen();
		UpdateProfile();
	}

    public override void OnMenuClosed()
    {
		base.OnMenuClosed();
    }

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.PopMenu(false);
	}

	public void UpdateProfile()
	{
		buttonAddAsFriend.gameObject.SetActive(false);
		panelProfile.ShowLoading();

		// A null result leaves the panel in its loading state; only the error callback shows
		// not-found.
		GameEngineSingleton<PlayerAccount>.Instance.GetPlayerProfile(playerID, (result) => {
			if(result != null)
			{
				panelProfile.ShowProfile(result);

				if(playerID != GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID)
				{
					buttonAddAsFriend.gameObject.SetActive(true);

					if(GameEngineSingleton<NetworkManager>.Instance.GetChatFriend(playerID) != null)
					{
						buttonAddAsFriend.interactable = false;
						labelAddFriends.text = "FRIENDS";
					}
					else
					{
						buttonAddAsFriend.interactable = true;
						labelAddFriends.text = "ADD AS FRIEND";
						// Listeners are cleared first so that repeated updates do not stack
						// several friend requests on one click.
						buttonAddAsFriend.onClick.RemoveAllListeners();
						buttonAddAsFriend.onClick.AddListener(() => {
							labelAddFriends.text = "ADDING...";
							GameEngineSingleton<PlayerAccount>.Instance.AddFriend(playerID, () =>
							{
								buttonAddAsFriend.interactable = false;
								labelAddFriends.text = "NOW FRIENDS";
								GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(playerID);
							},
							(error) =>
							{
								// The button stays interactable after a failure, so another click
								// tries again.
								labelAddFriends.text = "FAILED";
							});
						});
					}
				}
			}
		}, 
		(error) =>
		{
			panelProfile.ShowProfileNotFound();
		});
	}
}
