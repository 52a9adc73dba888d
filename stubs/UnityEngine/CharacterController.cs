// Stand-in for the Unity engine: CharacterController (an upright capsule collider that Move carries along, stopping at the colliders' bounds in its way) and ControllerColliderHit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		// how far under its bottom a collider still grounds it, and how deep bounds must overlap to count
		const float k_Skin = 0.08f;
		const float k_Epsilon = 0.001f;

		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		[NonSerialized] Vector3 m_Velocity;

		// a collider right under its bottom
		public bool isGrounded
		{
			get
			{
				Bounds b = WorldBounds();
				foreach (Collider col in Blockers())
				{
					Bounds o = col.bounds;
					if (Overlaps(b, o, Vector3.up) && o.max.y >= b.min.y - k_Skin && o.min.y <= b.min.y + k_Epsilon)
						return true;
				}
				return false;
			}
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
		}

		// Moves along x, then z (stepping up onto what is at most stepOffset high), then y, each part stopping
		// where the bounds would enter a collider; OnControllerColliderHit is sent for each collider met.
		public void Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			List<KeyValuePair<Collider, Vector3>> hits = new List<KeyValuePair<Collider, Vector3>>();
			MoveAlong(Vector3.right, motion.x, hits);
			MoveAlong(Vector3.forward, motion.z, hits);
			Bounds b = WorldBounds();
			float rise = 0f;
			foreach (Collider col in Blockers())
			{
				Bounds o = col.bounds;
				if (Overlaps(b, o, Vector3.up) && o.max.y > b.min.y + k_Epsilon && o.max.y - b.min.y <= stepOffset)
					rise = Mathf.Max(rise, o.max.y - b.min.y);
			}
			transform.position += Vector3.up * rise;
			MoveAlong(Vector3.up, motion.y, hits);
			m_Velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			foreach (KeyValuePair<Collider, Vector3> hit in hits)
			{
				if (!m_GameObject.m_Running)
					break;
				ControllerColliderHit info = new ControllerColliderHit();
				info.gameObject = hit.Key.gameObject;
				info.normal = hit.Value;
				info.point = hit.Key.ClosestPointOnBounds(WorldBounds().center);
				foreach (Component c in m_GameObject.m_Components.ToArray())
					if (!c.m_Destroyed)
						Messages.Send(c, "OnControllerColliderHit", info, true);
			}
		}

		// moves the distance d along the axis, or up to the first collider ahead (across the floor: not at steps)
		void MoveAlong(Vector3 axis, float d, List<KeyValuePair<Collider, Vector3>> hits)
		{
			if (d == 0f)
				return;
			Bounds b = WorldBounds();
			Collider blocker = null;
			float sign = d > 0f ? 1f : -1f;
			foreach (Collider col in Blockers())
			{
				Bounds o = col.bounds;
				if (!Overlaps(b, o, axis) || (axis.y == 0f && o.max.y <= b.min.y + stepOffset))
					continue;
				float gap = d > 0f ? Vector3.Dot(o.min - b.max, axis) : Vector3.Dot(b.min - o.max, axis);
				if (gap < -k_Epsilon || gap >= Mathf.Abs(d))
					continue;
				d = sign * Mathf.Max(gap, 0f);
				blocker = col;
			}
			transform.position += axis * d;
			if ((object)blocker != null)
				hits.Add(new KeyValuePair<Collider, Vector3>(blocker, axis * -sign));
		}

		// the bounds overlap, more than touching, across the two axes other than this one
		static bool Overlaps(Bounds b, Bounds o, Vector3 axis)
		{
			foreach (Vector3 e in new[] { Vector3.right, Vector3.up, Vector3.forward })
			{
				if (e == axis)
					continue;
				if (Vector3.Dot(b.min, e) >= Vector3.Dot(o.max, e) - k_Epsilon || Vector3.Dot(b.max, e) <= Vector3.Dot(o.min, e) + k_Epsilon)
					return false;
			}
			return true;
		}

		// the solid colliders it meets: live, not triggers, not kept apart by IgnoreCollision, not its own or on what
		// it carries (its object and children)
		List<Collider> Blockers()
		{
			List<Collider> result = Physics.LiveColliders(~0);
			result.RemoveAll(col => col.isTrigger || Physics.s_Ignored.Contains(Physics.PairKey(this, col)) || Carried(col.transform));
			return result;
		}

		bool Carried(Transform t)
		{
			for (; (object)t != null; t = t.m_Parent)
				if ((object)t == transform)
					return true;
			return false;
		}

		internal override Bounds WorldBounds()
		{
			return CapsuleBounds(center, radius, height, 1);
		}

		internal override bool Capsule(out Vector3 p1, out Vector3 p2, out float r)
		{
			return CapsuleAxis(center, radius, height, 1, out p1, out p2, out r);
		}
	}

	// What OnControllerColliderHit gets when Move meets a collider.
	public class ControllerColliderHit
	{
		public GameObject gameObject { get; internal set; }

		public Vector3 point { get; internal set; }

		public Vector3 normal { get; internal set; }
	}
}
