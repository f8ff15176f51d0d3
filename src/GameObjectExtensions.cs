using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// The object's own active flag (activeSelf).
	/// </summary>
	public static bool GetActive(this GameObject gameObject)
	{
		return gameObject.activeSelf;
	}
}
