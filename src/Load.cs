using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads an asset of the Android layer from an asset bundle and hands it to OnLoadFinished. The
/// bundles ship in the game's resources: asset A of bundle B is the Resources prefab "B/A"
/// (Resources/B/A.json), raised to every OnLoadFinished handler on the next frame, as a bundle load
/// finishes after its caller has subscribed. A missing asset gives a warning, and OnLoadFinished is
/// not raised.
/// </summary>
public class Load : MonoSingleton<Load>
{
	public static event Action<UnityEngine.Object> OnLoadFinished;

	public void LoadAssets(string bundleName, string assetName)
	{
		UnityEngine.Object asset = Resources.Load(bundleName + "/" + assetName);
		if (asset == null)
		{
			Debug.LogWarning("Load: no asset bundle \"" + bundleName + "\", \"" + assetName + "\" not loaded");
			return;
		}
		StartCoroutine(Finish(asset));
	}

	IEnumerator Finish(UnityEngine.Object asset)
	{
		yield return null;
		if (OnLoadFinished != null)
			OnLoadFinished(asset);
	}
}
