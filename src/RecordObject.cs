/*
 * Holds one object's recorded position, scale and rotation per frame, each buffer
 * Defs.recordFrames long, plus single saved transform and physics values. Flags select what is
 * recorded.
 */
using UnityEngine;

public class RecordObject
{
	public RecordObject.RecordFlags recordFlags;

	public Transform transform;

	public bool[] spriteRendererActive;

	public Vector3[] position = new Vector3[Defs.recordFrames];

	public Vector3[] scale = new Vector3[Defs.recordFrames];

	public Quaternion[] rotation = new Quaternion[Defs.recordFrames];

	public Vector3 savedPosition;

	public Vector3 savedScale;

	public Quaternion savedRotation;

	public Vector3 savedPhysicsVelocity;

	public Vector3 savedPhysicsAngularVelocity;

	public bool active;

	public SpriteRenderer spriteRenderer;

	public enum RecordFlags
	{
		RecordNone,
		RecordPosition = 1,
		RecordRotation = 2,
		SavePhysics = 4,
		RecordEnabled = 8,
		RecordSpriteRendererActive = 0x10,
		/// <summary>
		/// The value 3 combines RecordPosition and RecordRotation.
		/// </summary>
		RecordDefaults = 3
	}
}
