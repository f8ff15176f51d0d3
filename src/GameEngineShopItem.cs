/*
 * Displays one store item in a shop list: its name, description, preview image, caption and up to
 * two sales labels. SetStoreItem is the entry point. It stores the item, fills the visuals, hides
 * the entry while a cloud-enabled item has no configuration, then sets the sales labels. Focus
 * navigation lands on buttonAction. The optional info panel starts hidden and is toggled by
 * OnInfoClicked. Several virtual methods are empty here.
 */
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;


public class GameEngineShopItem : GameEngineFocusableSelect {

    [Header("Representation")]
    public Image imagePreview;
    public Text labelName;
    public Text labelDescription;
    public Text labelImageText;

    public Image imageBackround;

    [Header("Sales representation")]
    public Text labelSalesText;
    public RectTransform panelSalesText;
    public Text labelSalesText2;
    public RectTransform panelSalesText2;

    [Header("Usable count")]
    public Text labelUsageLeft;
    public bool showEmptyUsage;

    [Header("Item info panel")]
    public RectTransform panelInfo;
    public Button buttonForFocusNavigation;
    public Button buttonAction;


    [HideInInspector]
    public GameEngineStoreItem storeItem;
    [HideInInspector]
    public GameEngineShopPanel panelItems;
    public delegate void onUpdateDelegate();
    public onUpdateDelegate onUpdate;

    public virtual void Awake()
    {
        // The info panel is optional; when present it starts closed.
        if (panelInfo != null)
            panelInfo.gameObject.SetActive(false);
    }

    public virtual void UpdateRepresentation()
    {
        if (imageBackround != null)
        {
            imageBackround.color = storeItem.itemDefinition.itemNodeColorOverride;
        }


        // Names show in upper case; the description shows only when it is non-empty and
        // showItemDescriptionInShop is set.
        labelName.text = storeItem.itemDefinition.itemName.ToUpper();
        labelDescription.text = storeItem.itemDefinition.itemDescription;



        if (string.IsNullOrEmpty(labelDescription.text))
        {
            labelDescription.gameObject.SetActive(false);
        }
        else
        {
            labelDescription.gameObject.SetActive(storeItem.itemDefinition.showItemDescriptionInShop);
        }

        // The caption shows only when the item has both a sprite and sprite text; without a sprite
        // the preview keeps its current sprite.
        labelImageText.gameObject.SetActive(false);

        if (storeItem.itemDefinition.itemSprite != null)
        {
            imagePreview.sprite = storeItem.itemDefinition.itemSprite;
            if (!string.IsNullOrEmpty(storeItem.itemDefinition.itemSpriteText))
            {
                labelImageText.text = storeItem.itemDefinition.itemSpriteText;
                labelImageText.color = storeItem.itemDefinition.itemSpriteTextColor;
                labelImageText.gameObject.SetActive(true);
            }
        }
    }

    public virtual void UpdateSalesText()
    {
        panelSalesText.gameObject.SetActive(false);

        string labelValue = string.Empty;

        if (storeItem.itemDefinition.itemCustomStoreData != null && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("SalesText"))
        {
            labelValue = storeItem.itemDefinition.itemCustomStoreData["SalesText"].ToString();
        }

        // A SalesText entry in the store item's customData overrides the one in the item
        // definition; with neither entry the panel stays hidden.
        if (storeItem.customData != null && storeItem.customData.ContainsKey("SalesText"))
        {
            labelValue = storeItem.customData["SalesText"].ToString();
        }


        if (!string.IsNullOrEmpty(labelValue))
        {
            labelSalesText.text = labelValue;
            panelSalesText.gameObject.SetActive(true);
        }

        // The second label is optional and follows the same rules with the SalesText2 key.
        if (panelSalesText2 != null)
        {

            panelSalesText2.gameObject.SetActive(false);

            labelValue = string.Empty;

            if (storeItem.itemDefinition.itemCustomStoreData != null && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("SalesText2"))
            {
                labelValue = storeItem.itemDefinition.itemCustomStoreData["SalesText2"].ToString();
            }

            if (storeItem.customData != null && storeItem.customData.ContainsKey("SalesText2"))
            {
                labelValue = storeItem.customData["SalesText2"].ToString();
            }

            if (!string.IsNullOrEmpty(labelValue))
            {
                labelSalesText2.text = labelValue;
                panelSalesText2.gameObject.SetActive(true);
            }
        }

    }

    public virtual void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        storeItem = storeItem_;

        UpdateRepresentation();


        // Cloud items stay hidden until their configuration arrives; calling SetStoreItem again
        // after that shows them.
        if (storeItem.itemDefinition.itemIsCloudEnabled && !storeItem.itemDefinition.configurationReceived)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        UpdateSalesText();
    }

    public override Selectable GetFocusable(bool ifActiveOnly = false)
    {
        // With ifActiveOnly, buttonAction is returned only when it is the current selection and
        // its object is active.
        if (ifActiveOnly)
        {
            if (GameEngineInput.Instance.selectedGameObject != buttonAction.gameObject)
            {
                return null;
            }

            if (!GameEngineInput.Instance.selectedGameObject.activeSelf)
            {
                return null;
            }
        }

        return buttonAction;
    }

    public virtual void UpdateFocusable()
    {
        // The selection is written back only when GetFocusable(true) confirms that the button
        // holds it.
        var focusable = GetFocusable(true);

        if (focusable != null)
        {
            GameEngineInput.Instance.selectedGameObject = focusable.gameObject;
        }
    }

    public virtual void UpdateActiveState()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void UpdateAllItems()
    {
        if (onUpdate != null)
        {
            onUpdate();
        }


    }

    public void OnInfoClicked()
    {
        if (panelInfo == null)
            return;
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // The click sound plays on every toggle, but ShowInfoPanel runs only when the panel opens.
        if (!panelInfo.gameObject.activeSelf)
        {
            panelInfo.gameObject.SetActive(true);
            ShowInfoPanel();
        }
        else
        {
            panelInfo.gameObject.SetActive(false);
        }
    }

    public virtual void ShowInfoPanel()
    {
    }

    public virtual void PurchaseOverride(GameEngineStoreItem storeItem)
    {
    }
}
