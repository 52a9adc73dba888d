// Stand-in for Mesh Baker 2's MB2_MeshBaker: keeps the set of objects whose meshes it combines; no mesh is built here.
using System.Collections.Generic;
using UnityEngine;

public class MB2_MeshBaker : MonoBehaviour
{
	public List<GameObject> objsToMesh = new List<GameObject>();

	public void AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs)
	{
		if (deleteGOs != null)
			foreach (GameObject go in deleteGOs)
				objsToMesh.Remove(go);
		if (gos != null)
			foreach (GameObject go in gos)
				if (!objsToMesh.Contains(go))
					objsToMesh.Add(go);
	}

	// Would rebuild the combined mesh from objsToMesh; nothing is drawn here.
	public void Apply()
	{
	}
}
