using UnityEngine;

/// <summary>
/// Keeps this object's camera rect inside the screen and gives the middle of the screen in pixels
/// (PlaceLine puts its divider there).
/// </summary>
public class ViewportFixed : MonoBehaviour
{
	public float middleOfScreen;

	void Start()
	{
		FixScreen();
	}

	public void FixScreen()
	{
		middleOfScreen = Screen.width * 0.5f;

		Camera viewCamera = GetComponent<Camera>();
		if (viewCamera != null)
		{
			Rect rect = viewCamera.rect;
			float x = Mathf.Clamp01(rect.x);
			float y = Mathf.Clamp01(rect.y);
			viewCamera.rect = new Rect(x, y, Mathf.Min(rect.width, 1f - x), Mathf.Min(rect.height, 1f - y));
		}
	}
}
