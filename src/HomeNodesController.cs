using UnityEngine;
using System.Collections.Generic;


public class HomeNodesController : MonoBehaviour {

	/// <summary>
	/// Empty constructor.
	/// </summary>
	public HomeNodesController() {
		
	}
}

/// <summary>
/// Class that holds all the Home Nodes, their connection list and their connected to Homem Nodes.
/// </summary>
public class HomeNodeInfo {
	// The home node
	public NetworkViewIconInfo homeNode; 
	// all the nodes connected to the HomeNode
	public List<NetworkViewIconInfo> connectionList; 
	// All the home nodes connected to this Home Node;
	public List<NetworkViewIconInfo> connectedHomeNodeList;
	
	public HomeNodeInfo(NetworkViewIconInfo homeNode, List<NetworkViewIconInfo> connectionList, List<NetworkViewIconInfo> connectedHomeNodeList){
		this.homeNode = homeNode;
		this.connectionList = connectionList;
		this.connectedHomeNodeList =  connectedHomeNodeList;
	}
	
	/// <summary>
	/// Compares references, not contents: two instances with equal but separate lists are not
	/// equal.
	/// </summary>
	public bool Equals(HomeNodeInfo other) {
		return this.homeNode == other.homeNode && this.connectionList == other.connectionList
				&& this.connectedHomeNodeList == other.connectedHomeNodeList;
	}
}
