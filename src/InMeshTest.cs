/*
 * Runs in edit mode and checks target, but Update takes no action.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InMeshTest : MonoBehaviour
{
	public Transform target;

	private void Update()
	{
		if (this.target != null)
		{
		}
	}
}
