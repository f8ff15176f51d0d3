/*
 * Switches a humanoid character between Animator-driven posing and a physics ragdoll. Awake
 * collects the eleven ragdoll rigidbodies into a fixed-order array and starts in animated mode.
 * EnableAnimation and EnableRagdoll toggle each collected body between kinematic with its collider
 * off and dynamic with its collider on, together with the parent Animator. InstantiateCharacter
 * clones this object under a parent and wires the clone to an external Animator and to an optional
 * delegate, which is told about each body as it goes ragdoll.
 */
using UnityEngine;

public class GameEngineAnimatedCharacter : MonoBehaviour
{
	[SerializeField, HideInInspector]
	private Transform bonePelvis;
	[SerializeField, HideInInspector]
	private Transform boneLeftHips;
	[SerializeField, HideInInspector]
	private Transform boneLeftKnee;
	[SerializeField, HideInInspector]
	private Transform boneLeftFoot;
	[SerializeField, HideInInspector]
	private Transform boneRightHips;
	[SerializeField, HideInInspector]
	private Transform boneRightKnee;
	[SerializeField, HideInInspector]
	private Transform boneRightFoot;
	[SerializeField, HideInInspector]
	private Transform boneLeftArm;
	[SerializeField, HideInInspector]
	private Transform boneLeftElbow;
	[SerializeField, HideInInspector]
	private Transform boneLeftHand;
	[SerializeField, HideInInspector]
	private Transform boneRightArm;
	[SerializeField, HideInInspector]
	private Transform boneRightElbow;
	[SerializeField, HideInInspector]
	private Transform boneRightHand;
	[SerializeField, HideInInspector]
	private Transform boneMiddleSpine;
	[SerializeField, HideInInspector]
	private Transform boneHead;
	
	[SerializeField, HideInInspector]
	private float strength;
	
	public Rigidbody bodyPelvis;
	public Rigidbody bodyLeftHips;
	public Rigidbody bodyLeftKnee;
	public Rigidbody bodyRightHips;
	public Rigidbody bodyRightKnee;
	public Rigidbody bodyLeftArm;
	public Rigidbody bodyLeftElbow;
	public Rigidbody bodyRightArm;
	public Rigidbody bodyRightElbow;
	public Rigidbody bodyMiddleSpine;
	public Rigidbody bodyHead;
	
	public Transform transformLeftHand;
	public Transform transformRightHand;
	public Transform transformLeftFoot;
	public Transform transformRightFoot;
	
	[SerializeField, HideInInspector]
	private float totalMass = 75.0f;
	
	[HideInInspector]
	public Rigidbody[] ragdollBodyParts;
	[HideInInspector]
	public Avatar avatar;
	
	public SkinnedMeshRenderer meshRenderer;
	public Animator parentAnimator;
	[HideInInspector]
	public bool isRagdoll;
	[HideInInspector]
	public bool isAnimated;
	
	[HideInInspector]
	public IGameEngineAnimatedCharacter characterDelegate;

	public virtual void Awake()
	{
		// by default characters are without ragdol
		isRagdoll = false;
		isAnimated = true;
		
		// Pelvis sits at index 0 and head at 10; an unassigned body field leaves a null slot,
		// which both mode switches skip.
		ragdollBodyParts = new Rigidbody[11];
		ragdollBodyParts[0] = bodyPelvis;
		ragdollBodyParts[1] = bodyLeftHips;
		ragdollBodyParts[2] = bodyLeftKnee;
		ragdollBodyParts[3] = bodyRightHips;
		ragdollBodyParts[4] = bodyRightKnee;
		ragdollBodyParts[5] = bodyLeftArm;
		ragdollBodyParts[6] = bodyLeftElbow;
		ragdollBodyParts[7] = bodyRightArm;
		ragdollBodyParts[8] = bodyRightElbow;
		ragdollBodyParts[9] = bodyMiddleSpine;
		ragdollBodyParts[10] = bodyHead;
		
		// On a fresh clone parentAnimator is still unset here, so this only makes the bodies
		// kinematic and turns their colliders off.
		EnableAnimation();
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
	}
	
	public virtual GameEngineAnimatedCharacter InstantiateCharacter(Transform parent, IGameEngineAnimatedCharacter animatedCharacterInterface, Vector3 position, Quaternion rotation, Animator animator)
	{
		GameEngineAnimatedCharacter ch = null;
		
		if (animator != null)
		{
			// The animator is disabled while the avatar is swapped and the clone is created, then
			// re-enabled and rebound below so it binds to the new hierarchy.
			animator.enabled = false;
			animator.avatar = avatar;
		}
		
		ch = (Instantiate(this.gameObject, position, rotation)).GetComponent<GameEngineAnimatedCharacter>();
		// parent must be non-null; the clone becomes its first child.
		ch.transform.SetParent(parent.transform);
		ch.transform.SetAsFirstSibling();
		// Assigned after Instantiate, so the clone's own Awake has already run without an
		// animator.
		ch.parentAnimator = animator;
		
		if (animator != null)
		{
			animator.enabled = true;
			animator.Rebind();
		}
		
		ch.characterDelegate = null;
		
		if (animatedCharacterInterface != null)
		{
			ch.characterDelegate = animatedCharacterInterface;
		}
		
		return ch;
	}
	
	public virtual void EnableAnimation()
	{
		if (parentAnimator != null)
		{
			parentAnimator.enabled = true;
		}
		
		foreach (Rigidbody rb in ragdollBodyParts)
		{
			if (rb != null)
			{
				// Velocities are cleared so a body leaving ragdoll mode keeps no leftover motion.
				rb.velocity = new Vector3(0.0f, 0.0f, 0.0f);
				rb.angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
				rb.isKinematic = true;
				// Each body must carry a Collider, since the GetComponent result is used directly.
				rb.GetComponent<Collider>().enabled = false;
			}
		}
		
		isRagdoll = false;
		isAnimated = true;
	}
	
	public virtual void EnableRagdoll()
	{
		isRagdoll = true;
		
		if (parentAnimator != null)
		{
			parentAnimator.enabled = false;
		}
		
		foreach (Rigidbody rb in ragdollBodyParts)
		{
			if (rb != null)
			{
				rb.isKinematic = false;
				rb.GetComponent<Collider>().enabled = true;
				
				// The delegate hears about each non-null body once it is dynamic, with this
				// character passed along.
				if (characterDelegate != null)
				{
					characterDelegate.EnableRagdollForBody(rb, this);
				}
			}
		}
	}
}
