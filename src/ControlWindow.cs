/*
 * OpenWindow activates the first child, and CloseWindow hands this object to the scene's
 * SetWindowID to destroy and reorder.
 */
using UnityEngine;

public class ControlWindow : MonoBehaviour {
	
	//When the window gets double clicked
	void OpenWindow(){
        gameObject.transform.GetChild(0).gameObject.SetActive(true);
	}
	
	void CloseWindow(){
		
		SetWindowID setWindowID = GameObject.FindObjectOfType(typeof(SetWindowID)) as SetWindowID;
		setWindowID.DestroyWindow(gameObject);		
	}
}
