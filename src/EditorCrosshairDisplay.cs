/*
 * Draws a crosshair gizmo icon and, on the first gizmo draw, moves the object 8 units ahead of the
 * current camera and parents it to that camera.
 */
using UnityEngine;

public class EditorCrosshairDisplay : MonoBehaviour
{
	private bool firstTimeSetup;

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position, "CrossHair.png");
		if (!firstTimeSetup)
		{
			firstTimeSetup = true;
			base.gameObject.transform.position = Camera.current.transform.position + Camera.current.transform.forward * 8f;
			base.gameObject.transform.parent = Camera.current.transform;
		}
	}
}
