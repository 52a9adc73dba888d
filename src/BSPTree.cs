/*
 * Partitions a fixed point array for nearest-neighbour queries. The constructor puts every index
 * in a root node, then splits recursively with planes through each node's centroid along random
 * normals. The tree keeps the caller's array and indexes into it, so the points must not change
 * after construction. LinearSearch is the tree-free reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BSPTree
{
	private Vector3[] pointCloud;

	private BSPNode root;

	public BSPTree(Vector3[] pointCloud)
	{
		DateTime startTime = DateTime.Now;
		this.pointCloud = pointCloud;
		this.root = new BSPNode();
		this.root.indices = new int[pointCloud.Length];
		for (int i = 0; i < pointCloud.Length; i++)
		{
			this.root.indices[i] = i;
		}
		this.SplitNode(this.root);
		Debug.Log("BSPTree generated in " + (DateTime.Now - startTime));
	}

	/// <summary>
	/// Descends to a leaf by plane side, then also scans other leaves whose plane lies closer than the current best.
	/// </summary>
	public int SearchNearestNeighbour(Vector3 searchVector)
	{
		int result = -1;
		// Starting at float.MaxValue makes any finite distance an improvement. The result stays -1
		// only if no point is scanned.
		float bestDistance = 3.40282347E+38f;
		this.SearchNode(this.root, searchVector, ref result, ref bestDistance);
		return result;
	}

	/// <summary>
	/// Scans the leaf on the point's side of each plane first, then the other side only when the
	/// plane lies closer than the best distance so far.
	/// </summary>
	private void SearchNode(BSPNode node, Vector3 searchVector, ref int result, ref float bestDistance)
	{
		if (node.child1 == null && node.child2 == null)
		{
			for (int i = 0; i < node.indices.Length; i++)
			{
				float distance = Vector3.Distance(searchVector, this.pointCloud[node.indices[i]]);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					result = node.indices[i];
				}
			}
			return;
		}
		bool side = node.plane.GetSide(searchVector);
		this.SearchNode(side ? node.child1 : node.child2, searchVector, ref result, ref bestDistance);
		// A closer point can lie on the far side only if the plane is nearer than the current
		// best, and normals are normalized in SplitNode. For example, with best 5 and the plane 3
		// away, the far side is searched; with the plane 7 away, it is skipped.
		if (Mathf.Abs(node.plane.GetDistanceToPoint(searchVector)) < bestDistance)
		{
			this.SearchNode(side ? node.child2 : node.child1, searchVector, ref result, ref bestDistance);
		}
	}

	public static int LinearSearch(Vector3[] pointCloud, Vector3 searchVector)
	{
		int result = -1;
		float bestDistance = 3.40282347E+38f;
		for (int i = 0; i < pointCloud.Length; i++)
		{
			float distance = Vector3.Distance(searchVector, pointCloud[i]);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				result = i;
			}
		}
		return result;
	}

	private void SplitNode(BSPNode node)
	{
		Vector3 centroid = Vector3.zero;
		foreach (int index in node.indices)
		{
			centroid += this.pointCloud[index];
		}
		centroid /= node.indices.Length;
		List<int> child1Indices = new List<int>();
		List<int> child2Indices = new List<int>();
		// The random normal means tree shape, and so search cost, changes from one build to the
		// next.
		Vector3 normal = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		normal.Normalize();
		node.plane = new Plane(normal, centroid);
		foreach (int index in node.indices)
		{
			if (node.plane.GetSide(this.pointCloud[index]))
			{
				child1Indices.Add(index);
			}
			else
			{
				child2Indices.Add(index);
			}
		}
		// Children exist only when both sides receive points; otherwise the node stays a leaf
		// holding all its indices.
		if (child1Indices.Count > 0 && child2Indices.Count > 0)
		{
			node.child1 = new BSPNode();
			node.child1.indices = child1Indices.ToArray();
			node.child2 = new BSPNode();
			node.child2.indices = child2Indices.ToArray();
		}
		// Recursion needs at least two points per side. A split of 1 and 5 therefore leaves the
		// 5-point child as an unsplit leaf.
		if (child1Indices.Count > 1 && child2Indices.Count > 1)
		{
			this.SplitNode(node.child1);
			this.SplitNode(node.child2);
		}
	}

	public void PrintTree()
	{
		Debug.Log(this.root.PrintPretty(string.Empty, true));
	}
}
