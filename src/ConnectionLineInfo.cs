using UnityEngine;
using System.Collections.Generic;

[System.Serializable]

public class ConnectionLineInfo
{
	/// The connected line distance.
	public float			lineDistance;
	/// The connects to.
	public GameObject		connectsTo;
	public List <NetworkViewIconInfo> connectors;
	/// List of connection lines
	public List <GameObject> connectionsLines;
	/// List of connected connection lines
	public List <GameObject> connectedConnectionLines;

	/// <summary>
	/// Initializes a new instance of the <see cref="ConnectionLineInfo"/> class.
	/// </summary>
	/// <param name='connections'>
	/// Connections.
	/// </param>
	public ConnectionLineInfo(GameObject connections, List <NetworkViewIconInfo> connectors, List <GameObject> connectionsLines, List <GameObject> connectedConnectionLines)
	{
		this.connectsTo = connections;
		this.connectors = connectors;
		this.connectionsLines = connectionsLines;
		this.connectedConnectionLines = connectedConnectionLines;
		lineDistance = 0;
	}
	
	/// <summary>
	/// Duplicates are ignored, so each connector appears at most once in the chain.
	/// </summary>
	public void AddConnector(NetworkViewIconInfo listNetworkbuttons)
	{
		if(!connectors.Contains(listNetworkbuttons))
			connectors.Add(listNetworkbuttons);
	}
	
	/// <summary>
	/// Calculates the network view line distance.
	/// </summary>
	/// <param name='a'>
	/// Network view A.
	/// </param>
	/// <param name='b'>
	/// Network view B.
	/// </param>
	public void CalculateLineDistance(NetworkViewIconInfo a, NetworkViewIconInfo b)
	{
		// The length is measured on the base line set, so it is the same whatever state the link
		// is drawn in.
		GameObject vectorLines = GameObject.FindGameObjectWithTag("Networkview_VectorLines");
		List<VectorLineDistance> vectorLineList = ConnectionLinesAnimation.GetVectorLineList(a, b, vectorLines);
		float totalDistance = ConnectionLinesAnimation.GetTotalDistance(vectorLineList);
		// Rounded to two decimals, so a total of 12.3456 is stored as 12.35.
		lineDistance = (float)System.Math.Round(totalDistance, 2);
	}
}
