using UnityEngine;

public class PlaceLine : MonoBehaviour
{

	private void Start ()
	{
	}

	// Update is called once per frame
	private void Update ()
	{
		// Requires a ViewportFixed on the same object and sets local X to its middleOfScreen value
		// every frame.
		float leftRight = GetComponent<ViewportFixed>().middleOfScreen;
		transform.LocalSetX(leftRight);
	}
}
