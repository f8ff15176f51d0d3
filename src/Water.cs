/*
 * Spawns a splash effect when a collider enters the water, placed under the collider's position at
 * the water's height. The splash sound's volume follows the entering body's speed. A cooldown
 * allows at most one splash per minDelayBetweenEffects seconds.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	public WaterParticle prefabWaterEffect;
	float timeUntilNextEffect = 0;

	public AudioClip waterAudioClip;

	public float minDelayBetweenEffects = 1.5f;

	float kVelocityForMaxVolume = 5;

	public void Update() {
		timeUntilNextEffect -= Time.deltaTime;
	}

	public void OnTriggerEnter(Collider collider) {
		// The timer counts down in Update and can go negative; any value above zero means the last
		// splash was too recent.
		if (timeUntilNextEffect > 0) {
			return; // ignore
		}
		timeUntilNextEffect = minDelayBetweenEffects;

		Vector3 position = collider.gameObject.transform.position;
		Vector3 waterPosition = transform.position;
		position.y = waterPosition.y;
		GameObject o = Instantiate(prefabWaterEffect.gameObject, position, Quaternion.identity);
		WaterParticle waterParticle = o.GetComponent<WaterParticle>();
		// A collider without a Rigidbody is treated as moving at the full-volume speed.
		float velocity = kVelocityForMaxVolume;
		if (collider.attachedRigidbody != null) {
			velocity = collider.attachedRigidbody.velocity.magnitude;
		}
		// Slower entries still spawn the particle effect but play no sound.
		if (velocity > 0.05f) { // threshold 
			// scale
			float volume = GameEngineMath.ScaleValueWithSourceClamped(velocity, 0.05f, kVelocityForMaxVolume, 0.25f, 1f);
			waterParticle.audioSplash.clip = waterAudioClip;
			waterParticle.audioSplash.volume = volume;
			waterParticle.audioSplash.pitch = UnityEngine.Random.Range(0.85f, 1.05f);
			waterParticle.audioSplash.Play();
		}
	}
}
