/*
 * Fills one message-center row from a player account notification and forwards taps.
 * SetNotification picks header, title and body text with fallbacks, resolves the picture from the
 * popup's named sprites and then from a notification texture, and shows the unread marker.
 * OnClicked plays the click sound, then invokes whatever callback the owner assigned to onClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewsEntry : MonoBehaviour {
  /// <summary>
  /// Invoked after the click sound; if left null, a tap only plays the sound.
  /// </summary>
  public Action onClicked;
  public Text labelTitle;
  public Text labelMessage;
  public Image image;
  public Image imageNew;
  public GameEnginePlayerAccountNotification notification;

  public void OnClicked () {
    GameEngineSingleton<GameEngineAudio>.Instance.Click ();

    if (onClicked != null) {
      onClicked ();
    }
  }

  public void SetNotification (GameEnginePlayerAccountNotification _notification, MenuNotificationPopup popup) {
    notification = _notification;

    string messageCenterHeader = string.Empty;
    string title = string.Empty;

    // Each message-center field falls back to its plain counterpart when empty.
    messageCenterHeader = notification.MessageCenterHeader;
    if (string.IsNullOrEmpty (messageCenterHeader)) {
      messageCenterHeader = notification.TopHeader;
    }

    title = notification.MessageCenterTitle;
    if (string.IsNullOrEmpty (title)) {
      title = notification.Title;
    }

    // Header "Sale" and title "Weekend" give "Sale - Weekend", a header alone gives "Sale", and
    // neither gives "NEWS".
    if (!string.IsNullOrEmpty (messageCenterHeader) && !string.IsNullOrEmpty (title)) {
      labelTitle.text = string.Empty + messageCenterHeader + " - " + title;
    } else if (!string.IsNullOrEmpty (messageCenterHeader)) {
      labelTitle.text = string.Empty + messageCenterHeader;
    } else if (!string.IsNullOrEmpty (title)) {
      labelTitle.text = string.Empty + title;
    } else {
      labelTitle.text = "NEWS";
    }

    labelMessage.text = notification.MessageCenterText;
    if (string.IsNullOrEmpty (labelMessage.text)) {
      labelMessage.text = notification.Message;
    }
    // The body label is hidden when both text sources are empty, so no blank line is left in the
    // row.
    if (string.IsNullOrEmpty (labelMessage.text)) {
      labelMessage.gameObject.SetActive (false);
    } else {
      labelMessage.gameObject.SetActive (true);
    }

    // Starts transparent so that a row whose image name matches no popup sprite shows nothing.
    image.sprite = null;
    image.color = new Color32 (0, 0, 0, 0);
    foreach (var newsImage in popup.images) {
      if (newsImage.name == notification.Image) {
        image.sprite = newsImage.sprite;
        image.color = new Color32 (255, 255, 255, 255);
        break;
      }
    }

    // When a texture is present it replaces any named sprite. If Sprite.Create throws, the
    // exception is swallowed and the earlier sprite, or none, stays.
    if (notification.texture != null) {
      try {
        Texture2D logoTexture = notification.texture;
        Vector2 logoSpriteCenter = new Vector2 (0.5f, 0.5f);
        image.sprite = Sprite.Create (notification.texture, new Rect (0f, 0f, logoTexture.width, logoTexture.height), logoSpriteCenter);
      } catch (Exception) {

      }

      if (image.sprite != null) {
        image.color = new Color32 (255, 255, 255, 255);
      }
    }

    // The "new" marker is visible only while the notification is unread.
    imageNew.gameObject.SetActive (!notification.IsRead ());
  }
}
