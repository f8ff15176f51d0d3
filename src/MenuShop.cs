/*
 * Runs the shop screen: an overview of category nodes, each opening its own shop panel, with the
 * header labels following the current view. Awake wires both shop panels back to this menu for
 * insufficient funds and item changes, hooks each node's button, and starts loading an ad prefab.
 * Later opens turn that prefab into a free-coin button. While opened the menu listens for
 * account-info and re-login events, refreshing the panels or logging in again. Purchases push the
 * reward popup, and a shortfall jumps to the coins or cash category.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using System;
using System.Collections.Generic;

public class MenuShop : Menu
{
	public ShopCategoryOverview shopCategoryOverview;
	public GameEngineShopPanel shopPanelCurrency;
	public GameEngineShopPanel showPanelItems;
	public Menu menuGameModeSelect;
	public Menu menuMain;
    public Text labelHeader;
    public Text labelHeaderSmall;
	public Button buttonBack;
	public GameEngineShopCategoryPanel prefabCategoryItem;
	/// <summary>
	/// Stagger between node fade-ins in ShowCategories; at 0.03 the third faded node starts 0.06 s
	/// after the first.
	/// </summary>
	public float fadeNodesDelay = 0.03f;
	/// <summary>
	/// Length of each node fade; at 0 the fade is skipped and each node keeps its current alpha.
	/// </summary>
	public float fadeNodesTime = 0.2f;

	public override void Awake()
	{
		base.Awake();
		LoadAsset();

		// Ad buttons go into the currency panel's scroll content; with height control and
		// expansion off, the layout keeps each button's own height.
		adParent = TransformHelper.FindDescendant(transform, "ShopPanelCurrency").Find("Panel/Scroll View/Viewport/Content");
		var group = adParent.GetComponent<VerticalLayoutGroup>();
		group.childControlHeight = false;
		group.childForceExpandHeight = false;

		shopPanelCurrency.menuManager = menuManager;
		shopPanelCurrency.menu = this;
		shopPanelCurrency.onInsufficientFunds = OnInsufficientFunds;
		shopPanelCurrency.onItemsChanged = OnItemsCoinsChanged;

		showPanelItems.menuManager = menuManager;
		showPanelItems.menu = this;
		showPanelItems.onInsufficientFunds = OnInsufficientFunds;
		showPanelItems.onItemsChanged = OnItemsChanged;

		foreach(var node in shopCategoryOverview.shopCategoryNodes)
		{
			// Each lambda captures its own node, since foreach gives a fresh variable on each
			// pass.
			node.GetComponent<Button>().onClick.AddListener(() => {
				GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
				ShowCategoryFromNode(node);
			});
		}
	}

	/// <summary>
	/// Only hides things; nodes whose shopPanel is null are skipped.
	/// </summary>
	public void HideAll()
	{
		foreach(var node in shopCategoryOverview.shopCategoryNodes)
		{
			if(node.shopPanel != null && node.shopPanel.gameObject.activeSelf)
			{
				node.shopPanel.gameObject.SetActive(false);
			}
		}

		shopCategoryOverview.gameObject.SetActive(false);
	}

	public void ShowCategories()
	{
		var currentDelay = 0f;
		HideAll();
		shopCategoryOverview.gameObject.SetActive(true);
        labelHeader.text = "SHOP";
        labelHeaderSmall.text = "SELECT YOUR CATEGORY";

		foreach(ShopCategoryNode node in shopCategoryOverview.shopCategoryNodes)
		{
			// Nodes without panelItemsAvailable get neither a fade nor an availability sign.
			if(node.panelItemsAvailable != null)
			{
				node.panelItemsAvailable.gameObject.SetActive(false);

				if(fadeNodesTime != 0)
				{
					node.GetComponent<CanvasGroup>().alpha = 0;
					iTween.CanvasTo(node.gameObject, iTween.Hash("alpha", 1f, "time", fadeNodesTime, "delay", currentDelay));
					currentDelay += fadeNodesDelay;
				}

				var storeIds = new List<string>()
				{
					node.storeID
				};

				// The sign shows if a cash-currency purchase is possible in the node's store or if
				// any listed item has availableInSeconds of 0; either one is enough.
				if(GameEngineSingleton<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency(storeIds))
				{
					node.panelItemsAvailable.gameObject.SetActive(true);
				}

				if(node.itemsForAvailableSign != null)
				{
					foreach(var item in node.itemsForAvailableSign)
					{
						if(item.availableInSeconds == 0)
						{
							node.panelItemsAvailable.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}
	}

	public void ShowCategoryFromNode(ShopCategoryNode node)
	{
		HideAll();
		node.shopPanel.gameObject.SetActive(true);
        labelHeader.text = node.headerText;
        labelHeaderSmall.text = node.headerTextSmall;
		// The store is selected before Rebuild builds the panel from the node's categories.
		node.shopPanel.SelectStore(node.storeID);
		node.shopPanel.Rebuild(node.categories);
	}

	public void ShowCategoryFor(string category)
	{
        HideAll();

		foreach(var node in shopCategoryOverview.shopCategoryNodes)
		{
			// The first node whose comma-separated categories match wins; with no match everything
			// stays hidden.
			if(GameEngineMisc.CommaSeparatedStringMatches(node.categories, category))
			{
                ShowCategoryFromNode(node);
                return;
			}
		}
	}

	public void ShowCurrency(string currency, string subHeaderText = null)
	{
        HideAll();

		// Only "CN" and "CA" map to a category; any other code leaves all panels hidden, though
		// the sub-header is still set.
		if(currency == "CN")
		{
			ShowCategoryFor("Coins");
		}
		else if(currency == "CA")
		{
			ShowCategoryFor("Cash");
		}

        if(subHeaderText != null)
		{
            // Set after the category is shown, so it replaces that node's small header.
            labelHeaderSmall.text = subHeaderText;
		}
	}

    public override void OnMenuOpening()
    {
		base.OnMenuOpening();
        ShowCategories();
    }

    public override void OnMenuOpen()
    {
		//request the reward type open menu
		GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.OpenedRewardMenu, null);
        
        base.OnMenuOpen();
    }

    public override void OnMenuClose()
    {
		// The handlers added in OnMenuOpened are removed on the closing paths: account-info here,
		// re-login in OnMenuClosing.
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated -= OnAccountInfoUpdated;
        
        base.OnMenuClose();
    }

    public override void OnMenuClosed()
    {
		// Both panels are cleaned after close; the next open rebuilds the shown category through
		// OnMenuOpening.
		showPanelItems.Clean();
		shopPanelCurrency.Clean();
        
        base.OnMenuClosed();
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();
		GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired -= OnReLoginRequired;
    }

	public void OnReLoginRequired()
	{
		// Relogin runs only while this shop is open, on top and not already showing a spinner.
		if(IsOpen && menuManager.CurrentMenu == this && !spinnerActive)
		{
			GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
		}
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
		// adPrefab is set only after the asset load callback fires; if it has not fired yet, no ad
		// button is made. Each open adds a button, and OnMenuClosed cleans it away with the panel.
		if(adPrefab!=null)
		{
			var adgame = GameObject.Instantiate(adPrefab, adParent);
			adgame.transform.localScale = Vector3.one;
			adgame.GetComponentInChildren<Text>(true).text = "FREE GET COIN";
			adgame.GetComponent<Button>().onClick.AddListener(() =>
			{
				MonoSingleton<CallAndroidHelper>.instance.CallAndroid("200", (msg) =>
				{
					if(msg!="200"){
						return ;
					}
					// Adds 50 to the stored offline coin balance, counting a missing value as 100,
					// so a first reward gives 150. Listeners are told of the change before storage
					// is saved.
					var coins = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("OfflineAccount_Currency_CN", 100);
					coins += 50;
					GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("OfflineAccount_Currency_CN", coins);
					GameEngineSingleton<PlayerAccount>.Instance.OnVirtualCurrencyChanged();
					GameEngineSingleton<GameEngineStorage>.Instance.Save();
				});
			});
		}
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated += OnAccountInfoUpdated;
		GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired += OnReLoginRequired;
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay();

		// Each autoplay update leaves the shop with a 5 in 100 chance; the integer Range excludes
		// 100.
		if(UnityEngine.Random.Range(0, 100) < 5)
		{
            OnBackClicked();
		}
	}

	public void OnAccountInfoUpdated()
	{
		showPanelItems.UpdateItems();
		shopPanelCurrency.UpdateItems();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Both paths go to the game-mode menu and deactivate this object; from inside a category,
        // the overview is restored first.
        if(shopCategoryOverview.gameObject.activeSelf)
        {
            menuManager.ShowMenu(MenuGameMode.Instance, null, null, null, null);
            gameObject.SetActive(false);
        }
		else
		{
			ShowCategories();
			menuManager.ShowMenu(MenuGameMode.Instance, null, null, null, null);
            gameObject.SetActive(false);
		}
	}
    
    public void OnInsufficientFunds(GameEngineShopItem item, string currency)
    {
        if(currency == "CN")
		{
            ShowCurrency(currency, "INSUFFICIENT COINS");
		}
        else if(currency == "CA")
		{
            ShowCurrency(currency, "INSUFFICIENT CASH");
		}
    }

	public void SimulateReward(int type)
	{
	}

	public void OnItemsChanged()
	{
		if(!showPanelItems.isActiveAndEnabled)
		{
			return;
		}

		showPanelItems.RebuildNavigation();

		// Downward navigation from the panel ends at the back button.
		showPanelItems.scrollView.SetNavigationDown(buttonBack.transform, 0);

		if(showPanelItems.categories.Count > 0)
		{
			// Only the first group's first four items link up to the back button; a group of six
			// links items 0 to 3.
			for(var i=0; i<Math.Min(4, showPanelItems.categories[0].Count); ++i)
			{
				showPanelItems.scrollView.SetNavigationUp(showPanelItems.categories[0][i].transform, buttonBack);
			}
		}
	}

	public void OnItemsCoinsChanged()
	{
		if(!shopPanelCurrency.isActiveAndEnabled)
		{
			return;
		}

		shopPanelCurrency.RebuildNavigation();
		shopPanelCurrency.scrollView.SetNavigationDown(buttonBack.transform, 0);
		shopPanelCurrency.scrollView.SetNavigationUp(0, buttonBack);
	}

	public void OnItemPurchased(GameEngineShopItem item)
	{
		// The popup is pushed before its labels are set; Coins and Cash purchases get the balance
		// text, and any other category gets the generic one.
		menuManager.PushMenu(menuManager.menuRewardPopup, null, null, null, null);

		switch(item.storeItem.itemDefinition.itemCategory)
		{
			case "Coins":
			case "Cash":
				menuManager.menuRewardPopup.labelTitle.text = "BALANCE PIMPED!";
				menuManager.menuRewardPopup.labelDescription.text = "Let's get awesome stuff in the item shop now!";
				break;
			default:
				menuManager.menuRewardPopup.labelTitle.text = "YOU GOT IT";
				menuManager.menuRewardPopup.labelDescription.text = "Let's rock the next battles!";
				break;
		}

		// Animation is turned off before ShowPurchasedItem runs.
		menuManager.menuRewardPopup.enableAnimation = false;
		menuManager.menuRewardPopup.ShowPurchasedItem(item.storeItem.itemDefinition);
	}



		/// <summary>
		/// Null until LoadAsset's handler receives an asset named "Image"; OnMenuOpened makes an ad
		/// button only once this is set.
		/// </summary>
		GameObject adPrefab;
		/// <summary>
		/// Found once in Awake under ShopPanelCurrency; each ad button is placed here.
		/// </summary>
		Transform adParent;
		private void LoadAsset()
		{
			// The load is requested first, then the completion handler is attached.
			MonoSingleton<Load>.instance.LoadAssets("adprefab", "Image");
			// The handler is added on every Awake; it takes only the "Image" asset, and removes
			// itself once it has it.
			Action<UnityEngine.Object> onLoaded = null;
			onLoaded = (ob) =>
			{
				Debug.Log("加载的物体名称：" + ob.name);
				if (ob.name != "Image") return;
				adPrefab = (GameObject)ob;
				Load.OnLoadFinished -= onLoaded;
			};
			Load.OnLoadFinished += onLoaded;
		}
}
