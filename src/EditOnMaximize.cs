/*
 * Holds widget references that view code reads by fixed index, plus cameras.
 */
using UnityEngine;

public class EditOnMaximize : MonoBehaviour {

	public GameObject[] anchors;
	public Camera[] cameraList;
}
