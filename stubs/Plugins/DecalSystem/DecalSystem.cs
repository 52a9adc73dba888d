// Stand-in for the Edelweiss Decal System: decal projectors gathered in a decals mesh; it holds the projectors and builds no geometry.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DS_Decals : MonoBehaviour
	{
		// The atlas rectangles the decals take their texture from.
		public Rect[] CurrentUvRectangles = new Rect[0];

		public List<DecalsMesh> decalsMeshes = new List<DecalsMesh>();

		// Would rebuild this object's meshes from the decals mesh; nothing is drawn here.
		public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
		{
			if (!decalsMeshes.Contains(decalsMesh))
				decalsMeshes.Add(decalsMesh);
		}
	}

	public class DecalProjector
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public float cullingAngle;
		public float meshOffset;
		public int uv1RectangleIndex;
		public int uv2RectangleIndex;

		public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
			this.cullingAngle = cullingAngle;
			this.meshOffset = meshOffset;
			this.uv1RectangleIndex = uv1RectangleIndex;
			this.uv2RectangleIndex = uv2RectangleIndex;
		}
	}

	public class DecalsMesh
	{
		public readonly DS_Decals decals;
		public readonly List<DecalProjector> projectors = new List<DecalProjector>();

		public DecalsMesh(DS_Decals decals)
		{
			this.decals = decals;
		}

		// The projector added last is the active one.
		public void AddProjector(DecalProjector projector)
		{
			projectors.Add(projector);
		}

		public void RemoveProjector(DecalProjector projector)
		{
			projectors.Remove(projector);
		}

		// Would add the mesh's triangles under the active projector; no geometry is kept here.
		public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
		{
		}

		// Would push the active projector's vertices off the surface by its mesh offset; no geometry is kept here.
		public void OffsetActiveProjectorVertices()
		{
		}
	}

	public class DecalsMeshCutter
	{
		// Would cut the decals mesh's triangles at the projectors' bounds; no geometry is kept here.
		public void CutDecalsPlanes(DecalsMesh decalsMesh)
		{
		}
	}

	public static class ProjectorRotationUtility
	{
		// A projector projects along its local down (-y): the rotation that points it along forward, its z toward up.
		public static Quaternion ProjectorRotation(Vector3 forward, Vector3 upwards)
		{
			return Quaternion.LookRotation(forward, upwards) * Quaternion.Euler(-90f, 0f, 0f);
		}
	}
}
