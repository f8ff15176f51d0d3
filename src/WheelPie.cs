/*
 * One wheel segment. It stores its pie image's colour on Awake, so WheelOfFortune.Configure can
 * switch between that colour and a premium colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelPie : MonoBehaviour {

	public Image imageKnob;
	public Text labelValue;
	public Image imageType;
	public Image imagePie;
	private Color originalColor;
	public Color premiumColor;

	void Awake() {
		originalColor = imagePie.color;
	}

	public void SetOriginalColor() {
		imagePie.color = originalColor;
	}

	public void SetPremiumColor() {
		imagePie.color = premiumColor;
	}
}
