using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put on the Android layer's first-launch notice ("CanvasINS"): any of its buttons marks the
/// notice read ("haveRead", so it is not shown again) and closes it.
/// </summary>
public class ButtonFunc : MonoBehaviour
{
	void Start()
	{
		foreach (Button button in GetComponentsInChildren<Button>(true))
			button.onClick.AddListener(OnClose);
	}

	void OnClose()
	{
		PlayerPrefs.SetInt("haveRead", 1);
		PlayerPrefs.Save();
		Destroy(gameObject);
	}
}
