/*
 * Centres the network view camera on the first PCHomenode in the layout's node list. Start hooks
 * the static CenterOnHacker to every finish-level-started event. OnEnable also runs it once in
 * single-player games that have already started. Center skips the search and centres on any node
 * it is given.
 */
using UnityEngine;
using System;

public class CenterOnNetworkviewNode : MonoBehaviour {
	
	private bool firstTimeCentered = false;
	
	// Use this for initialization
	void Start () {
	    MissionFlowManager.instance.FinishLevelStartedEvent += new MissionFlowManager.FinishLevelStartedHandler(CenterOnHacker);
	}
	
	// just for the first time. Other times we rely on the MC
	void OnEnable() {
		if(GameInfo.IsSingle() && MissionFlowManager.gameHasStarted && !firstTimeCentered) {
			CenterOnHacker();
			firstTimeCentered = true;
		}
	}
	
	static void CenterOnHacker() {
		NetworkViewIconInfo node = null;
		var networkViewButtons = NetworkViewLayout.instance.listNetworkNodes;
		for(int i = 0 ; i < networkViewButtons.Count ; ++i) {
			// Neighbour setup runs on each node scanned up to and including the home node. A
			// failure is logged so the scan still continues.
			try { NetworkViewLayout.instance.listNetworkNodes[i].SetCloseByNodes(); } catch(Exception e) { Debug.LogError(e); }
			if(networkViewButtons[i].type == NetWorkViewTypeIcons.PCHomenode ) {
				node = networkViewButtons[i];
				break;
			}
		}
		// If the list holds no home node, the camera stays where it is.
		if(node != null) {
			node.CenterNetworkViewCamera();
		}
	}
	
	public void Center(NetworkViewIconInfo node) {
		node.CenterNetworkViewCamera();
	}
}
