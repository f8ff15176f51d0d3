/*
 * Redraws the linked attribute's bar whenever this RectTransform's dimensions change.
 */
using UnityEngine;

public class GameEngineShopItemPanelAttributeFill : MonoBehaviour 
{
    public GameEngineShopItemPanelAttribute attribute;

    public void OnRectTransformDimensionsChange()
    {
        attribute.UpdateValue();
    }

}
