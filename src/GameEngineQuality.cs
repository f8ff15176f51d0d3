using System;
using UnityEngine;

/// <summary>
/// The graphics quality setting: the engine's quality levels 0 to 2 (Low, Medium, High), kept in
/// the save (GameEngineStorage) as "QualityLevel".
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	void Awake()
	{
		int level = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("QualityLevel", QualitySettings.GetQualityLevel());
		QualitySettings.SetQualityLevel(level, true);
	}

	public QualityLevel GetQualityLevelEnum()
	{
		return (QualityLevel)QualitySettings.GetQualityLevel();
	}

	public void SetQualityLevel(int level)
	{
		QualitySettings.SetQualityLevel(level, true);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("QualityLevel", level);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	/// <summary>
	/// Low, Medium, High, then Low again.
	/// </summary>
	public void NextQualityLevel()
	{
		SetQualityLevel((QualitySettings.GetQualityLevel() + 1) % Enum.GetValues(typeof(QualityLevel)).Length);
	}

	public string GetQualityLevelName()
	{
		return GetQualityLevelEnum().ToString();
	}
}
