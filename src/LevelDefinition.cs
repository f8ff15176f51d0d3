using UnityEngine;

/// <summary>
/// Data for a playable level. disabled is not serialized.
/// </summary>
[System.Serializable]
public class LevelDefinition : ScriptableObject
{
	public string levelName;
	public int levelStartPositionIndex;
	public string sceneName;
	public Sprite logo;
	public int sortNo;
	public int lockRankFreeRide;
	public bool isFreeRideLevel;
	public int fee;
	[System.NonSerialized] public bool disabled;
}
