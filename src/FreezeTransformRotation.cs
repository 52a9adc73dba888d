using UnityEngine;

// ReSharper disable once CheckNamespace
public class FreezeTransformRotation : MonoBehaviour
{
	public bool X_Freeze;
	public bool Y_Freeze;
	public bool Z_Freeze;
	
	private Vector3 originalEuler;
	
	void Start()
	{
		originalEuler = transform.rotation.eulerAngles;
	}

	void LateUpdate()
	{
		// Frozen axes are kept at originalEuler, the rotation stored at Start.
		float x = X_Freeze ? originalEuler.x : transform.rotation.eulerAngles.x;
		float y = Y_Freeze ? originalEuler.y : transform.rotation.eulerAngles.y;
		float z = Z_Freeze ? originalEuler.z : transform.rotation.eulerAngles.z;

		transform.rotation = Quaternion.Euler(new Vector3(x, y, z));
	}
}
