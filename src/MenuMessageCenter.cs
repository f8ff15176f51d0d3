using UnityEngine;

/// <summary>
/// Message center (MenuHeader.OnMessageClicked): one NewsEntry row per account notification that
/// may show here; a row opens the notification popup.
/// </summary>
public class MenuMessageCenter : Menu
{
    public NewsEntry prefabNewsEntry;
    public RectTransform content;

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        Rebuild();
    }

    public void Rebuild()
    {
        GameEngineMisc.DestroyChildGameObjects(content);

        foreach (GameEnginePlayerAccountNotification notification in GameEngineSingleton<PlayerAccount>.Instance.notifications)
        {
            if (!notification.CanShowInMessageCenter())
            {
                continue;
            }

            NewsEntry newsEntry = GameObject.Instantiate(prefabNewsEntry.gameObject, content, false).GetComponent<NewsEntry>();
            newsEntry.SetNotification(notification, menuManager.menuNotificationPopup);
            newsEntry.onClicked = () =>
            {
                // ShowNotification marks it read, so the row loses its "new" marker.
                menuManager.PushMenu(menuManager.menuNotificationPopup);
                menuManager.menuNotificationPopup.ShowNotification(notification);
                newsEntry.imageNew.gameObject.SetActive(false);
            };
        }
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.BackMenu();
    }
}
