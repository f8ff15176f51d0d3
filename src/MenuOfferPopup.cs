/*
 * Offer popup that adds nothing of its own, deferring to GameEngineMenuOfferPopup.
 */
using UnityEngine;

public class MenuOfferPopup : GameEngineMenuOfferPopup
{
    public MenuOfferPopup()
    {
    }
     
    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
    }
}
