/*
 * Remembers the local position at Start. Each LateUpdate sets every frozen axis back to that value
 * and leaves the other axes where movement during the frame put them.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class FreezeTransformPosition : MonoBehaviour
{
	public bool X_Freeze;
	public bool Y_Freeze;
	public bool Z_Freeze;
	
	private Vector3 originalPosition;
	
	void Start()
	{
		originalPosition = transform.localPosition;
	}
	
	void LateUpdate()
	{
		float x = X_Freeze ? originalPosition.x : transform.localPosition.x; 
		float y = Y_Freeze ? originalPosition.y : transform.localPosition.y; 
		float z = Z_Freeze ? originalPosition.z : transform.localPosition.z;
		
		transform.localPosition = new Vector3(x, y, z);
	}
}
