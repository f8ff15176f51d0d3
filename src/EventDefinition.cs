using System;
using UnityEngine;

/// <summary>
/// Data for one event entry. disabled is not serialized, so it resets to false whenever the asset
/// is loaded.
/// </summary>
[Serializable]
public class EventDefinition : ScriptableObject
{
    public string eventID;
    public string eventName;
    public string promotionText = String.Empty;
    public string promotionTime = String.Empty;
    public GameMode eventGameMode;
    public Sprite spriteLogo;
    public int prize;
    public int fee;
    public int xpLose;
    public int xpWin;
    public int sortNo;
    public Color color;
    public bool joinedLobby;
    public LevelDefinition levelDefinition;
    public int lockRank;
    [NonSerialized] public bool disabled;
}
