/*
 * Shows the signed-in player's friends list and lets them add, remove and view friends. Rebuild
 * drives the screen: it clears the rows, asks PlayerAccount for the list asynchronously, creates
 * one FriendEntry row per friend in the callback and links controller navigation from Back through
 * the rows to Add. The loaded result is kept in friendsListResult so the add-friend search can
 * skip people already listed. Adding, removing, resuming the app and connecting Facebook all end
 * in another Rebuild. OnMenuOpen registers with NetworkManager and OnMenuClose deregisters, so
 * chat status changes reach the rows only while the menu is open.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI                  ;
using UnityEngine                     ;
using PlayFab                         ;
using PlayFab.ClientModels            ;

public class MenuFriends : Menu 
{
	public  Button               buttonBack                  ;
	public  Button               buttonAdd                   ;

    public Button buttonBackAddFriendPanel;
    public RectTransform panelAddFriend;
    public InputField inputUsername;
    public Text labelMessage;

    public MenuLoginZendator menuLogin                     ;
    /// <summary>
    /// Last list that finished loading. Rebuild sets it to null at its start, and it is assigned
    /// again only after a successful load, so it stays null while a request is pending or after one
    /// fails.
    /// </summary>
    private GameEnginePlayerAccountFriendsListResults friendsListResult;

	public FriendEntry           prefabFriendEntry           ;
	public GameEngineScrollView  scrollView                  ;
	public ScrollRect            scrollRect                  ;
	public MenuPlayerProfilePopup menuProfilePopup;

    public RectTransform panelFacebook;
    public RectTransform panelFacebookInvite;
    public RectTransform panelSeperator;

    public Text textNoFriends;

	public override void Awake()
	{
		base.Awake();
	}
		
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		// Register for network message
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

		labelMessage.text = string.Empty;
        panelAddFriend.gameObject.SetActive(false);

		Rebuild();
    }

    public virtual void Rebuild()
    {
        // Clearing it first means OnAddNewFriendSearch skips its local duplicate check until the
        // new list arrives.
        friendsListResult = null;

        textNoFriends.gameObject.SetActive(true);
        textNoFriends.text = "LOOKING FOR FRIENDS...";

        GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform, true, true, true);
        // These are the default links for an empty list. The success callback replaces them when
        // it creates rows.
        buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(buttonAdd);
        buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);

        ShowSpinner();
        // The callback runs later, so the Facebook panel toggling below happens before any rows
        // exist.
        GameEngineSingleton<PlayerAccount>.Instance.GetFriendsList((result) =>
          {
              int count = 0;
              HideSpinner();
              // Entries from the answer to an earlier Rebuild that was still pending go too.
              GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform, true, true, true);

              foreach (GameEnginePlayerAccountFriendsListEntry friendEntry in result.entries)
              {
                  FriendEntry entry = null;
                  
                  count++;
                  entry = GameObject.Instantiate(prefabFriendEntry.gameObject, Vector3.zero, Quaternion.identity).GetComponent<FriendEntry>();
                  entry.facebookID = friendEntry.facebookID;
                  entry.playerID = friendEntry.playerID;
                  entry.labelName.text = "" + friendEntry.userDisplayName;
                  entry.transform.SetParent(scrollRect.content, false);
                  // Registers each friend with NetworkManager for chat. The returned object is
                  // kept on the row so the row can show that friend's online status.
                  entry.chatFriend = GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(entry.playerID);

                  entry.UpdateProfile();
                  entry.buttonViewProfile.onClick.AddListener(() =>
                    {
                        GameEngineSingleton<GameEngineAudio>.Instance.Click();

                        // friendEntry is declared by the foreach, so each lambda captures that
                        // row's friend and not the last one in the loop.
                        menuProfilePopup.playerID = friendEntry.playerID;
                        menuManager.PushMenu(menuProfilePopup);
                    });

                  // Only friends without a Facebook ID get a working Remove button. The button is
                  // hidden on Facebook-linked rows.
                  if (string.IsNullOrEmpty(entry.facebookID))
                  {
                      entry.buttonRemove.onClick.AddListener(() =>
                      {
                          GameEngineSingleton<GameEngineAudio>.Instance.Click();

                          ShowSpinner();
                          // The list is rebuilt whether the removal succeeds or fails, so the rows
                          // always match the server's current answer.
                          GameEngineSingleton<PlayerAccount>.Instance.RemoveFriend(entry.playerID, () =>
                          {
                              HideSpinner();
                              this.Rebuild();
                          }, (error) =>
                          {
                              HideSpinner();
                              this.Rebuild();
                          });
                      });
                  }
                  else
                  {
                      entry.buttonRemove.gameObject.SetActive(false);
                  }

                  entry.UpdateProfile();
              }

              this.friendsListResult = result;

              // This chains Back, the first row, the last row and Add. For example, with three
              // rows, Back goes down to row 0's profile button and row 0 goes up to Back, while
              // Add goes up to row 2 and row 2 goes down to Add. Links between middle rows are not
              // set here.
              if (scrollRect.content.childCount > 0)
              {
                  buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(scrollRect.content.GetChild(0).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<Selectable>());
                  scrollRect.content.GetChild(0).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);

                  buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(scrollRect.content.GetChild(scrollRect.content.childCount - 1).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<Selectable>());
                  scrollRect.content.GetChild(scrollRect.content.childCount - 1).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<GameEngineFocusable>().SetNavigationDown(buttonAdd);
              }
              else
              {
                  buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
              }

              scrollView.Scroll(GameEngineScrollView.ScrollTo.Top, true);

              // count equals result.entries length, so an empty list keeps the label visible with
              // the hint text instead of hiding it.
              if (count == 0)
              {
                  textNoFriends.text = "ADD OR INVITE FRIENDS FIRST TO CHALLENGE THEM DIRECTLY IN ANY EVENT";
              }
              else
              {
                  textNoFriends.gameObject.SetActive(false);
              }
          },
            (error) =>
            {
                // On failure the label stays visible with the hint text, and friendsListResult
                // remains null.
                textNoFriends.text = "ADD OR INVITE FRIENDS FIRST TO CHALLENGE THEM DIRECTLY IN ANY EVENT";
                HideSpinner();
            });

        // The separator is shown in both branches. A Facebook account sees the invite panel, and
        // any other account sees the connect panel.
        if (GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
        {
            panelFacebook.gameObject.SetActive(false);
            panelFacebookInvite.gameObject.SetActive(true);

            panelSeperator.gameObject.SetActive(true);
        }
        else
        {
            panelFacebook.gameObject.SetActive(true);
            panelSeperator.gameObject.SetActive(true);

            panelFacebookInvite.gameObject.SetActive(false);
        }
    }

    public void OnAddNewFriend()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        panelAddFriend.gameObject.SetActive(true);
        // Moves controller focus onto the panel's own back button so input does not stay on the
        // list behind it.
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonBackAddFriendPanel.gameObject;
    }

    public void OnAddNewFriendSearch()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Check if already exists
        if (friendsListResult != null)
        {
            foreach (GameEnginePlayerAccountFriendsListEntry friendEntry in this.friendsListResult.entries)
            {
                // An exact match between the typed text and a loaded entry's playerID stops the
                // search before any request is sent.
                if (friendEntry.playerID == this.inputUsername.text)
                {
                    this.labelMessage.text = "Already friends";
                    return;
                }
            }
        }

        ShowSpinner();
            GameEngineSingleton<PlayerAccount>.Instance.AddFriend(this.inputUsername.text, () =>
            {
                HideSpinner();

                labelMessage.text = string.Empty;
                panelAddFriend.gameObject.SetActive(false);

                Rebuild();
            }, (error) =>
            {
                HideSpinner();
                // Every error from AddFriend shows this same message, and the panel stays open so
                // the player can retry.
                this.labelMessage.text = "User not found";
            });
    }

    public void OnAddNewFriendClose()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        panelAddFriend.gameObject.SetActive(false);
    }

	public override void OnMenuClose()
	{
		base.OnMenuClose();

		// Deregister for network message
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}

	public void OnBackClicked() 
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

        // Back first closes an open add-friend panel. Only a second press leaves the menu.
        if (panelAddFriend.gameObject.activeSelf)
        {
            panelAddFriend.gameObject.SetActive(false);
        }
        else
        {
            menuManager.BackMenu();
        }
	}

	public override void OnChatOnlineStatusChanged(GameEngineChatFriend friend)
	{
		// Every row refreshes its status, not only the row of the friend whose status changed.
		foreach (Transform childTransform in scrollRect.content)
		{
			FriendEntry childEntry = childTransform.GetComponent<FriendEntry>();
			childEntry.UpdateOnlineStatus();
		}
	}

    public void OnConnectFacebook()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // The first non-null callback starts the Facebook login on the pushed login menu. The last
        // one closes any open add-friend panel and rebuilds, so the panels and list reflect the
        // new account state.
        menuManager.PushMenu(menuLogin,
            null,
            () =>
            {
                menuLogin.OnLoginFacebook();
            },
            null,
            () =>
            {
                if (this.panelAddFriend.gameObject.activeSelf)
                {
                    this.panelAddFriend.gameObject.SetActive(false);
                }

                this.Rebuild();
            });
    }

    public void OnApplicationPause(bool pause)
    {
        // Resuming (pause == false) reloads the list, but only while this menu is open.
        if (pause == false && this.IsOpen)
        {
            this.Rebuild();
        }
    }

    public void OnInviteFacebookFriends()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // Invites go through PlayerAccount. This menu does not refresh the list afterwards.
        GameEngineSingleton<PlayerAccount>.Instance.InviteFacebookFriends();
    }
}
