using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Groups the events that belong to one game mode.
/// </summary>
public class GameModeDefinition : GameEngineItemDefinition
{
    public GameMode gameMode;
    public string gameModeName;
    public string suffix;
    public Sprite gameModeBadge;

    public List<EventDefinition> eventDefinitions;
}
