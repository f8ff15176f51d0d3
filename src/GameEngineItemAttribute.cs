using System;

/// <summary>
/// One named value of an item (speed, points...), set from the catalog's "Attributes" custom data.
/// </summary>
[Serializable]
public class GameEngineItemAttribute
{
    public string name;
    public float value;
    public bool display;

    /// <summary>
    /// Widens the range of this attribute over the item's category.
    /// </summary>
    public void UpdateMinMax(GameEngineItemDefinition itemDefinition)
    {
        GameEngineSingleton<Items>.Instance.UpdateMinMax(itemDefinition, this);
    }
}
