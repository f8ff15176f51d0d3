/*
 * Simulates a rewarded interstitial ad. Awake stores the selected input object, mutes audio, tells
 * the ads system an interstitial is showing and makes the current menu non-interactable.
 * Completing or aborting restores audio and the selection, notifies the ads system and destroys
 * this canvas; only completion reports the reward.
 */
using UnityEngine;

public class GameEngineRewardedCanvas : MonoBehaviour {
	private GameObject lastSelectedGameObject;
	private bool wasInteractable = false;

	public void Awake() {
		lastSelectedGameObject = GameEngineInput.Instance.selectedGameObject;

		Debug.Log( "GameEngineInterstitialCanvas: Show debug rewarded interstitial" );
		AudioListener.volume = 0.0f;
		GameEngineAds.Instance.WillShowInterstitial();

		// The menu's interactable state is captured before it is disabled so that abort can put it
		// back.
		wasInteractable = GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable;
		GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
	}

	public void Update() {
		if ( GameEngineSingleton<Autoplay>.Instance.isAutoplayActive ) {
			// During autoplay each frame completes with a 5% chance, else aborts with another 5%
			// chance, so about 4.75% of frames abort.
			if ( Random.Range( 0, 100 ) < 5 ) {
				OnClickComplete();
			} else if ( Random.Range( 0, 100 ) < 5 ) {
				OnClickAbort();
			}
		}
	}

	public void OnClickComplete() {
		GameEngineInput.Instance.selectedGameObject = lastSelectedGameObject;

		if ( GameEngineMenuManager.menuManager != null && GameEngineMenuManager.menuManager.CurrentMenu != null && GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>() != null ) {
			GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = true;
		}

		AudioListener.volume = 1.0f;
		GameEngineAds.Instance.RewardedInterstitialComplete();
		GameEngineAds.Instance.WillHideInterstitial();
		Destroy( gameObject );
	}

	public void OnClickAbort() {
		AudioListener.volume = 1.0f;
		GameEngineAds.Instance.WillHideInterstitial();
		Destroy( gameObject );

		// Destroy is deferred to the end of the frame, so these restores still run.
		GameEngineInput.Instance.selectedGameObject = lastSelectedGameObject;
		GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = wasInteractable;
	}
}
