/*
 * Holds references to UI objects such as the console and tactical map, plus a maximized flag and
 * the current ControlView.
 */
using UnityEngine;

public class MaximizeMissionControllerView : MonoBehaviour {

	public GameObject mcView;
	public GameObject iconBar;
	public GameObject networkView;
	public GameObject cameraFeed;
	public GameObject console;
	public GameObject tacticalMap;
	public GameObject suspiciousMeter;
	public GameObject middleScreenCross;
	private bool maximized;

	private ControlView currentView;
}
