// Stand-in for the Unity engine: Collider and its shapes (Box, Sphere, Capsule, Mesh, Terrain), each giving world-space bounds from its transform.
namespace UnityEngine
{
	public class Collider : Component
	{
		// the trigger messages are checked each fixed step once a collider exists
		static Collider()
		{
			PlayerLoop.fixedStepHooks.Add(Triggers.Step);
			PlayerLoop.resetHooks.Add(Triggers.Reset);
		}

		bool m_Enabled = true;
		bool m_IsTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		// enabled on an object active in the scene: what physics queries and triggers see
		internal bool IsLive
		{
			get { return m_Enabled && !m_Destroyed && (object)m_GameObject != null && m_GameObject.m_Running; }
		}

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		// a shape without size of its own sits as a point at its transform
		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// the world bounds of a box given in the transform's local space
		internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}

		// the world bounds of a capsule given in local space along the axis 0 x, 1 y, 2 z
		internal Bounds CapsuleBounds(Vector3 center, float radius, float height, int direction)
		{
			float d = radius * 2f;
			float h = Mathf.Max(height, d);
			Vector3 size = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
			return LocalBoxToWorld(center, size);
		}

		// a capsule's axis segment (its two ends) and radius in world space, with scale; false for the other shapes
		internal virtual bool Capsule(out Vector3 p1, out Vector3 p2, out float r)
		{
			p1 = p2 = Vector3.zero;
			r = 0f;
			return false;
		}

		internal bool CapsuleAxis(Vector3 center, float radius, float height, int direction, out Vector3 p1, out Vector3 p2, out float r)
		{
			r = radius * MaxScale();
			Vector3 half = transform.localToWorldMatrix.MultiplyVector(new Vector3(direction == 0 ? 1f : 0f, direction == 1 ? 1f : 0f, direction == 2 ? 1f : 0f)) * (height * 0.5f);
			half = half.normalized * Mathf.Max(half.magnitude - r, 0f);
			p1 = transform.TransformPoint(center) - half;
			p2 = transform.TransformPoint(center) + half;
			return true;
		}

		// the largest scale the transform gives a length (spheres and capsules grow by it)
		internal float MaxScale()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			return Mathf.Max(m.MultiplyVector(Vector3.right).magnitude, Mathf.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude));
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 lo = b.min;
			Vector3 hi = b.max;
			return new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
		}

		// the Rigidbody this collider moves with: on its object or a parent
		internal Rigidbody AttachedBody()
		{
			for (Transform t = transform; (object)t != null; t = t.m_Parent)
			{
				Rigidbody body = t.m_GameObject.GetComponent<Rigidbody>();
				if ((object)body != null)
					return body;
			}
			return null;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return LocalBoxToWorld(center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			float r = radius * MaxScale();
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		// the axis of the capsule: 0 x, 1 y, 2 z
		public int direction = 1;

		internal override Bounds WorldBounds()
		{
			return CapsuleBounds(center, radius, height, direction);
		}

		internal override bool Capsule(out Vector3 p1, out Vector3 p2, out float r)
		{
			return CapsuleAxis(center, radius, height, direction, out p1, out p2, out r);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds WorldBounds()
		{
			if ((object)sharedMesh == null)
				return base.WorldBounds();
			Bounds local = sharedMesh.bounds;
			return LocalBoxToWorld(local.center, local.size);
		}
	}

	public class TerrainCollider : Collider
	{
	}
}
