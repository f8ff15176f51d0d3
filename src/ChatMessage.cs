using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chat row of the HUD's chat list and of the shop's chat pack panel; the lock shows while the
/// chat's pack is not unlocked.
/// </summary>
public class ChatMessage : MonoBehaviour
{
    public Text labelText;
    public Image imageLocked;

    [HideInInspector]
    public Chat chat;

    public void SetChat(Chat chat_)
    {
        chat = chat_;
        labelText.text = chat.text;
        imageLocked.gameObject.SetActive(chat.itemPackDefinition != null && !chat.itemPackDefinition.unlocked);
    }
}
