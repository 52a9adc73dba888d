using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Size and corner points of the network graph; dimensions are stored as given, not derived from
/// min and max.
/// </summary>
public struct NetworkViewBounds {
	/// <summary>
	/// The physical dimensions of the graph.
	/// </summary>
	public Vector2 dimensions;

	/// <summary>
	/// The min point of the graph (left down)
	/// </summary>
	public Vector2 min;

	/// The max point of the graph (right up).
	///
	public Vector2 max;

	public NetworkViewBounds (Vector2 dim, Vector2 min, Vector2 max)
	{
		dimensions = dim;
		this.min = min;
		this.max = max;
	}


	public override string ToString ()
	{
		return string.Format (@"[NetworkViewBounds] dimensions: " + dimensions.x + ", " + dimensions.y +
		                      " min point " + min.x + ", " + min.y + 
		                      " max point " + max.x + ", " + max.y);
	}
}
#region EDGES INFO CLASSES

/// <summary>
/// A target node and the node list of one path leading to it.
/// </summary>
public class NetworkViewPathsTo {
	public NetworkViewIconInfo target;
	public List<NetworkViewIconInfo> path;

	public NetworkViewPathsTo (NetworkViewIconInfo target, List<NetworkViewIconInfo> path)
	{
		this.target = target;
		this.path = path;
	}
}


/// <summary>
/// All stored paths from one node, one entry per target.
/// </summary>
public class NetworkViewPaths {
	public NetworkViewIconInfo currentNode;
	public List<NetworkViewPathsTo> pathStack;

	public NetworkViewPaths (NetworkViewIconInfo currentNode, List<NetworkViewPathsTo> pathStack)
	{
		this.pathStack = pathStack;
		this.currentNode = currentNode;
	}
}

/// <summary>
/// The nodes found at one radius from a node.
/// </summary>
public class NetworkViewNodesRadiusAux {
	public int radius;
	public List<NetworkViewIconInfo> nodesInRadius;

	public NetworkViewNodesRadiusAux (int radius, List<NetworkViewIconInfo> nodesInRadius)
	{
		this.radius = radius;
		this.nodesInRadius = nodesInRadius;
	}

}

/// <summary>
/// Nodes around one node, grouped by radius.
/// </summary>
public class NetworkViewNodesRadius {
	public NetworkViewIconInfo currentNode;
	public List<NetworkViewNodesRadiusAux> radiusList;

	public NetworkViewNodesRadius (NetworkViewIconInfo currentNode, List<NetworkViewNodesRadiusAux> radiusList)
	{
		this.currentNode = currentNode;
		this.radiusList = radiusList;
	}
}

#endregion
