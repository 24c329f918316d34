// Stand-in for the Unity engine (not the engine): plain 2D physics. Bodies integrate forces,
// impulses, gravity and drag and do not spin (their centre of mass is their origin); colliders are
// their bounds boxes; joints hold as rigid constraints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity, mass = 1f, drag, angularDrag = 0.05f, gravityScale = 1f;
		internal Vector2 force;

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		public Vector2 centerOfMass => Vector2.zero;
		public Vector2 worldCenterOfMass => position + centerOfMass;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}

		/// <summary>
		/// The point is ignored, so no torque arises, unlike Unity, which also turns the body by
		/// the force's offset from its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 f, Vector2 point, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);
	}

	public struct ContactPoint2D
	{
		/// <summary>The other body's velocity less this collider's body's.</summary>
		public Vector2 relativeVelocity;
	}

	public class Collision2D
	{
		public Vector2 relativeVelocity;
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal List<(Collider2D other, Vector2 relativeVelocity)> contacts = new List<(Collider2D, Vector2)>();

		internal abstract Vector2 Size { get; }
		internal Rigidbody2D body => GetComponentInParent<Rigidbody2D>();

		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.localScale;
				// The box takes only this transform's own scale and none of its rotation or its
				// parents' scale, where Unity's bounds encloses the shape as rotated and scaled in
				// the world.
				return new Bounds(transform.TransformPoint(offset), new Vector3(Size.x * MathF.Abs(scale.x), Size.y * MathF.Abs(scale.y), 0f));
			}
		}

		public bool IsTouchingLayers(int layerMask) => contacts.Exists(c => Physics2D.InMask(c.other, layerMask));

		public int GetContacts(ContactPoint2D[] results)
		{
			int count = Math.Min(results.Length, contacts.Count);
			for (int i = 0; i < count; ++i) results[i].relativeVelocity = contacts[i].relativeVelocity;
			return count;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 Size => size;
	}

	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 Size => size;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 Size => new Vector2(radius * 2f, radius * 2f);
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public Vector2 anchor, connectedAnchor;
		public float breakForce = float.PositiveInfinity;
	}

	public class SpringJoint2D : Joint2D
	{
		public bool autoConfigureDistance = true;
		public float distance, dampingRatio, frequency;
	}

	public class DistanceJoint2D : Joint2D
	{
		public bool autoConfigureDistance = true;
		public float distance;
	}

	public class TargetJoint2D : Joint2D
	{
		public bool autoConfigureTarget = true;
		public Vector2 target;
		public float maxForce, dampingRatio, frequency;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Rigidbody2D rigidbody => collider == null ? null : collider.body;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		const float touch = 0.01f;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static bool InMask(Collider2D c, int layerMask) => (layerMask >> c.gameObject.layer & 1) != 0;

		static List<Collider2D> Colliders(int layerMask) => Host.Live<Collider2D>().FindAll(c => InMask(c, layerMask));

		/// <summary>The nearest collider on the ray; one that holds the origin is hit there.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => Raycast(start, end - start, (end - start).magnitude, layerMask);

		/// <summary>Every collider on the line, nearest first.</summary>
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) => Cast(start, end - start, (end - start).magnitude, layerMask).ToArray();

		/// <summary>Only the zero-distance cast, that is, every collider overlapping the circle.</summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) =>
			Colliders(layerMask).ConvertAll(c => new RaycastHit2D { collider = c, point = Closest(c.bounds, origin) })
				.FindAll(h => (h.point - origin).magnitude <= radius).ToArray();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
			Array.ConvertAll(CircleCastAll(point, radius, Vector2.zero, 0f, layerMask), h => h.collider);

		static Vector2 Closest(Bounds b, Vector2 p) => new Vector2(Math.Clamp(p.x, b.min.x, b.max.x), Math.Clamp(p.y, b.min.y, b.max.y));

		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			Vector2 d = direction.normalized;
			var hits = new List<(float t, RaycastHit2D hit)>();
			foreach (Collider2D c in Colliders(layerMask))
			{
				float near = 0f, far = distance;
				Bounds b = c.bounds;
				for (int axis = 0; axis < 2 && near <= far; ++axis)
				{
					float o = axis == 0 ? origin.x : origin.y, v = axis == 0 ? d.x : d.y;
					float min = axis == 0 ? b.min.x : b.min.y, max = axis == 0 ? b.max.x : b.max.y;
					if (MathF.Abs(v) < 1e-9f)
					{
						if (o < min || o > max) near = float.PositiveInfinity;
						continue;
					}
					float t1 = (min - o) / v, t2 = (max - o) / v;
					near = MathF.Max(near, MathF.Min(t1, t2));
					far = MathF.Min(far, MathF.Max(t1, t2));
				}
				if (near <= far) hits.Add((near, new RaycastHit2D { collider = c, point = origin + d * near }));
			}
			hits.Sort((a, b) => a.t.CompareTo(b.t));
			return hits.ConvertAll(h => h.hit);
		}

		static float Overlap(Bounds a, Bounds b, int axis) => axis == 0
			? MathF.Min(a.max.x, b.max.x) - MathF.Max(a.min.x, b.min.x)
			: MathF.Min(a.max.y, b.max.y) - MathF.Max(a.min.y, b.min.y);

		/// <summary>Each pair of colliders on different bodies, with their bodies.</summary>
		static IEnumerable<(Collider2D a, Collider2D c, Rigidbody2D ba, Rigidbody2D bc)> Pairs(List<Collider2D> colliders, List<Rigidbody2D> owners)
		{
			for (int i = 0; i < colliders.Count; ++i)
				for (int j = i + 1; j < colliders.Count; ++j)
					if (owners[i] != owners[j]) yield return (colliders[i], colliders[j], owners[i], owners[j]);
		}

		/// <summary>One fixed step: forces, joints, pushing out of overlaps, contacts and collision messages.</summary>
		internal static void Step(float dt)
		{
			List<Rigidbody2D> bodies = Host.Live<Rigidbody2D>();
			foreach (Rigidbody2D b in bodies)
			{
				b.velocity += (gravity * b.gravityScale + b.force / b.mass) * dt;
				b.velocity *= 1f / (1f + dt * b.drag);
				b.position += b.velocity * dt;
				b.force = Vector2.zero;
			}

			foreach (Joint2D joint in Host.Live<Joint2D>())
			{
				Rigidbody2D owner = joint.GetComponent<Rigidbody2D>(), other = joint.connectedBody;
				Vector2 anchor = joint.transform.TransformPoint(joint.anchor);
				if (joint is TargetJoint2D target)
				{
					// The target joint moves its body straight onto the target and stops it,
					// ignoring maxForce, frequency and dampingRatio, where Unity pulls it with a
					// spring capped by maxForce.
					owner.position += target.target - anchor;
					owner.velocity = Vector2.zero;
				}
				else if (other)
				{
					// The lighter body is put on the heavier one's anchor and takes its velocity.
					Vector2 shift = anchor - (Vector2)other.transform.TransformPoint(joint.connectedAnchor);
					Rigidbody2D moved = other.mass <= owner.mass ? other : owner, kept = moved == other ? owner : other;
					moved.position += moved == other ? shift : -shift;
					moved.velocity = kept.velocity;
				}
			}

			List<Collider2D> colliders = Host.Live<Collider2D>();
			List<Rigidbody2D> owners = colliders.ConvertAll(c => c.body);
			var entered = new List<(Collider2D a, Collider2D b, Vector2 relativeVelocity)>();
			for (int pass = 0; pass < 3; ++pass)
				foreach (var (a, c, ba, bc) in Pairs(colliders, owners))
				{
					Bounds A = a.bounds, C = c.bounds;
					float ox = Overlap(A, C, 0), oy = Overlap(A, C, 1);
					if (ox <= 0f || oy <= 0f) continue;
					Vector2 va = ba ? ba.velocity : Vector2.zero, vc = bc ? bc.velocity : Vector2.zero;
					if (pass == 0 && !touching.Contains((a, c))) entered.Add((a, c, vc - va));

					// Pushed apart along the axis of least overlap, each in proportion to the other's mass.
					Vector2 n = ox < oy ? new Vector2(A.center.x >= C.center.x ? 1f : -1f, 0f) : new Vector2(0f, A.center.y >= C.center.y ? 1f : -1f);
					float shareA = !ba ? 0f : !bc ? 1f : bc.mass / (ba.mass + bc.mass);
					float depth = MathF.Min(ox, oy);
					if (ba) ba.position += n * depth * shareA;
					if (bc) bc.position -= n * depth * (1f - shareA);

					// Both stop along that axis: a static side stops the body, two bodies share their momentum.
					float na = Vector2.Dot(va, n), nc = Vector2.Dot(vc, n);
					if (na - nc >= 0f) continue;
					float common = !ba ? 0f : !bc ? 0f : (ba.mass * na + bc.mass * nc) / (ba.mass + bc.mass);
					if (ba) ba.velocity += n * (common - na);
					// Only the velocity along n changes, so no friction acts along the surface,
					// though Unity's default 2D material has a friction of 0.4.
					if (bc) bc.velocity += n * (common - nc);
				}

			touching.Clear();
			foreach (Collider2D c in colliders) c.contacts = new List<(Collider2D, Vector2)>();
			foreach (var (a, c, ba, bc) in Pairs(colliders, owners))
			{
				Bounds A = a.bounds, C = c.bounds;
				if (Overlap(A, C, 0) < -touch || Overlap(A, C, 1) < -touch) continue;
				Vector2 va = ba ? ba.velocity : Vector2.zero, vc = bc ? bc.velocity : Vector2.zero;
				touching.Add((a, c));
				touching.Add((c, a));
				a.contacts.Add((c, vc - va));
				c.contacts.Add((a, va - vc));
			}

			foreach (var (a, c, relativeVelocity) in entered)
			{
				// Only OnCollisionEnter2D is sent; Unity also sends OnCollisionStay2D and
				// OnCollisionExit2D.
				Host.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { relativeVelocity = relativeVelocity });
				Host.Send(c.gameObject, "OnCollisionEnter2D", new Collision2D { relativeVelocity = -relativeVelocity });
			}
		}
	}
}
