/*
 * Gives a splash a random particle start size between 4 and 7 when it is created, and destroys the
 * effect after 2.5 seconds.
 */
using UnityEngine;

public class WaterParticle : MonoBehaviour {

	public AudioSource audioSplash;
	public ParticleSystem particleSplashBig;

	public void Awake() {
		particleSplashBig.startSize = UnityEngine.Random.Range(4f, 7f);
		Destroy(gameObject, 2.5f);
	}
}
