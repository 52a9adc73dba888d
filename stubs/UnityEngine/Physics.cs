// Stand-in for the Unity engine: Physics queries (rays, sphere and capsule casts, overlaps) tested against the colliders' world bounds, and RaycastHit.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point
		{
			get { return m_Point; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}

		public float distance
		{
			get { return m_Distance; }
		}

		public Collider collider
		{
			get { return m_Collider; }
		}

		// the Rigidbody's transform when the collider moves with one, else the collider's
		public Transform transform
		{
			get
			{
				if ((object)m_Collider == null)
					return null;
				Rigidbody body = m_Collider.AttachedBody();
				return (object)body != null ? body.transform : m_Collider.transform;
			}
		}
	}

	public static class Physics
	{
		// every layer but "Ignore Raycast"
		const int k_DefaultRaycastLayers = ~(1 << 2);

		// pairs of colliders that IgnoreCollision keeps apart (no trigger messages between them)
		internal static readonly HashSet<long> s_Ignored = new HashSet<long>();

		static Physics()
		{
			PlayerLoop.resetHooks.Add(s_Ignored.Clear);
		}

		internal static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID();
			int y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if ((object)collider1 == null || (object)collider2 == null)
				return;
			if (ignore)
				s_Ignored.Add(PairKey(collider1, collider2));
			else
				s_Ignored.Remove(PairKey(collider1, collider2));
		}

		// the colliders a query sees: enabled, on an active object, on a layer of the mask (triggers too, as in Unity 4)
		internal static List<Collider> LiveColliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Component c in Component.s_All)
			{
				Collider col = c as Collider;
				if ((object)col != null && col.IsLive && (layerMask & (1 << col.m_GameObject.m_Layer)) != 0)
					result.Add(col);
			}
			return result;
		}

		// Sweeps a box of half-size `grow` (a point, a sphere's or capsule's extent) from origin along direction:
		// every collider whose bounds it meets within maxDistance, nearest first; one it starts in is not hit.
		static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, Vector3 grow, float contact, float maxDistance, int layerMask, bool nearestOnly)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f)
				return hits;
			Ray ray = new Ray(origin, direction);
			foreach (Collider col in LiveColliders(layerMask))
			{
				Bounds b = col.bounds;
				b.extents += grow;
				if (b.Contains(origin))
					continue;
				float d;
				if (!b.IntersectRay(ray, out d) || d < 0f || d > maxDistance)
					continue;
				RaycastHit hit = new RaycastHit();
				Vector3 at = ray.GetPoint(d);
				hit.m_Normal = FaceNormal(b, at);
				hit.m_Point = at - hit.m_Normal * contact;
				hit.m_Distance = d;
				hit.m_Collider = col;
				if (nearestOnly && hits.Count > 0)
				{
					if (d < hits[0].m_Distance)
						hits[0] = hit;
				}
				else
				{
					hits.Add(hit);
				}
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits;
		}

		// the outward normal of the box face a point on its surface lies on
		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 e = b.extents;
			Vector3 d = p - b.center;
			float x = e.x > 0f ? Mathf.Abs(d.x) / e.x : 0f;
			float y = e.y > 0f ? Mathf.Abs(d.y) / e.y : 0f;
			float z = e.z > 0f ? Mathf.Abs(d.z) / e.z : 0f;
			if (x >= y && x >= z)
				return new Vector3((d.x < 0f ? -1f : 1f), 0f, 0f);
			if (y >= z)
				return new Vector3(0f, (d.y < 0f ? -1f : 1f), 0f);
			return new Vector3(0f, 0f, (d.z < 0f ? -1f : 1f));
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, Mathf.Infinity, k_DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Sweep(origin, direction, Vector3.zero, 0f, distance, layerMask, true), out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hitInfo;
			return Raycast(origin, direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, k_DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			return RaycastAll(origin, direction, distance, k_DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Sweep(origin, direction, Vector3.zero, 0f, distance, layerMask, false).ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 d = end - start;
			return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Sweep(origin, direction, new Vector3(radius, radius, radius), radius, distance, layerMask, true), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, layerMask);
		}

		// a capsule from point1 to point2 sweeps as the box around it
		static Vector3 CapsuleExtent(Vector3 point1, Vector3 point2, float radius)
		{
			Vector3 half = (point2 - point1) * 0.5f;
			return new Vector3(Mathf.Abs(half.x) + radius, Mathf.Abs(half.y) + radius, Mathf.Abs(half.z) + radius);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Sweep((point1 + point2) * 0.5f, direction, CapsuleExtent(point1, point2, radius), radius, distance, layerMask, true), out hitInfo);
		}

		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance, int layerMask)
		{
			return Sweep((point1 + point2) * 0.5f, direction, CapsuleExtent(point1, point2, radius), radius, distance, layerMask, false).ToArray();
		}

		// As in Unity 4, overlaps are tested against the colliders' bounding volumes.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, k_DefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider col in LiveColliders(layerMask))
				if (col.bounds.SqrDistance(position) <= radius * radius)
					result.Add(col);
			return result.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
		{
			foreach (Collider col in LiveColliders(layerMask))
				if (SegmentSqrDistance(col.bounds, start, end) <= radius * radius)
					return true;
			return false;
		}

		// the squared distance from a segment to a box: convex along the segment, so a ternary search finds it
		static float SegmentSqrDistance(Bounds b, Vector3 start, Vector3 end)
		{
			float lo = 0f;
			float hi = 1f;
			for (int i = 0; i < 40; i++)
			{
				float m1 = lo + (hi - lo) / 3f;
				float m2 = hi - (hi - lo) / 3f;
				if (b.SqrDistance(Vector3.Lerp(start, end, m1)) <= b.SqrDistance(Vector3.Lerp(start, end, m2)))
					hi = m2;
				else
					lo = m1;
			}
			return b.SqrDistance(Vector3.Lerp(start, end, (lo + hi) * 0.5f));
		}
	}

	// OnTriggerEnter/Stay/Exit, each fixed step, for overlapping bounds (a sphere by its radius, and against a capsule by both
	// radii) where one collider is a trigger and one moves with a Rigidbody or is a CharacterController (as in Unity: two static
	// colliders get none).
	internal static class Triggers
	{
		sealed class Pair
		{
			internal Collider a;
			internal Collider b;
		}

		static Dictionary<long, Pair> s_Touching = new Dictionary<long, Pair>();

		internal static void Reset()
		{
			s_Touching.Clear();
		}

		static bool Moves(Collider c)
		{
			return c is CharacterController || (object)c.AttachedBody() != null;
		}

		internal static void Step()
		{
			List<Collider> live = Physics.LiveColliders(~0);
			Bounds[] bounds = new Bounds[live.Count];
			bool[] moves = new bool[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				bounds[i] = live[i].bounds;
				moves[i] = Moves(live[i]);
			}
			Dictionary<long, Pair> touching = new Dictionary<long, Pair>();
			List<Pair> entered = new List<Pair>();
			List<Pair> stayed = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i];
					Collider b = live[j];
					if (!(a.isTrigger || b.isTrigger) || !(moves[i] || moves[j]) || (object)a.m_GameObject == b.m_GameObject)
						continue;
					if (!Overlap(a, bounds[i], b, bounds[j]) || !Overlap(b, bounds[j], a, bounds[i]))
						continue;
					long key = Physics.PairKey(a, b);
					if (Physics.s_Ignored.Contains(key))
						continue;
					Rigidbody bodyA = a.AttachedBody();
					if ((object)bodyA != null && (object)bodyA == b.AttachedBody())
						continue;
					Pair pair;
					if (s_Touching.TryGetValue(key, out pair))
						stayed.Add(pair);
					else
						entered.Add(pair = new Pair { a = a, b = b });
					touching[key] = pair;
				}
			}
			List<Pair> exited = new List<Pair>();
			foreach (KeyValuePair<long, Pair> old in s_Touching)
				if (!touching.ContainsKey(old.Key) && old.Value.a.IsLive && old.Value.b.IsLive)
					exited.Add(old.Value);
			s_Touching = touching;
			foreach (Pair p in entered)
				Send(p, "OnTriggerEnter");
			foreach (Pair p in stayed)
				Send(p, "OnTriggerStay");
			foreach (Pair p in exited)
				Send(p, "OnTriggerExit");
		}

		// bounds overlap; a sphere's own round shape must reach the other's bounds, or a capsule's round shape: its axis
		// segment within the sum of their radii, whatever way it faces
		static bool Overlap(Collider c, Bounds own, Collider o, Bounds other)
		{
			if (!own.Intersects(other))
				return false;
			Vector3 p1, p2;
			float r;
			if (c is SphereCollider && o.Capsule(out p1, out p2, out r))
			{
				Vector3 axis = p2 - p1;
				Vector3 nearest = p1 + axis * Mathf.Clamp01(Vector3.Dot(own.center - p1, axis) / Mathf.Max(axis.sqrMagnitude, 1e-6f));
				return (own.center - nearest).sqrMagnitude <= (own.extents.x + r) * (own.extents.x + r);
			}
			return !(c is SphereCollider) || other.SqrDistance(own.center) <= own.extents.x * own.extents.x;
		}

		// to each collider's object (and its Rigidbody's, when that sits on a parent), with the other collider;
		// disabled scripts get them too, as in Unity
		static void Send(Pair p, string message)
		{
			SendTo(p.a, p.b, message);
			SendTo(p.b, p.a, message);
		}

		static void SendTo(Collider self, Collider other, string message)
		{
			if (!self.IsLive)
				return;
			GameObject go = self.m_GameObject;
			SendToObject(go, other, message);
			Rigidbody body = self.AttachedBody();
			if ((object)body != null && (object)body.m_GameObject != go)
				SendToObject(body.m_GameObject, other, message);
		}

		static void SendToObject(GameObject go, Collider other, string message)
		{
			if (!go.m_Running)
				return;
			foreach (Component c in go.m_Components.ToArray())
				if (!c.m_Destroyed)
					Messages.Send(c, message, other, true);
		}
	}
}
