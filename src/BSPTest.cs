/*
 * Compares nearest-neighbour lookup on 10,000 random points spread across a 200-unit cube. On each
 * Return press it picks a random query point. It times a brute-force scan, the BSP tree and the KD
 * tree, using DateTime.Now for each. It then logs each result's index, point, distance and elapsed
 * milliseconds. The linear result serves as the reference for the other two.
 */
using System;
using UnityEngine;

public class BSPTest : MonoBehaviour
{
	private Vector3[] pointCloud;

	private BSPTree tree;

	private KDTree kd;

	private void Awake()
	{
		this.pointCloud = new Vector3[10000];
		for (int i = 0; i < this.pointCloud.Length; i++)
		{
			this.pointCloud[i] = new Vector3(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f));
		}
		this.tree = new BSPTree(this.pointCloud);
		this.kd = KDTree.MakeFromPoints(this.pointCloud);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			Vector3 vector = new Vector3(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f));
			DateTime now = DateTime.Now;
			int index = BSPTree.LinearSearch(this.pointCloud, vector);
			double totalMilliseconds = (DateTime.Now - now).TotalMilliseconds;
			now = DateTime.Now;
			// All three searches get the same query vector. The logged distances therefore match
			// whenever a tree finds the true nearest point.
			int index2 = this.tree.SearchNearestNeighbour(vector);
			double totalMilliseconds2 = (DateTime.Now - now).TotalMilliseconds;
			now = DateTime.Now;
			int index3 = this.kd.FindNearest(vector);
			double totalMilliseconds3 = (DateTime.Now - now).TotalMilliseconds;
			this.PrintResult("Linear", vector, index, totalMilliseconds);
			this.PrintResult("BSP", vector, index2, totalMilliseconds2);
			this.PrintResult("KD", vector, index3, totalMilliseconds3);
		}
	}

	private void PrintResult(string name, Vector3 searchVector, int index, double time)
	{
		Debug.Log(string.Concat(new object[]
		{
			name,
			": Nearest neighbour to ",
			searchVector,
			" is [",
			index,
			"] ",
			this.pointCloud[index],
			" dist: ",
			Vector3.Distance(searchVector, this.pointCloud[index]),
			" t: ",
			time
		}));
	}
}
