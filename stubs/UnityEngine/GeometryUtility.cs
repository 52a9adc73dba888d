// Stand-in for the Unity engine: GeometryUtility, a camera's view frustum as planes and the box-against-planes test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		// left, right, bottom, top, near, far; each normal points into the frustum
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane;
			float f = camera.farClipPlane;
			Vector3 n00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n));
			Vector3 n10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 n01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
			Vector3 n11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 f00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 f10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 f01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 forward = camera.transform.forward;
			return new Plane[]
			{
				Through(n00, f00, n01, n10),
				Through(n10, n11, f10, n00),
				Through(n00, n10, f00, n01),
				Through(n01, f01, n11, n00),
				new Plane(forward, n00),
				new Plane(-forward, f00)
			};
		}

		// the plane through a, b, c, facing the point inside
		static Plane Through(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
			if (Vector3.Dot(normal, inside - a) < 0f)
				normal = -normal;
			return new Plane(normal, a);
		}

		// false only when the box lies wholly behind one of the planes
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 nrm = p.normal;
				Vector3 far = new Vector3(c.x + (nrm.x >= 0f ? e.x : -e.x), c.y + (nrm.y >= 0f ? e.y : -e.y), c.z + (nrm.z >= 0f ? e.z : -e.z));
				if (Vector3.Dot(nrm, far) + p.distance < 0f)
					return false;
			}
			return true;
		}
	}
}
