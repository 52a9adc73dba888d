/*
 * When U is pressed, adds a MeshFilter and gives it the mesh of this object's InteractiveCloth.
 */
using UnityEngine;

public class MeshFilterFromClothMesh : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.U))
		{
			MeshFilter meshFilter = base.gameObject.AddComponent<MeshFilter>();
			meshFilter.mesh = base.GetComponent<InteractiveCloth>().mesh;
		}
	}
}
