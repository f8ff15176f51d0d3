using System;
using UnityEngine;

/// <summary>
/// A single chat line. Its last-used time is kept in the plist under the key "Chat_" plus id.
/// </summary>
[Serializable]
public class Chat {
	public void Load() {
		// When nothing is stored, lastUsed falls back to DateTime.MinValue.
		this.lastUsed = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("Chat_" + this.id, DateTime.MinValue);
	}

	public void Save() {
		// Saves local time, not UTC.
		this.lastUsed = DateTime.Now;
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("Chat_" + this.id, this.lastUsed);
	}

	public string text;

	public AudioClip audioClip;

	public int animationIndex;

	public string id;

	[HideInInspector]
	public DateTime lastUsed;

	[HideInInspector]
	public GameEngineItemDefinition itemPackDefinition;
}
