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
		// Frozen axes are forced to 0 degrees, not kept at originalEuler, which is stored but
		// unread.
		float x = X_Freeze ? 0 : transform.rotation.eulerAngles.x;
		float y = Y_Freeze ? 0 : transform.rotation.eulerAngles.y;
		float z = Z_Freeze ? 0 : transform.rotation.eulerAngles.z;

		transform.rotation = Quaternion.Euler(new Vector3(x, y, z));
	}
}
