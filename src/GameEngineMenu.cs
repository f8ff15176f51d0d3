/*
 * A base class for UI menus that run on an Animator with a CanvasGroup. Animator state callbacks,
 * or the IsOpen setter when the animation is skipped, drive the open and close hooks: OnMenuOpen
 * blocks input and subscribes to account events, OnMenuOpened re-enables input and sets focus,
 * OnMenuClose blocks input again, and OnMenuClosed deactivates the object. The menu also blocks
 * input while a loading spinner is up and can switch off button navigation and later restore it.
 * While notifications are enabled, the current menu of the shared MenuManager tries to push one
 * popup at a time, in a fixed priority order, whenever an account or wheel event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using System.Collections.Generic;

public class GameEngineMenu : MonoBehaviour
{
  /// <summary>
  /// Null on objects without an Animator, so IsOpen reads false for them.
  /// </summary>
  protected Animator _animator;

  [HideInInspector]
  public CanvasGroup _canvasGroup;

  [Header( "Open Parameters" )]
  public float openDelayTime;
  public bool openImmediateAndSkipAnimation;
  public float initialCanvasAlpha;
  public AudioClip audioClipOpen;

  [Header( "Menu Properties" )]
  public bool dontShowNewsFeed;
  public string location;
  public MenuHeader menuHeader;

  [Header( "Focus" )]
  public List<Selectable> initialSelectables;
  public GameObject initialSelectedGameObject;

  [Header( "Notifications" )]
  [EnumFlag("Notifications Allowed")]
  public GameEnginePlayerAccountNotification.NotificationType notificationsAllowed;

  [HideInInspector]
  public GameEngineMenu previousMenu;
  [HideInInspector]  
  public GameObject lastSelectedGameObject;
  [HideInInspector]
  public bool navigationJustEnabled;

  [HideInInspector]
  public bool menuDidOpen; // Is true inside OnMenuOpen

  [HideInInspector]
  public bool spinnerActive;

  [HideInInspector]
  public GameEnginePanelSpinner panelSpinner;
  float spinnerTimeout;

  public System.Action onMenuOpen;
  public System.Action onMenuOpened;

  public System.Action onMenuClose;
  public System.Action onMenuClosed;

  [HideInInspector]
  public bool IsClosing;

  [HideInInspector]
  public bool onMenuCloseCalled;
  [HideInInspector]
  public bool onMenuClosedCalled;


  [SerializeField, ReadOnly]
  bool _notificationsEnabled;

  public MenuManager menuManager;

  bool showCloudInterstitial;

  static bool anySpinnerActive;
  public static bool IsAnySpinnerActive()
  {
    return anySpinnerActive;
  }

  [HideInInspector]
  public float timeSinceOpenMenu;


  public bool IsOpen
  {
    get
    {  
      // A missing or uninitialized animator counts as closed rather than throwing.
      if( _animator == null )
        return false;

      if( !_animator.isInitialized )
        return false;

      return _animator.GetBool( "IsOpen" );
    }

    set
    {
      // With skip-animation the animator is bypassed, so the open callbacks run here directly
      // instead of from the animation-state callbacks (the "IsOpen" bool still tells the state);
      // closing still goes through the "Closed" state so the close callbacks fire.
      if( openImmediateAndSkipAnimation )
      {
        _animator.enabled = false;
        _animator.SetBool( "IsOpen", value );
        if( value ) 
        {
          _OnMenuOpen();
          _canvasGroup.alpha = 1;
          _OnMenuOpened();
        }
        else
        {
          _animator.enabled = true;
          _animator.Play( "Closed" );
        }
      }
      else
      {
        // Only a real change re-enables the animator and cancels the pending DisableMenuAnimator
        // from OnMenuOpened; without the cancel, that call could switch the animator off again
        // after this transition starts.
        if( value != _animator.GetBool( "IsOpen" ) )
        {   
          _animator.enabled = true;

          CancelInvoke( "DisableMenuAnimator" );
          if( value == true )
          {
            // Clearing both flags on reopen lets the next close record its callbacks afresh.
            onMenuClosedCalled = false;
            onMenuCloseCalled = false;
          }
        }

        // Also written when the value did not change, which leaves the animator state as it is.
        _animator.SetBool( "IsOpen", value );
      }
    }
  }

  public bool notificationsEnabled
  {
    // Enabling is refused while the menu is not open: the flag goes back to false with a warning.
    // A successful enable refreshes the account's notifications and then tries to show one at
    // once.
    set
    {
      _notificationsEnabled = value;
      if( _notificationsEnabled )
      {
        if( !IsOpen )
        {
          Debug.LogWarning("Menu: Not enabling notifications, menu is not open or closing already", gameObject);
          _notificationsEnabled = false;
          return;
        }

        NotificationsUpdate();
        NotificationShow();
      }
    }
    get
    {
      return _notificationsEnabled;
    }
  }

  // Use this for initialization
  virtual public void Awake() 
  {
    _animator     = GetComponent<Animator>(); // NOTE: Will be null for non-menus
    _canvasGroup  = GetComponent<CanvasGroup>();

    // We need to start it deactivated for awake and start
    gameObject.SetActive( false );
    // Together with the deactivated object, this keeps a menu invisible and unclickable until it
    // is opened.
    _canvasGroup.alpha = 0;
    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;

    // Set the anchors and sizes of the UI to be what they're supposed to be
    RectTransform rt  = GetComponent< RectTransform >();
    // Zero offsets with anchors from (0,0) to (1,1) make the rect fill its parent.
    rt.offsetMin        = new Vector2(0, 0);
    rt.offsetMax        = new Vector2(0, 0);
    rt.anchoredPosition = new Vector2(0, 0);
    rt.anchorMin        = new Vector2(0, 0);
    rt.anchorMax        = new Vector2(1, 1);

    // GameObject.Find only sees active objects, so Awake needs an active object named MenuManager
    // with that component in the scene.
    menuManager =  GameObject.Find("MenuManager").GetComponent<MenuManager>();
  }


  virtual public void Start()
  {
  }

  virtual public void Update() 
  {
    // Reset to zero in OnMenuOpening, so this counts seconds since the last open.
    timeSinceOpenMenu += Time.deltaTime;

    // A timeout of zero or less, such as the default -1 from ShowSpinner, never counts down. With
    // a timeout of 2, the spinner is hidden on the first frame on which the summed deltaTime
    // reaches 2.
    if( panelSpinner != null && spinnerTimeout > 0  )
    {
      spinnerTimeout -= Time.deltaTime;
      if( spinnerTimeout <= 0 )
        HideSpinner();
    }
  }

  public virtual void UpdateAutoplay()
  {
  }

  virtual public void LateUpdate()
  {
    if( GameEngineSingleton<Autoplay>.Instance.isAutoplayActive && GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this, true) )
    {
      UpdateAutoplay();
    }

    // The flag is set by EnableNavigation and lasts only until this LateUpdate, so other code can
    // read it during one frame's Update to spot that navigation was just restored.
    if( navigationJustEnabled )
    {
      navigationJustEnabled = false;
    }
  }

  virtual public void OnMenuOpening()
  {
    // Going through the property also clears the field; this runs before the menu counts as open,
    // so enabling here would be refused anyway.
    notificationsEnabled = false;
    timeSinceOpenMenu = 0;
  }

  virtual public void OnMenuClosing()
  {
    // Removes the five handlers that OnMenuOpen adds, so a closed menu stops reacting to account
    // and wheel events.
    GameEnginePlayerAccount<PlayerAccount>.onInventoryUpdated -= OnInventoryUpdated;
    GameEnginePlayerAccount<PlayerAccount>.onOfferReceived -= OnOfferReceived;
    GameEnginePlayerAccount<PlayerAccount>.onRewardReceived -= OnRewardReceived;
    GameEnginePlayerAccount<PlayerAccount>.onNotificationReceived -= OnNotificationReceived;
    PlayerAccount.onSpinWheelConfigurationReceived -= OnSpinWheelConfigurationReceived;

    notificationsEnabled = false;
  }

  public virtual void OnMenuOpen()
  {
    // Input stays blocked for the whole open animation; OnMenuOpened turns it back on.
    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;
    System.GC.Collect();

    _canvasGroup.alpha = initialCanvasAlpha;
    
    // The ad check may answer later, so the callback checks again that the menu is active, open
    // and not closing before it shows the interstitial.
    GameEngineSingleton<GameEngineAds>.Instance.ShouldShowInterstitial(location, () => {
      if( isActiveAndEnabled )
      {
        if( IsOpen )
        {
          if( IsClosing == false )
            GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial(location);
        }
      }
    });
    

    if( menuHeader != null )
    {
      menuHeader.UpdateHeader();
      menuHeader.OnMenuOpen();
    }

    // These subscriptions pair with the removals in OnMenuClosing; running OnMenuOpen twice
    // without that removal would subscribe each handler twice.
    GameEnginePlayerAccount<PlayerAccount>.onInventoryUpdated += OnInventoryUpdated;
    GameEnginePlayerAccount<PlayerAccount>.onOfferReceived += OnOfferReceived;
    GameEnginePlayerAccount<PlayerAccount>.onRewardReceived += OnRewardReceived;
    GameEnginePlayerAccount<PlayerAccount>.onNotificationReceived += OnNotificationReceived;
    PlayerAccount.onSpinWheelConfigurationReceived += OnSpinWheelConfigurationReceived;
  }

  virtual public void OnMenuOpened()
  {
    // A zero-delay Invoke runs on a later frame, not inline. The IsOpen setter cancels it if the
    // menu changes state first.
    Invoke( "DisableMenuAnimator", 0f );
    // An empty or null location leaves the engine's current location unchanged.
    if( string.IsNullOrEmpty( location ) == false )
      GameEngineSingleton<GameEngine>.Instance.location = location;

    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = true;

    if( !dontShowNewsFeed )
      GameEngineSingleton<GameEngineNewsfeed>.Instance.OnShowNewsfeed();

    // Focus is set only after the CanvasGroup is interactable again.
    FocusInitialSelectable();
  }


  virtual public void OnMenuClose()
  {
    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;

    if( menuHeader != null )
      menuHeader.OnMenuClose();
  }

  virtual public void OnMenuClosed()
  {
    gameObject.SetActive( false );
    _canvasGroup.alpha = initialCanvasAlpha; // Reset to this so next time its open it isn't 0
  }

  public void FocusInitialSelectable()
  {
    // With no list, or an empty one, the fixed initial object is selected.
    if( initialSelectables == null || initialSelectables.Count == 0 )
    {
      GameEngineSingleton<GameEngineInput>.Instance.Select( initialSelectedGameObject, false );
    }
    else
    {
      // Picks the first entry that is not null and passes IsSelectable. For example, with [null, a
      // disabled button, an enabled OK button], the OK button is selected.
      foreach( var selectable in initialSelectables )
      {
        if( selectable != null )
        {
          if( GameEngineFocusable.IsSelectable( selectable ) )
          {
            GameEngineSingleton<GameEngineInput>.Instance.Select( selectable.gameObject, false );
            return;
          }
        }
      }
    }

    // Reached when no list entry qualifies, so focus falls back to initialSelectedGameObject.
    GameEngineSingleton<GameEngineInput>.Instance.Select( initialSelectedGameObject, false );
  }

  void DisableMenuAnimator()
  {
    _animator.enabled = false;
  }

  virtual public void DisableNavigation()
  {
    // Stored so that EnableNavigation can restore this selection.
    lastSelectedGameObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
    
    // Without the includeInactive argument, only active children are found, and only those with a
    // Button are changed.
    GameEngineFocusable[] all = GetComponentsInChildren<GameEngineFocusable>();
    if( all != null )
    {
      foreach( var gef in all )
      {
        Button button = gef.GetComponent<Button>();
        if( button != null )
        {
          // The current mode is saved before it is overwritten; EnableNavigation restores this
          // saved value, so it should follow a matching DisableNavigation.
          gef.savedNavigation = button.navigation.mode;

          // Navigation is a struct, so it is copied, changed and assigned back; changing
          // button.navigation.mode in place would not compile.
          Navigation nav = button.navigation;
          nav.mode = Navigation.Mode.None;
          button.navigation = nav;

          gef.disableNavigation = true;
        }
      }  
    }
    
  }

  virtual public void EnableNavigation()
  {
    GameEngineFocusable[] all = GetComponentsInChildren<GameEngineFocusable>();
    if( all != null )
    {
      foreach( var gef in all )
      {
        Button button = gef.GetComponent<Button>();
        if( button != null )
        {
          Navigation nav = button.navigation;
          nav.mode = gef.savedNavigation;
          button.navigation = nav;

          gef.disableNavigation = false;
        }
      }  
    }

    // Restores the selection that DisableNavigation saved, if there was one.
    if( lastSelectedGameObject != null )
      GameEngineSingleton<GameEngineInput>.Instance.Select( lastSelectedGameObject, false );

    navigationJustEnabled = true;
  }

  virtual public void OnMenuPop( GameEngineMenu poppedMenu = null )
  {

  }

  virtual public void OnMenuPopped( GameEngineMenu poppedMenu = null )
  {
    // Once a notification popup has been popped off this menu, the next pending notification can
    // be shown.
    if( NotificationIsMenu( poppedMenu ) )
      NotificationShow();
  }

  virtual public void OnMenuPush()
  {
  }

  virtual public void OnMenuPushed()
  {
  }

  virtual public void SkipOpenAnimation()
  {
  }

  #region animator callback functions
  public void _OnMenuOpen()
  {
    // In each callback, the virtual hook runs before the matching delegate, so subscribers see the
    // menu after the subclass has reacted.
    OnMenuOpen();
    if( onMenuOpen != null )
      onMenuOpen();
  }

  public void _OnMenuClosed()
  {
    // The menu counts as no longer closing before OnMenuClosed deactivates the object.
    IsClosing = false;
    onMenuClosedCalled = true;
    OnMenuClosed();

    if( onMenuClosed != null )
      onMenuClosed();
  }

  public void _OnMenuClose()
  {
    onMenuCloseCalled = true;
    OnMenuClose();

    if( onMenuClose != null )
      onMenuClose();
  }

  // When the menu is open, and finished with its animation
  public void _OnMenuOpened()
  {
    OnMenuOpened();

    if( onMenuOpened != null )
      onMenuOpened();
  }
  #endregion //animator callback functions

  public void AddInitialSelectable( UnityEngine.UI.Selectable selectable )
  {
    if( selectable == null )
      return;

    // The list is created on first use; the same selectable can be added more than once.
    if( initialSelectables == null )
      initialSelectables = new List<UnityEngine.UI.Selectable>();

    initialSelectables.Add( selectable );
  }

  public void RemoveInitialSelectable( UnityEngine.UI.Selectable selectable )
  {
    if( selectable == null )
      return;

    if( initialSelectables == null )
      return;

    // List.Remove takes out only the first occurrence, so a selectable added twice stays in the
    // list once.
    if( initialSelectables.Contains( selectable ) )
      initialSelectables.Remove( selectable );
  }

  public virtual void ShowSpinner( string text = null, float timeout = -1 )
  {
    // Input is blocked first, so it stays off whether a spinner is created here or one is reused.
    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;

    // Stored even when a spinner already exists, so calling again restarts the countdown that
    // Update runs.
    spinnerTimeout = timeout;
    if( panelSpinner != null )
    {
      if( text != null  )
        panelSpinner.labelText.text = text;
    }
    else
    {
      Object goResource = Resources.Load("GameEnginePanelSpinner");
      // Instantiated as a child with worldPositionStays false, so it takes this menu's layout.
      GameObject go = (GameObject)Instantiate( goResource, transform, false );
      panelSpinner = go.GetComponent<GameEnginePanelSpinner>();

      if( text != null  )
        panelSpinner.labelText.text = text;

      // The static flag is shared by all menus; it is set only when a spinner is created and
      // cleared in HideSpinner.
      anySpinnerActive = true;
    }
  }

  public virtual void ShowPurchasingSpinner( string text = null )
  {
    // Always shows the fixed label with no timeout.
    ShowSpinner("PROCESSING...");
  }

  virtual public void HideSpinner()
  {
    if( panelSpinner == null )
      return;
    
    // Input is turned back on whatever state the CanvasGroup had before the spinner.
    _canvasGroup.interactable = _canvasGroup.blocksRaycasts = true;

    Destroy( panelSpinner.gameObject );
    panelSpinner = null;
    anySpinnerActive = false;
  }

  public bool IsInteractable()
  {
    // All three must hold: active in the hierarchy, CanvasGroup interactable, and no spinner.
    return gameObject.activeInHierarchy && _canvasGroup.interactable && !IsSpinnerActive();
  }

  public virtual bool IsSpinnerActive()
  {
    return panelSpinner != null;
  }

  public void OnMenuAudioAnimationEvent()
  {
    if( audioClipOpen != null )
      GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot( audioClipOpen );
  }

  #region network events
  public virtual void OnNetworkConnected()
  {}

  public virtual void OnNetworkConnectedMaster()
  {}

  public virtual void OnNetworkDisconnected()
  {}


  public virtual void OnNetworkConnectFailed(DisconnectCause cause)
  {}

  public virtual void OnNetworkLobbyJoined(string name)
  {}
  public virtual void OnNetworkLobbyStatisticsUpdated()
  {}


  public virtual void OnNetworkRoomJoinRandomFailed(int errorCode)
  {}

  public virtual void OnNetworkRoomJoinFailed(int errorCode)
  {}

  public virtual void OnNetworkRoomJoined()
  {}


  public virtual void OnNetworkPlayerJoined(NetworkPlayer player)
  {}

  public virtual void OnNetworkPlayerDisconnected( NetworkPlayer player )
  {}


  public virtual void OnChatGetMessages( string channelName, string[] senders, object[] messages )
  {}

  public virtual void OnChatPrivateMessage( GameEngineChatMessage chatMessage )
  {}

  public virtual void OnChatConnected()
  {}

  public virtual void OnChatOnlineStatusChanged(GameEngineChatFriend friend)
  {}

  public virtual void OnNetworkRPC(string message, object param)
  {}

  public virtual void StartRevenge()
  {}

  public virtual void RequestedRevenge( NetworkPlayer player )
  {}
  #endregion //network events

  #region notifications
  public bool NotificationIsShown()
  {
    if( menuManager == null )
      return false;

    // True while any one of the four popup menus is open.
    return (menuManager.menuChallengeRequest.IsOpen 
      || menuManager.menuNotificationPopup.IsOpen 
      || menuManager.menuOfferPopup.IsOpen 
      || menuManager.menuRewardPopup.IsOpen );
  }

  /// <summary>
  /// Compares by reference against the four popup menus held by MenuManager.
  /// </summary>
  public bool NotificationIsMenu( GameEngineMenu menu )
  {
    if( menuManager == null )
      return false;

    if( menu == menuManager.menuNotificationPopup )
      return true;

    if( menu == menuManager.menuChallengeRequest )
      return true;

    if( menu == menuManager.menuOfferPopup )
      return true;

    if( menu == menuManager.menuRewardPopup )
      return true;

    return false;
  }

  public void NotificationsUpdate()
  {
    GameEngineSingleton<PlayerAccount>.Instance.CheckNotifications();
  }

  public bool NotificationIsTypeAllowed( GameEnginePlayerAccountNotification.NotificationType notificationType )
  {
    if( menuManager == null )
      return false;

    // A bit-flag test. For example, with Offer and Reward allowed, a Challenge gives 0 and is
    // refused.
    if( (notificationsAllowed & notificationType) == 0 )
      return false;

    // Any open popup blocks every type, so at most one of these popups is shown at a time.
    if( menuManager.menuChallengeRequest.IsOpen )
      return false;

    if( menuManager.menuNotificationPopup.IsOpen )
      return false;

    if( menuManager.menuOfferPopup.IsOpen )
      return false;

    if( menuManager.menuRewardPopup.IsOpen )
      return false;
    
    return true;
  }

  public virtual bool NotificationCanShow( GameEnginePlayerAccountNotification.NotificationType notificationType )
  {
    if( !notificationsEnabled )
      return false;

    return true;
  }

  public virtual bool NotificationShowChallengeRequest()
  {
    if( !NotificationIsTypeAllowed( GameEnginePlayerAccountNotification.NotificationType.Challenge ) )
      return false;

    GameEngineChallengeRequest challengeRequest = GameEngineSingleton<NetworkManager>.Instance.GetChallengeRequest();
    if( challengeRequest == null )
      return false;

    // The challenge popup is pushed only if it accepts the request.
    if( menuManager.menuChallengeRequest.SetChallengeRequest(challengeRequest) )
    {
      menuManager.PushMenu( menuManager.menuChallengeRequest );
      return true;
    }

    return false;
  }

  public virtual bool NotificationShowNotification()
  {
    // The lookup uses the whole allowed mask, and the type of the returned notification is then
    // checked again, which also catches a popup that is already open.
    GameEnginePlayerAccountNotification notification = GameEngineSingleton<PlayerAccount>.Instance.GetNotificationForTypes( notificationsAllowed );
    if( notification == null )
      return false;

    if( NotificationIsTypeAllowed( notification.Type ) == false )
      return false;

    // The popup is pushed before it is given its content.
    menuManager.PushMenu( menuManager.menuNotificationPopup );
    menuManager.menuNotificationPopup.ShowNotification( notification );

    return true;
  }

  public virtual bool NotificationShowOffer()
  {
    if( !NotificationIsTypeAllowed( GameEnginePlayerAccountNotification.NotificationType.Offer ) )
      return false;
    
    GameEngineOfferItem offerItem = GameEngineSingleton<PlayerAccount>.Instance.GetPopupableOffer();
    if( offerItem == null )
      return false;

    menuManager.PushMenu( menuManager.menuOfferPopup );
    menuManager.menuOfferPopup.ShowOffer(offerItem, false);

    return true;
  }

  public virtual bool NotificationShowReward()
  {
    if( !NotificationIsTypeAllowed( GameEnginePlayerAccountNotification.NotificationType.Reward ) )
      return false;
    
    GameEnginePlayerAccountReward reward = GameEngineSingleton<PlayerAccount>.Instance.GetPopupableReward();
    if( reward == null )
      return false;

    menuManager.PushMenu( menuManager.menuRewardPopup );
    menuManager.menuRewardPopup.ShowReward( reward );

    return true;
  }

  public bool NotificationShowWheel()
  {
    int spinValueA, spinValueB;
    // Needs a spin to be available as well as Wheel being allowed; the out values are not used
    // here.
    if( GameEngineSingleton<PlayerAccount>.Instance.SpinCanSpin(out spinValueA, out spinValueB) && NotificationIsTypeAllowed( GameEnginePlayerAccountNotification.NotificationType.Wheel ) )
    {
      var spinnable = GameEngineSingleton<PlayerAccount>.Instance.SpinGetSpinnable();
      // A cancelled spinnable suppresses the wheel. ShowMenu is used here instead of PushMenu.
      if( spinnable != null && spinnable.cancelled )
        return false;

      menuManager.ShowMenu( menuManager.menuWheel );
      return true;
    }
    
    return false;
  }

  public bool NotificationShow()
  {
    // Gates on enabled, open, an existing manager and being the current menu, in that order,
    // before any popup is tried.
    if( !notificationsEnabled )
      return false;
    
    if( !IsOpen )
      return false;

    if( menuManager == null )
      return false;

    // Only the current menu can show the notification
    if( menuManager.CurrentMenu != this )
      return false;

    // Check in order of priority
    if( NotificationShowNotification() )
      return true;

    // Priority after general notifications: reward, then offer, then wheel, then challenge
    // request. The first one that shows ends the chain.
    if( NotificationShowReward() )
      return true;

    if( NotificationShowOffer() )
      return true;

    if( NotificationShowWheel() )
      return true;

    if( NotificationShowChallengeRequest() )
      return true;

    return false;
  }

  virtual public void OnInventoryUpdated()
  {
    // Every event handler below funnels into NotificationShow, which applies all of its gates, so
    // an event that arrives while the menu is not current or is closed does nothing.
    NotificationShow();
  }

  public virtual void OnOfferReceived()
  {
    NotificationShow();
  }

  public virtual void OnRewardReceived()
  {
    NotificationShow();
  }

  public virtual void OnNotificationReceived( GameEnginePlayerAccountNotification notification )
  {
    NotificationShow();
  }

  public virtual void OnChallengeRequestReceived( GameEngineChallengeRequest challengeRequest_ )
  {
    NotificationShow();
  }

  public virtual void OnChallengeRequestAborted( GameEngineChallengeRequest challengeRequest_ )
  {
  }

  public virtual void OnChallengeRequestRejected( GameEngineChallengeRequest challengeRequest_, string reason )
  {
  }

  public virtual void OnSpinWheelConfigurationReceived()
  {
    NotificationShow();
  }

  public virtual void OnMatchPropertiesReceived()
  {
  }
  #endregion // notifications
}
