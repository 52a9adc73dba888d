using UnityEngine;

public class SecurityCameraInfo : MonoBehaviour {
	
	public SecurityCamInteractable camInteractable;
	
	/// <summary>
	/// This field hides Component.tag, so "tag" here reads the copied interactable tag, not this
	/// object's Unity tag.
	/// </summary>
	public string tag;
	public string eventTag;
	public GameObject markers;
	public string cameraLocation;
	public string cameraName;
	
	private Vector3 position;

	private Transform transformParent;
	
	// Use this for initialization
	void Start () {
		
		tag =  camInteractable.tag;
		cameraLocation = camInteractable.cameraLocation;
		cameraName = camInteractable.camName;
		eventTag = camInteractable.eventTag;
		
		// The marker's world position is captured once here and restored every frame.
		position = markers.transform.position;

		transformParent = camInteractable.transform.parent;
	}
	
	// Update is called once per frame
	private void Update () {
		
		//retain this position since we put the feed inside a UIAnchor
		markers.transform.position = position;

		//always faces up
		markers.transform.rotation = Quaternion.Euler(0, transformParent.rotation.eulerAngles.y, 0);
	}
}
