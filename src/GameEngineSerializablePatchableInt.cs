/*
 * Holds an int that starts as defaultValue and is replaced by the entry at patchString in the
 * downloaded patch. The first read of value subscribes to GameEnginePatch.patchDownloadedDelegate
 * and loads the value; each later download reloads it.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEngineSerializablePatchableInt {

    public int defaultValue;
    public string patchString;
    private int _value;

    [NonSerialized]
    public bool initialized;

	public GameEngineSerializablePatchableInt()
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
            // Convert.ToInt32 rounds fractional numbers to the nearest integer, with ties to even,
            // so 2.5 becomes 2.
            _value = Convert.ToInt32(value);
        }
    }

    public int value {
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
