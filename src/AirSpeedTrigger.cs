/*
 * Holds a target velocity in a public field and has no behaviour of its own.
 */
using UnityEngine;

public class AirSpeedTrigger : MonoBehaviour {
	public Vector3 targetVelocity;
}
