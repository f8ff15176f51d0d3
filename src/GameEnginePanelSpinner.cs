using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The busy panel a menu shows over itself (Resources prefab "GameEnginePanelSpinner"), with its
/// message label.
/// </summary>
public class GameEnginePanelSpinner : MonoBehaviour
{
	public Text labelText;
}
