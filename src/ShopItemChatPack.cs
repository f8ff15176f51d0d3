/*
 * Store entry for a chat pack: it hides the inherited description and shows the chat definition's
 * own description in a separate label, and its info panel lists the pack's chats through
 * PanelInfoChat.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemChatPack : ShopItemPurchasable
{
/* Fields */
	public Text labelDescriptionChat;

/* Methods */
	public override void SetStoreItem(GameEngineStoreItem storeItem_)
	{
		base.SetStoreItem(storeItem_);
		labelDescription.gameObject.SetActive(false);

		// Without a store item or an Items instance the chat label is left unchanged.
		if (storeItem == null || GameEngineSingleton<Items>.Instance == null)
		{
			return;
		}

		// The direct cast throws if the item definition is not a ChatDefinition; a null definition
		// passes and is caught by the check below.
		ChatDefinition chatDefinition = (ChatDefinition)storeItem.itemDefinition;
		if (chatDefinition != null && !string.IsNullOrEmpty(chatDefinition.itemDescription))
		{
			labelDescriptionChat.text = chatDefinition.itemDescription;
		}
	}

	public override void ShowInfoPanel()
	{
		PanelInfoChat panelInfoChat = panelInfo.GetComponent<PanelInfoChat>();
		panelInfoChat.Rebuild((ChatDefinition)storeItem.itemDefinition);
	}
}
