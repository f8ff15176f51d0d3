using System;
using UnityEngine;

/// <summary>
/// Loads an asset of the Android layer from an asset bundle and hands it to OnLoadFinlish. This
/// build ships no asset bundles, so every load fails as one of a missing bundle does: a warning,
/// and OnLoadFinlish is not raised.
/// </summary>
public class Load : MonoSingleton<Load>
{
	public static event Action<UnityEngine.Object> OnLoadFinlish;

	public void LoadAssets(string bundleName, string assetName)
	{
		Debug.LogWarning("Load: no asset bundle \"" + bundleName + "\", \"" + assetName + "\" not loaded");
	}
}
