/*
 * Fills a reusable popup from one player-account notification and turns the player's tap into a
 * follow-up action. ShowNotification resets the view and then writes texts, icons, prices, a
 * sprite and an optional sound in a fixed order, so later steps override earlier ones.
 * ShowOldPrice draws a struck-through former price, and Awake keeps a padding copy that lets the
 * header and description gaps be restored. OnBackClicked, OnActionClicked and PerformAction all
 * read the notification stored by ShowNotification, so ShowNotification must run first.
 * PerformAction maps the action string to a store, login, link or rewarded-video flow, marks the
 * notification complete and pops this menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuNotificationPopup : Menu
{
    public Text labelAction;
    public Text labelTopHeader;
    public Text labelHeader;
    public Text labelDescription;
    public Image imageCoins;
    public Image imageCash;
    public List<MenuTitleNewsImages> images;
    public List<MenuTitleNewsSounds> sounds;
    public Image image;
    public RectTransform panelCollect;
    public GameEnginePlayerAccountNotification notification;
    public RectTransform panelActionDesc;
    public Text labelActionDesc;
    public Image imageActionDescCoins;
    public Image imageActionDescCash;
    public Image imageActionDescStrikeThrough;
    public RectTransform panelBundle;
    public Text labelBundle;
    public Image imageBundleCoins;
    public Image imageBundleCash;
    public VerticalLayoutGroup layoutContent;
    /// <summary>
    /// Padding as set up in the scene. ShowNotification sets the top or bottom padding to zero when
    /// a text is missing, and puts it back from this copy.
    /// </summary>
    private RectOffset layoutContentRectOffset;

    public MenuNotificationPopup()
    {
    }

    public override void Awake()
    {
        base.Awake();
        // RectOffset is a class, so storing the padding itself would keep the same object that
        // ShowNotification later edits. Copying its four values here keeps the original numbers.
        RectOffset padding = this.layoutContent.padding;
        this.layoutContentRectOffset = new RectOffset(padding.left, padding.right, padding.top, padding.bottom);
    }

    /// <summary>
    /// Sprite sources override in this order: item definition, store item, original store item,
    /// named image, downloaded texture. For example, a notification with both a StoreItem and a
    /// matching Image shows the named image.
    /// </summary>
    public void ShowNotification(GameEnginePlayerAccountNotification notification_)
    {
        notification = notification_;
        // The notification is marked read as soon as it is shown, before any rendering step can
        // fail.
        notification.MarkRead();
        // The popup is reused, so every optional panel and icon is hidden first. Otherwise a
        // previous notification's leftovers would stay visible.
        panelBundle.gameObject.SetActive(false);
        panelActionDesc.gameObject.SetActive(false);
        imageActionDescStrikeThrough.gameObject.SetActive(false);
        imageActionDescCash.gameObject.SetActive(false);
        imageActionDescCoins.gameObject.SetActive(false);
        // Default top header, used when the notification supplies an empty one.
        labelTopHeader.text = "NOTIFICATION";
        if (!string.IsNullOrEmpty(notification.TopHeader))
        {
            labelTopHeader.text = notification.TopHeader;
        }
        labelHeader.text = notification.Title;
        // An empty title hides the header label and removes the top padding, so no blank gap is
        // left above the content.
        if (string.IsNullOrEmpty(labelHeader.text))
        {
            labelHeader.gameObject.SetActive(false);
            this.layoutContent.padding.top = 0;
        }
        else
        {
            labelHeader.gameObject.SetActive(true);
            this.layoutContent.padding.top = this.layoutContentRectOffset.top;
        }
        labelDescription.text = notification.Message;
        // Same rule as the title, for the description and the bottom padding.
        if (string.IsNullOrEmpty(labelDescription.text))
        {
            labelDescription.gameObject.SetActive(false);
            this.layoutContent.padding.bottom = 0;
        }
        else
        {
            labelDescription.gameObject.SetActive(true);
            this.layoutContent.padding.bottom = this.layoutContentRectOffset.bottom;
        }
        // Starts as the bare action label. The currency and store blocks below may rebuild it with
        // an amount appended.
        labelAction.text = notification.ActionLabel;
        image.gameObject.SetActive(false);
        if (notification.ItemDefinition != null)
        {
            image.sprite = notification.ItemDefinition.itemSprite;
            image.gameObject.SetActive(true);
        }
        imageCoins.gameObject.SetActive(false);
        imageCash.gameObject.SetActive(false);
        // "CN" pairs with the coins icon and "CA" with the cash icon. N0 adds group separators and
        // no decimals, so ActionLabel "Claim" with a value of 12500 gives "Claim 12,500" under an
        // English culture.
        if (!string.IsNullOrEmpty(notification.RewardCurrency) && notification.RewardCurrency == "CN")
        {
            labelAction.text = notification.ActionLabel + " " + notification.RewardCurrencyValue.ToString("N0");
            imageCoins.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(notification.RewardCurrency) && notification.RewardCurrency == "CA")
        {
            labelAction.text = notification.ActionLabel + " " + notification.RewardCurrencyValue.ToString("N0");
            imageCash.gameObject.SetActive(true);
        }
        // A store item replaces the reward-currency display. Both icons are hidden again, and the
        // purchase currency decides which one returns.
        if (notification.StoreItem != null)
        {
            imageCoins.gameObject.SetActive(false);
            imageCash.gameObject.SetActive(false);
            if (notification.StoreItem.prices.purchaseCurrencyID == "CN" && notification.StoreItem.prices.purchasePrice > 0)
            {
                labelAction.text = notification.ActionLabel + " " + notification.StoreItem.prices.purchasePrice.ToString("N0");
                imageCoins.gameObject.SetActive(true);
            }
            else if (notification.StoreItem.prices.purchaseCurrencyID == "CA" && notification.StoreItem.prices.purchasePrice > 0)
            {
                labelAction.text = notification.ActionLabel + " " + notification.StoreItem.prices.purchasePrice.ToString("N0");
                imageCash.gameObject.SetActive(true);
            }
            else if (notification.StoreItem.prices.purchaseWithRealCurrency && notification.StoreItem.prices.purchasePrice > 0)
            {
                // The real-money price text comes from the in-app purchase product found by the
                // item's ID. If no product is found, the label keeps the text set earlier.
                GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier(notification.StoreItem.itemDefinition.itemID);
                if (product != null)
                {
                    labelAction.text = notification.ActionLabel + " " + product.formattedPrice;
                }
            }
            else
            {
                // A zero price falls here, so a free item shows only the action label, with no
                // icon.
                labelAction.text = notification.ActionLabel;
            }
            image.gameObject.SetActive(true);
            image.sprite = notification.StoreItem.itemDefinition.itemSprite;
            if (notification.ShowOriginalPrice)
            {
                // The override must be exactly "<integer> <CA|CN>" split on one space. For
                // example, "1500 CN" calls ShowOldPrice("1500", "CN"). Any other shape shows no
                // old price. The parsed integer is not N0-formatted.
                if (!string.IsNullOrEmpty(notification.OriginalPriceOverride))
                {
                    string[] parts = notification.OriginalPriceOverride.Split(new char[]
                    {
                        ' '
                    });
                    if (parts.Length == 2)
                    {
                        int price = 0;
                        string currency = parts[1];
                        if (int.TryParse(parts[0], out price) && (currency == "CA" || currency == "CN"))
                        {
                            this.ShowOldPrice(price.ToString(), currency);
                        }
                    }
                }
                else if (notification.StoreItemOriginal != null)
                {
                    // ShowOldPrice first shows the original item's price. For real-money items,
                    // that text is then replaced by the store's formatted price, or the label is
                    // hidden when no product is found, while the panel and strike-through stay
                    // visible.
                    this.ShowOldPrice(notification.StoreItemOriginal.prices.purchasePrice.ToString("N0"), notification.StoreItemOriginal.prices.purchaseCurrencyID);
                    if (notification.StoreItemOriginal.prices.purchaseWithRealCurrency)
                    {
                        GameEngineInAppPurchaseProduct originalProduct = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier(notification.StoreItemOriginal.itemDefinition.itemID);
                        if (originalProduct != null)
                        {
                            labelActionDesc.text = originalProduct.formattedPrice;
                        }
                        else
                        {
                            labelActionDesc.gameObject.SetActive(false);
                        }
                    }
                    image.gameObject.SetActive(true);
                    // When an original item exists, its sprite replaces the current store item's
                    // sprite.
                    image.sprite = notification.StoreItemOriginal.itemDefinition.itemSprite;
                }
            }
            if (notification.ShowBundleContents)
            {
                imageBundleCoins.gameObject.SetActive(false);
                imageBundleCash.gameObject.SetActive(false);
                // Bundle contents come from the original item when there is one, otherwise from
                // the current store item.
                GameEngineStoreItem gameEngineStoreItem = notification.StoreItemOriginal;
                if (gameEngineStoreItem == null)
                {
                    gameEngineStoreItem = notification.StoreItem;
                }
                if (gameEngineStoreItem != null && gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies != null && gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies.Count > 0)
                {
                    panelBundle.gameObject.SetActive(true);
                    // Only one currency is shown. Cash ("CA") is checked before coins ("CN").
                    if (gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies.ContainsKey("CA"))
                    {
                        labelBundle.text = gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies["CA"].ToString("N0");
                        imageBundleCash.gameObject.SetActive(true);
                    }
                    else if (gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies.ContainsKey("CN"))
                    {
                        labelBundle.text = gameEngineStoreItem.itemDefinition.bundledVirtualCurrencies["CN"].ToString("N0");
                        imageBundleCoins.gameObject.SetActive(true);
                    }
                }
            }
        }
        if (!string.IsNullOrEmpty(notification.Image))
        {
            // The first entry whose name matches wins, and it overrides any sprite set above.
            foreach (MenuTitleNewsImages newsImage in images)
            {
                if (newsImage.name == notification.Image)
                {
                    image.sprite = newsImage.sprite;
                    image.gameObject.SetActive(true);
                    break;
                }
            }
        }
        if (notification.texture != null)
        {
            try
            {
                Texture2D texture = notification.texture;
                // The sprite spans the whole texture with a centered pivot. If creation throws,
                // the exception is swallowed and the sprite keeps its earlier value.
                image.sprite = Sprite.Create(notification.texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            catch (Exception)
            {
            }
            // The image is shown whenever any sprite is set, including one left from the steps
            // above.
            if (image.sprite != null)
            {
                image.gameObject.SetActive(true);
            }
        }
        if (!string.IsNullOrEmpty(notification.Sound))
        {
            foreach (MenuTitleNewsSounds newsSound in sounds)
            {
                if (newsSound.name == notification.Sound)
                {
                    // Only the first sound whose name matches is played, once.
                    GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(newsSound.audioClip, true, 1f);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the old price with a strike-through. Only "CN" or "CA" gets an icon; any other
    /// currency shows just the text. Icons are never hidden here, and ShowNotification relies on
    /// its own reset for that.
    /// </summary>
    private void ShowOldPrice(string price, string currency)
    {
        panelActionDesc.gameObject.SetActive(true);
        labelActionDesc.gameObject.SetActive(true);
        labelActionDesc.text = price;
        if (currency == "CN")
        {
            imageActionDescCoins.gameObject.SetActive(true);
        }
        else if (currency == "CA")
        {
            imageActionDescCash.gameObject.SetActive(true);
        }
        imageActionDescStrikeThrough.gameObject.SetActive(true);
    }

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();
        // Random.Range with integer bounds excludes the maximum and returns 0–99. Only 0 and 1
        // pass, so each autoplay update has a 2% chance to dismiss the popup.
        if (UnityEngine.Random.Range(0, 100) < 2)
        {
            this.OnBackClicked();
        }
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();
    }

    public void OnBackClicked()
    {
        // A reward notification can't be dismissed without being claimed, because back runs the
        // same action as the action button.
        if (notification.Type == GameEnginePlayerAccountNotification.NotificationType.Reward)
        {
            this.PerformAction();
        }
        else
        {
            // Notifications kept for the message center get the header's add animation. The header
            // is looked up by tag and only animated when it exists and is active.
            if (notification.CanShowInMessageCenter())
            {
                GameObject headerObject = GameObject.FindGameObjectWithTag("MenuHeader");
                if (headerObject != null && headerObject.activeSelf)
                {
                    MenuHeader header = headerObject.GetComponent<MenuHeader>();
                    if (header != null)
                    {
                        header.AnimateAddMessageCenter();
                    }
                }
            }
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            // MarkComplete(false) is used on dismissal, while every action branch in PerformAction
            // passes true except when the rewarded video can't be shown.
            notification.MarkComplete(false);
            this.menuManager.PopMenu(false);
        }
    }

    public void PerformAction()
    {
        // An analytics currency event is sent only when both a reward currency and an analytics
        // name are set. It is sent before the action runs, whatever the action is.
        if (!string.IsNullOrEmpty(notification.RewardCurrency) && !string.IsNullOrEmpty(notification.AnalyticsName))
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.VirtualCurrencyChanged(notification.RewardCurrencyValue, notification.RewardCurrency, null, notification.Type.ToString(), notification.AnalyticsName);
        }
        if (notification.Action == "StoreCoin")
        {
            // Each store action closes this popup, then shows the items menu at the coins page,
            // the cash page or the category list.
            this.menuManager.PopMenu(true);
            this.menuManager.ShowMenu(this.menuManager.menuItems, null, null, null, null);
            this.menuManager.menuItems.ShowCurrency("CN", null);
            notification.MarkComplete(true);
        }
        else if (notification.Action == "StoreCash")
        {
            this.menuManager.PopMenu(true);
            this.menuManager.ShowMenu(this.menuManager.menuItems, null, null, null, null);
            this.menuManager.menuItems.ShowCurrency("CA", null);
            notification.MarkComplete(true);
        }
        else if (notification.Action == "StoreItems")
        {
            this.menuManager.PopMenu(true);
            this.menuManager.ShowMenu(this.menuManager.menuItems, null, null, null, null);
            this.menuManager.menuItems.ShowCategories();
            notification.MarkComplete(true);
        }
        else if (notification.Action == "OpenURL")
        {
            // The parameter is passed through MakeAffiliateLink before the browser opens it.
            Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(notification.ActionParam));
            this.menuManager.PopMenu(false);
            notification.MarkComplete(true);
        }
        else if (notification.Action == "WatchVideo")
        {
            // The callback closes the popup and marks the notification complete. If the
            // notification has no reward item but has a free store item (price 0), it buys that
            // item and hides the spinner on success or failure.
            if (!GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(delegate
                {
                    this.menuManager.PopMenu(true);
                    notification.MarkComplete(true);
                    if (notification.RewardItem == null && notification.StoreItem != null && notification.StoreItem.prices.purchasePrice == 0)
                    {
                        ShowPurchasingSpinner(null);
                        GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(notification.StoreItem, delegate(GameEnginePurchaseItemResult result)
                        {
                            HideSpinner();
                        }, delegate(GameEnginePlayerAccountErrorPurchase error)
                        {
                            HideSpinner();
                        });
                    }
                }))
            {
                // ShowRewardedVideo returned false, so the popup closes and the notification is
                // marked not completed.
                this.menuManager.PopMenu(true);
                notification.MarkComplete(false);
            }
        }
        else if (notification.Action == "LoginUser")
        {
            this.menuManager.PopMenu(true);
            this.menuManager.PushMenu(this.menuManager.menuLoginZendator, null, null, null, null);
            notification.MarkComplete(true);
        }
        else if (notification.Action == "LinkToFacebook")
        {
            this.menuManager.PopMenu(true);
            // The login menu is pushed with a callback that starts a Facebook login on that menu.
            this.menuManager.PushMenu(this.menuManager.menuLoginZendator, null, delegate
                {
                    this.menuManager.menuLoginZendator.OnLoginFacebook();
                }, null, delegate
                {
                });
            notification.MarkComplete(true);
        }
        else
        {
            // Any other action string, including an empty one, just completes the notification and
            // closes the popup.
            notification.MarkComplete(true);
            this.menuManager.PopMenu(false);
        }
    }

    public void OnActionClicked()
    {
        // The click sound plays before the action, so it sounds even when the action leaves the
        // popup open.
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        this.PerformAction();
    }
}
