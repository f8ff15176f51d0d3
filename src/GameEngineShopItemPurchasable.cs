using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.Purchasing;
#endif

using GameSchedule;

public class GameEngineShopItemPurchasable : GameEngineShopItem
{
    [Header("Purchase Button")]
    public GameEngineShopItemPurchasableButton buttonPurchase;
    public GameEngineShopItemPurchasableButton buttonConsumable;
    public GameEngineShopItemPurchasableButton buttonOwn;
    public GameEngineShopItemPurchasableButton[] buttons;

    [Header("Attributes")]
    public RectTransform panelAttributes;
    public GameEngineShopItemPanelAttribute panelAttributePrefab;

    [Header("Lock")]
    public RectTransform panelLocked;
    public Text labelLockedText;

    public override void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);

        if(panelLocked != null)
        {
            panelLocked.gameObject.SetActive(false);
        }

        CancelInvoke("UpdateExpireTime");
        
        UpdateButtons();

        CreateAttributes();

        UpdateFocusable();
    }

    void UpdateAttributes()
    {
        if(panelAttributes == null || panelAttributes.transform.childCount == 0 || storeItem == null)
        {
            return;
        }

        foreach (Transform attributeChild in panelAttributes.transform)
        {
            GameEngineShopItemPanelAttribute attributeRepresentation = attributeChild.GetComponent<GameEngineShopItemPanelAttribute>();
            attributeRepresentation.UpdateValue();
        }
    }

    public void CreateAttributes()
    {
        if(panelAttributes == null)
        {
            return;
        }

        GameEngineMisc.DestroyChildGameObjects(panelAttributes, true, true, true);

        if(storeItem.itemDefinition.attributes != null)
        {
            foreach(GameEngineItemAttribute engineAttribute in storeItem.itemDefinition.attributes)
            {
                if(engineAttribute.display)
                {
                    GameEngineShopItemPanelAttribute attributeRepresentation =
                    Instantiate(panelAttributePrefab.gameObject, panelAttributes.transform).GetComponent<GameEngineShopItemPanelAttribute>();

                    attributeRepresentation.SetAttribute(engineAttribute, storeItem.itemDefinition);
                }
            }
        }
    }

    public void UpdateButtons()
    {
        foreach(GameEngineShopItemPurchasableButton button in buttons)
        {
            button.gameObject.SetActive(false);
        }

        EnableOwningButton();
        if(buttonOwn == null || !buttonOwn.gameObject.activeSelf)
        {
            EnablePurchaseButton();
        }

        SetUses();
        SetExpire();

        if
        (
            buttonConsumable != null
            &&
            buttonConsumable.labelHint != null
            &&
            !buttonConsumable.gameObject.activeSelf
            &&
            !string.IsNullOrEmpty(storeItem.itemDefinition.purchaseHint)
        )
        {
            buttonConsumable.gameObject.SetActive(true);
            buttonConsumable.labelHint.text = storeItem.itemDefinition.purchaseHint;
        }
    }

    public void EnableOwningButton()
    {
        if(!storeItem.CanPurchaseItem() && storeItem.IsMaximumOwned() && buttonOwn != null)
        {
            buttonOwn.gameObject.SetActive(true);
            buttonOwn.labelHint.text = "YOURS";
        }
    }

    public void EnablePurchaseButton()
    {
        if(buttonPurchase.canvasGroup != null)
        {
            buttonPurchase.canvasGroup.alpha = 1.0f;
        }

        if(buttonPurchase.labelHint != null)
        {
            buttonPurchase.labelHint.gameObject.SetActive(false);
        }

        if(buttonPurchase.price != null)
        {
            buttonPurchase.price.gameObject.SetActive(false);
        }

        if(storeItem.IsPurchasableWithRealCurrency() && buttonPurchase.price != null)
        {
            buttonPurchase.price.SetRealCurrencyForInApp(storeItem.itemDefinition.GetInAppItem());
            buttonPurchase.price.gameObject.SetActive(true);
        }
        else if(storeItem.IsPurchasableWithVirtualCurrency() && buttonPurchase.price != null)
        {
            buttonPurchase.price.SetVirtualCurrency(storeItem.prices.purchaseCurrencyID, storeItem.prices.purchasePrice);
            buttonPurchase.price.gameObject.SetActive(true);
        }

        if(buttonPurchase.price != null && buttonPurchase.price.gameObject.activeSelf)
        {
            string purchaseHint = storeItem.itemDefinition.consumablePurchaseCountTemplate;

            if(!string.IsNullOrEmpty(purchaseHint))
            {
                purchaseHint = purchaseHint.Replace("#COUNT#", string.Empty + storeItem.itemDefinition.GetPurchasableCount());
                buttonPurchase.labelHint.text = purchaseHint;
                buttonPurchase.labelHint.gameObject.SetActive(true);
            }
        }

        if(storeItem.CanPurchaseItem())
        {
            buttonPurchase.gameObject.SetActive(true);
        }
        else if(IsLocked())
        {
            if(panelLocked != null)
            {
                panelLocked.gameObject.SetActive(true);
            }
        }
        else if(!storeItem.IsFundable())
        {
            if(buttonPurchase.canvasGroup != null)
            {
                buttonPurchase.canvasGroup.alpha = 0.5f;
            }

            buttonPurchase.gameObject.SetActive(true);
        }
    }


    public virtual bool IsLocked()
    {
        return false;
    }

    public void SetExpire()
    {
        if(storeItem.itemDefinition.ExpiresInSeconds() > 0)
        {
            UpdateExpireTime();
            CancelInvoke("UpdateExpireTime");
            InvokeRepeating("UpdateExpireTime", 0.5f, 0.5f);
        }
    }

    public void SetUses()
    {
        if(buttonConsumable == null || buttonConsumable.labelHint == null)
        {
            return;
        }

        buttonConsumable.gameObject.SetActive(false);
        buttonConsumable.price.gameObject.SetActive(false);

        if(storeItem.itemDefinition.RemainingUses() > 0)
        {
            buttonConsumable.gameObject.SetActive(true);

            string consumableCount = storeItem.itemDefinition.consumableCountTemplate;
            if(string.IsNullOrEmpty(consumableCount))
            {
                consumableCount = "#COUNT#";
            }
            consumableCount = consumableCount.Replace("#COUNT#", string.Empty+storeItem.itemDefinition.RemainingUses());
            buttonConsumable.labelHint.text = consumableCount;
            buttonConsumable.labelHint.gameObject.SetActive(true);
        }
    }

    public void UpdateExpireTime()
    {
        if(buttonConsumable == null || buttonConsumable.labelHint == null)
        {
            return;
        }

        buttonConsumable.gameObject.SetActive(false);
        int expires = storeItem.itemDefinition.ExpiresInSeconds();
        if(expires > 0)
        {
            System.TimeSpan time = System.TimeSpan.FromSeconds(expires);
            if(time.Days > 1)
            {
                buttonConsumable.labelHint.text = 
                    "EXPIRES IN\n" 
                        + time.Days.ToString()
                        + " Days, "
                        + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            }
            else if(time.Days == 1)
            {
                buttonConsumable.labelHint.text = 
                    "EXPIRES IN\n" 
                        + "1 Day, "
                        + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            }
            else
            {
                buttonConsumable.labelHint.text = 
                    "EXPIRES IN\n" 
                        + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            }
            buttonConsumable.labelHint.gameObject.SetActive(true);
            buttonConsumable.gameObject.SetActive(true);
            if(!storeItem.itemDefinition.isStackable)
            {
                buttonOwn.gameObject.SetActive(false);
            }
        }
        else
        {
            CancelInvoke("UpdateExpireTime");
            UpdateButtons();
        }
    }

    public override void Update () 
	{
		base.Update();
	}

    public override void UpdateAllItems()
    {
        base.UpdateAllItems();
    }

    public void OnProductPurchaseSuccess(string productId)
    {
        if(productId == storeItem.itemDefinition.itemID)
        {
            panelItems.menu.HideSpinner();
        }
    }

    public void OnProductPurchaseFailed(string productId)
    {
        if(productId == storeItem.itemDefinition.itemID)
        {
            panelItems.menu.HideSpinner();
        }
    }

    public void OnPurchaseClicked()
    {
        if(panelLocked != null && panelLocked.gameObject.activeSelf)
        {
            return;
        }

        if(storeItem.IsMaximumOwned())
        {
            return;
        }

        if(storeItem.itemDefinition.ExpiresInSeconds() > 0 && !storeItem.itemDefinition.isStackable)
        {
            return;
        }

        if(storeItem.itemDefinition.RemainingUses() > 0 && !storeItem.itemDefinition.isStackable)
        {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        panelItems.menu.ShowPurchasingSpinner("PROCESSING...");

        GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(storeItem, delegate(GameEnginePurchaseItemResult result)
        {
            SetStoreItem(storeItem);

            panelItems.menu.HideSpinner();
            (panelItems.menu as MenuShop).OnItemPurchased(this);
        },
        delegate(GameEnginePlayerAccountErrorPurchase error)
        {
            panelItems.menu.HideSpinner();

            if(error.insufficientFunds)
            {
                panelItems.OnInsufficientFunds(this, storeItem.prices.purchaseCurrencyID);
            }
        });
    }

    public override void PurchaseOverride(GameEngineStoreItem overrideStoreItem)
    {
        base.PurchaseOverride(overrideStoreItem);

        panelItems.menu.ShowPurchasingSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(overrideStoreItem, delegate(GameEnginePurchaseItemResult result)
        {
            SetStoreItem(storeItem);

            panelItems.menu.HideSpinner();
            (panelItems.menu as MenuShop).OnItemPurchased(this);
        },
        delegate(GameEnginePlayerAccountErrorPurchase error)
        {
            panelItems.menu.HideSpinner();

            if(error.insufficientFunds)
            {
                panelItems.OnInsufficientFunds(this, overrideStoreItem.prices.purchaseCurrencyID);
            }
        });
    }
}
