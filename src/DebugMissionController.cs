/*
 * Publishes a static instance and keeps the admin object from FindNetworkViewHelper active unless
 * deactivateAdmin is set. Awake applies the flag once, and Update re-enables the object whenever
 * it is inactive while the flag is off.
 */
using UnityEngine;

public class DebugMissionController : MonoBehaviour {

	public static DebugMissionController instance;
	private bool debugToggle;
	public bool deactivateAdmin;
	public bool deactivatedSuspiciousMeter;
	private GameObject admin;

	// Use this for initialization
	void Awake () {
		instance = this;
		this.admin = FindNetworkViewHelper.GetAdmin();
		this.admin.SetActive(!this.deactivateAdmin);
	}

	void Update(){
		if(!instance.deactivateAdmin && !admin.activeSelf){
			admin.SetActive (true);
		}
	}

	public bool IsDebugging(){
		return this.debugToggle;
	}
}
