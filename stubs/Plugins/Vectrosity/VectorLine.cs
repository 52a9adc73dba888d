// Stand-in for Vectrosity 3: a line through points with its own GameObject and renderer; it holds its points, width and draw range, and draws nothing.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous
	}

	public enum Joins
	{
		Fill
	}

	public class VectorLine
	{
		// The camera lines are drawn for.
		private static Camera camera3D;

		private readonly string name;
		private readonly Color color;
		private readonly LineType lineType;
		private readonly Joins joins;
		private float textureScale;

		public Vector3[] points3;
		public float lineWidth;
		// The segments drawn: from drawStart to drawEnd.
		public int drawStart;
		public int drawEnd;
		public int depth;
		// The line's object, named "Vector <name>", with a renderer using the line's material.
		public GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			this.color = color;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			drawStart = 0;
			drawEnd = points.Length - 1;
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		}

		public int layer
		{
			get { return vectorObject.layer; }
			set { vectorObject.layer = value; }
		}

		public static void SetCamera(Camera camera, bool usePerspective)
		{
			camera3D = camera;
		}

		public static void SetCamera3D(Camera camera)
		{
			camera3D = camera;
		}

		public void SetTextureScale(float textureScale)
		{
			this.textureScale = textureScale;
		}

		// Would rebuild the line's mesh for the camera; nothing is drawn here.
		public void Draw3D()
		{
		}

		// As Draw3D, with the points taken in the given transform's space.
		public void Draw3D(Transform thisTransform)
		{
		}
	}
}
