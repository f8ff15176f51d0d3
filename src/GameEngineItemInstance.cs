using System;
using System.Collections.Generic;

/// <summary>
/// The client's copy of one inventory instance of an item, kept in its definition's instance list.
/// </summary>
public class GameEngineItemInstance
{
    public GameEngineItemDefinition itemDefinition;
    public Dictionary<string, string> customData;
    public string instanceId;
    public int usageLeft;
    public DateTime? expiration;
}
