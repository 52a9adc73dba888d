using UnityEngine;

/// <summary>
/// Billboard: turns the sprite to face the main camera every frame.
/// </summary>
public class SpriteLookAtCamera : MonoBehaviour
{
	private void LateUpdate()
	{
		Camera mainCamera = Camera.main;
		if (mainCamera != null)
			transform.rotation = mainCamera.transform.rotation;
	}
}
