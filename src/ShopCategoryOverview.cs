/*
 * Holds the list of shop category nodes; Awake does nothing.
 */
using UnityEngine;

public class ShopCategoryOverview : MonoBehaviour
{
/* Fields */
	public ShopCategoryNode[] shopCategoryNodes;

/* Methods */
	void Awake()
	{
	}
}
