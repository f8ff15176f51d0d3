using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;  
using UnityEngine.Events;
using UnityEngine.EventSystems; 

/// <summary>
/// Lists a store's visible items, optionally under category headers, and wires grid navigation
/// across rows and between categories. Item nodes register themselves for updates, and purchases
/// trigger a refresh.
/// </summary>
public class GameEngineShopPanel : MonoBehaviour {

    [Header("Definition")]
    public GameEngineScrollView scrollView; 
    public ScrollRect scrollRect;

    public Action<GameEngineShopItem,string> onInsufficientFunds;
    public Action onItemsChanged;

    public string initialStoreID;
    public GameEngineStore store;
    public List<GameEngineShopPanelCategory> categoriesList;

    // everything else
    public List<GameEngineShopItem> items = null;
    /// <summary>
    /// Rebuild only empties this list through Clean; nothing in this class adds to it.
    /// </summary>
    public List<GameEngineShopItem> focusableItems = null;
    /// <summary>
    /// One list per created category header, in display order. Each list gets its item in the same
    /// pass that creates it, so no list is ever empty. RebuildNavigation relies on this.
    /// </summary>
    public List<List<GameEngineShopItem>> categories = null;
    [HideInInspector]
    public Menu menu;
    [HideInInspector]
    public MenuManager menuManager;

    public bool isGridLayout;
    public int gridColumns;

   
    /// <summary>
    /// Each faded node starts this much later than the previous one, counting headers and items
    /// alike. With .03, the 11th node starts fading at .3s.
    /// </summary>
    public float fadeNodesDelay = .03f;  // Time between each item fade in
    /// <summary>
    /// Zero skips the fade entirely, and nodes keep the alpha their prefab has.
    /// </summary>
    public float fadeNodesTime = .2f; // Time it takes for a item to fade

    #region events
   
    /// <summary>
    /// Clean must run before anything reads the lists, because they start out null. Selecting the
    /// store does not build any nodes; a later Rebuild call does that.
    /// </summary>
    public void Awake () {
        Clean();
        SelectStore(initialStoreID);
    } 
    #endregion


    #region public functions

