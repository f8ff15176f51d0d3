/*
 * Shows a shop category's title on a panel tinted with an item's node colour, and keeps a
 * reference to the category.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopCategoryPanel : MonoBehaviour {

    public GameEngineShopPanelCategory category;

	public void SetCategoryItem(GameEngineShopPanelCategory categoryItem, GameEngineItemDefinition item)
    {
        category = categoryItem;
        this.GetComponent<Image>().color = item.itemNodeColorOverride;   
        this.GetComponentInChildren<Text>().text = categoryItem.categoryTitle;
    }


}
