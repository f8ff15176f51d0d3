/*
 * Data holder for one shop category: its shop panel, store ID, category string, header texts and
 * the items used for its available sign.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopCategoryNode : MonoBehaviour
{
/* Fields */
	public RectTransform panelItemsAvailable;
	public GameEngineShopPanel shopPanel;
	public string categories;
	public string storeID;
	public string headerText;
	public string headerTextSmall;
	public List<GameEngineItemDefinition> itemsForAvailableSign;
}
