// Stand-in for the Unity engine (physics bodies: Rigidbody, Collider kinds, PhysicMaterial): plain integration each fixed step, boxes for contacts.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public Vector3 centerOfMass;
		public CollisionDetectionMode collisionDetectionMode;

		// Velocity and spin to add at the next step, and the pose that step computed.
		[NonSerialized] Vector3 addVelocity, addSpin, nextPosition;
		[NonSerialized] Quaternion nextRotation;

		public Rigidbody() { Physics.Hook(); }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { addVelocity += Change(force, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// Torque is scaled like a force, divided by mass, so the spin it adds ignores the body's
		/// shape. Unity applies torque through the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { addSpin += Change(torque, mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}

		/// <summary>After the FixedUpdates: gravity, forces and drag change the velocities; the move is placed by the physics step.</summary>
		internal override void EngineFixedUpdate()
		{
			Vector3 dv = addVelocity, dw = addSpin;
			addVelocity = addSpin = Vector3.zero;
			if (isKinematic)
				return;
			float dt = Time.fixedDeltaTime;
			velocity += dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity = Vector3.ClampMagnitude((angularVelocity + dw) * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity);
			nextPosition = transform.position + velocity * dt;
			float spin = angularVelocity.magnitude;
			nextRotation = spin > 1e-6f ? Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, angularVelocity / spin) * transform.rotation : transform.rotation;
			Physics.Moved(this);
		}

		internal void ApplyMove()
		{
			transform.position = nextPosition;
			transform.rotation = nextRotation;
		}
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		[NonSerialized] PhysicMaterial instance;

		public Collider() { Physics.Hook(); }

		/// <summary>As in Unity, this collider's own copy of the shared material ("Name (Instance)"), or "Default" when it has none.</summary>
		public PhysicMaterial material
		{
			get
			{
				if (instance == null)
				{
					instance = new PhysicMaterial(sharedMaterial != null ? sharedMaterial.name + " (Instance)" : "Default");
					if (sharedMaterial != null)
					{
						instance.dynamicFriction = sharedMaterial.dynamicFriction;
						instance.staticFriction = sharedMaterial.staticFriction;
						instance.bounciness = sharedMaterial.bounciness;
					}
					sharedMaterial = instance;
				}
				return instance;
			}
			set { sharedMaterial = instance = value; }
		}

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				if (!GetWorldBox(out min, out max))
					return new Bounds(transform.position, Vector3.zero);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>The collider's box in its own space: center and half size.</summary>
		internal virtual bool GetLocalBox(out Vector3 center, out Vector3 half)
		{
			center = Vector3.zero;
			half = Vector3.one * 0.5f;
			return true;
		}

		internal bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 center, half;
			min = max = Vector3.zero;
			if (!GetLocalBox(out center, out half))
				return false;
			Physics.WorldBox(transform, center, half, out min, out max);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override bool GetLocalBox(out Vector3 c, out Vector3 half) { c = center; half = size * 0.5f; return true; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		/// <summary>The mesh's bounds; without a mesh (or vertices) it touches nothing.</summary>
		internal override bool GetLocalBox(out Vector3 c, out Vector3 half)
		{
			c = half = Vector3.zero;
			if (sharedMesh == null || sharedMesh.vertexCount == 0)
				return false;
			Bounds b = sharedMesh.bounds;
			c = b.center;
			half = b.extents;
			return true;
		}
	}
}
