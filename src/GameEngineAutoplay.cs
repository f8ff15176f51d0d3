using System;
using UnityEngine;

/// <summary>
/// A click-through bot for soak tests: while active, each open menu that can take input runs its
/// UpdateAutoplay() every frame (from GameEngineMenu.LateUpdate), which presses its buttons at
/// random. It can be enabled in a debug build (the main menu's AutoPlay button) or when the app
/// was started with the "AutoPlay" command-line argument.
/// </summary>
public class GameEngineAutoplay<T> : GameEngineSingleton<T> where T : GameEngineAutoplay<T>
{
	[HideInInspector]
	public bool isAutoplayActive;

	public bool canAutoplayBeEnabled
	{
		get { return Debug.isDebugBuild || Array.IndexOf(Environment.GetCommandLineArgs(), "AutoPlay") >= 0; }
	}

	/// <summary>
	/// Turns autoplay on; false if it can't be enabled in this build.
	/// </summary>
	public bool EnableAutoplay()
	{
		if (!canAutoplayBeEnabled)
			return false;
		if (!isAutoplayActive)
			Debug.Log("Autoplay: enabled");
		isAutoplayActive = true;
		return true;
	}

	/// <summary>
	/// True when the menu can take input (active, interactable, no spinner); onlyCurrent also needs
	/// it to be the menu manager's current menu, the one in front.
	/// </summary>
	public bool IsMenuInteractable(GameEngineMenu menu, bool onlyCurrent = false)
	{
		if (menu == null || !menu.IsInteractable())
			return false;
		if (onlyCurrent && (GameEngineMenuManager.menuManager == null || GameEngineMenuManager.menuManager.CurrentMenu != menu))
			return false;
		return true;
	}
}
