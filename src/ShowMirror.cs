/*
 * Shows mirrorPlane only when this object's renderer is visible from the active player's camera
 * and at least one mirror corner has an unobstructed line to that camera. LateUpdate runs the
 * check each frame once the game has started. The MC role uses the mission controller camera; any
 * other role uses the agent camera. Awake builds the raycast mask that every check needs.
 */
using UnityEngine;

public class ShowMirror : MonoBehaviour {
	
	public GameObject mirrorPlane;
	private LayerMask layerMask;
	public Transform[] mirrorCorners = new Transform[4];
		
	void Awake() {
		// Inverting the combined bits makes rays hit every layer except these seven.
		layerMask = ~ ( 1<<LayerMask.NameToLayer("Player")|
						1<<LayerMask.NameToLayer("Ignore Raycast")|
						1<<LayerMask.NameToLayer("Minimap upper floor")|
						1<<LayerMask.NameToLayer("Minimap lower floor")|
						1<<LayerMask.NameToLayer("Radar upper floor")|
						1<<LayerMask.NameToLayer("Radar lower floor")|
						1<<LayerMask.NameToLayer("HitBox")	);
	}
	
	/// <summary>
	/// Casts from the corner toward the camera, limited to the distance between them. Any hit means
	/// the line is blocked and returns false; no hit returns true.
	/// </summary>
	bool CheckRay(Transform camTransform, Vector3 corner) {
		
		Ray rayCheck = new Ray(corner, (camTransform.position - corner).normalized);
		RaycastHit hit;
		
		if ( Physics.Raycast( rayCheck, out hit, (camTransform.position - corner).magnitude, layerMask ) ) {
			Debug.DrawLine(corner, camTransform.position, Color.green);
			return false;
		} else {
			Debug.DrawLine(corner, camTransform.position, Color.red);
			return true;
		}
	}
	
	/// <summary>
	/// Tests corners in the order 1, 0, 3, 2 and stops at the first clear one. All four
	/// mirrorCorners must be set.
	/// </summary>
	private bool ShowTheMirror(Transform camTransform) {
		
		bool visible = false;
		visible = CheckRay(camTransform, mirrorCorners[1].position);
		if ( visible ) {
			return true;
		}
		
		visible = CheckRay(camTransform, mirrorCorners[0].position);
		if ( visible ) {
			return true;
		}
		visible = CheckRay(camTransform, mirrorCorners[3].position);
		if ( visible ) {
			return true;
		}
		visible = CheckRay(camTransform, mirrorCorners[2].position);
		if ( visible ) {
			return true;
		}
		return false;
	}
	
		
	void ControlMirrorPlaneVisibility() {
		if(MissionFlowManager.gameHasStarted) {		
			Transform camTransform;
			if( GameInfo.gameRole == GameRole.MC) {
				camTransform = GameInfoHelper.GetMissionControllerCamera().transform;
			} else {
				camTransform = GameInfoHelper.GetAgentCamera().transform;
			}
			
			// An off-screen renderer hides the plane without casting any rays.
			if( renderer.IsVisibleFrom(camTransform.gameObject.camera) ) {
				if( ShowTheMirror(camTransform) ) {
					mirrorPlane.SetActive(true);
				} else {		
					mirrorPlane.SetActive(false);
				}
			} else {
				mirrorPlane.SetActive(false);
			}
		}
	}

	void LateUpdate () {
		ControlMirrorPlaneVisibility();
	}
}
