// Stand-in for the Unity engine (UnityEngine): plain physics (Physics, RaycastHit, LayerMask, colliders,
// CharacterController, Rigidbody, joints, PhysicMaterial). Colliders are axis-aligned boxes; rays
// and triggers test those boxes; bodies and joints only hold their values (no dynamics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Below = 4 }
	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
	public enum RigidbodyConstraints { None = 0 }

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Debris", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int mask;


		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			return Array.IndexOf(names, layerName);
		}
	}

	public struct RaycastHit
	{
		Vector3 hitPoint, hitNormal;
		float hitDistance;
		Collider hitCollider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			hitCollider = collider;
			hitPoint = point;
			hitNormal = normal;
			hitDistance = distance;
		}

		public Vector3 point { get { return hitPoint; } set { hitPoint = value; } }
		public Vector3 normal { get { return hitNormal; } set { hitNormal = value; } }
		public float distance { get { return hitDistance; } set { hitDistance = value; } }
		public Collider collider { get { return hitCollider; } }
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;


		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(origin, direction, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layermask = DefaultRaycastLayers)
		{
			// The hits come sorted nearest first here, while Unity's RaycastAll promises no order.
			return Cast(origin, direction, distance, layermask).ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		// Every enabled collider of the live scene.
		internal static List<Collider> AllColliders()
		{
			var list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = o as Collider;
				if (c != null && c.enabled && c.gameObject.activeInHierarchy)
					list.Add(c);
			}
			return list;
		}

		// The hits of a ray on the colliders' boxes, nearest first. A box the ray starts inside is not hit.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len < 1e-6f)
				return hits;
			Vector3 dir = direction / len;
			foreach (Collider c in AllColliders()) {
				if (((1 << c.gameObject.layer) & layerMask) == 0)
					continue;
				// Every shape is tested as the world box around it, so a ray can hit a sphere, a
				// capsule or a turned box wherever that enclosing box lies, where Unity tests the
				// real shape and can miss.
				Bounds b = c.bounds;
				float t;
				Vector3 normal;
				if (RayBox(origin, dir, b.min, b.max, out t, out normal) && t <= maxDistance)
					hits.Add(new RaycastHit(c, origin + dir * t, normal, t));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
		{
			tEnter = 0f;
			normal = Vector3.zero;
			float tExit = float.PositiveInfinity;
			bool inside = true;
			for (int i = 0; i < 3; i++) {
				if (o[i] <= min[i] || o[i] >= max[i])
					inside = false;
				if (Math.Abs(d[i]) < 1e-9f) {
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) {
					float tmp = t1; t1 = t2; t2 = tmp;
				}
				if (t1 > tEnter) {
					tEnter = t1;
					normal = Vector3.zero;
					normal[i] = d[i] > 0 ? -1f : 1f;
				}
				tExit = Math.Min(tExit, t2);
				if (tEnter > tExit)
					return false;
			}
			return !inside;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		// Overlapping pairs of the last check by their instance ids: (mover, trigger) and (body, solid).
		static Dictionary<long, KeyValuePair<Collider, Collider>> touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static HashSet<long> colliding = new HashSet<long>();

		// One frame's checks. A character controller or a body's collider that starts or stops
		// overlapping a trigger sends OnTriggerEnter / OnTriggerExit(Collider) to both objects; a
		// non-kinematic body's collider that starts overlapping a solid one sends
		// OnCollisionEnter(Collision) to both.
		internal static void HostStep()
		{
			// Unity also sends OnTriggerStay, OnCollisionStay and OnCollisionExit, and none of
			// these is sent here. The Collision passed on carries only the other collider.
			List<Collider> all = AllColliders();
			var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			var nowColliding = new HashSet<long>();
			var hits = new List<KeyValuePair<Collider, Collider>>();
			foreach (Collider mover in all) {
				Rigidbody body = mover.attachedRigidbody;
				if (!(mover is CharacterController) && body == null)
					continue;
				foreach (Collider other in all) {
					if (other == mover || Root(other.transform) == Root(mover.transform) || !Overlap(mover.bounds, other.bounds))
						continue;
					if (other.isTrigger) {
						now[Key(mover, other)] = new KeyValuePair<Collider, Collider>(mover, other);
					} else if (body != null && !body.isKinematic && !mover.isTrigger && !(mover is CharacterController)) {
						long key = mover.GetInstanceID() < other.GetInstanceID() ? Key(mover, other) : Key(other, mover);
						if (nowColliding.Add(key) && !colliding.Contains(key))
							hits.Add(new KeyValuePair<Collider, Collider>(mover, other));
					}
				}
			}
			var live = new HashSet<int>();
			foreach (Collider c in all)
				live.Add(c.GetInstanceID());
			Dictionary<long, KeyValuePair<Collider, Collider>> before = touching;
			touching = now;
			colliding = nowColliding;
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value.Key.GetInstanceID()) && live.Contains(pair.Value.Value.GetInstanceID()))
					Send(pair.Value, "OnTriggerExit");
			foreach (var pair in now)
				if (!before.ContainsKey(pair.Key))
					Send(pair.Value, "OnTriggerEnter");
			foreach (var pair in hits) {
				if (pair.Value != null)
					pair.Value.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = pair.Key }, SendMessageOptions.DontRequireReceiver);
				if (pair.Key != null)
					pair.Key.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = pair.Value }, SendMessageOptions.DontRequireReceiver);
			}
		}

		static long Key(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
		}

		internal static void HostReset()
		{
			touching.Clear();
			colliding.Clear();
		}

		static void Send(KeyValuePair<Collider, Collider> pair, string message)
		{
			if (pair.Value != null)
				pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
			if (pair.Key != null)
				pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
		}

		internal static Transform Root(Transform t)
		{
			while (t.parent != null)
				t = t.parent;
			return t;
		}
	}

	// What a body touched: the other collider and its object.
	public class Collision
	{
		public Collider collider;

		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public sealed class PhysicMaterial : Object
	{
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		bool colliderEnabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }

		internal override void HostCopied(Component original)
		{
			colliderEnabled = ((Collider)original).colliderEnabled;
		}
		public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
						return r;
				}
				return null;
			}
		}

		// The shape in the object's own space: centre and half size.
		internal virtual void LocalBox(out Vector3 center, out Vector3 half)
		{
			center = Vector3.zero;
			half = Vector3.zero;
		}

		// The world axis-aligned box around the shape, moved, scaled and turned by the transform.
		public Bounds bounds
		{
			get
			{
				Vector3 c, h;
				LocalBox(out c, out h);
				Transform t = transform;
				Vector3 s = t.lossyScale;
				h = new Vector3(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y), Math.Abs(h.z * s.z));
				Quaternion r = t.rotation;
				Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
				Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(t.TransformPoint(c), e * 2f);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = size * 0.5f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = new Vector3(radius, radius, radius);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = new Vector3(radius, radius, radius);
			half[direction] = Math.Max(radius, height * 0.5f);
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public float stepOffset = 0.3f;
		Vector3 lastVelocity;
		bool grounded;

		public bool isGrounded { get { return grounded; } }
		public Vector3 velocity { get { return lastVelocity; } }

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = new Vector3(radius, Math.Max(radius, height * 0.5f), radius);
		}

		// Moves by motion; a non-trigger collider under the footprint whose top lies between the
		// old bottom (plus the step offset) and the new bottom stops the fall: it comes to rest on it.
		public CollisionFlags Move(Vector3 motion)
		{
			Transform self = transform, root = Physics.Root(self);
			Vector3 start = self.position;
			Bounds b = bounds;
			Vector3 min = b.min + motion, max = b.max + motion;
			float oldBottom = b.min.y, newBottom = min.y, rest = float.NegativeInfinity;
			foreach (Collider c in Physics.AllColliders()) {
				if (c == this || c.isTrigger || Physics.Root(c.transform) == root)
					continue;
				Bounds cb = c.bounds;
				Vector3 cmin = cb.min, cmax = cb.max;
				if (min.x >= cmax.x || max.x <= cmin.x || min.z >= cmax.z || max.z <= cmin.z)
					continue;
				if (cmax.y <= oldBottom + stepOffset + 1e-4f && cmax.y >= newBottom - 1e-4f && cmax.y > rest)
					rest = cmax.y;
			}
			grounded = !float.IsNegativeInfinity(rest);
			if (grounded)
				motion.y += rest - newBottom;
			// Only the fall is checked here: unlike Unity, walls, ceilings and slopes never block
			// or bend the sideways or upward part of the motion.
			self.position = start + motion;
			lastVelocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return grounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	/// <summary>
	/// The fields are only stored: unlike Unity, gravity, velocity, drag and mass never move the
	/// object.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		public RigidbodyConstraints constraints;
	}

	public struct SoftJointLimit
	{
		public float limit;
		public float spring;
		public float damper;
		public float bounciness;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
		/// <summary>
		/// Unlike Unity, a joint here never breaks, whatever these values are set to.
		/// </summary>
		public float breakForce = float.PositiveInfinity;
		public float breakTorque = float.PositiveInfinity;
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis = Vector3.up;
		public SoftJointLimit lowTwistLimit = new SoftJointLimit { limit = -20f };
		public SoftJointLimit highTwistLimit = new SoftJointLimit { limit = 70f };
		public SoftJointLimit swing1Limit = new SoftJointLimit { limit = 40f };
		public SoftJointLimit swing2Limit = new SoftJointLimit { limit = 40f };
	}
}
