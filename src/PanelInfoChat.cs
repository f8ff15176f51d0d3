/*
 * Shows a chat definition's messages as a list: Rebuild clears the content, adds one 30-unit-high
 * row per chat sorted by text with culture-sensitive String.Compare, sets the title and scrolls to
 * the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelInfoChat : MonoBehaviour
{
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public ChatMessage prefabChatMessage;
	public Text label;
	public virtual void Clean()
	{
		GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);
	}

	public virtual void Rebuild(ChatDefinition item)
	{
		Clean();

		// Sorting a copy leaves the order of item.chats unchanged.
		List<Chat> chats = new List<Chat>(item.chats);
		chats.Sort((x, y) => String.Compare(x.text, y.text));

		foreach (Chat chat in chats)
		{
			ChatMessage chatMessage = null;

			chatMessage = GameObject.Instantiate(prefabChatMessage.gameObject, scrollRect.content, false).GetComponent<ChatMessage>();
			chatMessage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30.0f);
			chatMessage.SetChat(chat);
		}
		label.text = item.itemName;

		scrollView.Scroll(GameEngineScrollView.ScrollTo.Top);
	}
}
