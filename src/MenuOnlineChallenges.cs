/*
 * Runs the online-challenge menu. It shows the events of the selected collection as pages in a
 * snap scroll view, keeps the network lobby of the shown event joined, and lets Next start play
 * only once that lobby is confirmed. Four selection fields (collection, collection button,
 * configuration, node) are cleared in OnMenuOpening, filled by OnEventCollectionSelect and
 * OnEventSelected, and read by VerifySelection to set Next's label and the view buttons. Side
 * panels open by hiding the event selector and every panelView, and CloseViews returns to the
 * selector. Starting an event, whether from Next or a friend challenge, goes through
 * PrepareStartEvent, whose callbacks open the match menu or the shop, or trigger a relogin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenuOnlineChallenges : Menu {
	public Menu menuGameModeSelect;
	public Menu menuMain;
	public MenuShop menuItems;
	public MenuMatch menuMatch;
    public MenuFriends menuFriends;
	public Text menuHeaderText;
	public PanelEventNode prefabEventNode;
	public PanelEventCollections panelEventCollections;
	[HideInInspector]
	public EventConfiguration selectedEventConfiguration = null;
	[HideInInspector]
	public PanelEventNode selectedEventConfigurationNode = null;
	[HideInInspector]
	public EventCollection selectedEventCollection = null;
	[HideInInspector]
	public EventCollectionButton selectedEventCollectionButton = null;
	public GameEngineSnapScrollView scrollViewEvents;

	public Button buttonNext;
	public Button buttonFriends;
	public Button buttonHistory;
	public Button buttonLeaderboard;
	public Text buttonLabelNext;
    
    public Text labelEvent;
    public Text labelEventSmall;
    public RectTransform panelEvents;
    public Transform panelEventSelect;
    public RectTransform panelWelcome;
    public Dialog prefabDialog;
    
    /// <summary>
    /// Side panels shown in place of panelEventSelect. CloseViews treats any active one as an open
    /// view to close.
    /// </summary>
    public RectTransform[] panelViews;
    
    public RectTransform panelFriends;
    public RectTransform panelHistory;

    public PanelEventInfo panelEventInfo;
    public PanelEventCollectionInfo panelEventCollectionInfo;
    public PanelLeaderboard panelLeaderboard;

    public Image imageLeaderboardBackground;
    public Image imageEventInfoBackground;
    public Image imagePlayWithFriendBackground;
    
    public FriendEntry prefabFriendEntry;
    public HistoryEntry prefabHistoryEntry;
    public LeaderboardEntry prefabLeaderboardEntry;
    
    public GameEngineScrollView scrollViewFriends;
    public ScrollRect scrollRectFriends;
    public GameEngineScrollView scrollViewHistory;
    public ScrollRect scrollRectHistory;
    
    /// <summary>
    /// While set, a friend challenge is in progress. BuildEventNodes then selects the requested
    /// event's page instead of the last-played one, OnNetworkLobbyJoined presses Next once that
    /// lobby is joined, and OnReadyToStartEvent hands the request to menuMatch.
    /// </summary>
    public GameEngineChallengeRequest challengeRequest;
    
    public GameEngineFocusable focusableHeaderFriends;
    public GameEngineFocusable focusableHeaderHistory;
    public GameEngineFocusable focusableHeaderLeaderboard;
    public GameEngineFocusable focusableManageFriends;
    
    /// <summary>
    /// Buttons that open the side panels. They are hidden on the welcome screen and made
    /// interactable only when VerifySelection finds a joined, unlocked event.
    /// </summary>
    public Button[] buttonViews;
    public Button buttonManageFriends;
    public Text   textButtonManageFriends;
    public Text textNoFriendsYet;
    public Text textHistory;
    public Text textLeaderboard;
    public Text labelLeaderboardName;
    
    /// <summary>
    /// OnMenuOpening shows these only when the profile reports a debug build.
    /// </summary>
    public Button[] buttonsSimulate;
    
    /// <summary>
    /// Guards EnableInventoryFetchForReward so only one repeating fetch is scheduled. OnMenuOpening
    /// and Cleanup reset it.
    /// </summary>
    public bool inventoryFetchEnabled = false;
    
    /// <summary>
    /// Friend entry picked at random during autoplay in RebuildFriends. Every side-panel opener
    /// clears it, so an entry from an earlier list is never pressed.
    /// </summary>
    private FriendEntry autoPlayChallengeEntry = null;
    
    public MenuPlayerProfilePopup menuProfilePopup;
    

    /*****************************************************************************\
	|** GameEngineMenuManagerHandler **********************************************|
	\*****************************************************************************/

    public override void Awake() {
        base.Awake();
		
        panelEventCollections.menuOnlineChallenges = this;
	  	 
        // Every page change of the events scroll view reaches OnEventSelected, which is where
        // event selection and lobby joining happen.
        scrollViewEvents.onPageChange += OnEventSelected;

        // Starts with all side panels and the welcome panel hidden and the event list shown. Only
        // ShowWelcome brings the welcome panel up later.
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        panelWelcome.gameObject.SetActive( false );

        panelEvents.gameObject.SetActive( true );
    }
    
    /// <summary>
    /// Hides the events and every side panel and view button. Because the welcome panel is then
    /// active, VerifySelection makes Next interactable with the label CONTINUE, and OnNextClicked
    /// answers it by building the collections.
    /// </summary>
    private void ShowWelcome() {
        labelEvent.text = "WELCOME";
        labelEventSmall.text = string.Empty;
        panelWelcome.gameObject.SetActive( true );
        panelEvents.gameObject.SetActive( false );

        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        foreach ( Button b in buttonViews ) {
            b.gameObject.SetActive( false );
        }
        
        VerifySelection( "CONTINUE", string.Empty );
	}

	public override void OnMenuOpening() {
		base.OnMenuOpening();

		// The selection is dropped on every opening, so no node from an earlier visit is
		// referenced before BuildEventNodes runs again.
		selectedEventCollection = null;
		selectedEventCollectionButton = null;
		selectedEventConfiguration = null;
		selectedEventConfigurationNode = null;
        inventoryFetchEnabled = false;


        // make sure we leave any room we haven't left yet
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();

        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;
        challengeRequest = null;
        
        // Each simulate button is shown or hidden from the debug-build flag.
        foreach ( Button b in buttonsSimulate ) {
            b.gameObject.SetActive( GameEngineSingleton<GameProfile>.Instance.isDebugBuild );
        }
	}

	public override void OnMenuOpened() {
		base.OnMenuOpened();

		panelEventCollections.OnMenuOpened();
        // When a relogin is required, control passes to Relogin with menuMain as its target, and
        // neither the network listener nor the relogin handler is registered.
        if ( !SanityCheck() ) { 
            GameEngineSingleton<PlayerAccount>.Instance.Relogin( menuManager, menuMain );
        } else {
		    GameEngineSingleton<NetworkManager>.Instance.AddListener( this );

            // With no last-played collection and no challenge the welcome panel is shown;
            // otherwise the collections are built at once and any open side view is closed.
            if ( GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection() == null && challengeRequest == null ) {
                ShowWelcome();
            } else { 
                BuildEventCollections();
                CloseViews();
            }
            
            GameEngineSingleton<NetworkManager>.Instance.isRevenge = false;
            // Focus goes to Next only when there is no challenge, because a challenge presses Next
            // itself from OnNetworkLobbyJoined.
            if ( challengeRequest == null ) {
                if ( buttonNext.interactable ) {
                    GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
                }
                notificationsEnabled = true;
            }
            
            // Removed again in Cleanup and in SimulateLose.
            GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired += OnReLoginRequired;
        }
        
        // Refreshes the selected node's leaderboard every 2.5 seconds, the first time 2.5 seconds
        // after opening, on both paths above. It is stopped by name in Cleanup and by the unnamed
        // CancelInvoke calls in BackToMenu, OnReadyToStartEvent and OnError.
        InvokeRepeating( "UpdateEventStats", 2.5f, 2.5f );
	}
	
	public void UpdateEventStats() {
	    // Called by name through InvokeRepeating and does nothing until a node is selected. It
	    // passes false to UpdateLeaderboard, while OnEventSelected passes true for a newly shown
	    // node.
	    if ( selectedEventConfigurationNode != null ) {
            selectedEventConfigurationNode.UpdateLeaderboard( false );
	    }
	}

	public void BuildEventCollections() {
        panelWelcome.gameObject.SetActive( false );
        panelEvents.gameObject.SetActive( true );
		panelEventCollections.BuildEventCollection();
	}
	
	public void OnEventCollectionSelect( EventCollectionButton eventCollectionButton ) {
		if ( eventCollectionButton != null ) {
		    bool reselect = false;
		    // Counts as a reselect only when the collection has the same Name as the current one,
		    // has not changed, and no challenge is pending. A reselect keeps the existing event
		    // nodes and only closes the side views.
		    if ( selectedEventCollection != null && selectedEventCollection.Name == eventCollectionButton.eventCollection.Name && !eventCollectionButton.eventCollection.hasChanged && challengeRequest == null ) {
		        reselect = true;
		    }
	        eventCollectionButton.Select( true );

            selectedEventCollection = eventCollectionButton.eventCollection;
            selectedEventCollectionButton = eventCollectionButton;

            // Stored even on a reselect, so the profile always holds the collection clicked last.
            GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEventCollection( selectedEventCollection );
            if ( reselect ) {
                CloseViews();
                return;
            }
		} else {
		    // A null button clears the collection. BuildEventNodes then destroys the old nodes and
		    // returns early, which leaves the list empty.
		    selectedEventCollectionButton = null;
		    selectedEventCollection = null;
		}
	
        CloseViews();
        BuildEventNodes();
	}
	
	public void ChallengeRequest() {
	    // Looks up the event named by the request's UniqueEventID. If this account has no such
	    // configuration, the request is left as it is and nothing changes.
	    EventConfiguration eventConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetEventConfigurationForUniqueEventID( challengeRequest.data[ "UniqueEventID" ].ToString() );
	    if ( eventConfiguration == null ) {
	        return;
	    }
        
        // From the welcome screen this only builds the collections, skipping CloseViews and the
        // view buttons.
        if ( panelWelcome.gameObject.activeSelf ) {
            BuildEventCollections();
            return;
        }

        CloseViews();
        foreach ( Button b in buttonViews ) {
            b.gameObject.SetActive( true );
        }
        BuildEventCollections();
	}
	
	private bool SanityCheck() {
        // True means no relogin is needed. OnMenuOpened and OnReLoginRequired use it to decide
        // whether to hand off to Relogin.
        if ( GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired( true ) ) {
            return( false );
        }
        return( true );
	}

	public void Cleanup() {
		// Undoes what OnMenuOpened and EnableInventoryFetchForReward set up: the named repeating
		// invokes, the fetch flag and the relogin handler. The network listener is removed
		// separately, in OnMenuClosing.
		panelEventCollections.OnMenuClose();
	    CancelInvoke( "UpdateEventStats" );
        CancelInvoke( "FetchInventoryForReward" );
        inventoryFetchEnabled = false;
        
        GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired -= OnReLoginRequired;
	}

	public override void OnMenuClose() {
	    base.OnMenuClose();
	    Cleanup();
	}
	public override void OnMenuClosing() {
        base.OnMenuClosing();
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener( this );
	}

	public void BuildEventNodes() {
        // Old nodes are destroyed before the null check, so with no collection selected the list
        // ends up empty.
        GameEngineMisc.DestroyChildGameObjects( scrollViewEvents.content, true, true, true ) ;

        // Page to scroll to. It stays 0, the first enabled event, unless the last-played event or
        // the challenged event is found below.
        int selectedPage = 0;
        
        if ( selectedEventCollection == null ) {
            return;
        }

        labelEvent.text = "EVENT";
        labelEventSmall.text = "SELECT";
        buttonLabelNext.text = "PLAY";

	    // i counts only enabled events, so it equals each node's child index in the scroll
	    // content. panelNodeIndex is the same position counted from 1.
	    int i = 0;
	    int playerRank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
	    PanelEventNode previousNode = null;
	    foreach ( EventConfiguration eventConfiguration in selectedEventCollection.EventConfigurations ) {
            if ( eventConfiguration.Disabled ) {
                continue;
            }
            
		    PanelEventNode eventNode = Instantiate( prefabEventNode.gameObject ).GetComponent< PanelEventNode >();
		    
		    eventNode.menuOnlineChallenges = this;
		    
		    eventNode.panelNodeIndex = i + 1;
		    eventNode.eventConfiguration = eventConfiguration;
            eventNode.viewport = scrollViewEvents.GetComponent<ScrollRect>().viewport;

            // With worldPositionStays false, the prefab keeps its local layout under the scroll
            // content.
            eventNode.transform.SetParent( scrollViewEvents.content, false );
            eventNode.isLocked = eventConfiguration.IsLocked();

            // The last-played event needs both the collection Name and the event ID to match the
            // stored values, and applies only without a challenge. Example: events A (disabled), B
            // and C with C last played give pages B=0 and C=1, so selectedPage becomes 1.
            if ( ( selectedEventCollection.Name == GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection() ) && ( eventConfiguration.EventID == GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEvent( selectedEventCollection ) ) && ( challengeRequest == null ) ) {
                selectedPage = i;
            } else if ( (challengeRequest != null ) && ( eventConfiguration.UniqueEventID == (string)challengeRequest.data[ "UniqueEventID" ] ) ) {
                // A challenged event that is locked for this player is declined back to the sender
                // and the challenge dropped. selectedPage then keeps its earlier value.
                if ( eventNode.isLocked ) {
                    GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest( challengeRequest, "Event is locked for opponent" );
                    challengeRequest = null;
                } else {
                    selectedPage = i;
                }
            }
            ++i;
            
            // A new node starts without a next arrow. When the following node arrives, it turns
            // that arrow on and gets its own prev arrow, so only the first node lacks prev and
            // only the last lacks next.
            eventNode.buttonNextEvent.gameObject.SetActive( false );
            if ( previousNode != null ) {
                previousNode.buttonNextEvent.gameObject.SetActive( true );
                eventNode.buttonPrevEvent.gameObject.SetActive( true );
            } else {
                eventNode.buttonPrevEvent.gameObject.SetActive( false );
            }
            previousNode = eventNode;
            
            if ( !eventNode.isLocked ) {
                // Clicking an unlocked node works like Next, but only while Next is visible and
                // interactable, which needs a joined lobby.
                eventNode.buttonEventNode.onClick.AddListener(
                    () => {
                        if ( buttonNext.IsActive() && buttonNext.interactable ) {
                            OnNextClicked();
                        }
                    }
                );
            }
		}

		// The content is rebuilt first, so the scroll view knows the new pages before it scrolls
		// to selectedPage.
		scrollViewEvents.RebuildContent();
		scrollViewEvents.ScrollTo( selectedPage, false );
	}
	
	/// <summary>
	/// Scroll-page callback. It returns early when the same node is shown again, so a repeated page
	/// event does not leave and re-join the lobby. A page reported while no collection is selected
	/// (a scroll left unfinished when the menu closed) is not a selection.
	/// </summary>
	public void OnEventSelected( int index, Transform selectedPage ) {
	    if ( IsOpen && selectedPage != null && selectedEventCollection != null ) {
            if ( selectedEventConfigurationNode == selectedPage.GetComponent<PanelEventNode>() ) {
                return;
            }
	        // From here on, Refresh and UpdateLeaderboard(true) run once for each newly shown
	        // node.
	        selectedEventConfigurationNode = selectedPage.GetComponent<PanelEventNode>();
	        if ( selectedEventConfigurationNode != null ) {
                selectedEventConfiguration = selectedPage.GetComponent<PanelEventNode>().eventConfiguration;
                selectedEventConfigurationNode.Refresh();
                selectedEventConfigurationNode.UpdateLeaderboard( true );
            } 
            if ( selectedEventConfiguration != null ) {
                GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEvent( selectedEventCollection, selectedEventConfiguration );
                // Cleared so Next stays disabled until OnNetworkLobbyJoined confirms this event's
                // lobby.
                selectedEventConfiguration.joinedLobby = false;
            }
            VerifySelection( "PLAY", "JOINING..." );
	        // When the network is not ready, nothing is joined here; OnNetworkConnectedMaster
	        // joins the selected event's lobby later.
	        if ( selectedEventConfiguration != null && GameEngineSingleton<NetworkManager>.Instance.IsConnectedAndReady() ) {
                JoinEventLobby( selectedEventConfiguration );
                // Fills the player count and region at once from the lobby statistics already
                // held.
                OnNetworkLobbyStatisticsUpdated();
	        }
	    }
	}

	public void OnShowRewardsClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	    menuManager.ShowMenu( menuItems );
	}

	/// <summary>
	/// Decides Next's interactability and the view buttons from the state, checking in order:
	/// welcome panel, incomplete selection, lobby not joined, locked node, ready. ok is Next's
	/// label when it ends up interactable, locked the label otherwise. Example: a selected, joined
	/// but locked node gives the label LOCKED and disables every view button.
	/// </summary>
	private void VerifySelection( string ok, string locked ) {
        if ( buttonNext == null ) {
            return;
        }
        // View buttons are shown again first. Only the welcome branch hides them.
        foreach ( Button b in buttonViews ) {
            b.gameObject.SetActive( true );
        }
        
        if ( panelWelcome.gameObject.activeSelf ) {
            buttonNext.interactable = true;
            foreach ( Button b in buttonViews ) {
                b.gameObject.SetActive( false );
            }
        } else if ( selectedEventConfiguration == null || selectedEventCollection == null || selectedEventConfigurationNode == null ) {
	        buttonNext.interactable = false;
	
    	    foreach ( Button b in buttonViews ) {
		        b.interactable = false;
	        }
        } else if ( selectedEventConfiguration != null && selectedEventConfiguration.joinedLobby == false ) {
            buttonNext.interactable = false;

    	    foreach ( Button b in buttonViews ) {
	            b.interactable = false;
            }
        } else if ( selectedEventConfigurationNode.isLocked ) {
            buttonNext.interactable = false;

    	    foreach ( Button b in buttonViews ) {
	            b.interactable = false;
            }
            locked = "LOCKED";
	    } else {
	        buttonNext.interactable = true;
	
    	    foreach ( Button b in buttonViews ) {
		        b.interactable = true;
	        }
	        
            // Even when ready, collection flags can disable single view buttons: HideLeaderboard
            // the leaderboard, HidePrizes the history and HideChallenges the friends button.
            if ( selectedEventCollection != null && selectedEventCollection.HideLeaderboard ) {
		        buttonLeaderboard.interactable = false;
            }
            if ( selectedEventCollection != null && selectedEventCollection.HidePrizes ) {
		        buttonHistory.interactable = false;
            }
            if ( selectedEventCollection != null && selectedEventCollection.HideChallenges ) {
                buttonFriends.interactable = false;                
            }
        }
        
        // The label is chosen last, so the LOCKED override from the locked branch takes effect.
        if ( buttonNext.interactable ) {
		    buttonLabelNext.text = ok;
        } else {
		    buttonLabelNext.text = locked;
        }
	}
	
	/// <summary>
	/// Returns true when a side panel was open; it is closed and the event header and selector come
	/// back. Returns false when none was open. In both cases VerifySelection refreshes Next.
	/// </summary>
	public bool CloseViews() {
	    foreach ( RectTransform v in panelViews ) {
            // Stops at the first active panel. Every opener hides all the others, so at most one
            // is expected to be active.
            if ( v.gameObject.activeSelf ) {
                v.gameObject.SetActive( false );
                labelEvent.text = "EVENT";
                labelEventSmall.text = "SELECT";
                panelEventSelect.gameObject.SetActive( true );
                foreach ( Button b in buttonViews ) {
                    b.gameObject.SetActive( true );
                }
                VerifySelection( "PLAY", "JOINING..." );
                return true;
            }
	    }
        VerifySelection( "PLAY", "JOINING..." );
	    return false;
	}
	
	/// <summary>
	/// Next does one of three things: on the welcome screen it builds the collections, with a side
	/// panel open it works as BACK, and otherwise it starts the selected event.
	/// </summary>
	public void OnNextClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
        if ( panelWelcome.gameObject.activeSelf ) {
            BuildEventCollections();
            return;
        }
        // An open side panel is closed instead of starting the event. With none open, CloseViews
        // returns false on each pass and the event starts.
        foreach ( RectTransform v in panelViews ) {
            if ( CloseViews() ) {
                return;
            }
        }
        
		StartSelectedEvent();
	}
	
	public void StartSelectedEvent() {
        // Needs both a collection and an event. Without them the click does nothing.
        if ( selectedEventCollection == null || selectedEventConfiguration == null ) {
            return;
        }
        
        ShowSpinner();
        // PrepareStartEvent answers through OnReadyToStartEvent, OnInsufficientCoins or OnError,
        // and each of them hides the spinner shown above.
        GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent( selectedEventConfiguration, false, OnReadyToStartEvent, OnInsufficientCoins, OnError );
	}
	
	public void OnPlayWithFriendClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Every side-panel opener follows the same steps. It clears the autoplay target, hides the
        // selector and every panelView, shows one panel, and sets the header and Next's label to
        // BACK, so the next press of Next closes the panel through CloseViews.
        autoPlayChallengeEntry = null;
        
        panelEventSelect.gameObject.SetActive( false );
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        
        panelFriends.gameObject.SetActive( true );
        if ( selectedEventConfiguration != null ) {
            // The background keeps its previous sprite when no event is selected.
            imagePlayWithFriendBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        buttonLabelNext.text = "BACK";
        labelEvent.text = "FRIENDS";
        labelEventSmall.text = string.Empty;

        RebuildFriends();
	}
	
	public void OnHistoryClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;
        
        panelEventSelect.gameObject.SetActive( false );
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        
        panelHistory.gameObject.SetActive( true );

        labelEvent.text = "HISTORY";
        labelEventSmall.text = string.Empty;
        buttonLabelNext.text = "BACK";

        // History is requested for the event ID of the selected configuration.
        RebuildHistory();
	}
	
	public void OnEventCollectionInfoClicked( EventCollection eventCollection ) {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

	    // Clicking info for the collection already shown closes the panel through OnNextClicked,
	    // so the info button works as a toggle.
	    if ( panelEventCollectionInfo.gameObject.activeSelf && panelEventCollectionInfo.eventCollection == eventCollection ) {
	        OnNextClicked();
	        return;
	    }
        
        autoPlayChallengeEntry = null;
        
	    panelEventSelect.gameObject.SetActive( false );
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        
        panelEventCollectionInfo.gameObject.SetActive( true );
        // The panel is activated before SetEventCollection, so it is already active when it
        // receives its collection.
        panelEventCollectionInfo.SetEventCollection( eventCollection );

        labelEvent.text = "EVENT";
        labelEventSmall.text = "INFORMATION";
        buttonLabelNext.text = "BACK";
	}
	
	public void OnEventInfoClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;
        
        panelEventSelect.gameObject.SetActive( false );
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        
        panelEventInfo.gameObject.SetActive( true );
        // The panel gets the selected configuration even when that is null; only the background
        // sprite is guarded.
        panelEventInfo.SetEventConfiguration( selectedEventConfiguration );
        panelEventInfo.UpdateLeaderboard();
        if ( selectedEventConfiguration != null ) {
            imageEventInfoBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        labelEvent.text = "EVENT";
        labelEventSmall.text = "INFORMATION";
        buttonLabelNext.text = "BACK";
	}
	
	public void LeaderboardUpdated( PanelEventNode eventNode, bool scrollToTop = true ) {
        // Called with a node whose leaderboard has changed. Only the selected event's data is
        // passed on, and only to whichever of the info and leaderboard panels is open.
        if ( eventNode.eventConfiguration == selectedEventConfiguration ) {
            if ( panelEventInfo.gameObject.activeSelf ) {
                panelEventInfo.UpdateLeaderboard();
            }
            if ( panelLeaderboard.gameObject.activeSelf ) {
                RebuildLeaderboard( scrollToTop );
            } 
        }
	}

	public void OnLeaderboardClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive( false );
        foreach ( RectTransform v in panelViews ) {
            v.gameObject.SetActive( false );
        }
        
        panelLeaderboard.gameObject.SetActive( true );
        
        if ( selectedEventConfiguration != null ) {
            imageLeaderboardBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        labelEvent.text = "SCORES";
        labelEventSmall.text = string.Empty;
        buttonLabelNext.text = "BACK";
        // Needs selectedEventConfiguration set, because RebuildLeaderboard reads its collection,
        // event name and leaderboard.
        RebuildLeaderboard( true );
	}
	
	/*****************************************************************************\
	|** Events *******************************************************************|
	\*****************************************************************************/

	public void OnReadyToStartEvent() {
	    // The spinner is hidden before the notification check. While a notification is showing,
	    // the start is retried every second through Invoke until it is gone.
	    HideSpinner();
	    if ( IsOpen ) {
	        if ( NotificationIsShown() ) {
                Invoke( "OnReadyToStartEvent", 1f );
	        } else {
		        GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration( selectedEventConfiguration );
		        
		        // The unnamed CancelInvoke stops UpdateEventStats, FetchInventoryForReward and any
		        // pending retry of this method.
		        CancelInvoke();

		        // Removing the listener before switching menus means lobby callbacks no longer
		        // reach this menu during the match.
		        GameEngineSingleton<NetworkManager>.Instance.RemoveListener( this );

		        selectedEventCollection.SetNew( false );
                selectedEventCollection.SetLastPlayedResetTime();
                menuManager.ShowMenu( menuMatch );
                // The pending challenge, or null, is handed to the match menu after ShowMenu has
                // been called.
                menuMatch.challengeRequest = challengeRequest;
            }
	    }
	}
	
	public void OnInsufficientCoins() {
	    HideSpinner();
	    if ( IsOpen ) {
	        // A pending challenge cannot be played, so it is declined back to the sender before
	        // the shop opens on its currency view.
	        if ( challengeRequest != null ) {
	            GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest( challengeRequest, "Insufficient coins for opponent" );
                challengeRequest = null;
	        }
            menuManager.ShowMenu( menuItems );
            menuItems.ShowCurrency( "CN", "INSUFFICIENT COINS" );
	    }
	}

	public void OnBackClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		BackToMenu( menuGameModeSelect, false );
	}
	
	private void BackToMenu( Menu menu, bool relogin ) {
		// Saves the selection, stops every invoke and removes the network listener before leaving.
		// With relogin true, the target menu is reached through Relogin instead of ShowMenu.
		SaveSelection();
		CancelInvoke();
		
	    GameEngineSingleton<NetworkManager>.Instance.RemoveListener( this );
	    if ( relogin ) {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin( menuManager, menu );
        } else {
		    menuManager.ShowMenu( menu );
	    }
	}

	public void OnOptionsClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	}

	public void SaveSelection() {
		// The selected collection and event are stored as the last played ones, so the next opening returns to them.
		if ( selectedEventCollection != null ) {
			GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEventCollection( selectedEventCollection );
			if ( selectedEventConfiguration != null ) {
				GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEvent( selectedEventCollection, selectedEventConfiguration );
			}
			// Storage is saved only when a collection is selected. Without one, nothing is
			// written.
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
	}



	/*****************************************************************************\
	|** Debug Simulation **********************************************************|
	\*****************************************************************************/

	public void SimulateWin() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		// Debug helpers. Each one selects the current event, sets returnToMenuAfterGame to the
		// result menu's name, and starts the event against a NetworkPlayer built here with a fixed
		// ID and name, using EventReason.Simulate.
		GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration( selectedEventConfiguration );
	    GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";
		    
        ShowSpinner();
        
        NetworkPlayer networkPlayer = new NetworkPlayer();
        networkPlayer.playFabId = "0";
        networkPlayer.name = "SIMULATE_WIN_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent( GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, networkPlayer, EventReason.Simulate, OnReadyToStartSimulateWin, OnInsufficientCoins, OnError );
	}

	public void SimulateDraw() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration( selectedEventConfiguration );
	    GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";
		    
        ShowSpinner();
        
        NetworkPlayer networkPlayer = new NetworkPlayer();
        networkPlayer.playFabId = "0";
        networkPlayer.name = "SIMULATE_DRAW_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent( GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, networkPlayer, EventReason.Simulate, OnReadyToStartSimulateDraw, OnInsufficientCoins, OnError );
	}

	public void SimulateLose() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration( selectedEventConfiguration );
	    GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";
		    
        ShowSpinner();
        
        // Only SimulateLose removes the relogin handler and the network listener before the start
        // request.
        GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired -= OnReLoginRequired;
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener( this );
        
        NetworkPlayer networkPlayer = new NetworkPlayer();
        networkPlayer.playFabId = "0";
        networkPlayer.name = "SIMULATE_LOSE_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent( GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, networkPlayer, EventReason.Simulate, OnReadyToStartSimulateLose, OnInsufficientCoins, OnError );
	}
	
	public void ReloadScene() {
		// Each simulate callback sets this as onMenuClosed, so after ShowMenu(null) closes this
		// menu the active scene is loaded again.
		SceneManager.LoadScene( SceneManagerHelper.ActiveSceneName );
	}
	
	public void OnReadyToStartSimulateWin() {
	    HideSpinner();
	    // Integer Random.Range excludes its maximum. The first score is drawn from 5000 to 9999
	    // and the second from 0 to 3999, so the first is always higher; SimulateLose swaps the two
	    // ranges.
	    MultiplayerResult multiplayerResult = new MultiplayerResult( MultiplayerResult.Reason.Simulate, null, null, UnityEngine.Random.Range( 5000, 10000 ), UnityEngine.Random.Range( 0, 4000 ), false );
	    GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;
	    onMenuClosed = ReloadScene;
	    menuManager.ShowMenu( null );
	}

	public void OnReadyToStartSimulateDraw() {
	    HideSpinner();
        // A single value from 5000 to 19999 is used for both scores, so they are always equal.
        int score = UnityEngine.Random.Range( 5000, 20000 );
	    MultiplayerResult multiplayerResult = new MultiplayerResult( MultiplayerResult.Reason.Simulate, null, null, score, score, false );
	    GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;
	    onMenuClosed = ReloadScene;
	    menuManager.ShowMenu( null );
	}

	public void OnReadyToStartSimulateLose() {
	    HideSpinner();
	    MultiplayerResult multiplayerResult = new MultiplayerResult( MultiplayerResult.Reason.Simulate, null, null, UnityEngine.Random.Range( 0, 4000 ), UnityEngine.Random.Range( 5000, 10000 ), false );
	    GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;
	    onMenuClosed = ReloadScene;
	    menuManager.ShowMenu( null );
	}


	public void OnError() {
	    HideSpinner();
        // Only a required relogin leaves the menu; it stops all invokes and goes to menuMain
        // through Relogin. Any other error just hides the spinner and leaves the menu as it was.
        if ( GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired( true, false ) ) {
            CancelInvoke();
            GameEngineSingleton<PlayerAccount>.Instance.Relogin( menuManager, menuMain );
        }
	}
	
    public void EnableInventoryFetchForReward() {
        // Calling this again has no effect. The first call fetches the inventory every 10 seconds,
        // starting after 10 seconds, until Cleanup stops it.
        if ( inventoryFetchEnabled ) {
            return;
        }
        Debug.Log( "MenuOnlineChallenge: Enable Inventory fetch..." );
        inventoryFetchEnabled = true;
        InvokeRepeating( "FetchInventoryForReward", 10f, 10f );
    }
    
    public void FetchInventoryForReward() {
        GameEngineSingleton<PlayerAccount>.Instance.UpdateUserInventory();
    }
	
	/*****************************************************************************\
	|** NetWorkManagerListener ****************************************************|
	\*****************************************************************************/
	
	public override void OnNetworkConnectedMaster() {
	    // After the master connection is ready, joins the selected event's lobby, covering a
	    // selection OnEventSelected made while offline.
	    if ( selectedEventConfiguration != null && GameEngineSingleton<NetworkManager>.Instance.IsConnectedAndReady() ) {
            JoinEventLobby( selectedEventConfiguration );
	    }
	}

	public override void OnNetworkConnectFailed( DisconnectCause cause ) {
	}
	
	public void JoinEventLobby( EventConfiguration eventConfiguration ) {
        // Leaves any room and clears joinedLobby on the current selection, so Next is disabled
        // with JOINING..., then joins the SQL lobby named by the event's UniqueEventID.
        // OnNetworkLobbyJoined matches that name to confirm it.
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
	    if ( selectedEventConfiguration != null ) {
            selectedEventConfiguration.joinedLobby = false;
        }
        VerifySelection( "PLAY", "JOINING..." );
        GameEngineSingleton<NetworkManager>.Instance.JoinLobby( eventConfiguration.UniqueEventID, LobbyType.SqlLobby );
	}

	public override void OnNetworkLobbyJoined( string name ) {
	    base.OnNetworkLobbyJoined( name );
	    // A join for any other name, such as an event already scrolled past, is ignored.
	    if ( selectedEventConfiguration != null && selectedEventConfiguration.UniqueEventID == name ) {
            selectedEventConfiguration.joinedLobby = true;
            VerifySelection( "PLAY", "WAITING..." );
            // A challenge for this event goes ahead without user input: Next is pressed as soon as
            // the lobby is confirmed.
            if ( challengeRequest != null && selectedEventConfiguration.UniqueEventID == (string)challengeRequest.data[ "UniqueEventID" ] ) {
                OnNextClicked();
            }
        }
	}

	public override void OnNetworkRoomJoinRandomFailed( int errorCode ) {
        if ( selectedEventConfiguration != null ) {
            // A failed random room join falls back to the selected event's lobby.
            JoinEventLobby( selectedEventConfiguration );
        }
    }

    public override void OnNetworkRoomJoined() {
        // A room joined while on this menu is not kept. The lobby is rejoined and the room is
        // left.
        if ( selectedEventConfiguration != null ) {
            JoinEventLobby( selectedEventConfiguration );
        }
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
    }

	public override void Update () {
        base.Update();
	}
	
	public override void UpdateAutoplay() {
        base.UpdateAutoplay();
        if ( buttonNext.gameObject.GetActive() ) {
            // start events
		    if ( ( panelWelcome.gameObject.activeSelf && ( UnityEngine.Random.Range( 0, 250 ) < 1 ) ) ) {
                OnNextClicked();
                return;
            } else if ( ( selectedEventConfiguration != null && selectedEventConfiguration.joinedLobby && ( UnityEngine.Random.Range( 0, 100 ) < 5 ) ) ) {
                if ( UnityEngine.Random.Range( 0, 100 ) < 50 ) {
                    OnNextClicked();
                } else {
		            OnBackClicked();
		        }
                return;
            }
        }
        // go into friends
        if ( UnityEngine.Random.Range( 0, 200 ) == 0 ) {
            OnPlayWithFriendClicked();
            return;
        }           
	}

	public override void OnNetworkLobbyStatisticsUpdated() {
        if ( selectedEventConfigurationNode != null && selectedEventConfiguration != null ) {
            int count = GameEngineSingleton<NetworkManager>.Instance.GetPlayerCountInLobby( selectedEventConfiguration.UniqueEventID );
       	    // A negative count is shown as 0, and only exactly 1 uses the singular. Example: -1
       	    // gives "0 players" and 1 gives "1 player".
       	    if ( count < 0 ) {
       	        count = 0;
       	    }
       	    if ( count == 1 ) {
       	        selectedEventConfigurationNode.labelPlayers.text = string.Empty + count + " player";
       	    } else {
       	        selectedEventConfigurationNode.labelPlayers.text = string.Empty + count + " players";
       	    }
	        selectedEventConfigurationNode.labelRegion.text = "(" + GameEngineSingleton<NetworkManager>.Instance.GetConnectedRegion() + " Server)";
	    }
	}

	public void RebuildFriends() {
	    // Clears the list and its navigation, then fills it when GetFriendsList calls back. The
	    // callback checks IsOpen because the menu can close before the result arrives.
	    textNoFriendsYet.gameObject.SetActive( true );
	    textNoFriendsYet.text = "LOOKING FOR FRIENDS...";
	    buttonManageFriends.gameObject.SetActive( false );
        GameEngineMisc.DestroyChildGameObjects( scrollRectFriends.content.transform, true, true, true );
        focusableHeaderFriends.SetNavigationDown( null );
        
        // Until entries exist, moving up from Manage Friends goes to Next.
        focusableManageFriends.SetNavigationUp( buttonNext );
        ShowSpinner();

		GameEngineSingleton<PlayerAccount>.Instance.GetFriendsList( ( GameEnginePlayerAccountFriendsListResults result ) => {
            int count = 0;
            HideSpinner();
            foreach ( GameEnginePlayerAccountFriendsListEntry entry in result.entries ) {
                if ( !IsOpen ) {
                    break;
                }
                ++count;
                FriendEntry friendEntry = null;
                friendEntry = Instantiate( prefabFriendEntry.gameObject, Vector3.zero, Quaternion.identity ).GetComponent< FriendEntry >();
                friendEntry.facebookID = entry.facebookID;
                friendEntry.playerID = entry.playerID;
                friendEntry.labelName.text = string.Empty + entry.userDisplayName;
                friendEntry.transform.SetParent( scrollRectFriends.content, false );
            	// Each friend is added as a chat friend so that OnChatOnlineStatusChanged can
            	// refresh the entry's status.
            	friendEntry.chatFriend = GameEngineSingleton<NetworkManager>.Instance.AddChatFriend( friendEntry.playerID );
            	friendEntry.UpdateProfile();
            
                // friendEntry is declared inside the loop, so each button's listener captures its
                // own entry.
                friendEntry.buttonChallenge.onClick.AddListener(
                    delegate {
                        GameEngineSingleton<GameEngineAudio>.Instance.Click();
                        
                        // An offline friend gets a push invitation instead of a challenge. When
                        // push notifications are off, a dialog asks for them to be enabled and
                        // presses its own OK after 1 to 2 seconds.
                        if ( !friendEntry.IsOnline() ) {
                            GameEngineSingleton<NetworkManager>.Instance.SendChallengeRequestInvitationPush( friendEntry.playerID );
                            friendEntry.invited = true;
                            friendEntry.UpdateOnlineStatus();
                            
                            if ( !GameEngineSingleton<GameEnginePushNotification>.Instance.ArePushNotificationEnabled() ) {
                                Dialog dialog = Instantiate( prefabDialog.gameObject ).GetComponent<Dialog>();
                                dialog.labelHeader.text = "ENABLE NOTIFICATIONS";
	                		    dialog.labelButtonRight.text = "OK";
		                	    dialog.labelTitle.text = "PLEASE ENABLE NOTIFICATIONS IN THE SETTINGS APP FOR " + GameEngine.buildConfiguration.appName.ToUpper() + " FOR INVITATIONS TO FUNCTION CORRECTLY";
					            dialog.labelText.text = string.Empty;
                            	dialog.onRightButton = null;
		                	    dialog.initialSelectedGameObject = dialog.panelButtonRight;
	                		    menuManager.PushMenu( dialog );
				                dialog.Invoke( "OnRightButtonClicked", UnityEngine.Random.Range( 1f, 2f ) );
                            }
                            return;
                        }
                        
                        if ( friendEntry.chatFriend != null && friendEntry.chatFriend.onlineStatus > 0 ) { // only send invitations if player is online
                            ShowSpinner();
                            // Coins are checked first. The request then carries the fee, the
                            // event, a room ID built from both player IDs around a random number
                            // from 0 to 99999, and the sender's country and rank; with sendRequest
                            // set, the event starts like a normal one.
                            GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent( selectedEventConfiguration, false, () => {
                                challengeRequest = new GameEngineChallengeRequest( friendEntry.playerID, friendEntry.labelName.text, friendEntry.imageProfile.sprite );
                                
                                challengeRequest.data.Add( "Fee", selectedEventConfiguration.Fee );
                                challengeRequest.data.Add( "UniqueEventID", selectedEventConfiguration.UniqueEventID );
                            	challengeRequest.data.Add( "UniqueRoomID", string.Empty + GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID + string.Empty + UnityEngine.Random.Range( 0, 100000 ) + string.Empty + friendEntry.playerID );
                            	challengeRequest.data.Add( "SenderCountry", GameEngineSingleton<PlayerAccount>.Instance.userProfile.userCountryCode );
                            	challengeRequest.data.Add( "SenderRank", GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank );
                                challengeRequest.sendRequest = true;
                                StartSelectedEvent();
                            }, OnInsufficientCoins, OnError );                             
                        }
                    }
                );

                // During autoplay each entry has a 10% chance to become the target, and only the
                // first entry chosen is kept.
                if ( GameEngineSingleton<Autoplay>.Instance.isAutoplayActive && autoPlayChallengeEntry == null && UnityEngine.Random.Range( 0, 100 ) < 10 ) {
                    autoPlayChallengeEntry = friendEntry;
                }
		    }
		    // Stops here when the menu closed while entries were being built, so neither the
		    // navigation nor the texts are touched.
		    if ( !IsOpen ) {
		        return;
		    }
		    
		    // Links navigation from header to first entry and from last entry to Manage Friends,
		    // in both directions. An empty list links the header and Manage Friends directly.
		    if ( scrollRectFriends.content.childCount > 0 ) {
		        focusableHeaderFriends.SetNavigationDown( scrollRectFriends.content.GetChild(0).GetComponent< FriendEntry >().buttonChallenge.GetComponent< Selectable >() );
		        scrollRectFriends.content.GetChild(0).GetComponent< FriendEntry >().buttonChallenge.GetComponent< GameEngineFocusable >().SetNavigationUp( focusableHeaderFriends.GetComponent< Selectable >() );
		        focusableManageFriends.SetNavigationUp( scrollRectFriends.content.GetChild(scrollRectFriends.content.childCount-1).GetComponent< FriendEntry >().buttonChallenge.GetComponent< Selectable >() );
		        scrollRectFriends.content.GetChild(scrollRectFriends.content.childCount-1).GetComponent< FriendEntry >().buttonChallenge.GetComponent< GameEngineFocusable >().SetNavigationDown( focusableManageFriends.GetComponent< Selectable >() );
		    } else {
		        focusableHeaderFriends.SetNavigationDown( focusableManageFriends.GetComponent< Selectable >() );
    		    focusableManageFriends.SetNavigationUp( focusableHeaderFriends.GetComponent< Selectable >() );
		    }
		    scrollViewFriends.Scroll( GameEngineScrollView.ScrollTo.Top, true );

			if ( autoPlayChallengeEntry != null ) {
                AutoPlayChallengeFriend();
            }

		    // count holds the number of entries built. Zero shows the add-friends prompt, and any
		    // other value hides the text and shows the manage button.
		    if ( count == 0 ) {
		        textNoFriendsYet.text = "ADD OR INVITE FRIENDS FIRST TO CHALLENGE THEM DIRECTLY IN ANY EVENT";
		        buttonManageFriends.gameObject.SetActive( true );
                textButtonManageFriends.text = "ADD FRIENDS";
		    } else {
                textNoFriendsYet.gameObject.SetActive( false );
		        buttonManageFriends.gameObject.SetActive( true );
                textButtonManageFriends.text = "MANAGE FRIENDS";
		    }
		},
		( GameEnginePlayerAccountError error ) => {
            // A failed lookup is shown like an empty list.
            textNoFriendsYet.text = "ADD OR INVITE FRIENDS FIRST TO CHALLENGE THEM DIRECTLY IN ANY EVENT";
            buttonManageFriends.gameObject.SetActive( true );
            textButtonManageFriends.text = "ADD FRIENDS";
            HideSpinner();
		});
	}

	public void RebuildLeaderboard( bool scrollToTop = true ) {
        ShowSpinner();
        // The header reads "<collection name> - <event name>". The completion callback hides the
        // loading text and links the header to the first entry when there is one.
        labelLeaderboardName.text = selectedEventConfiguration.eventCollection.Name + " - " + selectedEventConfiguration.eventDefinition.eventName;
        textLeaderboard.gameObject.SetActive( true );
        textLeaderboard.text = "LOADING LEADERBOARD...";
        panelLeaderboard.UpdateLeaderboard( this, selectedEventConfiguration.Leaderboard, prefabLeaderboardEntry, true, scrollToTop, () => {
	        HideSpinner();
	        if ( panelLeaderboard.scrollRect.content.childCount > 0 ) {
		        focusableHeaderLeaderboard.GetComponent< GameEngineFocusable >().SetNavigationDown( panelLeaderboard.scrollRect.content.GetChild(0).GetComponent< Selectable >() );
		        panelLeaderboard.scrollRect.content.GetChild(0).GetComponent< GameEngineFocusable >().SetNavigationUp( focusableHeaderLeaderboard.GetComponent< Selectable >() );
		    }		
	        textLeaderboard.gameObject.SetActive( false );
        } );
	}

	public void RebuildHistory() {
	    textHistory.gameObject.SetActive( true );
	    textHistory.text = "LOADING HISTORY...";
        // Works like RebuildFriends. Each entry shows one game's result and scores, and its
        // profile button pushes the profile popup for that player.
        GameEngineMisc.DestroyChildGameObjects( scrollRectHistory.content.transform, true, true, true );
        focusableHeaderHistory.SetNavigationDown( null );
        ShowSpinner();

		GameEngineSingleton<PlayerAccount>.Instance.GetEventHistory( 
            selectedEventConfiguration.eventDefinition.eventID,
            ( GameEnginePlayerAccountGetHistoryResult result ) => {
                int count = 0;
                HideSpinner();
                // A null Games list is treated as no games, which skips navigation and scrolling.
                if ( result.Games != null ) {
                    foreach ( GameEnginePlayerAccountGetHistoryGame game in result.Games ) {
                        if ( !IsOpen ) {
                            break;
                        }
                        ++count;
                        HistoryEntry historyEntry = null;
                        historyEntry = Instantiate( prefabHistoryEntry.gameObject, Vector3.zero, Quaternion.identity ).GetComponent< HistoryEntry >();
                        historyEntry.avatarURL = game.Avatar;
                        historyEntry.playerID = game.ID;
                        historyEntry.labelName.text = string.Empty + game.Name;
                        historyEntry.SetResult( game.Result, game.Score, game.ScoreOp );
                        historyEntry.transform.SetParent( scrollRectHistory.content, false );
            	        historyEntry.UpdateProfile();
                        historyEntry.buttonViewProfile.onClick.AddListener(
                            () => {
                                GameEngineSingleton<GameEngineAudio>.Instance.Click();
                                // historyEntry is declared inside the loop, so each button opens
                                // its own player's profile.
                                menuProfilePopup.playerID = historyEntry.playerID;
                                menuManager.PushMenu( menuProfilePopup );
                            }
                        );
                    }
		            if ( !IsOpen ) {
		                return;
		            }
                    if ( scrollRectHistory.content.childCount > 0 ) {
                        focusableHeaderHistory.SetNavigationDown( scrollRectHistory.content.GetChild(0).GetComponent< HistoryEntry >().buttonViewProfile.GetComponent< Selectable >() );
                        scrollRectHistory.content.GetChild(0).GetComponent< HistoryEntry >().buttonViewProfile.GetComponent< GameEngineFocusable >().SetNavigationUp( focusableHeaderHistory.GetComponent< Selectable >() );
                    }
				    scrollViewHistory.Scroll( GameEngineScrollView.ScrollTo.Top, true );
                }
                // Zero games keeps the text visible with the empty message. Otherwise the text is
                // hidden.
                if ( count == 0 ) {
                    textHistory.text = "NO RECENT GAMES FOR THIS EVENT";
                } else {
                    textHistory.gameObject.SetActive( false );
                }
            },
            ( GameEnginePlayerAccountError error ) => {
                textHistory.text = "NO RECENT GAMES FOR THIS EVENT";
                HideSpinner();
            }
		);
	}
	
    public override void OnChatOnlineStatusChanged( GameEngineChatFriend friend ) {
        // Any friend's change refreshes the status of every entry, but only while the friends
        // panel is open.
        if ( panelFriends.gameObject.activeSelf ) {
            foreach ( Transform child in scrollRectFriends.content ) {
                FriendEntry friendEntry = child.GetComponent< FriendEntry >();
                friendEntry.UpdateOnlineStatus();
            }
        }
    }

	public void OnManageFriendsClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu( menuFriends );
	}
	
	private void AutoPlayChallengeFriend() {
        // Sends a submit event to the chosen friend's challenge button, so the same listener as a
        // real press runs, but only while this menu is open and interactable.
        if ( autoPlayChallengeEntry != null && IsInteractable() && IsOpen ) {
            PointerEventData data = new PointerEventData( EventSystem.current );
            ExecuteEvents.Execute( autoPlayChallengeEntry.buttonChallenge.gameObject, data, ExecuteEvents.submitHandler );
        }
	}

	public void OnReLoginRequired() {
        // Acts only when this menu is the current one, so a relogin request raised while another
        // menu is on top has no effect here.
        if ( IsOpen && menuManager.CurrentMenu == this ) {
            if ( !SanityCheck() ) {
                BackToMenu( menuMain, true );
            }
        }
	}
	
	public void SelectPrevEvent() {
	    // The prev and next arrows on the event nodes only scroll the events view; they do not
	    // change the selection directly.
	    scrollViewEvents.ScrollPrev( false );
	}

	public void SelectNextEvent() {
	    scrollViewEvents.ScrollNext( false );
	}
}
