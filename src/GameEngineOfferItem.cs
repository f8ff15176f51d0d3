using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A special offer: an item the server puts into the player's inventory (a container whose key is the in-app item,
/// or a partner link), shown by the offer button and the offer popup with its own images, texts and layout.
/// </summary>
[Serializable]
public class GameEngineOfferItem : GameEngineItemDefinition
{
    /// <summary>
    /// Where and in which colours a panel of the popup (or the button's time label) is laid out.
    /// </summary>
    [Serializable]
    public class Layout
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 position;
        public Color colorBackground = Color.white;
        public Color colorText = Color.black;
    }

    [Header("Offer")]
    public Sprite spriteImage;
    public Sprite spriteButtonImage;
    public string stringButtonTemplate = "#PRICE#";
    public string stringTimeTemplate = "#TIME#";
    public bool hideTimer;
    public bool hideButtonTimer;
    public Layout rectTime;
    public Layout rectButton;
    public Layout rectTimeLabel;
    public GameEngineItemDefinition unlockInAppItem;
    public string actionURL;

    [NonSerialized]
    public bool shownInSession;

    /// <summary>
    /// An offer counts while it is held and not expired; with actionRequired it must also lead somewhere (an in-app
    /// item to buy or a link).
    /// </summary>
    public bool IsEligible(bool actionRequired = false)
    {
        if (instancesCount == 0 || DisabledByFilterRules())
            return false;

        if (Expires() && ExpiresInSeconds() == 0)
            return false;

        if (actionRequired && unlockInAppItem == null && string.IsNullOrEmpty(actionURL))
            return false;

        return true;
    }

    public void OnOfferShow(Dictionary<string, object> extras)
    {
        shownInSession = true;
        WriteOfferEvent("player_offer_show", extras);
    }

    public void OnOfferIgnored()
    {
        WriteOfferEvent("player_offer_ignored", null);
    }

    void WriteOfferEvent(string eventName, Dictionary<string, object> extras)
    {
        Dictionary<string, object> body = extras == null ? new Dictionary<string, object>() : new Dictionary<string, object>(extras);
        body["ItemID"] = itemID;
        GameEngineSingleton<PlayerAccount>.Instance.WritePlayerEvent(eventName, body);
    }
}
