/*
 * Drives the game-mode selection menu. Opening it sets the standard background music, refreshes
 * every mode button and shows or hides the free-coins label from the video reward's bundled "CN"
 * currency. When the open finishes, OnMenuOpened registers with the network manager and the
 * relogin event. RemoveCallbacks undoes both and is called on closing and before the tutorial
 * starts. During autoplay the menu randomly clicks a weighted, enabled mode or goes back, and
 * Start relabels the shop node and disables two buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;

public class MenuGameMode : Menu
{
    public Menu                             menuMain;
    public AudioClip                        audioClipStandard;
    public MenuButtonGameMode[]             menuButtonGameModes;
    public GameEngineItemDefinition         rewardPlayedTutorial;
    public GameEngineItemDefinition         rewardOpenedRewardsMenu;
    public GameEnginePlayerAccountCurrencyLabelRepresentation labelFreeCoins;

    private bool                            isOpened = false;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    private static MenuGameMode             _instance = null;
    public static MenuGameMode Instance { get => _instance; }

    public override void Awake()
    {
        base.Awake();
        _instance = this;
    }
     
    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        isOpened = false;
        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;       

        // Update background music
        if(GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip != audioClipStandard)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipStandard;
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
        }

        // Update buttons
        UpdateButtons();

        // Excute Server-Related
        if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineSingleton<NetworkManager>.Instance.IsConnected();
        }
        
        VideoReward videoReward = GameEngineSingleton<PlayerAccount>.Instance.GetVideoReward();
        // With no video reward the label keeps whatever visibility it had before. Otherwise it is
        // shown only when the reward has empty Text and its definition bundles "CN".
        if(videoReward != null)
        {
            if(string.IsNullOrEmpty(videoReward.Text))
            {
                GameEngineItemDefinition rewardDefinition = GameEngineSingleton<PlayerAccount>.Instance.GetReward(videoReward.Reward);
                if(rewardDefinition.bundledVirtualCurrencies != null && rewardDefinition.bundledVirtualCurrencies.ContainsKey("CN"))
                {
                    uint freeCoins = rewardDefinition.bundledVirtualCurrencies["CN"];
                    labelFreeCoins.gameObject.SetActive(true);
                    labelFreeCoins.SetVirtualCurrency("CN", (int)freeCoins);
                }
                else
                {
                    labelFreeCoins.gameObject.SetActive(false);
                }                
            }
            else
            {
                labelFreeCoins.gameObject.SetActive(false);
            }
        }        
    }

    public override void OnMenuClose()
    {
        isOpened = false;
        base.OnMenuClose();

        // Each mode button gets OnClose after the base close has run.
        foreach(MenuButtonGameMode menuButtonGameMode in menuButtonGameModes)
        {
            menuButtonGameMode.OnClose();
        }
    }

    public void UpdateButtons()
    {
        foreach(MenuButtonGameMode menuButtonGameMode in menuButtonGameModes)
        {
            menuButtonGameMode.OnUpdate();
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();

        // Each call has a 1-in-100 chance of acting. When it acts, a roll below 95 (95 of 100
        // outcomes) picks a mode, and otherwise the menu goes back.
        if(Random.Range(0, 100) == 1)
        {
            if(Random.Range(0, 100) < 95)
            {
                // This local list shadows the field. A button is added once per point of
                // autoPlayWeight, so a weight of 3 makes it three times as likely as a weight of
                // 1. Zero or negative weights, disabled buttons and the free-coins button are
                // never added.
                List<MenuButtonGameMode> menuButtonGameModes = new List<MenuButtonGameMode>();
                foreach(MenuButtonGameMode menuButtonGameMode in this.menuButtonGameModes)
                {
                    bool addButton = true;
                    if(menuButtonGameMode.isEnabled)
                    {
                        if(menuButtonGameMode.GetType() == typeof(MenuButtonGameModeFreeCoins))
                        {
                            addButton = false;
                        }
                        if(addButton)
                        {
                            for(int i = 0; i < menuButtonGameMode.autoPlayWeight; i++)
                            {
                                menuButtonGameModes.Add(menuButtonGameMode);
                            }
                        }
                    }
                }

                // The integer Random.Range excludes its upper bound. On an empty list Range(0, 0)
                // returns 0, which the check below rejects, so nothing is clicked.
                int index = Random.Range(0, menuButtonGameModes.Count);
                if (index < menuButtonGameModes.Count)
                    menuButtonGameModes[index].OnClicked();
            }
            else
            {
                OnBackClicked();
            }
        }
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuMain);
        // The main menu is shown before this object deactivates itself.
        this.gameObject.SetActive(false);
    }    

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();

        isOpened = true;

        // This registration is balanced by RemoveCallbacks. A room joined while the menu is
        // listening is handled by OnNetworkRoomJoined.
        GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

        PlayerAccount.onReLoginRequired += OnReLoginRequired;

        // A pending relogin takes priority. Notifications are enabled only for a logged-in user
        // with both reward items unlocked, including offline-cache unlocks.
        if(GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
        else if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {            
            if(rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked && rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
            {
                notificationsEnabled = true;
            }
        }
    }

    public void RemoveCallbacks()
    {
        // CancelInvoke cancels every pending Invoke on this behaviour, not only those started
        // here.
        CancelInvoke();
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
        PlayerAccount.onReLoginRequired -= OnReLoginRequired;
    }

    /// <param name="sceneName"></param>
    public void OnStartTutorial(string sceneName)
    {
        // The listener and the relogin handler are detached before the game scene starts, so their
        // events no longer reach this menu.
        RemoveCallbacks();
        GameEngineSingleton<NetworkManager>.Instance.Reset();
        GameEngineSingleton<NetworkManager>.Instance.SetChatOnlineStatus(3, "Playing");
        menuManager.StartGame(menuManager.CurrentMenu, sceneName);
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();

        RemoveCallbacks();
    }

    public override void OnNetworkRoomJoined()
    {
        Debug.Log("MenuGameMode::OnNetworkRoomJoined");
        // Any room joined while this menu is listening is left at once.
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
    }

    public void OnReLoginRequired()
    {
        // A relogin happens only if this menu is open, is the manager's current menu, and the user
        // is still logged in.
        if(IsOpen && menuManager.CurrentMenu == this && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {            
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
    }    

    public override bool NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType notificationType)
    {
        // The same two-reward gate that OnMenuOpened uses for notificationsEnabled.
        return base.NotificationCanShow(notificationType) && rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked && rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked;
    }

    private void Start() {
        // Start runs once, after Awake. Each lookup goes by child name, and the shop title text
        // and font size are overwritten here.
        Text labelShopTitle = TransformHelper.FindDescendant(transform, "NodeShop").FindChild("LabelTitle").GetComponent<Text>();
        labelShopTitle.text = "更多精彩";
        labelShopTitle.fontSize = 38;
        // AddListener adds to any click listeners already on the button rather than replacing
        // them.
        TransformHelper.FindDescendant(transform, "NodeShop").GetComponent<Button>().onClick.AddListener(() =>{
            CallAndroidHelper.instance.CallAndroid("50", null);
        });
        // Multiplayer and free-coins buttons stay visible but cannot be clicked.
        TransformHelper.FindDescendant(transform, "NodeMultiplayer").GetComponent<Button>().interactable = false;
        TransformHelper.FindDescendant(transform, "NodeFreeCoins").GetComponent<Button>().interactable = false;
    }
}
