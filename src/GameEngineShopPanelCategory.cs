/*
 * Serializable shop category entry: name, title and its panel prefab.
 */
using UnityEngine;

[System.Serializable]
public class GameEngineShopPanelCategory
{
    public string categoryName;
    public string categoryTitle;
    public GameEngineShopCategoryPanel prefabCategoryPanel;
}
