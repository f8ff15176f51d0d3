using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

/// <summary>
/// The game's input: actions (axes and buttons) of the Rewired players, touches and the mouse of
/// UnityEngine.Input, and the UI focus (the EventSystem's selected object).
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
	GameObject selected;
	GameObject lastFrameSelected;
	GameObject justSelected;
	int selectionFrame = -1;

	/// <summary>
	/// The focused UI object (kept here too when the scene has no EventSystem).
	/// </summary>
	public GameObject selectedGameObject
	{
		get
		{
			EventSystem eventSystem = EventSystem.current;
			return eventSystem != null ? eventSystem.currentSelectedGameObject : selected;
		}
		set
		{
			selected = value;
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem != null)
				eventSystem.SetSelectedGameObject(value);
		}
	}

	/// <summary>
	/// The focused object on the frame the focus moved to it, else null.
	/// </summary>
	public GameObject justSelectedGameObject
	{
		get
		{
			UpdateSelection();
			return justSelected;
		}
	}

	public bool hasTouch
	{
		get { return Input.touchSupported; }
	}

	public Touch[] touches
	{
		get { return Input.touches; }
	}

	public Vector3 mousePosition
	{
		get { return Input.mousePosition; }
	}

	void Update()
	{
		UpdateSelection();
	}

	void UpdateSelection()
	{
		if (selectionFrame == Time.frameCount)
			return;
		selectionFrame = Time.frameCount;
		GameObject current = selectedGameObject;
		justSelected = current != lastFrameSelected ? current : null;
		lastFrameSelected = current;
	}

	/// <summary>
	/// Focuses go; reselect selects it again (its OnSelect runs anew) when it already has the focus.
	/// </summary>
	public void Select(GameObject go, bool reselect)
	{
		if (reselect && go != null && selectedGameObject == go)
			selectedGameObject = null;
		selectedGameObject = go;
	}

	/// <summary>
	/// True when the focus is on go or on an object below it.
	/// </summary>
	public bool IsObjectSelected(GameObject go)
	{
		GameObject current = selectedGameObject;
		return current != null && go != null && current.transform.IsChildOf(go.transform);
	}

	public bool GetButton(string action, int player = 0)
	{
		return ReInput.players.GetPlayer(player).GetButton(action);
	}

	public bool GetButtonDown(string action, int player = 0)
	{
		return ReInput.players.GetPlayer(player).GetButtonDown(action);
	}

	public float GetAxis(string action, int player)
	{
		return ReInput.players.GetPlayer(player).GetAxis(action);
	}

	public bool GetMouseButton(int button)
	{
		return Input.GetMouseButton(button);
	}

	public bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}

	public bool GetMouseButtonUp(int button)
	{
		return Input.GetMouseButtonUp(button);
	}

	public bool IsControllerConnected()
	{
		return ReInput.controllers.joystickCount > 0;
	}
}
