/*
 * Drives one reward popup entry. Animate hides the content, enables the Animator and schedules
 * StartAnimation after a delay. Show then reveals the content, stops the Animator, and plays the
 * particle burst plus an optional audio event. AnimationDone sets animationEnded for callers to
 * poll.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineRewardPopupNode : MonoBehaviour {
	public Image image;
	public Text label;
	public CanvasGroup panelContent;

	public bool animationEnded = false;

	[SerializeField]
	protected ParticleSystem particleSystem;

	public virtual void Awake() {
		// Emission stays off until PlayRevealAnimation turns it on.
		if ( particleSystem != null ) {
			particleSystem.enableEmission = false;
		}
	}

	public void Animate( float delay ) {
		Invoke( "StartAnimation", delay );

		panelContent.alpha = 0.0f;
		GetComponent<Animator>().enabled = true;
	}

	public virtual void Show() {
		panelContent.alpha = 1.0f;
		GetComponent<Animator>().enabled = false;

		PlayRevealAnimation();

		GameEnginePlayAudioAnimationEvent audioAnimationEvent = GetComponent<GameEnginePlayAudioAnimationEvent>();
		if ( audioAnimationEvent != null ) {
			audioAnimationEvent.PlayAudioAnimationEvent();
		}
	}

	public void StartAnimation() {
		GetComponent<Animator>().Play( "UnlockNode" );
	}

	public void PlayRevealAnimation() {
		particleSystem.gameObject.SetActive( true );
		// Stopping first makes a repeated reveal restart the burst from the beginning.
		particleSystem.Stop();
		particleSystem.enableEmission = true;
		particleSystem.Play();
	}

	public void AnimationDone() {
		animationEnded = true;
	}
}