    /// <summary>
    /// An empty or null ID leaves the panel with no store, and Rebuild then shows nothing.
    /// </summary>
    public virtual void SelectStore(string storeID)
    {
        store = null;
        if (!string.IsNullOrEmpty (storeID)) {
            store = GameEngineSingleton<PlayerAccount>.Instance.GetStore (storeID);
        }
    }
    /// <summary>
    /// Destroys every child under the scroll content, including headers and item nodes, and resets
    /// all three lists. Rebuild starts from this, so calling it repeatedly never duplicates nodes.
    /// </summary>
    public virtual void Clean () {
        // clean everything (including shopnodes (true))
        GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform,true,true,true);
        categories = new List<List<GameEngineShopItem>> ();
        items = new List<GameEngineShopItem> ();
        focusableItems = new List<GameEngineShopItem> ();
    }

    /// <summary>
    /// filterCategories is a comma-separated list of item categories; null or empty allows all of
    /// them. Items keep the store's order. A header appears only when the category differs from the
    /// previous header's, so a category split across the store order gets a header for each run.
    /// </summary>
    public virtual void Rebuild(string filterCategories) {
        GameEngineShopCategoryPanel panelCategory = null;
        List<GameEngineShopItem> categoryItems = null;
        float delay = 0;

        Clean ();

        // With no store, the panel stays cleared, and the scroll, new-reward reset and
        // notification below are skipped.
        if (store == null) {
            return;
        }

        bool firstItem = true;

        foreach (GameEngineStoreItem storeItem in store.storeItems) {
            // no node, nothing to see here
            if (storeItem.itemDefinition.prefabNodeItem == null) {
                continue;
            }

            // check if it whether the item is allowed, by item category
            if (!string.IsNullOrEmpty(filterCategories)
                && !GameEngineMisc.CommaSeparatedStringMatches(filterCategories,storeItem.itemDefinition.itemCategory)) {
                continue;
            }

            // Check if its explicitly disabled
            if (storeItem.itemDefinition.DisabledByFilterRules()) {
                continue;
            }

            // check visible in the items store state
            if (!storeItem.visible) {
                continue;
            }

            string currentCategory = storeItem.itemDefinition.itemCategory;

            // category
            if (categoriesList != null && categoriesList.Count > 0) {
                foreach (GameEngineShopPanelCategory shopPanelCategory in categoriesList) {
                    if (shopPanelCategory.categoryName == currentCategory) {
                        // A header is created only when the category changes.
                        if (panelCategory == null || panelCategory.category.categoryName != currentCategory) {
                            panelCategory = Instantiate (shopPanelCategory.prefabCategoryPanel.gameObject, scrollRect.content, false).GetComponent<GameEngineShopCategoryPanel>();
                            panelCategory.gameObject.SetActive (true);

                            // fill out the properties
                            panelCategory.SetCategoryItem(shopPanelCategory, storeItem.itemDefinition);
                            // make new collection for the items
                            categoryItems = new List<GameEngineShopItem> ();
                            categories.Add (categoryItems);

                            // fade in
                            if (fadeNodesTime != 0) {
                                panelCategory.GetComponent<CanvasGroup> ().alpha = 0;
                                iTween.CanvasTo (panelCategory.gameObject, iTween.Hash ("alpha", 1.0f, "time", fadeNodesTime, "delay", delay));
                                delay += fadeNodesDelay;
                            }
                            // Only the first entry matching this category is used.
                            break;
                        }
                    }
                }
            }

            // item 
            GameEngineShopItem newItem = Instantiate (storeItem.itemDefinition.prefabNodeItem.gameObject, scrollRect.content, false).GetComponent<GameEngineShopItem>();

            // The node name is category_name, for example "Drinks_Ale".
            newItem.gameObject.name = "" + storeItem.itemDefinition.itemCategory + "_" + storeItem.itemDefinition.itemName;

            if (categoryItems != null) {
                categoryItems.Add (newItem);
            }
            items.Add (newItem);

            newItem.gameObject.SetActive (true);
            newItem.panelItems = this;
            newItem.SetStoreItem(storeItem);
            // The node can ask the panel to refresh every item, for example after its state
            // changes.
            newItem.onUpdate += UpdateItems;
            // fade in
            if (fadeNodesTime != 0) {
                newItem.GetComponent<CanvasGroup> ().alpha = 0;
                iTween.CanvasTo (newItem.gameObject, iTween.Hash ("alpha", 1.0f, "time", fadeNodesTime, "delay", delay));
                delay += fadeNodesDelay;
            }
        }

        // Scrolls to the top without animation so a rebuilt list never opens mid-scroll.
        scrollView.Scroll (GameEngineScrollView.ScrollTo.Top, false);
        // no longer a new reward
        GameEngineSingleton<Items>.Instance.isNewRewardAvailable = false;
        // notify
        OnItemsChanged ();
    }
    public virtual void OnItemsChanged() {
        if (onItemsChanged != null) {
            onItemsChanged ();
        }
    }
    /// <summary>
    /// Every node backed by this store item is updated, not just the first one.
    /// </summary>
    public virtual void UpdateItemActiveState(GameEngineStoreItem storeItem)
    {
        foreach (Transform child in scrollRect.content.transform)
        {
            GameEngineShopItem shopItem = child.GetComponent<GameEngineShopItem>();
            if (shopItem != null && shopItem.storeItem == storeItem)
            {
                shopItem.UpdateActiveState();
            }
        }
    }
    
    /// <summary>
    /// Re-applies each node's own store item so prices and states are read again. Headers and other
    /// children without a GameEngineShopItem are skipped.
    /// </summary>
    public virtual void UpdateItems() {
        if (scrollRect != null && scrollRect.content != null && scrollRect.content.transform != null) {
            foreach (Transform child in scrollRect.content.transform)
            {
                GameEngineShopItem item = child.GetComponent<GameEngineShopItem>();
                if (item != null && item.storeItem != null && item.storeItem.itemDefinition != null) {
                    item.SetStoreItem (item.storeItem);
                }

            }
            // notify
            OnItemsChanged ();
        }
    }

    /// <summary>
    /// Refreshes one second later. The method is invoked by name, so renaming UpdateItems silently
    /// stops this refresh.
    /// </summary>
    public virtual void OnProductPurchased(string productId) {
        Invoke("UpdateItems",1);
    } 

    public virtual void OnInsufficientFunds(GameEngineShopItem item, string currency) {
        if (onInsufficientFunds != null) {
            onInsufficientFunds(item,currency);    
        }
    }
    
    /// <summary>
    /// In a grid, the default navigation would move one node at a time. This links up and down by a
    /// row of gridColumns instead, and links the edge rows across categories.
    /// </summary>
    public void RebuildNavigation()
    {
        if(!isGridLayout)
            scrollView.RebuildNavigation();
        else{
            //it is necessary to control the navigation on a Grid panel to go up and down by row
            scrollView.RebuildFocusableNodesList();

            for (int ca = 0; ca < categories.Count; ca++){
                
                List<GameEngineShopItem> lastList = null;
                List<GameEngineShopItem> nextList = null;
                List<GameEngineShopItem> currentList = categories[ca];
                if (ca > 0) {
                    lastList = categories [ca - 1];
                }
                if (ca < categories.Count - 1) {
                    nextList = categories [ca + 1];
                }

                for (int i = 0; i < currentList.Count; i++) {
                    // Up and down move by gridColumns and clamp to the list's ends. With 4 columns in a
                    // list of 6, down from index 3 goes to 5, and up from 2 stays at 0.
                    scrollView.SetNavigationUp (currentList [i].transform, currentList [Math.Max (0, i - gridColumns)].GetFocusable ());
                    scrollView.SetNavigationDown (currentList [i].transform, currentList [Math.Min (currentList.Count - 1, i + gridColumns)].GetFocusable ());
                    // iRemainL wraps to the last column at i = 0, so the first column keeps its left
                    // link.
                    int iRemain  = i % (gridColumns);
                    int iRemainR = (i+1) % (gridColumns);
                    int iRemainL = (i - 1 + gridColumns) % (gridColumns);

                    //if there is a #ColumnsGrid+1 itens, we need to launch a new line
                    if (iRemainR > iRemain) {
                        scrollView.SetNavigationRight (currentList [i].transform, currentList [Math.Min (currentList.Count - 1, i + 1)].GetFocusable ());
                    }
                    //for the inverse side of #ColumnsGrid+1 itens, launch the previous line is necessary
                    if (iRemainL < iRemain) { 
                        scrollView.SetNavigationLeft (currentList [i].transform, currentList [Math.Max (0, i - 1)].GetFocusable ());
                    }
                }


                //if there is a previous category, we need to connect it
                if (lastList != null) {
                    // The first row of this category links up to the same column in the previous
                    // category's last row. With 4 columns and 6 items in the previous list, its
                    // last row starts at 4. Column 0 maps to 4, and columns 1 to 3 clamp to 5.
                    for (int i = 0; i < Math.Min(gridColumns,currentList.Count); i++) {
                        scrollView.SetNavigationUp (currentList [i].transform, lastList [Math.Min ((lastList.Count - 1)/gridColumns*gridColumns + i,lastList.Count-1)].GetFocusable ());
                    }
                }
                //if there is a next category, we need to connect it
                if (nextList != null) {
                    // This category's last row starts at (Count-1)/gridColumns*gridColumns, which is 4 for 7 items
                    // in 4 columns.
                    // Its columns link down to the same column in the next category's first row,
                    // clamped to that list's length.
                    for (int i = ((currentList.Count - 1)/gridColumns)*gridColumns; i < Math.Min(((currentList.Count - 1)/gridColumns)*gridColumns+gridColumns,currentList.Count); i++) {
                        scrollView.SetNavigationDown (currentList [i].transform, nextList [Math.Min(i-(((currentList.Count - 1)/gridColumns)*gridColumns),nextList.Count - 1)].GetFocusable ());
                    }                
                }

            }
        }
    }

    /// <summary>
    /// The first node whose item ID matches takes the purchase. Returns false when no node shows
    /// that item.
    /// </summary>
    public bool PurchaseItem(GameEngineStoreItem storeItem, GameEngineStoreItem storeItemOriginal)
    {
        foreach (Transform child in scrollRect.content.transform)
        {
            GameEngineShopItem shopItem = child.GetComponent<GameEngineShopItem>();
            if (shopItem != null && shopItem.storeItem.itemDefinition.itemID == storeItem.itemDefinition.itemID)
            {
                shopItem.PurchaseOverride (storeItem);
                return true;
            }
        }
        return false;
    }
    #endregion

}
