using UnityEngine;

/// <summary>
/// Keeps the minimap camera's view inside the level bounds for the MC player once the game has
/// started.
/// </summary>
public class RestrictCameraMovement : MonoBehaviour {

	public GameObject restrictor;						//Set the restrictor bounds.
	private GameObject minimapCamera;

	private Camera cam;									//The camera on whatever is being used.
	Plane[] planes;										//Array of planes to be stored.
	
	//Level bounds
	private Transform topLeft;
	private Transform topRight;
	private Transform bottomLeft;
	private Transform bottomRight;

	public Transform[] mirrorCorners  = new Transform[4];
	// Use this for initialization
	void Awake () {
        // Needs an object tagged LevelBounds with children named exactly Topleft, Topright,
        // Bottomleft and Bottomright; any other names leave these null.
        GameObject levelBounds = GameObject.FindGameObjectWithTag("LevelBounds");
        topLeft = levelBounds.transform.FindChild("Topleft");
        topRight = levelBounds.transform.FindChild("Topright");
        bottomLeft = levelBounds.transform.FindChild("Bottomleft");
        bottomRight = levelBounds.transform.FindChild("Bottomright");
	}
	
	void FixedUpdate () {
	     //if player is MC then limit his movements
		 if (MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC)	{

			 // The camera is fetched once, on the first physics step after the game starts.
			 if (cam == null)
			 {
				 minimapCamera = GameInfoHelper.GetMinimapCamera();
				 Debug.LogError("How do we fix that minimapCamera: " + minimapCamera.name);
				 cam = minimapCamera.camera; 
			 }
			 // The check itself shifts the camera back inside the bounds.
			 if (!IsCameraInColliderBounds(restrictor))
			 {
			 }
		 }
	}

	//Check if the cameras edges are within the colliders bounds.
	bool IsCameraInColliderBounds(GameObject restrictor) {
		//Get the cameras bounds.
		Vector3[] camBounds = ReturnCameraBounds();		
		//Loop through the camera bounds.
		
		for (int cBounds = 0; cBounds < camBounds.Length; cBounds++)
		{
			//If the camera is not within bounds.
			if (camBounds[cBounds].x < topLeft.position.x)
			{
				//Then move it accordingly.
				CSTransform.SetX(cam.transform, topLeft.position.x + (-camBounds[cBounds].x + cam.transform.position.x) );
				// Only the first corner found outside is corrected, and only on one axis, so other
				// overlaps are handled on later steps. Example: corner x -12, bound -10, camera x
				// -5 gives -10 + (12 - 5) = -3, a shift of 2.
				return false;
			}
			if (camBounds[cBounds].x > topRight.position.x)
			{
				CSTransform.SetX(cam.transform, topRight.position.x + (-camBounds[cBounds].x + cam.transform.position.x));
				return false;
			}
			if (camBounds[cBounds].z > topLeft.position.z )
			{
				CSTransform.SetZ(cam.transform, topLeft.position.z + (-camBounds[cBounds].z + cam.transform.position.z));
				return false;
			}
			if (camBounds[cBounds].z < bottomRight.position.z )
			{
				CSTransform.SetZ(cam.transform, bottomRight.position.z + (-camBounds[cBounds].z + cam.transform.position.z));
				return false;
			}
		}	
		return true;
	}
	
	//Calculate the bounds for the camera. OrthoSize so is easier.
	Vector3[] ReturnCameraBounds() {

		//Create a new array for the bounds.
		Vector3[] planes = new Vector3[4];

		//Get the planes information for the bounds.
		planes[0] = cam.ViewportToWorldPoint(new Vector3( 1,  1, cam.nearClipPlane));
		// Corners are taken at the near clip plane in the order top-right, bottom-left, top-left,
		// bottom-right.
		planes[1] = cam.ViewportToWorldPoint(new Vector3( 0,  0, cam.nearClipPlane));
		planes[2] = cam.ViewportToWorldPoint(new Vector3( 0,  1, cam.nearClipPlane));
		planes[3] = cam.ViewportToWorldPoint(new Vector3( 1,  0, cam.nearClipPlane));

		//Return those planes.
		return planes;
	}
}
