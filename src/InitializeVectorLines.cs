using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaches to each connection both its plain and its connected vector line objects.
/// </summary>
public class InitializeVectorLines : MonoBehaviour {

	public List<NetworkViewIconInfo> networkViewButtons = new List<NetworkViewIconInfo>();
	bool initDone = false;
	void Start () {
		
	}
	
	void Update () {
	}
	
	
	void Init() {
		
		// Init is only called by name from elsewhere, if at all; Start and Update do nothing.
		networkViewButtons = this.GetComponent<NetworkViewLayout>().GetNetworkViewButtonsList();
		SetupLines(networkViewButtons);
		SetupConnectedLines(networkViewButtons);
	}
	
	
	/// <summary>
	/// This function goes through every Networkview button. For each existing connection it sets a
	/// list of attached visual lines.
	/// </summary>
	void SetupLines(List<NetworkViewIconInfo> nodeList) {
		
		
		var networkViewLines = GameObject.FindGameObjectWithTag("Networkview_VectorLines");
		
		// Walks the networkViewButtons field, not the nodeList argument, so Init must set the
		// field first.
		foreach (NetworkViewIconInfo currentNode in networkViewButtons) {
			foreach (ConnectionLineInfo connectionLine in currentNode.connectionsLinesInfo) {
				connectionLine.connectionsLines = GetVectorLineList(currentNode, connectionLine.connectors, networkViewLines);
			}
		}
	}
	
	void SetupConnectedLines(List<NetworkViewIconInfo> nodeList) {
		
		var networkViewLines = GameObject.FindGameObjectWithTag("Networkview_VectorLines_Connected");
		
		foreach (NetworkViewIconInfo currentNode in networkViewButtons) {
			foreach (ConnectionLineInfo connectionLine in currentNode.connectionsLinesInfo) {
				connectionLine.connectedConnectionLines = GetVectorLineList(currentNode, connectionLine.connectors, networkViewLines);
			}
		}
	}
	
	/// <summary>
	/// Walks connectors from the end back to index 1, pairing each with its previous one; e.g.
	/// connectors A, B, C give lines C-B and B-A, then start to C.
	/// </summary>
	List<GameObject> GetVectorLineList(NetworkViewIconInfo startNode, List<NetworkViewIconInfo> nodeList, GameObject vectorLines)
	{
		GameObject vectorLine;
		var vectorLineList = new List<GameObject>();
		for (int i = nodeList.Count - 1; i > 0; i--) {
			vectorLine = FindVectorLine(vectorLines, nodeList[i].gameObject, (nodeList[i-1].gameObject));	
			vectorLineList.Add(vectorLine);
		}
		
		// last one cannot be i-1 as logic above because zero				
		if (nodeList.Count > 0 && startNode.gameObject != nodeList[nodeList.Count-1].gameObject) {
			vectorLine = FindVectorLine(vectorLines, startNode.gameObject, (nodeList[nodeList.Count-1].gameObject));	
			vectorLineList.Add(vectorLine);
		}
		return vectorLineList;
	}
	
	/// <summary>
	/// Finds the vector line. A vector line is an object that has an origin and an end.
	/// </summary>
	/// <returns>
	/// The vector line.
	/// </returns>
	/// <param name='vectorLines'>
	/// Empty gameobject that cointains all SetOriginEnd components.
	/// </param>
	/// <param name='startNode'>
	/// Start node.
	/// </param>
	/// <param name='endNode'>
	/// End node.
	/// </param>
	GameObject FindVectorLine(GameObject vectorLines, GameObject startNode, GameObject endNode)
	{
		// A line matches in either direction, origin to end or end to origin.
		SetOriginEnd[] objects = vectorLines.transform.GetComponentsInChildren<SetOriginEnd>();
		foreach (SetOriginEnd currentObject in objects) {			
				// there is a direct connection between origin and end
				if (startNode == currentObject.origin && endNode == currentObject.end) {
					GameObject line = currentObject.gameObject;
					return line;	
			} 
			// the line runs the other way between these nodes
			else if (startNode == currentObject.end && endNode == currentObject.origin) {
					GameObject line = currentObject.gameObject;
					return line;
			}
		}
		// With no match a new empty GameObject is created in the scene and returned.
		return new GameObject();
	}
}
