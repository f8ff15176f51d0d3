// Stand-in for the Unity engine (physics queries and contacts: Physics, RaycastHit, Collision): works on the colliders' world axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }
	public enum CollisionDetectionMode { ContinuousDynamic = 2 }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	/// <summary>What the receiving side is told about the other side of a contact.</summary>
	public class Collision
	{
		public Collider collider;
		public Vector3 impulse;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;
		public const int DefaultRaycastLayers = ~4;

		/// <summary>Nearest hit of the ray on the enabled colliders' boxes; a box that holds the origin is not hit (as in Unity).</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-8f)
				return false;
			Vector3 d = direction / len;
			bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
				|| (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 min, max;
				if (!c.GetWorldBox(out min, out max))
					continue;
				float t = float.NegativeInfinity, tOut = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = Get(origin, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
					if (Mathf.Abs(di) < 1e-8f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / di, t2 = (hi - o) / di;
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > t) { t = t1; axis = i; }
					tOut = Mathf.Min(tOut, t2);
					miss = t > tOut;
				}
				if (miss || axis < 0 || t < 0f || t > maxDistance || (found && t >= hitInfo.distance))
					continue;
				found = true;
				hitInfo.distance = t;
				hitInfo.point = origin + d * t;
				hitInfo.collider = c;
			}
			return found;
		}

		internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }
		internal static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f); }

		/// <summary>World axis-aligned box around a local box (center, half size) of a transform.</summary>
		internal static void WorldBox(Transform t, Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}

		// ---- the step: bodies move, then contacts are found, resolved and reported ----

		static bool hooked;
		static readonly List<Rigidbody> moved = new List<Rigidbody>();
		static Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();

		internal static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			EngineHost.AfterFixedStep += Step;
			EngineHost.Resetting += () => { moved.Clear(); contacts.Clear(); };
		}

		internal static void Moved(Rigidbody body) { moved.Add(body); }

		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair o) { return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static int Depth(Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }

		static void Step()
		{
			// Bodies are placed parents first, so a parent's move does not carry an already placed child.
			moved.Sort((x, y) => Depth(x.transform).CompareTo(Depth(y.transform)));
			foreach (Rigidbody body in moved)
				if (body != null)
					body.ApplyMove();
			moved.Clear();

			var cols = new List<Collider>();
			var mins = new List<Vector3>();
			var maxs = new List<Vector3>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				Vector3 min, max;
				if (c.enabled && c.GetWorldBox(out min, out max))
				{
					cols.Add(c); mins.Add(min); maxs.Add(max);
				}
			}

			var now = new Dictionary<Pair, bool>();
			var messages = new List<Message>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb)
						continue;
					// Bodies of one chain (a ragdoll) do not collide with each other, as jointed bodies don't.
					if (ra != null && rb != null && (ra.transform.IsChildOf(rb.transform) || rb.transform.IsChildOf(ra.transform)))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb))
						continue;
					int axis = -1;
					float overlap = float.PositiveInfinity;
					for (int k = 0; k < 3 && overlap >= 0f; k++)
					{
						float o = Mathf.Min(Get(maxs[i], k) - Get(mins[j], k), Get(maxs[j], k) - Get(mins[i], k));
						if (o < -1e-4f) overlap = -1f;
						else if (o < overlap) { overlap = Mathf.Max(o, 0f); axis = k; }
					}
					if (overlap < 0f)
						continue;

					var key = new Pair { a = a, b = b };
					now[key] = trigger;
					string phase = contacts.ContainsKey(key) ? "Stay" : "Enter";
					if (trigger)
					{
						Send(messages, a, "OnTrigger" + phase, b);
						Send(messages, b, "OnTrigger" + phase, a);
						continue;
					}
					// Normal n points from b to a; a dynamic side is pushed out along it and loses its
					// velocity into the other side.
					float ca = (Get(mins[i], axis) + Get(maxs[i], axis)) * 0.5f, cb = (Get(mins[j], axis) + Get(maxs[j], axis)) * 0.5f;
					Vector3 n = Axis(axis, ca >= cb ? 1f : -1f);
					Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
					bool da = Dynamic(ra), db = Dynamic(rb);
					float share = da && db ? 0.5f : 1f;
					if (da) ra.transform.position += n * (overlap * share);
					if (db) rb.transform.position -= n * (overlap * share);
					float approach = Vector3.Dot(va - vb, n);
					float push = 0f;
					// Unlike Unity, the response here uses no bounciness or friction: the push
					// only cancels the closing speed along n. Example: two dynamic bodies of mass
					// 1 with approach -2 give push 2 / (1 + 1) = 1, so each velocity changes by 1
					// and the closing speed becomes 0.
					if (approach < 0f)
					{
						push = -approach / ((da ? 1f / ra.mass : 0f) + (db ? 1f / rb.mass : 0f));
						if (da) ra.velocity += n * (push / ra.mass);
						if (db) rb.velocity -= n * (push / rb.mass);
					}
					Send(messages, a, "OnCollision" + phase, MakeCollision(b, n * push));
					Send(messages, b, "OnCollision" + phase, MakeCollision(a, -n * push));
				}
			}
			foreach (var old in contacts)
			{
				if (now.ContainsKey(old.Key))
					continue;
				Collider a = old.Key.a, b = old.Key.b;
				if (old.Value)
				{
					Send(messages, a, "OnTriggerExit", b);
					Send(messages, b, "OnTriggerExit", a);
				}
				else
				{
					Send(messages, a, "OnCollisionExit", MakeCollision(b, Vector3.zero));
					Send(messages, b, "OnCollisionExit", MakeCollision(a, Vector3.zero));
				}
			}
			contacts = now;
			foreach (Message m in messages)
				if (m.to != null)
					m.to.gameObject.SendMessage(m.name, m.arg, SendMessageOptions.DontRequireReceiver);
		}

		static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }

		static Collision MakeCollision(Collider other, Vector3 impulse)
		{
			return new Collision
			{
				collider = other, impulse = impulse
			};
		}

		/// <summary>A contact message goes to the collider's object and, if another, to its Rigidbody's object.</summary>
		struct Message { public Component to; public string name; public object arg; }

		static void Send(List<Message> messages, Collider to, string name, object arg)
		{
			if (to == null)
				return;
			messages.Add(new Message { to = to, name = name, arg = arg });
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
				messages.Add(new Message { to = body, name = name, arg = arg });
		}
	}
}
