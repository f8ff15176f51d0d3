/*
 * Holds a shop button's hint label and price display; Awake caches the button's own Image and
 * CanvasGroup, which stay null when absent.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPurchasableButton : MonoBehaviour 
{
    public Text labelHint;
    public GameEnginePlayerAccountCurrencyLabelRepresentation price;

    [HideInInspector]
    public CanvasGroup canvasGroup;

    [HideInInspector]
    public Image image;

    #region Implementation of MonoBehavior

    public void Awake()
    {
        image = GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    #endregion
}
