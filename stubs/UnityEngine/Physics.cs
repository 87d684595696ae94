// Stands in for Unity's physics, plainly, with boxes only: Rigidbody (gravity, forces, velocity, no
// turning), BoxCollider (its world box is the axis-aligned box round the turned and scaled box),
// Raycast and Linecast, ignored pairs and layers, push-out of overlapping solid boxes with collision
// messages, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public bool useGravity = true;
		internal Vector3 pendingVelocity;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: pendingVelocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: pendingVelocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: pendingVelocity += force / mass; break;
				case ForceMode.VelocityChange: pendingVelocity += force; break;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
				return null;
			}
		}

		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		public Bounds bounds
		{
			get
			{
				Bounds box = LocalBox;
				Quaternion r = transform.rotation;
				Vector3 e = Vector3.Scale(box.extents, transform.lossyScale);
				Vector3 x = Abs(r * new Vector3(e.x, 0, 0)), y = Abs(r * new Vector3(0, e.y, 0)), z = Abs(r * new Vector3(0, 0, e.z));
				return new Bounds(transform.TransformPoint(box.center), (x + y + z) * 2);
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public struct LayerMask
	{
		internal static readonly string[] names = new string[32];
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

		internal static void Reset()
		{
			Array.Clear(names, 0, 32);
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
		}
		static LayerMask() { Reset(); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			ignoredPairs.Clear(); contacts.Clear(); triggers.Clear(); colliders.Clear(); bodies.Clear();
			Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
		}

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (ignore) { ignoredPairs.Add((a, b)); ignoredPairs.Add((b, a)); }
			else { ignoredPairs.Remove((a, b)); ignoredPairs.Remove((b, a)); }
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		static bool Ignored(Collider a, Collider b)
		{
			return ignoredPairs.Contains((a, b)) || ignoredLayers[a.gameObject.layer, b.gameObject.layer];
		}

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		static List<Collider> Colliders()
		{
			return colliders.Where(c => c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
				// The ray is tested against this axis-aligned world box, so a turned box is hit on
				// the box that encloses it, unlike Unity, which casts against the turned box
				// itself.
				Bounds b = c.bounds;
				if (b.Contains(origin)) continue;
				if (RayBox(origin, dir, b, out float distance, out Vector3 normal) && distance <= best)
				{
					best = distance;
					found = true;
					hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
				}
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		/// <summary>Slab test of a ray against a box the ray starts outside of.</summary>
		static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			float near = float.MinValue, far = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis], d = dir[axis], min = b.min[axis], max = b.max[axis];
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < min || o > max) return false;
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if (t1 > near)
				{
					near = t1;
					normal = Vector3.zero;
					normal[axis] = d > 0 ? -1 : 1;
				}
				far = Mathf.Min(far, t2);
				if (near > far) return false;
			}
			if (near < 0) return false;
			distance = near;
			return true;
		}

		/// <summary>One fixed step: moves the bodies, pushes them out of solid boxes and sends the messages.</summary>
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			List<Collider> all = Colliders();
			var moving = bodies.Where(b => !b.gameObject.isAsset && b.gameObject.activeInHierarchy).ToList();
			var velocities = new Dictionary<Rigidbody, Vector3>();
			foreach (Rigidbody rb in moving)
			{
				if (!rb.isKinematic)
				{
					rb.velocity += rb.pendingVelocity + (rb.useGravity ? gravity * dt : Vector3.zero);
					rb.transform.position += rb.velocity * dt;
				}
				rb.pendingVelocity = Vector3.zero;
				velocities[rb] = rb.velocity;
			}

			// Each non-kinematic body is moved out of every solid box it overlaps by the whole
			// depth along the shallowest axis, and mass plays no part, unlike Unity, where the
			// masses of two bodies share the push between them.
			var touching = new HashSet<(Collider, Collider)>();
			var collisions = new List<(Collider, Collider, Vector3, Vector3)>();
			Rigidbody[] owners = all.Select(c => c.attachedRigidbody).ToArray();
			Bounds[] boxes = all.Select(c => c.bounds).ToArray();
			foreach (Rigidbody rb in moving)
			{
				if (rb.isKinematic) continue;
				for (int i = 0; i < all.Count; i++)
				{
					Collider mine = all[i];
					if (mine.isTrigger || owners[i] != rb) continue;
					for (int j = 0; j < all.Count; j++)
					{
						Collider other = all[j];
						if (other.isTrigger || owners[j] == rb) continue;
						Bounds a = mine.bounds, b = boxes[j];
						if (!Overlap(a, b, out int axis, out float depth) || Ignored(mine, other)) continue;
						float side = a.center[axis] < b.center[axis] ? -1 : 1;
						Vector3 normal = Vector3.zero;
						normal[axis] = side;
						Vector3 point = ClosestPoint(b, a.center);
						if (touching.Add((mine, other)))
						{
							touching.Add((other, mine));
							collisions.Add((mine, other, normal, point));
						}
						rb.transform.position += normal * depth;
						// Only the part of the velocity that points into the surface is set to
						// zero. The sliding part is kept whole with no friction, unlike Unity,
						// whose default material slows it.
						if (rb.velocity[axis] * side < 0)
						{
							Vector3 v = rb.velocity;
							v[axis] = 0;
							rb.velocity = v;
						}
					}
				}
			}

			foreach (var (mine, other, normal, point) in collisions)
			{
				string message = contacts.Contains((mine, other)) ? "OnCollisionStay" : "OnCollisionEnter";
				Vector3 velMine = Velocity(mine, velocities), velOther = Velocity(other, velocities);
				Send(mine, message, Contact(other, normal, point, velOther - velMine));
				Send(other, message, Contact(mine, -normal, point, velMine - velOther));
			}
			// Pairs that stop touching simply drop out of the set, so OnCollisionExit is never
			// sent, unlike Unity, which sends it when a contact ends.
			contacts = touching;

			var overlapping = new HashSet<(Collider, Collider)>();
			boxes = all.Select(c => c.bounds).ToArray();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger || owners[i] == null && owners[j] == null) continue;
					if (!Overlap(boxes[i], boxes[j], out _, out _) || Ignored(a, b)) continue;
					overlapping.Add((a, b));
					string message = triggers.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
					Send(a, message, b);
					Send(b, message, a);
				}
			foreach (var (a, b) in triggers)
				if (!overlapping.Contains((a, b)) && a && b)
				{
					Send(a, "OnTriggerExit", b);
					Send(b, "OnTriggerExit", a);
				}
			triggers = overlapping;
		}

		static Vector3 Velocity(Collider c, Dictionary<Rigidbody, Vector3> velocities)
		{
			Rigidbody rb = c.attachedRigidbody;
			return rb != null && velocities.TryGetValue(rb, out Vector3 v) ? v : Vector3.zero;
		}

		static Collision Contact(Collider other, Vector3 normal, Vector3 point, Vector3 relative)
		{
			return new Collision
			{
				contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = other } },
				relativeVelocity = relative,
			};
		}

		/// <summary>A physics message to the scripts on the collider's object and on its rigidbody's.</summary>
		static void Send(Collider receiver, string message, object arg)
		{
			Host.SendTo(receiver.gameObject, message, arg);
			Rigidbody rb = receiver.attachedRigidbody;
			if (rb != null && rb.gameObject != receiver.gameObject) Host.SendTo(rb.gameObject, message, arg);
		}

		static bool Overlap(Bounds a, Bounds b, out int axis, out float depth)
		{
			axis = 0;
			depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float overlap = Mathf.Min(a.max[i], b.max[i]) - Mathf.Max(a.min[i], b.min[i]);
				if (overlap <= 0) return false;
				if (overlap < depth) { depth = overlap; axis = i; }
			}
			return true;
		}

		static Vector3 ClosestPoint(Bounds b, Vector3 p)
		{
			return Vector3.Min(Vector3.Max(p, b.min), b.max);
		}
	}
}
