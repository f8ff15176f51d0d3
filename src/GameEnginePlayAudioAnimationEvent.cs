/*
 * Lets an animation event play the assigned clip once through the shared audio singleton.
 */
using UnityEngine;

public class GameEnginePlayAudioAnimationEvent : MonoBehaviour {
    public AudioClip audioClip;

    public void PlayAudioAnimationEvent() {
        if (audioClip != null) {
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClip, true, 1f);
        }
    }

}
