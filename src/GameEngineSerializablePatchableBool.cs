/*
 * Holds a bool that starts as defaultValue and is replaced by the entry at patchString in the
 * downloaded patch. The first read of value subscribes to GameEnginePatch.patchDownloadedDelegate
 * and loads the value; each later download reloads it.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEngineSerializablePatchableBool {

	public bool defaultValue;

	public string patchString;
	private bool _value;

	[NonSerialized]
	public bool initialized;

	public GameEngineSerializablePatchableBool()
	{
		initialized = false;
	}


	public void OnPatchDownloaded()
	{
		// Without a patch, _value is defaultValue.
		_value = defaultValue;
		if (GameEngineSingleton<GameEnginePatch>.Instance.plist == null)
		{
			return;
		}

		object value = GameEngineSingleton<GameEnginePatch>.Instance.plist.GetValueForPath(patchString);

		if (value != null)
		{
			_value = Convert.ToBoolean(value);
		}
	}

	public bool value
	{
		get
		{
			if (!initialized)
			{
				initialized = true;
				GameEnginePatch.patchDownloadedDelegate += OnPatchDownloaded;
				OnPatchDownloaded();
			}


			return _value;
		}
	}

}
