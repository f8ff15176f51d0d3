using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.Purchasing;
#endif

using GameSchedule;

public class GameEngineShopItemOffer : GameEngineShopItem
{
    [Header("Purchase Button")]
    public GameEngineShopItemPurchasableButton buttonVideo;
    public GameEngineShopItemPurchasableButton buttonLikeFacebook;
    public GameEngineShopItemPurchasableButton buttonTwitter;
    public GameEngineShopItemPurchasableButton buttonRate;
    public GameEngineShopItemPurchasableButton buttonLinkFacebook;
    public GameEngineShopItemPurchasableButton buttonGrantable;
    public GameEngineShopItemPurchasableButton[] buttons;

    public GameEnginePlayerAccountCurrencyLabelRepresentation price;

    public override void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);

        if(!storeItem.itemDefinition.configurationReceived)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }

        switch(storeItem.itemDefinition.itemType)
        {
            case GameEngineItemDefinition.ItemType.FacebookLike:
            case GameEngineItemDefinition.ItemType.TwitterLike:
            {
                if(!GameEngine.buildConfiguration.isWebBrowserSupported)
                {
                    this.gameObject.SetActive(false);
                }
                break;
            }
            case GameEngineItemDefinition.ItemType.VideoWatch:
            case GameEngineItemDefinition.ItemType.RateApp:
            {
                if(GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
                {
                    this.gameObject.SetActive(false);
                }
                break;
            }
        }

        foreach(GameEngineShopItemPurchasableButton button in buttons)
        {
            button.gameObject.SetActive(false);
        }

        if(!storeItem.itemDefinition.IsAvailable())
        {
            this.gameObject.SetActive(false);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.VideoWatch)
        {
            buttonVideo.gameObject.SetActive(true);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.FacebookLike)
        {
            buttonLikeFacebook.gameObject.SetActive(true);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.FacebookAccount)
        {
            if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() && GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
            {
                buttonLinkFacebook.labelHint.text = "GET";
            }
            else
            {
                buttonLinkFacebook.labelHint.text = "LOGIN";
            }

            buttonLinkFacebook.gameObject.SetActive(true);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.TwitterLike)
        {
            buttonTwitter.gameObject.SetActive(true);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.RateApp)
        {
            buttonRate.gameObject.SetActive(true);
        }

        if(storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.RechargeGrantable)
        {
            this.gameObject.SetActive(true);
            buttonGrantable.gameObject.SetActive(true);

            UpdateRechargeGrantable();
            CancelInvoke("UpdateRechargeTime");
            InvokeRepeating("UpdateRechargeTime", 0.5f, 0.5f);
        }

        if
        (
            storeItem.itemDefinition.bundledVirtualCurrencies == null
            ||
            storeItem.itemDefinition.bundledVirtualCurrencies.Count == 0
        )
        {
            price.gameObject.SetActive(false);
        }
        else
        {
            price.gameObject.SetActive(true);
            price.SetVirtualCurrency(storeItem.itemDefinition.bundledVirtualCurrencies);
        }

        UpdateFocusable();
    }

    public void OnGranted(GameEnginePlayerAccountGrantItemResult result)
    {
        panelItems.menu.HideSpinner();
        ShowPurchase();
    }

    public void OnGrantError(GameEnginePlayerAccountError error)
    {
        panelItems.menu.HideSpinner();
    }

    public virtual void UpdateRechargeGrantable()
    {
        int availableInSeconds = storeItem.itemDefinition.availableInSeconds;
        if(availableInSeconds == -1)
        {
            buttonGrantable.labelHint.text = "NOT AVAILABLE";
        }
        else if(availableInSeconds == 0)
        {
            buttonGrantable.labelHint.text = "COLLECT";
        }
        else
        {
            System.TimeSpan time = System.TimeSpan.FromSeconds(availableInSeconds);
            buttonGrantable.labelHint.text = "NEXT IN\n" + ((int)time.TotalHours).ToString("00")+":"+time.Minutes.ToString("00")+":"+time.Seconds.ToString("00");
        }
    }

    public virtual void UpdateRechargeTime()
    {
        UpdateRechargeGrantable();
    }

    public virtual void OnGrantableItem()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        if(storeItem.itemDefinition.availableInSeconds == 0)
        {
            panelItems.menu.ShowPurchasingSpinner();

            GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(storeItem, delegate(GameEnginePurchaseItemResult result)
            {                
                GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

                UpdateAllItems();

                panelItems.menu.HideSpinner();
                ShowPurchase();
            },
            delegate(GameEnginePlayerAccountErrorPurchase error)
            {
                panelItems.menu.HideSpinner();
                UpdateAllItems();
            });
        }
    }

    public virtual void OnWatchVideo()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo
        (
            OnVideoWatched
        );
    }

    public virtual void OnVideoWatched()
    {
        GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

        panelItems.menu.ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);
    }

    public virtual void OnFacebookLike()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

        panelItems.menu.ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        Application.OpenURL ("https://www.facebook.com/Zendator");

        Invoke("UpdateAllItems", 3f);
    }

    public virtual void OnTwitterLike()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

        panelItems.menu.ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        Application.OpenURL ("https://www.twitter.com/zendator");

        Invoke("UpdateAllItems", 3f);
    }

    public virtual void OnRateApp()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

        panelItems.menu.ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        GameEngineSingleton<GameEngine>.Instance.AskToRateApp(true);

        Invoke("UpdateAllItems", 3f);
    }

    public void OnFacebookLink()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() && GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(storeItem.itemDefinition);

            GameEngineSingleton<GameEngineAudio>.Instance.Click();
            panelItems.menu.ShowSpinner();

            GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

            UpdateAllItems();
        }
        else
        {
            GameEngineMenuManager.menuManager.PushMenu(GameEngineMenuManager.menuManager.menuLoginZendator, null, delegate
            {
                GameEngineMenuManager.menuManager.menuLoginZendator.OnLoginFacebook();
            }, 
            null,
            delegate()
            {  
                UpdateAllItems();
            });
        }
    }

    public void OnButtonClicked()
    {
        if(buttonVideo.gameObject.activeSelf)
        {
            OnWatchVideo();
        }
        else if(buttonLikeFacebook.gameObject.activeSelf)
        {
            OnFacebookLike();
        }
        else if(buttonTwitter.gameObject.activeSelf)
        {
            OnTwitterLike();
        }
        else if(buttonRate.gameObject.activeSelf)
        {
            OnRateApp();
        }
        else if(buttonLinkFacebook.gameObject.activeSelf)
        {
            OnFacebookLink();
        }
        else if(buttonGrantable.gameObject.activeSelf && storeItem.itemDefinition.availableInSeconds == 0)
        {
            OnGrantableItem();
        }
    }

    public void ShowPurchase()
    {
        (panelItems.menu as MenuShop).OnItemPurchased(this);
    }
}
