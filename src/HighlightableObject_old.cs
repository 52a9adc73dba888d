/*
 * Highlights the Interactable object under the mouse by enabling its first child, and turns
 * highlightCamera on while a highlight is shown. Update casts a ray from the main camera each
 * frame. objectHightlighted (0 or 1) records whether a highlight is on, and isAnyObject copies it
 * at the end of the frame. Every frame also sets Time.timeScale to 0.3.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighlightableObject_old : MonoBehaviour {
	
	public float interactRange;
	private RaycastHit hitInfo;
	private bool hasHit;
	private Ray ray;
	private bool isAnyObject;
	private int objectHightlighted = 0;
	public Camera highlightCamera;
	public List<GameObject> highlightableList;
	GameObject highlightableObject;
	
	// Update is called once per frame
	void Update () {
		
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Reads isAnyObject from the previous frame, so the camera follows the highlight state one
		// frame late.
		highlightCamera.gameObject.SetActive(isAnyObject);
		
		// The mask holds only the Interactable layer; for example, layer 8 gives 1 << 8 = 256.
		int mask = 1 << LayerMask.NameToLayer("Interactable");
		hasHit = Physics.Raycast( ray, out hitInfo, interactRange, mask) ;
		
		
		
		if(hasHit == true && objectHightlighted < 1){
			
			highlightableObject = hitInfo.collider.gameObject;
			
			// The hit object must have at least one child, or GetChild(0) throws.
			highlightableObject.transform.GetChild(0).gameObject.SetActive(true);
			objectHightlighted = 1;
			print("First caset");
			
			Debug.DrawRay( ray.origin, ray.direction*20, Color.red);
		}
		else if(objectHightlighted > 0 && hasHit == true && hitInfo.collider.gameObject != highlightableObject){
			Debug.DrawRay( ray.origin, ray.direction*20, Color.green);
			// Moving straight onto another object only clears the old highlight; the first branch
			// highlights the new one next frame.
			if(highlightableObject != null){
				objectHightlighted = 0;
				highlightableObject.transform.transform.GetChild(0).gameObject.SetActive(false);
			}
			print("Second caset");
		}
		else if(hasHit == false){
			Debug.DrawRay( ray.origin, ray.direction*20, Color.yellow);
			if(highlightableObject != null){
				objectHightlighted = 0;
				highlightableObject.transform.transform.GetChild(0).gameObject.SetActive(false);
			}
			print("third caset");
		}
		
		
		if(objectHightlighted > 0)
		{
			isAnyObject = true;
		}
		else
		{
			isAnyObject = false;
		}
		
		Time.timeScale = .3f;
	}
	
	void EnableHightlight(GameObject go){
		
	}
}
