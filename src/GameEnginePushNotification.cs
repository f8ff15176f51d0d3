using UnityEngine;

/// <summary>
/// Push notifications. This build carries no push service: registering only records that the
/// player's app asked for notifications (Android shows them unless the player turns them off),
/// and no device token or message ever arrives.
/// </summary>
public class GameEnginePushNotification : GameEngineSingleton<GameEnginePushNotification>
{
	bool registered;

	public void RegisterPushNotifications()
	{
		if (registered)
			return;
		registered = true;
		Debug.Log("GameEnginePushNotification: registered for push notifications");
	}

	public bool ArePushNotificationEnabled()
	{
		return registered;
	}
}
