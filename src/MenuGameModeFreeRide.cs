/*
 * Lists the free-ride levels in a snapping scroll view and starts a training game on the chosen
 * one. On each opening, BuildLevelNodes recreates one node per enabled free-ride level and
 * preselects the last played level. Page changes update the selection, save it, and set whether
 * Next can be pressed. Next starts the game through the server when logged in. Otherwise it
 * charges the fee locally, and a coin shortfall leads to a dialog or the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuGameModeFreeRide : Menu
{
    public Menu menuGameModeSelect;
    public GameEngineSnapScrollView scrollViewLevels;
    public Transform panelLevelNodes;
    public PanelLevelNode prefabPanelLevelNode;
    public LevelDefinition levelSelected;
    public PanelLevelNode levelSelectedNode;
    public Button buttonNext;
    public Menu menuGameSettings;
    public string storageKey;
    public Text labelHeader;
    public MenuShop menuItems;
    public Menu menuMain;
    public Dialog prefabDialog;

    /// <summary>
    /// Guards OnReadyToStartEvent against starting twice and is cleared each time the menu opens.
    /// </summary>
    bool gameStarted = false;

    public override void Awake()
    {
        base.Awake();

        // Page snaps drive the selection through OnLevelChanged.
        scrollViewLevels.onPageChange += new GameEngineSnapScrollView.PageSnapChange(OnLevelChanged);

        // The button and header texts are fixed here, not taken from the prefab.
        buttonNext.GetComponentInChildren<Text>(true).text = "开始";

        labelHeader.text = "训练";
        labelHeader.transform.Find("LabelSelectJump").GetComponent<Text>().text = "选择地点";
    }

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();

        // The selection is cleared before rebuilding, so only the rebuild's preselect can restore
        // it.
        levelSelected = null;
        levelSelectedNode = null;
        gameStarted = false;
        BuildLevelNodes(scrollViewLevels, panelLevelNodes);
        VerifySelection();
    }

    void VerifySelection()
    {
        // Next is enabled only when a node and its level are both selected and the node is
        // unlocked.
        if (levelSelected == null || levelSelectedNode == null || levelSelectedNode.isLocked)
        {
            buttonNext.interactable = false;
            return;
        }

        buttonNext.interactable = true;
    }


    public void BuildLevelNodes(GameEngineSnapScrollView scrollView, Transform panelLevelNodes)
    {
        int pageIndex = 0;

        // Old nodes are destroyed first, so repeated openings do not stack duplicates.
        GameEngineMisc.DestroyChildGameObjects(panelLevelNodes, true);

        List<LevelDefinition> levelDefinitions = GameEngineSingleton<GameProfile>.Instance.levelDefinitions;

        int rank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;

        // This counts only the nodes actually created, so it matches the scroll page index even
        // when disabled or non-free-ride levels are skipped.
        int index = 0;

        string levelName = GameEngineSingleton<GameProfile>.Instance.GetLastPlayedLevel();

        foreach (LevelDefinition levelDefinition in levelDefinitions)
        {
            if ( !levelDefinition.disabled )
            {
                if ( levelDefinition.isFreeRideLevel )
                {
                    PanelLevelNode panelLevelNode = GameObject.Instantiate<GameObject>(prefabPanelLevelNode.gameObject).GetComponent<PanelLevelNode>();
                    panelLevelNode.gameMode = GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition;
                    panelLevelNode.eventDefinition = null;
                    panelLevelNode.levelDefinition = levelDefinition;
                    panelLevelNode.transform.SetParent(panelLevelNodes, false);

                        // The last played level becomes both the selection and the page scrolled
                        // to. With no match, the view scrolls to page 0 and the selection stays
                        // empty.
                        if (levelDefinition.levelName == levelName)
                        {
                            pageIndex = index;
                            this.levelSelectedNode = panelLevelNode;
                            this.levelSelected = levelDefinition;
                        }


                        // A level is locked when the player's rank is below its free-ride lock
                        // rank; for example, rank 3 against a lock rank of 5 is locked.
                        panelLevelNode.isLocked = (rank < levelDefinition.lockRankFreeRide);

                        index++;
                }
            }
        }

        scrollView.RebuildContent();
        scrollView.ScrollTo(pageIndex, false);
    }

    public void OnLevelChanged(int index, Transform transform)
    {
        // A null transform means no page is selected, which disables Next.
        if (transform == null)
        {
            levelSelected = null;
            levelSelectedNode = null;
        }
        else
        {
            PanelLevelNode panelLevelNode = transform.GetComponent<PanelLevelNode>();
            levelSelected = panelLevelNode.levelDefinition;

            levelSelectedNode = panelLevelNode;
            levelSelectedNode.Refresh();

            SaveSelection();
        }
        VerifySelection();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        if ( GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired() )
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
        notificationsEnabled = true;
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();

        if ( Random.Range( 0, 75) == 1 )
        {
            OnBackClicked();
        } 
        else if ( Random.Range( 0, 100) == 1 )
        {
            OnNextClicked();
        }
    }

    public void OnNextClicked()
    {
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("101", null);
        if (!GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this))
            return;

        // These checks stop clicks from autoplay, clicks with no selection and clicks on a locked
        // level.
        if (levelSelectedNode == null || levelSelected == null)
            return;

        if (!buttonNext.interactable)
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click();


        SaveSelection();

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() )
        {
            ShowSpinner();
            // The server path reports back through one of the three callbacks, and each callback
            // hides the spinner.
            GameEngineSingleton<PlayerAccount>.Instance.StartFreeRide(levelSelected, OnReadyToStartEvent, OnInsufficientCoins, OnError);
        }
        else
        {
            // When offline, a free level starts at once. A paid level needs OfflineCoinUsage to
            // succeed, and a false result is treated as a coin shortfall.
            if (levelSelected.fee > 0)
            {
                bool ok = GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CN", levelSelected.fee);
                if (!ok)
                {
                    OnInsufficientCoins();
                    return;
                }
            }
            OnReadyToStartEvent();
        }
    }

    public void OnReadyToStartEvent()
    {
        HideSpinner();

        if (!gameStarted)
        {
            gameStarted = true;
            GameEngineSingleton<NetworkManager>.Instance.Reset();
            GameEngineSingleton<GameProfile>.Instance.SetSelectedLevelDefinition(levelSelected, GameMode.Training);
            // Stores this menu's name so the game can return here afterwards.
            GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = this.name;
            GameEngineSingleton<NetworkManager>.Instance.SetChatOnlineStatus(3, "Playing");
            // The game is started from whatever menu is current at that moment.
            menuManager.StartGame(menuManager.CurrentMenu, levelSelected.sceneName);
        }
    }

    public void OnInsufficientCoins()
    {
        HideSpinner();

        // Offline players get a dialog whose only button leads to the main menu. Closing the
        // dialog counts as that button. Logged-in players are sent to the shop, which shows the
        // currency.
        if (! GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            var dialog = GameObject.Instantiate<GameObject>(this.prefabDialog.gameObject).GetComponent<Dialog>();

            dialog.labelHeader.text = "金币不足";
            dialog.labelButtonLeft.text = "确定";

            dialog.labelTitle.text = "去看广告得更多金币";
            dialog.labelText.text = string.Empty;
            dialog.onLeftButton = OnPlayOnline;
            dialog.initialSelectedGameObject = dialog.panelButtonLeft;
            dialog.onCloseIsLeft = true;


            menuManager.PushMenu(dialog);
        }
        else
        {
            menuManager.ShowMenu(menuItems);
            menuItems.ShowCurrency("CN", "INSUFFICIENT COINS");
        }
    }

    public void OnPlayOnline(Dialog dialog)
    {
        // Coins are won online: the main menu logs in.
        menuManager.ShowMenu(menuMain);
    }

    public void OnError()
    {
        HideSpinner();
        // Apart from hiding the spinner, an error only leads to a relogin when one is required.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
    }

    public void OnBackClicked()
    {
        if (!GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this))
            return;

        // The selection is saved before leaving, then the object is deactivated, which runs
        // OnDisable.
        SaveSelection();

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuGameModeSelect);
        gameObject.SetActive(false);
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    public void SaveSelection()
    {
        // A locked level is never saved, so the last played level stored stays one that can be
        // selected.
        if (levelSelectedNode != null && levelSelectedNode.isLocked)
            return;

        if (levelSelected != null)
        {
            GameEngineSingleton<GameProfile>.Instance.SetLastPlayedLevel(levelSelected.levelName);
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // This runs only on resume, and only while this menu is open and current for a logged-in
        // user.
        if (!pause)
        {
            if (this.IsOpen && menuManager.CurrentMenu == this && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
                {
                    GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
                }
            }
        }
    }
    private void OnEnable()
    {
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("98", null);
    }
    private void OnDisable()
    {
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("199", null);
    }

}
