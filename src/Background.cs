/*
 * Tints a background image and its inlay images with either a normal or a blurred colour, and
 * shows or hides the inlays. Each colour change is either tweened with iTween or assigned at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour {
	public Image background;
	public Image[] backgroundInlays;
	public Color colorNormal;
	public Color colorBlurred;

	public float blurTransitionSpeed = 1.0f;
	public float normalTransitionSpeed = 1.0f;

	/// <summary>
	/// Only switches the inlays' active state; their colour is left as it is.
	/// </summary>
	public void ShowInlay(bool show) {
		foreach(Image backgroundInlay in backgroundInlays) {
			backgroundInlay.gameObject.SetActive(show);
		}
	}

	public void ShowBlurred(bool animated = true) {
		if (animated) {
			// iTween.ColorTo reads its third argument as the tween time in seconds, so
			// blurTransitionSpeed works as a duration: larger values give slower transitions.
			iTween.ColorTo(background.gameObject, colorBlurred, blurTransitionSpeed);
			foreach(Image backgroundInlay in backgroundInlays) {
				iTween.ColorTo(backgroundInlay.gameObject, colorBlurred, blurTransitionSpeed);
			}
		} else {
			// The non-animated path writes the colour straight onto each Image.
			background.GetComponent<Image>().color = colorBlurred;
			foreach(Image backgroundInlay in backgroundInlays) {
				backgroundInlay.GetComponent<Image>().color = colorBlurred;
			}
		}
	}

	public void ShowNormal(bool animated = true) {
		if (animated) {
			iTween.ColorTo(background.gameObject, colorNormal, normalTransitionSpeed);
			foreach(Image backgroundInlay in backgroundInlays) {
				iTween.ColorTo(backgroundInlay.gameObject, colorNormal, normalTransitionSpeed);
			}
		} else {
			background.GetComponent<Image>().color = colorNormal;
			foreach(Image backgroundInlay in backgroundInlays) {
				backgroundInlay.GetComponent<Image>().color = colorNormal;
			}
		}
	}
}
