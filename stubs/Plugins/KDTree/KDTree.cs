// Stand-in for the KDTree script: a k-d tree over a point cloud that finds the index of the point nearest a position.
using System;
using UnityEngine;

public class KDTree
{
	private KDTree left;
	private KDTree right;
	private int pivotIndex;
	private int axis;
	private Vector3[] points;

	public static KDTree MakeFromPoints(params Vector3[] points)
	{
		int[] indices = new int[points.Length];
		for (int i = 0; i < indices.Length; i++)
			indices[i] = i;
		return Build(points, indices, 0, indices.Length, 0);
	}

	// Splits indices[start, end) at the median along the axis of this depth.
	private static KDTree Build(Vector3[] points, int[] indices, int start, int end, int depth)
	{
		if (start >= end)
			return null;
		int axis = depth % 3;
		Array.Sort(indices, start, end - start, new AxisComparer(points, axis));
		int median = start + (end - start) / 2;
		KDTree node = new KDTree();
		node.points = points;
		node.axis = axis;
		node.pivotIndex = indices[median];
		node.left = Build(points, indices, start, median, depth + 1);
		node.right = Build(points, indices, median + 1, end, depth + 1);
		return node;
	}

	// The index of the point nearest pt; -1 when the tree was made from no points.
	public int FindNearest(Vector3 pt)
	{
		int best = -1;
		float bestSqrDistance = float.MaxValue;
		Search(pt, ref best, ref bestSqrDistance);
		return best;
	}

	private void Search(Vector3 pt, ref int best, ref float bestSqrDistance)
	{
		Vector3 pivot = points[pivotIndex];
		float sqrDistance = (pivot - pt).sqrMagnitude;
		if (sqrDistance < bestSqrDistance)
		{
			bestSqrDistance = sqrDistance;
			best = pivotIndex;
		}
		float planeDistance = Coordinate(pt, axis) - Coordinate(pivot, axis);
		KDTree near = planeDistance < 0f ? left : right;
		KDTree far = planeDistance < 0f ? right : left;
		if (near != null)
			near.Search(pt, ref best, ref bestSqrDistance);
		// The far side can only hold a nearer point when the splitting plane is nearer than the best so far.
		if (far != null && planeDistance * planeDistance < bestSqrDistance)
			far.Search(pt, ref best, ref bestSqrDistance);
	}

	private static float Coordinate(Vector3 v, int axis)
	{
		return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
	}

	private class AxisComparer : System.Collections.Generic.IComparer<int>
	{
		private readonly Vector3[] points;
		private readonly int axis;

		public AxisComparer(Vector3[] points, int axis)
		{
			this.points = points;
			this.axis = axis;
		}

		public int Compare(int a, int b)
		{
			return Coordinate(points[a], axis).CompareTo(Coordinate(points[b], axis));
		}
	}
}
