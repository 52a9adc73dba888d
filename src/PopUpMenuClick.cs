/*
 * Caches the NetworkViewLogic found on the object tagged ContextMenu when it awakes.
 */
using UnityEngine;

public class PopUpMenuClick : MonoBehaviour {

	NetworkViewLogic networkLogic;

	void Awake(){
		networkLogic = GameObject.FindGameObjectWithTag("ContextMenu").GetComponent<NetworkViewLogic>();
	}

	void OnClick(){

	}
}
