// Stand-in for NGUI: UICamera, the camera that sends the UI events; no device here: a click is SendMessage("OnClick"), by default with the left button.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller
	}

	// The pointer of the event being sent: -1 left, -2 right, -3 middle mouse button.
	public static int currentTouchID = -1;

	public static ControlScheme currentScheme = ControlScheme.Mouse;

	public bool useTouch = true;
	public bool useController = true;
}
