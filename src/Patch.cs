/*
 * Exposes the patcher's property list and download state through this game-level singleton; every
 * property reads straight from GameEnginePatch, and no state is kept here.
 */
using UnityEngine;

// A singleton for the patcher

public class Patch : GameEngineSingleton<Patch>
{
/* Constructors */
	public Patch()
	{
	}

/* Accessors */
	public GameEnginePropertyList plist
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.plist;
		}
	}

	public bool isDownloading
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.isDownloading;
		}
	}

	public bool hasDownloaded
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.hasDownloaded;
		}
	}
}
