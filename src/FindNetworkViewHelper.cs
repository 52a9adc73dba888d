/*
 * Static lookups and graph helpers for the network view; most methods find scene objects by tag on
 * every call. The node list comes from NetworkViewLayout, which falls back to its static instance
 * when no object tagged NetworkviewLogic exists. Node fields such as distance, visited,
 * shortestPathVisited and previous act as shared scratch state for graph searches, which is why
 * the Reset and SetAll methods clear them between runs. The radius searches run one Dijkstra
 * search per target and read each result back from that node's distance field.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindNetworkViewHelper : MonoBehaviour {

	private GameObject _networkviewLogic;

	private void Awake() {

		_networkviewLogic 		= 	GameObject.FindGameObjectWithTag("NetworkviewLogic");
	}
	
	/// <summary>
	/// Linear scan that returns the first non-null icon whose GameObject tag equals the given tag,
	/// or null when none matches.
	/// </summary>
	public static NetworkViewIconInfo GetRelatedNetworkIcon(string interactableObjectTag) {
		
		List<NetworkViewIconInfo> icons = GetNetworkviewIconInfoList();
		
		for (int i=0; i < icons.Count; i++) {
			if (icons[i] != null)	{
				if (icons[i].tag == interactableObjectTag) {
					return icons[i];
				}
			}
		}
		
		return null;
	}


	public static void StabilizeCamera(bool isStable){
		
		GameObject camera = GameObject.FindGameObjectWithTag("NetworkViewCamera");
		
		if (camera != null) {
			camera.GetComponent<CameraNetworkView>().StabilizeCamera(isStable);
		}
	}

	/// <summary>
	/// Redraws a line from each node to each target in its connectionsLinesInfo, skipping lines
	/// that point back at the node itself. Because count restarts at 0 for every line, the last
	/// argument to ShowLines is 0 each time.
	/// </summary>
	public static void UpdateNetworkLines() {
		
		List<NetworkViewIconInfo> icons = GetNetworkviewLayout().GetNetworkViewButtonsList();
		
		for (int i=0; i < icons.Count; i++) {
			
			
			NetworkViewIconInfo icon = icons[i];
			for (int j=0; j < icon.connectionsLinesInfo.Count; j++) {
				ConnectionLineInfo connectionLine = icon.connectionsLinesInfo[j];
				
				NetworkViewIconInfo from = icon;
				
				NetworkViewIconInfo to = null;
				
				int count = 0;
				
				if (connectionLine.connectsTo.GetComponent<NetworkViewIconInfo>() != icon) {
					to = connectionLine.connectsTo.GetComponent<NetworkViewIconInfo>();
					count++;
					
					from.ShowLines(from, to, 0.0f, count-1);				
				}
			}
		}
	}

	/// <summary>
	/// Returns the connectors list of the first line from 'from' that ends at 'to', as the same
	/// list object. When no such line exists it returns a new empty list.
	/// </summary>
	public static List<NetworkViewIconInfo> GetConnectorsInBetween(NetworkViewIconInfo from, NetworkViewIconInfo to) {

		List<NetworkViewIconInfo> connectors = new List<NetworkViewIconInfo>();

		foreach (ConnectionLineInfo connectionLine in from.connectionsLinesInfo) {

			if (connectionLine.connectsTo.GetComponent<NetworkViewIconInfo>() == to) {
					connectors = connectionLine.connectors;
					break;
			}
		}
			
		return connectors;
	}
	
	/// <summary>
	/// Gives the stored length of the first matching line, or 0 when 'from' has no line to 'to'.
	/// GetLineDistance below gives the straight distance between the two transforms instead.
	/// </summary>
	public static float GetTotalLineDistance(NetworkViewIconInfo from, NetworkViewIconInfo to) {
		
		float distance = 0.0f;
		
		foreach (ConnectionLineInfo connectionLine in from.connectionsLinesInfo) {
			
			if (connectionLine.connectsTo.GetComponent<NetworkViewIconInfo>() == to) {
				distance = connectionLine.lineDistance;
				break;
			}
		}
		
		return distance;
	}
	
	public static float GetLineDistance(NetworkViewIconInfo from, NetworkViewIconInfo to) {
		return Vector3.Distance(from.transform.position, to.transform.position);
	}

	public static ConnectionLinesAnimation GetConnectionAnimation() {	
		return GameObject.FindGameObjectWithTag("NetworkviewLogic").GetComponent<ConnectionLinesAnimation>();
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes its maximum, so with 4 connections the index is 0
	/// to 3 and each neighbour is equally likely.
	/// </summary>
	public static NetworkViewIconInfo GetAdjacentNode(NetworkViewIconInfo node) {
		
		if (node.connections.Count > 0) {
			
			NetworkViewIconInfo randomAdjacentNode = node.connections[Random.Range(0, node.connections.Count)];
			return randomAdjacentNode;
		} else {
		
			Debug.LogError("We don't have any adjacent nodes.");	
		}
		
		return null;
	}


	public static NetworkViewLogic GetNetworkViewLogic() {
		
		return GameObject.FindGameObjectWithTag("ContextMenu").GetComponent<NetworkViewLogic>();
	}
	
	
	/// <summary>
	/// Only logs the type of each matching node; nothing is returned, and every match is logged.
	/// </summary>
	public static void FindNetworkNode(string ipAddress) {
		
		NetworkViewIPAddress[] nodes = GameObject.FindObjectsOfType(typeof(NetworkViewIPAddress)) as NetworkViewIPAddress[];
		
		for (int i=0; i < nodes.Length; i++) {
			if (nodes[i].ipAddress == ipAddress) {
				Debug.LogError("We found the ip address and it is: " +nodes[i].type.ToString());
			}
		}
	}
	
	/// <summary>
	/// Searches all NetworkViewIPAddress components in the scene on each call and returns the first
	/// exact string match, or null.
	/// </summary>
	public static NetworkViewIPAddress GetNetworkNode(string ipAddress) {
		
		NetworkViewIPAddress[] nodes = GameObject.FindObjectsOfType(typeof(NetworkViewIPAddress)) as NetworkViewIPAddress[];
		
		for (int i=0; i < nodes.Length; i++) {
			if (nodes[i].ipAddress == ipAddress) {
				
				return nodes[i];
			}
		}
		
		return null;
	}

	public static void ResetNetworkViewCollider() {

		GameObject popup = GameObject.FindGameObjectWithTag("ContextMenu");
		
		if (popup != null) {
			popup.collider.enabled = false;
			popup.collider.enabled = true;
		}	
	}
	
	/// <summary>
	/// Resolves the address through GetNetworkNode and returns the NetworkViewIconInfo on the same
	/// GameObject.
	/// </summary>
	public static NetworkViewIconInfo GetAttackedNetworkIconInfo(string ipAddress) {
		
		NetworkViewIPAddress networkIP = GetNetworkNode(ipAddress);
		
		NetworkViewIconInfo node = networkIP.gameObject.GetComponent<NetworkViewIconInfo>();
		
		return node;
	}




	public static GameObject GetAdmin() {
		
		return GameObject.FindGameObjectWithTag("Admin");
	}

	public static NetworkViewLayout GetNetworkviewLayout() {
		
		GameObject networkviewLogic = GameObject.FindGameObjectWithTag("NetworkviewLogic");

		// The component on the tagged object is preferred; NetworkViewLayout.instance is used only
		// when the tag lookup finds nothing.
		return networkviewLogic != null ? networkviewLogic.GetComponent<NetworkViewLayout>() : NetworkViewLayout.instance;
	}

	public static HomeNodesController GetHomeNodeCtrl() {

		GameObject go;

		// Uses the cached NetworkViewLogic instance when it is set and the tag search otherwise.
		// HomeNodesController is read from whichever object was chosen.
		if (NetworkViewLogic.instance == null) {
			go = GameObject.FindGameObjectWithTag("NetworkviewLogic");

		} else {
			go = NetworkViewLogic.instance.gameObject;
		}

		return go.GetComponent<HomeNodesController>();
	}
	
	public static List<NetworkViewIconInfo> GetNetworkviewIconInfoList() {	
		return GetNetworkviewLayout().GetNetworkViewButtonsList();
	}


	/// <summary>
	/// Of the connector and firewall neighbours exactly one depth level above the node, the nearest
	/// becomes closestConnector; with candidates at 5 and 3 units, the one at 3 wins. If no
	/// neighbour qualifies, closestConnector is left as it was, and the starting value of 1000000
	/// accepts only candidates nearer than that.
	/// </summary>
	public static void SetClosestConnector(NetworkViewIconInfo node) {

		float distance = 1000000.0f;
		
		for (int i=0; i < node.connections.Count; i++) {
		
			NetworkViewIconInfo connection = node.connections[i];
			
			if (connection.type == NetWorkViewTypeIcons.Connector || connection.type == NetWorkViewTypeIcons.Firewall) {
		
				if (connection.depthNetworkView == (node.depthNetworkView - 1)){ // get previous  
					if (Mathf.Abs(Vector3.Distance(connection.transform.position, node.transform.position)) < distance) {
						node.closestConnector = connection.gameObject;
						distance = Mathf.Abs(Vector3.Distance(connection.gameObject.transform.position, node.transform.position));
					}
				}
			}
		}
	}
	
	public static void SetAllDistanceTo(float value) {
		
		foreach (NetworkViewIconInfo node in GetNetworkviewLayout().GetNetworkViewButtonsList()) {
			node.distance = value;
		}
	}
	
	/// <summary>
	/// These resets walk the full buttons list rather than the visible list that the radius
	/// searches use.
	/// </summary>
	public static void ResetShortestPathVisitedNodes() {
		
		foreach (NetworkViewIconInfo node in GetNetworkviewLayout().GetNetworkViewButtonsList()) {
			node.shortestPathVisited = false;
			node.previous = null;
		}
	}
	
	public static void ResetVisitedNodes() {
		
		foreach (NetworkViewIconInfo node in GetNetworkviewLayout().GetNetworkViewButtonsList()) {
			node.visited = false;
		}
	}
	
	public static void ResetConnectionVisitedNodes() {
		
		foreach (NetworkViewIconInfo node in GetNetworkviewLayout().GetNetworkViewButtonsList()) {
			node.connectionVisited = false;
		}
	}


	/// <summary>
	/// Gets all nodes within a radius of the node. This include gates, e.g. this also checks beyond the gate.
	/// </summary>
	/// <returns>The nodes within radius.</returns>
	/// <param name="_currentNode">_current node.</param>
	/// <param name="radius">Radius.</param>
	public static List<NetworkViewIconInfo> GetNodesWithinRadius(NetworkViewIconInfo _currentNode, int radius) {
		
		List<NetworkViewIconInfo> duplicateList = new List<NetworkViewIconInfo>(GetNetworkviewLayout().GetVisibleNetworkViewButtonsList());
		List<NetworkViewIconInfo> nodesWithinRadius = new List<NetworkViewIconInfo>();
		Dictionary<NetworkViewIconInfo, int> distancePerNode = new Dictionary<NetworkViewIconInfo, int>();
		
		
		for (int i=0; i < duplicateList.Count; i++) {
			if (_currentNode != duplicateList[i]) {
				// Each target's distance field is read right after its own search. The float is
				// truncated to int, so 2.9 becomes 2 and passes a radius of 2.
				GraphAlgorithms.ShortestPathDijkstra_RadiusSearch(_currentNode, duplicateList[i]);
				distancePerNode[duplicateList[i]] = (int)duplicateList[i].distance;
			}
		}
		
		foreach (NetworkViewIconInfo node in distancePerNode.Keys) {
			// Keeps only nodes within the radius that have no remote modem. _currentNode is never
			// included because the loop above skips it.
			if (distancePerNode[node] <= radius && !node.HasRemoteModem && !nodesWithinRadius.Contains(node)) {
				nodesWithinRadius.Add(node);
			}
		}
		
		return nodesWithinRadius;
	}

	/// <summary>
	/// Gets all nodes within radius, excluding gate in a dictionary. e.g. this cannot pass beyond gate
	/// </summary>
	/// <returns>The all nodes within radius.</returns>
	/// <param name="islandDictionary">Island dictionary.</param>
	/// <param name="_currentNode">_current node.</param>
	/// <param name="radius">Radius.</param>
	public static List<NetworkViewIconInfo> GetNodesWithinRadius(List<NetworkViewIconInfo> islandDictionary, NetworkViewIconInfo _currentNode, int radius) {

		List<NetworkViewIconInfo> nodesWithinRadius = new List<NetworkViewIconInfo>();
		
		// Works like the overload above, but the candidates are the visible nodes that the layout
		// returns for the given list.
		List<NetworkViewIconInfo> duplicateList = new List<NetworkViewIconInfo>(GetNetworkviewLayout().GetVisibleNetworkViewButtonsList(islandDictionary));
		Dictionary<NetworkViewIconInfo, int> distancePerNode = new Dictionary<NetworkViewIconInfo, int>();
		
		for (int i=0; i < duplicateList.Count; i++) {
			if (_currentNode != duplicateList[i]) {
				GraphAlgorithms.ShortestPathDijkstra_RadiusSearch(_currentNode, duplicateList[i]);
				distancePerNode[duplicateList[i]] = (int)duplicateList[i].distance;
			}
		}
		
		foreach (NetworkViewIconInfo node in distancePerNode.Keys) {
			if (distancePerNode[node] <= radius && !node.HasRemoteModem && !nodesWithinRadius.Contains(node)) {
				nodesWithinRadius.Add(node);
			}
		}
		
		return nodesWithinRadius;
	}
	
}
