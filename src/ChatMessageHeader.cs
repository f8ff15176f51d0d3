using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Section header row of the HUD's chat list ("Recently Used", "Available chats", "Locked chats").
/// </summary>
public class ChatMessageHeader : MonoBehaviour
{
    public Text labelHeader;
}
