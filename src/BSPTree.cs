using System;
using System.Collections.Generic;
using UnityEngine;

public class BSPTree
{
	private Vector3[] pointCloud;

	private BSPNode root;

	/// <summary>
	/// The root holds every index, and SplitNode then partitions it recursively.
	/// </summary>
	public BSPTree(Vector3[] pointCloud)
	{
		DateTime now = DateTime.Now;
		this.pointCloud = pointCloud;
		this.root = new BSPNode();
		this.root.indices = new int[pointCloud.Length];
		for (int i = 0; i < pointCloud.Length; i++)
		{
			this.root.indices[i] = i;
		}
		this.SplitNode(this.root);
		Debug.Log("BSPTree generated in " + (DateTime.Now - now));
	}

	/// <summary>
	/// Descends to a leaf by plane side, then also scans other leaves whose plane lies closer than the current best.
	/// </summary>
	public int SearchNearestNeighbour(Vector3 searchVector)
	{
		bool flag = false;
		BSPNode bspnode = this.root;
		while (!flag)
		{
			if (bspnode.child1 == null && bspnode.child2 == null)
			{
				flag = true;
			}
			else if (bspnode.plane.GetSide(searchVector))
			{
				bspnode = bspnode.child1;
			}
			else
			{
				bspnode = bspnode.child2;
			}
		}
		// Stays -1 only for an empty point set, because children are never created empty.
		int result = -1;
		// float.MaxValue, so the first point tested always becomes the current best.
		float num = 3.40282347E+38f;
		for (int i = 0; i < bspnode.indices.Length; i++)
		{
			if (Vector3.Distance(searchVector, this.pointCloud[bspnode.indices[i]]) < num)
			{
				num = Vector3.Distance(searchVector, this.pointCloud[bspnode.indices[i]]);
				result = bspnode.indices[i];
			}
		}
		this.SearchNode(this.root, searchVector, ref result, ref num);
		return result;
	}

	private void SearchNode(BSPNode node, Vector3 searchVector, ref int result, ref float num)
	{
		if (node.child1 == null && node.child2 == null)
		{
			for (int i = 0; i < node.indices.Length; i++)
			{
				float num2 = Vector3.Distance(searchVector, this.pointCloud[node.indices[i]]);
				if (num2 < num)
				{
					num = num2;
					result = node.indices[i];
				}
			}
			return;
		}
		bool side = node.plane.GetSide(searchVector);
		this.SearchNode(side ? node.child1 : node.child2, searchVector, ref result, ref num);
		if (Mathf.Abs(node.plane.GetDistanceToPoint(searchVector)) < num)
		{
			this.SearchNode(side ? node.child2 : node.child1, searchVector, ref result, ref num);
		}
	}

	/// <summary>
	/// Brute-force scan over every point. It returns -1 for an empty array, and the strict
	/// comparison keeps the lower index on ties.
	/// </summary>
	public static int LinearSearch(Vector3[] pointCloud, Vector3 searchVector)
	{
		int result = -1;
		float num = 3.40282347E+38f;
		for (int i = 0; i < pointCloud.Length; i++)
		{
			float num2 = Vector3.Distance(searchVector, pointCloud[i]);
			if (num2 < num)
			{
				num = num2;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Splits at the centroid with a randomly oriented plane, so trees differ from run to run.
	/// </summary>
	private void SplitNode(BSPNode node)
	{
		Vector3 point = Vector3.zero;
		foreach (int num in node.indices)
		{
			point += this.pointCloud[num];
		}
		point /= (float)node.indices.Length;
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		Vector3 normal = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		normal.Normalize();
		node.plane = new Plane(normal, point);
		foreach (int num2 in node.indices)
		{
			// Points on the normal's side go to child1, matching the descent in
			// SearchNearestNeighbour.
			if (node.plane.GetSide(this.pointCloud[num2]))
			{
				list.Add(num2);
			}
			else
			{
				list2.Add(num2);
			}
		}
		// Children are created only when both sides are non-empty; otherwise the node stays a
		// leaf.
		if (list.Count > 0 && list2.Count > 0)
		{
			node.child1 = new BSPNode();
			node.child1.indices = list.ToArray();
			node.child2 = new BSPNode();
			node.child2.indices = list2.ToArray();
		}
		// Recursion stops as soon as either side holds one point. For example, a 1 / 500 split
		// leaves a 500-point leaf.
		if (list.Count > 1 && list2.Count > 1)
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
