using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A purchasable pack of chat lines.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "ChatDefinition", menuName = "Zendator/Create Chat Definition", order = 1)]
public class ChatDefinition : ItemDefinition
{
    public List<Chat> chats;
}
