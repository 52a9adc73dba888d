/*
 * After this camera renders, draws aMesh with the first pass of mat at tr's position and rotation.
 */
using UnityEngine;

public class GetBuffers : MonoBehaviour {
	
	
	public Transform tr;
	public Mesh aMesh;
	
	public Material mat;
	
	public void Update () {
	}
	
	public void OnPostRender() {
		mat.SetPass(0);
		Graphics.DrawMeshNow(aMesh,tr.position,tr.rotation);
	}
}
