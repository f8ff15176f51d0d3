/*
 * Fills a reward popup menu with one UI node per granted currency or item, then sets its title,
 * description and button text. It has three entry points: ShowReward for an account reward,
 * ShowPurchasedItem for a catalog item's container, its bundle or the item itself, and
 * ShowVirtualCurrency for a single currency amount. Each one clears listContent, records in reward
 * or item which source is active, builds nodes through the Add*Node helpers and ends with
 * SetMetadata. AddNode is where every node ends up; it staggers each node's animation by
 * nodeCount, which OnMenuOpening resets along with the labels. OnActionClicked consumes an account
 * reward through a cloud script before closing, and any other source just closes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Rewired;

using UnityEngine.Purchasing;

using CI.QuickSave;
using Immersive.OrientationHelper;

using UnityStandardAssets.ImageEffects;

using TMPro;


using Facebook.Unity;

public class GameEngineRewardPopup : Menu
{
	public Image image;
    /// <summary>
    /// At most one of item and reward is non-null at a time, because each Show method sets one and
    /// clears the other. SetMetadata and OnActionClicked branch on whichever is set.
    /// </summary>
    GameEngineItemDefinition item = null;
    GameEnginePlayerAccountReward reward = null;
    /// <summary>
    /// Counts the nodes added since OnMenuOpening. The Show methods do not reset it, so the stagger
    /// delay keeps growing if several of them run in one opening.
    /// </summary>
    int nodeCount = 0;
    public GameEngineRewardPopupNode prefabRewardsNode;
    public GameEngineRewardPopupNodeCurrency prefabRewardsNodeCurrency;
    public bool enableAnimation = true;
    public AudioClip audioClipAnimated;

    public RectTransform listContent;
    public Sprite imageCoins;
    public Sprite imageCash;
    public Sprite imageSpin;
    public Sprite imageXP;

    public Text labelTitle;
    public Text labelHeader;
    public Text labelDescription;
    public Text labelButton;

    public override void Awake()
    {
        base.Awake();
    }

    public void AddCurrencyNode(Sprite image, uint amount, string currency)
    {
        GameEngineRewardPopupNodeCurrency clone = Instantiate<GameObject>(prefabRewardsNodeCurrency.gameObject).GetComponent<GameEngineRewardPopupNodeCurrency>();
        clone.image.sprite = image;
        clone.SetCurrency(amount, currency);
        AddNode(clone);
    }

    public void AddXPNode(Sprite image, uint amount)
    {
        // Reuses the currency node prefab with the fixed code "XP", so that node's Set takes its
        // default branch for the label and particles.
        GameEngineRewardPopupNodeCurrency clone = Instantiate<GameObject>(prefabRewardsNodeCurrency.gameObject).GetComponent<GameEngineRewardPopupNodeCurrency>();
        clone.image.sprite = image;
        clone.SetCurrency(amount, "XP");
        AddNode(clone);
    }

    public void AddSpinNode(Sprite image, uint amount)
    {
        GameEngineRewardPopupNode clone = Instantiate<GameObject>(prefabRewardsNode.gameObject).GetComponent<GameEngineRewardPopupNode>();
        clone.image.sprite = image;
        clone.label.text = string.Empty + amount + " Spin";
        // An amount of 1 gives "1 Spin" and 3 gives "3 Spins"; 0 also stays singular.
        if (amount > 1)
        {
            clone.label.text += "s";
        }
        AddNode(clone);
    }

    public void AddItemNode(GameEngineItemDefinition itemDefinition, int count)
    {
        GameEngineRewardPopupNode clone = Instantiate<GameObject>(prefabRewardsNode.gameObject).GetComponent<GameEngineRewardPopupNode>();
        clone.image.sprite = itemDefinition.itemSprite;
        clone.label.text = itemDefinition.itemName;
        // A count of 3 turns the label into "3x " followed by the item name, while a single item
        // shows the name alone.
        if (count > 1)
        {
            clone.label.text = string.Empty + count + "x " + clone.label.text;
        }
        AddNode(clone);
    }

    public void AddNode(GameEngineRewardPopupNode node)
    {
        if (enableAnimation)
        {
            // The delay grows by 0.4 per node: the first node starts at 0 and the third (nodeCount
            // 2) starts at 0.8.
            node.Animate(nodeCount * 0.4f);
        }
        else
        {
            node.Show();
        }
        // Passing false keeps the node's local layout values instead of its world position under
        // the new parent.
        node.transform.SetParent(listContent, false);
        nodeCount++;
    }

    public void SetMetadata()
    {
        // A reward field replaces a label only when it is non-null, so a null field keeps the text
        // set by OnMenuOpening, such as COLLECT on the button.
        if (reward != null)
        {
            if (reward.Title != null)
            {
                labelTitle.text = reward.Title;
            }
            if (reward.Description != null)
            {
                labelDescription.text = reward.Description;
            }
            if (reward.Button != null)
            {
                labelButton.text = reward.Button;
            }
        }
        else if (item != null)
        {
            object tempString;

            // Values from itemCustomStoreData are cast to string, so a non-string value under one
            // of these keys throws.
            if (item.itemCustomStoreData.TryGetValue("RewardTitle", out tempString) == true)
            {
                labelTitle.text = (string)tempString;
                labelTitle.gameObject.SetActive(true);
            }

            if (item.itemCustomStoreData.TryGetValue("RewardDescription", out tempString) == true)
            {
                labelDescription.text = (string)tempString;
                labelDescription.gameObject.SetActive(true);
            }

            if (item.itemCustomStoreData.TryGetValue("RewardButton", out tempString) == true)
            {
                labelButton.text = (string)tempString;
            }
        }
        // These two lines run last and set visibility from the final text, overriding the
        // SetActive(true) calls above. The button label is never hidden here.
        labelDescription.gameObject.SetActive(!string.IsNullOrEmpty(labelDescription.text));
        labelTitle.gameObject.SetActive(!string.IsNullOrEmpty(labelTitle.text));
    }

    public void AddItemNodes(List<string> items)
    {
        if (items != null)
        {
            // Works on a copy so the caller's list is not emptied.
            var containerItems = new List<string>(items);
            while (containerItems.Count > 0)
            {
                var itemID = containerItems[0];
                // RemoveAll removes every copy of the first ID and returns how many there were, so
                // ["a","b","a"] gives a node for a with count 2, then b with count 1, in order of
                // first appearance. IDs are removed even when no definition is found, so the loop
                // always ends and an unknown ID just adds no node.
                int count = containerItems.RemoveAll(x => x == itemID);
                GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(itemID);
                if (itemDefinition != null)
                {
                    AddItemNode(itemDefinition, count);
                }
            }
        }
    }

    public void ShowReward(GameEnginePlayerAccountReward reward_)
    {
        reward = reward_;
        item = null;

        // The show event is written before any node is built; ShowVirtualCurrency writes no event.
        GameEngineSingleton<PlayerAccount>.Instance.WriteRewardEvent("RewardShow", "player_reward_show", reward.Id);

        // Clearing first keeps nodes from an earlier Show call out of this list.
        GameEngineMisc.DestroyChildGameObjects(listContent);

        if (reward.Currency != null)
        {
            foreach (var currency in reward.Currency)
            {
                var key = currency.Key;
                var value = currency.Value;
                // A key other than these four adds no node.
                if (key == "CA")
                {
                    AddCurrencyNode(imageCash, value, "CA");
                }
                if (key == "CN")
                {
                    AddCurrencyNode(imageCoins, value, "CN");
                }
                if (key == "SP")
                {
                    AddSpinNode(imageSpin, value);
                }
                if (key == "XP")
                {
                    AddXPNode(imageXP, value);
                }
            }
        }

        AddItemNodes(reward.Items);

        SetMetadata();
    }

    public void ShowVirtualCurrency(string currency, uint amount)
    {
        reward = null;
        item = null;

        GameEngineMisc.DestroyChildGameObjects(listContent);

        {
            if (currency == "CA")
            {
                AddCurrencyNode(imageCash, amount, "CA");
            }
            if (currency == "CN")
            {
                AddCurrencyNode(imageCoins, amount, "CN");
            }
            if (currency == "SP")
            {
                AddSpinNode(imageSpin, amount);
            }
            if (currency == "XP")
            {
                AddXPNode(imageXP, amount);
            }
        }

        SetMetadata();
    }

    public void ShowPurchasedItem(GameEngineItemDefinition item_)
    {
        item = item_;
        reward = null;

        GameEngineSingleton<PlayerAccount>.Instance.WriteRewardEvent("RewardShow", "player_reward_show", item.itemID);

        GameEngineMisc.DestroyChildGameObjects(listContent);

        Dictionary<string, uint> bundledVirtualCurrencies = null;
        List<string> bundledItems;
        // Container contents take priority over bundle contents, and an item with neither is shown
        // as itself with count 1.
        if (item.HasContainerContent())
        {
            bundledVirtualCurrencies = item._catalogItem.Container.VirtualCurrencyContents;
            bundledItems = item._catalogItem.Container.ItemContents;
        }
        else if (item.HasBundleContent())
        {
            bundledVirtualCurrencies = item._catalogItem.Bundle.BundledVirtualCurrencies;
            bundledItems = item._catalogItem.Bundle.BundledItems;
        }
        else
        {
            bundledVirtualCurrencies = null;
            bundledItems = new List<string>();
            bundledItems.Add(item.itemID);
        }

        // Only CA, CN and SP add nodes here; any other key, XP included, is skipped.
        if (bundledVirtualCurrencies != null)
        {
            foreach (var pair in bundledVirtualCurrencies)
            {
                var key = pair.Key;
                var value = pair.Value;
                if (key == "CA")
                {
                    AddCurrencyNode(imageCash, value, "CA");
                }
                if (key == "CN")
                {
                    AddCurrencyNode(imageCoins, value, "CN");
                }
                if (key == "SP")
                {
                    AddSpinNode(imageSpin, value);
                }
            }
        }

        AddItemNodes(bundledItems);

        SetMetadata();
    }

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();
        labelTitle.text = string.Empty;
        labelDescription.text = string.Empty;
        labelTitle.gameObject.SetActive(false);
        labelDescription.gameObject.SetActive(false);
        labelButton.text = "COLLECT";
        nodeCount = 0;
        enableAnimation = true;
    }

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        // The sound plays once for the whole popup, not once per node, and only if enableAnimation
        // is still true at this point.
        if (enableAnimation == true && audioClipAnimated != null)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipAnimated, true, 1.0f);
        }
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();
    }

    public void OnActionClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // Only account rewards need a server call. A spinner shows while it runs, and the popup
        // closes in both the success and the error callback.
        if (reward != null)
        {
            ShowSpinner();
            GameEngineSingleton<PlayerAccount>.Instance.WriteRewardEvent("RewardConsume", "player_reward_consume", reward.Id);
            GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("ConsumeReward", new Dictionary<string, object> { { "ItemInstanceID", reward.itemInstance.instanceId } }, (result, resultArguments) =>
            {
                HideSpinner();
                menuManager.PopMenu();
            }, (error) =>
            {
                HideSpinner();
                menuManager.PopMenu();
                GameEngineSingleton<PlayerAccount>.Instance.WriteRewardEvent("RewardConsumeFailed", "player_reward_consume_failed", reward.Id);
            });
        }
        else
        {
            menuManager.PopMenu();
        }
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();
        // The integer Range excludes 100, so 5 of its 100 values pass, which gives about a 5%
        // chance per autoplay update of pressing the button.
        if (UnityEngine.Random.Range(0, 100) < 5)
        {
            OnActionClicked();
        }
    }
};
