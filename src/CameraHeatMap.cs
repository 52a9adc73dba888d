/*
 * Pans the camera across the x–z plane with the arrow keys and moves it along y with the scroll
 * wheel. Both move by fixed steps per frame.
 */
using UnityEngine;

public class CameraHeatMap : MonoBehaviour
{
	/// <summary>
	/// World units added per frame while an arrow is held. The value is not scaled by
	/// Time.deltaTime, so pan speed follows the frame rate.
	/// </summary>
	public float speedPanning = 0.5f;

	public float speedZooming = 1f;

	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
		{
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z + this.speedPanning);
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z - this.speedPanning);
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			base.transform.position = new Vector3(base.transform.position.x - this.speedPanning, base.transform.position.y, base.transform.position.z);
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			base.transform.position = new Vector3(base.transform.position.x + this.speedPanning, base.transform.position.y, base.transform.position.z);
		}
		// A negative scroll raises y by speedZooming and a positive scroll lowers it. Each frame
		// with any scroll moves one full step, whatever the scroll amount.
		if (Input.GetAxis("Mouse ScrollWheel") < 0f)
		{
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.speedZooming, base.transform.position.z);
		}
		if (Input.GetAxis("Mouse ScrollWheel") > 0f)
		{
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - this.speedZooming, base.transform.position.z);
		}
	}
}
