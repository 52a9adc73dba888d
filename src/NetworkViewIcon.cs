using UnityEngine;
using System.Collections.Generic;

public class NetworkViewIcon{
	/// Type of network, Top Level, Second Level, ...
	public int group;
	/// Unique ID of this network
	public string id;
	/// inmediate parent ID of this network
	public string inmediateParentId;
	/// Parent object
	public GameObject parentGameobject;
	/// type of the network
	public NetWorkViewTypeIcons type;
	/// position of this network
	public Vector2 position;
	/// List of direct connections going outside
	public List<string> inmediateConnectionsIDs;
	/// List of direct connections including the parent
	public List <string> trueInmediateConnectionsIDs;
	/// List of direct connections going outside as network view gameobjects
	public List<GameObject> inmediateNetworkViewButtons;
	
	
	//Data used to be drawn in the network view
	/// Unique tag
	public string tag;
	/// name of the network
	public string userName;
	/// displayName name on the network
	public string displayName;
	/// Last admin account that logged in this network 
	public string adminAccount;
	/// Which camera will watch this network
	public string cameraLocation;
	/// Does this network hold the remote modem?
	public bool hasRemoteModem;
	/// Is this the admin starting node?
	public bool isAdminStart;
	
	/// All the connections coming from this network, they can be outside 
	public List<NetworkViewIconInfo> connections;
	/// Indirect connections going in to this current node
	public List<NetworkViewIconInfo> connectors;
	/// Relative point connection start and end pairs, relative to the position of this network view button
	public List<PairOriginEndingPoint>  connectionsPaths;
	/// All connections in the health state
	public List<GameObject> allConnections;
	
	/// <summary>
	/// isHomeNode is stored as hasRemoteModem.
	/// </summary>
	public NetworkViewIcon(string id, string parentId, NetWorkViewTypeIcons type, Vector2 position, List<string> inmediateConnectionsIDs, string tag, string userName, string displayName, string adminAccount, string cameraLocation, bool isHomeNode, List<PairOriginEndingPoint> connectionsPaths, bool isAdminStart, int group){
		inmediateNetworkViewButtons = new List<GameObject>();
		this.id = id;
		this.inmediateParentId = parentId;
		this.type = type;
		this.position = position;
		this.inmediateConnectionsIDs = inmediateConnectionsIDs;
		this.tag = tag;
		this.userName = userName;
		this.displayName = displayName;
		this.adminAccount = adminAccount;
		this.cameraLocation = cameraLocation;
		this.hasRemoteModem = isHomeNode;
		this.connectionsPaths = connectionsPaths;
		this.isAdminStart = isAdminStart;
		this.group = group;
		connections =  new List<NetworkViewIconInfo>();
		allConnections =  new List<GameObject>();
		connectors = new List <NetworkViewIconInfo>();
		trueInmediateConnectionsIDs = new List<string>();
		// A copy of inmediateConnectionsIDs, so adding the parent id leaves the outgoing list as it is.
		trueInmediateConnectionsIDs.AddRange(this.inmediateConnectionsIDs);
		// The parent id is added even when it is null.
		trueInmediateConnectionsIDs.Add(inmediateParentId);
	}
}
