// Stand-in for the Unity engine: renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer), MeshFilter and Mesh; they hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// the local bounds of the vertices; a mesh made here has none
		public Bounds bounds;

		// a mesh made or baked at run time can be read
		public bool isReadable
		{
			get { return true; }
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		// the materials handed out by material/materials, this renderer's own copies of the shared ones
		[NonSerialized] bool m_Instanced;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
				m_Instanced = false;
			}
		}

		Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = (Material[])value.Clone();
				m_Instanced = false;
			}
		}

		// As in Unity, reading material(s) gives this renderer its own copies; one without any gets a blank one.
		public Material material
		{
			get
			{
				Instance();
				return m_Materials[0];
			}
			set
			{
				sharedMaterial = value;
				m_Instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])m_Materials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_Instanced = true;
			}
		}

		void Instance()
		{
			if (m_Materials.Length == 0)
				m_Materials = new Material[] { new Material((Shader)null) { name = "Default-Diffuse" } };
			if (m_Instanced)
				return;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if ((object)m_Materials[i] != null)
				{
					Material copy = new Material(m_Materials[i]);
					copy.name = m_Materials[i].name + " (Instance)";
					m_Materials[i] = copy;
				}
			}
			m_Instanced = true;
		}

		// the mesh's bounds in the world, from the MeshFilter beside it; else a point at the transform
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if ((object)filter == null || (object)filter.sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// enabled, and its bounds inside the camera's view
		public bool IsVisibleFrom(Camera camera)
		{
			return m_Enabled && m_GameObject.m_Running && (object)camera != null
				&& GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), bounds);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		// the current pose into the mesh: no animation poses it here
		public void BakeMesh(Mesh mesh)
		{
		}
	}

	public class LineRenderer : Renderer
	{
		// A new line renderer has two points, as in Unity.
		[NonSerialized] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

		public void SetVertexCount(int count)
		{
			while (m_Positions.Count < count)
				m_Positions.Add(Vector3.zero);
			if (m_Positions.Count > count)
				m_Positions.RemoveRange(count, m_Positions.Count - count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}
	}
}
