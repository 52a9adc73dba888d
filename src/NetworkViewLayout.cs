/*
 * Builds and serves the hacker network view. GenerateNetworkViewIcons instantiates one button per
 * parsed icon under a "_Nodes" root, links the buttons through connector and firewall nodes, draws
 * the link lines with Vectrosity, and groups nodes into islands seeded from Domain nodes; the
 * private Generate*Information methods bake per-node radius and shortest-path tables to XML under
 * Resources. At runtime Awake loads those baked XML files for the current scene, Initialize picks
 * the home node, and remote-access state is kept in step across players through SyncRemoteAccess
 * RPCs. The static instance, listNetworkNodes and IslandNodesDictionary are the shared state the
 * other methods read. Graph searches mark nodes through graphProperties colors and reuse
 * graphStack, so both must be reset before each search.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

using UnityEngine;

using Vectrosity;
using Object = UnityEngine.Object;

/// <summary>
/// Photon.MonoBehaviour supplies the photonView through which the remote-access RPCs are sent;
/// Awake stores this component in the static instance, so the last one awakened is the one other
/// code reaches.
/// </summary>
public class NetworkViewLayout : Photon.MonoBehaviour
{
    /// <summary>
    /// Nodes that currently have remote access, in the order they were added; SyncRemoteAccess
    /// applies every add and remove here, so each client ends up with the same list.
    /// </summary>
    public List<NetworkViewIconInfo> RemoteModemList;
    /// <summary>
    /// Raised from SyncRemoteAccess once for each node newly added to RemoteModemList; a node
    /// already in the list does not raise it again.
    /// </summary>
    public event RemoveModemAddedHandler RemoteModemAdded;
    public delegate void RemoveModemAddedHandler(NetworkViewIconInfo node);

	public GameObject buttonNetworView;
	public GameObject buttonNetworViewCamera;
    public GameObject buttonNetworViewDoor;
    public GameObject buttonNetworViewFirewall;
    public GameObject buttonNetworViewFirewallLock;
	public GameObject nodesParent;
	public Camera currentCamera;

	public float networkLineThickness = 7f;

	/// <summary>
	/// Flat list of line endpoints filled by SetupConnectionsPointList: entries 2k and 2k+1 are the
	/// start and end of one link, which is how DrawVectorLine reads them.
	/// </summary>
	public List<PairVectorGameObject> linesNetworkView;

	public UIPanel networkViewPanel;
	/// <summary>
	/// Set true at the end of GetNetworkViewInfo, after every node, connection and line has been
	/// built.
	/// </summary>
	[HideInInspector]
	public bool networkInitializationDone;
	/// <summary>
	/// Every instantiated node in creation order; GenerateNetworkViewIcons replaces it, Awake only
	/// checks that it is non-empty before loading baked data, and lookups by id here are linear
	/// scans over it.
	/// </summary>
	public List<NetworkViewIconInfo> listNetworkNodes;

	public Material disconnectedLine;
	public Material connectedLine;
	public Material crackedLine;

	/// <summary>
	/// Set in Awake; SyncRemoteAccess reads RemoteModemList through it.
	/// </summary>
	public static NetworkViewLayout instance;

	private GameObject buttonsRootGO;
	private GameObject popupMenu;
	
	/// <summary>
	/// Created empty by GenerateNetworkViewIcons and exposed through the GetNetworkView...Line
	/// getters; DrawVectorLine appends to crackedVectorLine.
	/// </summary>
	private List<VectorLine> disconnectedVectorLine;
	private List<VectorLine> crackedVectorLine;
	private List<VectorLine> connectedVectorLine;
		
	/// <summary>
	/// Holds the nodes on the current PathDepthFirstSearch branch; cleared before each search so a
	/// previous search leaves nothing behind.
	/// </summary>
	private Stack<NetworkViewIconInfo> graphStack;
	private Stack<NetworkViewIconInfo> connectedStack;

	private List<NetworkViewIconInfo> showList = new List<NetworkViewIconInfo>();	
	private List<NetworkViewIconInfo> connectorsTemp;
	
	/// <summary>
	/// Count of nodes that are neither Connector nor Firewall, computed once in
	/// InitiateNetworkView.
	/// </summary>
	private int _amountOfVissibleNodes;

	private bool firstTimeopened;
	
	public int AmountOfVissibleNodes
	{
		get { return _amountOfVissibleNodes; }
	}

	//Baked Information
    /////////////////////

    public List<NetworkViewNodesRadius> NetworkViewNodesRadiusList;
    /// <summary>
    /// Baked per-node shortest paths, built by GeneratePathsInformation and written out by
    /// GeneratePathsXML; the XML read back in Awake has the same layout.
    /// </summary>
    public List<NetworkViewPaths> NetworkViewPathsList;
    
    /// <summary>
    /// Largest radius computed by GetAdminNodesnRadiusDictionary (radii 1 to 5);
    /// GenerateRadiusInformation stores the radii below it, 1 to 4.
    /// </summary>
    int maxSearchRadius = 5;
    /// <summary>
    /// Filled by GenerateNetworkViewIcons before any node is created, because
    /// InitializeNetworkViewIcon hands it to each node.
    /// </summary>
    private static Dictionary<string, string> _localizationDict;
	
    NetworkViewIconInfo _initialHomeNode;  // contains the original homeNode of the player

	public NetworkViewIconInfo HomeNode
	{
		get { return _initialHomeNode; }
	}

    //Baked Information
    string pathXMLs = "BakedInfoNV/";    
    /// <summary>
    /// Radius table read from Resources in Awake; stays null until then, and stays null if Awake
    /// skips loading because listNetworkNodes is empty.
    /// </summary>
    XmlDocument radiusXMLInfo;
    public XmlDocument RadiusXmlInfo {
        get {
            return radiusXMLInfo;
        }
    }
    /// <summary>
    /// Shortest-path table read from Resources in Awake, following the same null-until-loaded rule
    /// as radiusXMLInfo.
    /// </summary>
    XmlDocument pathsXMLInfo;
    public XmlDocument PathsXmlInfo {
        get {
            return pathsXMLInfo;
        }
    }
    GameObject dragPanel; 

	/// <summary>
	/// Runs before Start and Initialize; the tag lookups need the tagged camera and menu objects to
	/// exist in the scene, and the baked XML files for the current scene must be present whenever
	/// nodes exist.
	/// </summary>
	private void Awake() {
		instance = this;
		//find the network view camera
		currentCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera").camera;
		buttonsRootGO = GameObject.FindGameObjectWithTag("ContextMenu");
		popupMenu = GameObject.FindGameObjectWithTag("PopUpMenuNetwork");
        dragPanel = GameObject.FindGameObjectWithTag("ContextMenu");
		
	    RemoteModemList = new List<NetworkViewIconInfo>();
        
        // With no nodes there is nothing to look up in the baked files, so loading is skipped and
        // an error is logged instead.
        if (listNetworkNodes.Count > 0)
	    {
            LoadRadiusInformation();
            LoadPathsInformation();
        }
        else
        {
            Debug.LogError("Error: Networkview list is empty");
        }
	}

    /// <summary>
    /// Island index to the nodes in that island, built by GenerateNVIslands; the keys run from 0 to
    /// Count-1, which the radius and path builders rely on when they index it by loop counter.
    /// </summary>
    public Dictionary<int, List<NetworkViewIconInfo>> IslandNodesDictionary;

	/// <summary>
	/// Sizes the panel once on start; GetNetworkViewInfo sizes it again after the nodes and lines
	/// are built.
	/// </summary>
	public void Start()
	{
		 GetNetworkViewSize();
	}

	/// <summary>
	/// Picks the home node: nodes compute their close-by nodes in list order, the first PCHomenode
	/// found becomes HomeNode and gains remote access, and the loop stops there. Pass
	/// notLoadingTheGame false when restoring a saved game so the hacker is not moved to the home
	/// node.
	/// </summary>
	public void Initialize(bool notLoadingTheGame = true)
	{
        // These levels are excluded from network view setup; OnEnable uses the same check.
        if (GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString())
        {
            return;
        }

        for (int i = 0; i < listNetworkNodes.Count; i++)
        {
            listNetworkNodes[i].SetCloseByNodes();
            if (listNetworkNodes[i].type == NetWorkViewTypeIcons.PCHomenode)
            {
                _initialHomeNode = listNetworkNodes[i];
                AddRemoteAccess(_initialHomeNode);

                if (notLoadingTheGame)
                {
                    PlaceOnIntialHomeNode();
                }
                break;
            }
        }
	}

	/// <summary>
	/// Relies on Initialize having set HomeNode first; both the hacker icon and CurrentHackerNode
	/// are pointed at it.
	/// </summary>
	public void PlaceOnIntialHomeNode()
	{
		//place hacker on home position
		HackersControls.instance.hacker.GetComponent<ShowHackerIcon>().PlaceHacker(HomeNode);
		HackersControls.instance.CurrentHackerNode = HomeNode;
	}

    /// <summary>
    /// PhotonTargets.All includes this client, so the local list changes through the same
    /// SyncRemoteAccess path as every other player's.
    /// </summary>
    public void AddRemoteAccess(NetworkViewIconInfo icon)
    {
        photonView.RPC("SyncRemoteAccess", PhotonTargets.All, icon.id, true);
    }

    public void RemoveRemoteAccess(NetworkViewIconInfo icon)
    {
        photonView.RPC("SyncRemoteAccess", PhotonTargets.All, icon.id, false);
    }

    /// <summary>
    /// Applies an add or remove for the node with the given id on this client. Adds are ignored for
    /// nodes already listed, so the accessPoint activation, the RemoteModemAdded event and the
    /// pulse happen once per node; removes just drop the node from the list. Any exception is
    /// logged rather than thrown back into the RPC dispatch.
    /// </summary>
    [RPC]
    public void SyncRemoteAccess(string iconId, bool trueIfAdd)
    {
        try
        {
            // Linear search by id; yields null when no node has that id.
            NetworkViewIconInfo selectedNode = listNetworkNodes.FirstOrDefault(n => n.id == iconId);

            if (trueIfAdd)
            {
                if (!NetworkViewLayout.instance.RemoteModemList.Contains(selectedNode))
                {
                    RemoteModemList.Add(selectedNode);
                    selectedNode.accessPoint.SetActive(true);
                    if (RemoteModemAdded != null)
                    {
                        RemoteModemAdded(selectedNode);
                    }
                    selectedNode.KeepPulsingFor(3f);
                }
            }
            else
            {
                // Removing a node that is not listed leaves the list unchanged.
                RemoteModemList.Remove(selectedNode);
            }

			// Checked after both adds and removes: once six or more nodes are listed, a client in
			// the MC role unlocks the Uplink achievement, so for example the sixth add triggers
			// it.
			if (RemoteModemList != null && RemoteModemList.Count >= 6 && GameInfo.gameRole == GameRole.MC)
			{
				SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
				if (steamAchievements)
				{
					steamAchievements.UnlockAchievement(SteamStatsAndAchievements.Achievement.Uplink);
				}
			}
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Replays every current remote-access node to one player as adds; that player's Contains check
    /// makes any node it already has a no-op.
    /// </summary>
    public void SyncAllRemoteAccess(PhotonPlayer player)
    {
        foreach (NetworkViewIconInfo rm in RemoteModemList)
        {
            photonView.RPC("SyncRemoteAccess", player, rm.id, true);
        }
    }

	/// <summary>
	/// Rebuilds the whole network view: removes the old node root, creates a fresh one under the
	/// ContextMenu object, resets all working lists, builds the nodes and lines, then groups nodes
	/// into islands. Island building runs last, once every node and its connection lists exist.
	/// </summary>
	public void GenerateNetworkViewIcons(bool generatedFromEditor = false)
	{
		_localizationDict = LocalizationNetworkViewIcons.GetLocalizationDictionary();

		// delete all children if there is some
		if (GameObject.Find("_Nodes") != null)
			DestroyImmediate(nodesParent);

		// create new _Nodes
		nodesParent = new GameObject("_Nodes");
		// The new root is reset to identity under ContextMenu so that node transforms are
		// expressed directly in that object's space.
		nodesParent.transform.parent = GameObject.FindGameObjectWithTag("ContextMenu").transform;
		nodesParent.transform.localPosition = Vector3.zero;
		nodesParent.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		nodesParent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		currentCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera").camera;
		buttonsRootGO = GameObject.FindGameObjectWithTag("ContextMenu");

		// Fresh lists are required here: DrawVectorLine indexes vectorLine by pair number and
		// assumes it starts empty, and the searches assume empty stacks.
		disconnectedVectorLine = new List<VectorLine>();
		crackedVectorLine = new List<VectorLine>();
		connectedVectorLine = new List<VectorLine>();
		
		graphStack = new Stack<NetworkViewIconInfo>();		
		connectedStack = new Stack<NetworkViewIconInfo>();
		connectorsTemp = new List<NetworkViewIconInfo>();
		listNetworkNodes = new List<NetworkViewIconInfo>();

		InitiateNetworkView();
		// Close-by nodes are computed only after every node exists, so each node can see all the
		// others.
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
            listNetworkNodes[i].SetCloseByNodes();
		}

        GenerateNVIslands();
	}

    private void GenerateNVIslands()
    {
        List<NetworkViewIconInfo> domainNodes = new List<NetworkViewIconInfo>();
        for (int i = 0; i < listNetworkNodes.Count; i++)
        {
            if (listNetworkNodes[i].type == NetWorkViewTypeIcons.Domain)
            {
                domainNodes.Add(listNetworkNodes[i]);
            }
        }
        IslandNodesDictionary = new Dictionary<int, List<NetworkViewIconInfo>>();
        // Without a Domain node, every node goes into island 0 as one group and an error is
        // logged.
        if (domainNodes.Count == 0)
        {
            IslandNodesDictionary[0] = listNetworkNodes;
            Debug.LogError("ERROR: There are no domain nodes in the networkview");
        } else
        {
            for (int i = 0; i < domainNodes.Count; i++)
            {
                IslandNodesDictionary[i] = new List<NetworkViewIconInfo>();
                string nodesIdInIsland = string.Empty;
                Queue<NetworkViewIconInfo> expandedNodes = new Queue<NetworkViewIconInfo>();
                // Each Domain node seeds a traversal, and every node it reaches gets islandNumber
                // i. A node reachable from two Domain nodes ends up in both lists and keeps the
                // later island number.
                GraphAlgorithms.TraverseDFSRecursiveAllLegalNodes(domainNodes[i], expandedNodes);
                foreach (NetworkViewIconInfo item in expandedNodes)
                {
                    item.islandNumber = i;
                    nodesIdInIsland += item.id + "|";
                }
                // Ids are joined with '|' and split back apart, then mapped to nodes in
                // listNetworkNodes; ids with no matching node add nothing.
                IslandNodesDictionary[i] = GetNetworkViewNodesFromIds(nodesIdInIsland.Split('|').ToList());
            }
        }
    }

    /// <summary>
    /// Maps ids to nodes by linear search, keeping the id list's order and taking the first node
    /// with each id; an id matched by no node is skipped, and a repeated id adds the node again.
    /// </summary>
    private List<NetworkViewIconInfo> GetNetworkViewNodesFromIds(List<string> nodeIdsInRadius)
    {
        List<NetworkViewIconInfo> nodesInNetworkView = new List<NetworkViewIconInfo>();
        for (int i = 0; i < nodeIdsInRadius.Count; i++)
        {
            for (int j = 0; j < listNetworkNodes.Count; j++)
            {
                NetworkViewIconInfo node = listNetworkNodes[j];
                if ((listNetworkNodes[j].id == nodeIdsInRadius[i]))
                {
                    nodesInNetworkView.Add(node);
                    break;
                }
            }
        }
        return nodesInNetworkView;
    }

    /// <summary>
    /// Bakes shortest paths: for every non-connector, non-firewall node, it lists the path to each
    /// other such node, then saves them with GeneratePathsXML. Targets are skipped when they are
    /// the node itself, a connector, a firewall, or absent from the node's inner dictionary because
    /// they lie outside its island.
    /// </summary>
    private void GeneratePathsInformation()
    {
        Dictionary<NetworkViewIconInfo, Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>>> SPDictionary = GetPathFromNodeToNodeDictionary();
        NetworkViewPathsList = new List<NetworkViewPaths>();
        foreach (NetworkViewIconInfo currentNode in SPDictionary.Keys)
        {

            NetworkViewPaths currentNodePathList = new NetworkViewPaths(currentNode, new List<NetworkViewPathsTo>());
            foreach (int islandKey in IslandNodesDictionary.Keys)
            {
                List<NetworkViewIconInfo> nvNodes = IslandNodesDictionary[islandKey];
                for (int j = 0; j < nvNodes.Count; j++)
                {
                    NetworkViewIconInfo currentpathNode = nvNodes[j];
                    if ((currentpathNode == currentNode) || (currentpathNode.type == NetWorkViewTypeIcons.Connector) || (currentpathNode.type == NetWorkViewTypeIcons.Firewall) || (!SPDictionary[currentNode].ContainsKey(currentpathNode))) continue;
                    // The stack is copied with ToList, which enumerates a Stack<T> from top to
                    // bottom, so the stored path follows that order.
                    currentNodePathList.pathStack.Add(new NetworkViewPathsTo((currentpathNode), SPDictionary[currentNode][currentpathNode].ToList<NetworkViewIconInfo>()));
                }
            }
            NetworkViewPathsList.Add(currentNodePathList);
        }
        GeneratePathsXML();
    }

    /// <summary>
    /// Writes &lt;Nodes&gt;&lt;Node id=...&gt;&lt;PathsTo
    /// id=target&gt;id|id|...|&lt;/PathsTo&gt;&lt;/Node&gt;&lt;/Nodes&gt;, with every id in a path
    /// followed by '|'; a failing Save throws to the caller.
    /// </summary>
    private void GeneratePathsXML()
    {
        XmlDocument doc = new XmlDocument();
        //Incluir en el XML cabecera con version y codificacion
        XmlNode docNode1 = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        doc.AppendChild(docNode1);

        XmlNode sNode = doc.CreateElement("Nodes");
        doc.AppendChild(sNode);
        for (int i = 0; i < NetworkViewPathsList.Count; i++)
        {
            string id = NetworkViewPathsList[i].currentNode.id;
            XmlNode node = doc.CreateElement("Node");
            XmlAttribute ida = doc.CreateAttribute("id"); //**CREATE
            ida.Value = id;
            node.Attributes.Append(ida);
            sNode.AppendChild(node);
            for (int j = 0; j < NetworkViewPathsList[i].pathStack.Count; j++)
            {
                string path = string.Empty;
                for (int k = 0; k < NetworkViewPathsList[i].pathStack[j].path.Count; k++)
                {
                    path += NetworkViewPathsList[i].pathStack[j].path[k].id;
                    path += "|";
                }
                XmlNode pathsTo = doc.CreateElement("PathsTo");
                XmlAttribute px = doc.CreateAttribute("id"); //**CREATE
                px.Value = NetworkViewPathsList[i].pathStack[j].target.id;
                pathsTo.Attributes.Append(px);

                pathsTo.AppendChild(doc.CreateTextNode(path));
                node.AppendChild(pathsTo);
            }
        }
        string lowerCase = MiscUtils.GetSceneName();
        // The file name is prefixed with the scene name, giving "<scene>_NVBakedInfoPaths.xml"
        // under Resources/BakedInfoNV.
        string filenameXML = lowerCase + "_NVBakedInfoPaths.xml";
        string pathInAssetsFolder = "Assets/Resources/" + pathXMLs + filenameXML;
        doc.Save(pathInAssetsFolder);
    }

    /// <summary>
    /// Bakes per-node radius lists from GetAdminNodesnRadiusDictionary and saves them with
    /// GenerateRadiusXML.
    /// </summary>
    private void GenerateRadiusInformation()
    {
        Dictionary<NetworkViewIconInfo, Dictionary<int, List<NetworkViewIconInfo>>> adminNodesnRadiusDictionary = GetAdminNodesnRadiusDictionary();
        NetworkViewNodesRadiusList = new List<NetworkViewNodesRadius>();
        foreach (NetworkViewIconInfo element in adminNodesnRadiusDictionary.Keys)
        {
            NetworkViewNodesRadius currentNodeRadiusList = new NetworkViewNodesRadius(element, new List<NetworkViewNodesRadiusAux>());
            // i runs from 1 to maxSearchRadius - 1, so with maxSearchRadius 5 the entries are
            // radii 1, 2, 3 and 4; the radius-5 lists computed earlier are not stored.
            for (int i = 1; i < maxSearchRadius; i++)
            {
                currentNodeRadiusList.radiusList.Add(new NetworkViewNodesRadiusAux(i, adminNodesnRadiusDictionary[element][i].ToList<NetworkViewIconInfo>()));
            }

            NetworkViewNodesRadiusList.Add(currentNodeRadiusList);
        }
        GenerateRadiusXML();
    }

    /// <summary>
    /// Writes &lt;Nodes&gt;&lt;Node id=...&gt;&lt;Radius
    /// radius=r&gt;id|id|...|&lt;/Radius&gt;&lt;/Node&gt;&lt;/Nodes&gt;; a failed Save is caught
    /// and logged.
    /// </summary>
    private void GenerateRadiusXML()
    {
        XmlDocument doc = new XmlDocument();
        //Incluir en el XML cabecera con version y codificacion
        XmlNode docNode1 = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        doc.AppendChild(docNode1);

        XmlNode sNode = doc.CreateElement("Nodes");
        doc.AppendChild(sNode);
        for (int i = 0; i < NetworkViewNodesRadiusList.Count; i++)
        {
            string id = NetworkViewNodesRadiusList[i].currentNode.id;
            XmlNode node = doc.CreateElement("Node");
            XmlAttribute ida = doc.CreateAttribute("id"); //**CREATE
            ida.Value = id;
            node.Attributes.Append(ida);
            sNode.AppendChild(node);
            for (int j = 0; j < NetworkViewNodesRadiusList[i].radiusList.Count; j++)
            {
                string nodes = string.Empty;
                for (int k = 0; k < NetworkViewNodesRadiusList[i].radiusList[j].nodesInRadius.Count; k++)
                {
                    nodes += NetworkViewNodesRadiusList[i].radiusList[j].nodesInRadius[k].id;
                    nodes += "|";
                }
                XmlNode radius = doc.CreateElement("Radius");
                XmlAttribute rad = doc.CreateAttribute("radius"); //**CREATE
                // radiusList[0] holds radius 1, so j + 1 restores the radius number; for example,
                // j = 2 writes radius="3".
                rad.Value = (j + 1).ToString();
                radius.Attributes.Append(rad);

                radius.AppendChild(doc.CreateTextNode(nodes));
                node.AppendChild(radius);
            }
        }
        string lowerCase = MiscUtils.GetSceneName();

        try
        {
            string filenameXML = lowerCase + "_NVBakedInfo.xml";
            string pathInAssetsFolder = "Assets/Resources/" + pathXMLs + filenameXML;

            doc.Save(pathInAssetsFolder);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Resources.Load takes a path relative to a Resources folder without the extension, so this
    /// reads the file GenerateRadiusXML saved for this scene. If the asset is missing, Load returns
    /// null and reading its text throws, which stops Awake at this point.
    /// </summary>
    private void LoadRadiusInformation()
    {
        string filenameXML = MiscUtils.GetSceneName() + "_NVBakedInfo";
        string pathInResources = pathXMLs + filenameXML;
        TextAsset xmlTextFile = Resources.Load<TextAsset>(pathInResources);
        radiusXMLInfo = new XmlDocument();
        RadiusXmlInfo.LoadXml(xmlTextFile.text);
    }
    /// <summary>
    /// Same loading rule as LoadRadiusInformation, applied to the file GeneratePathsXML saves.
    /// </summary>
    private void LoadPathsInformation()
    {
        string filenameXML = MiscUtils.GetSceneName() + "_NVBakedInfoPaths";
        string pathInResources = pathXMLs + filenameXML;
        TextAsset xmlTextFile = Resources.Load<TextAsset>(pathInResources);
        pathsXMLInfo = new XmlDocument();
        PathsXmlInfo.LoadXml(xmlTextFile.text);
    }

	/// <summary>
	/// Parses the icon list, shifts positions so the smallest x and y become the origin,
	/// instantiates one node per icon, counts the visible nodes, then builds connections and lines.
	/// </summary>
	private void InitiateNetworkView()
    {
	    var viewParser = new NetworkViewIconParser();
        var list = viewParser.ListIcons;        

        // The minimums are truncated to int before use. Example: icons at (120.7, 40) and (300,
        // 15.2) give minx 120 and miny 15, so they move to (0.7, 25) and (180, 0.2).
        int minx = 1000000;
        int miny = 1000000;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].position.x < minx)
            {
                minx = (int)list[i].position.x;
            }
            if (list[i].position.y < miny)
            {
                miny = (int)list[i].position.y;
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            list[i].position = new Vector2(list[i].position.x - minx, list[i].position.y - miny);
        }

        // Nodes are added in parse order, which fixes the index order used everywhere through
        // listNetworkNodes.
        for (int i = 0; i < list.Count; i++)
        {
            NetworkViewIconInfo networkViewIcon = InitializeNetworkViewIcon(list[i], nodesParent);
			listNetworkNodes.Add(networkViewIcon);	
		}

		// Counted after all nodes exist so the filter sees the full list.
		_amountOfVissibleNodes = GetVisibleNetworkViewButtonsList().Count;
		GetNetworkViewInfo();
    }

    /// <summary>
    /// Chooses a prefab and a type-specific info component for each icon type. Door, Firewall and
    /// FirewallLock have their own prefabs, and the rest use buttonNetworView. Door, Alarm and PC
    /// nodes also get SendMessageToTacticalMap, while PCHomenode and any type without a case get
    /// the base NetworkViewIconInfo.
    /// </summary>
    private NetworkViewIconInfo InitializeNetworkViewIcon(NetworkViewIcon icon, GameObject nodesParent)
    {
        GameObject networkView = null;

        switch (icon.type)
        {
            case NetWorkViewTypeIcons.Door:
                networkView = (GameObject)Instantiate(buttonNetworViewDoor, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoDoor networkViewDoorScript = (NetworkViewIconInfoDoor)networkView.AddComponent(typeof(NetworkViewIconInfoDoor));
                networkView.AddComponent(typeof(SendMessageToTacticalMap));
                break;
            case NetWorkViewTypeIcons.Alarm:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoAlarm networkViewAlarmScript = (NetworkViewIconInfoAlarm)networkView.AddComponent(typeof(NetworkViewIconInfoAlarm));
                networkView.AddComponent(typeof(SendMessageToTacticalMap));
                break;
            case NetWorkViewTypeIcons.Printer:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoPrinter networkViewPrinterScript = (NetworkViewIconInfoPrinter)networkView.AddComponent(typeof(NetworkViewIconInfoPrinter));
                break;
            case NetWorkViewTypeIcons.Domain:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoDomain networkViewDomainScript = (NetworkViewIconInfoDomain)networkView.AddComponent(typeof(NetworkViewIconInfoDomain));
                break;
            case NetWorkViewTypeIcons.Firewall:
                networkView = (GameObject)Instantiate(buttonNetworViewFirewall, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoFirewall networkViewFirewallScript = (NetworkViewIconInfoFirewall)networkView.AddComponent(typeof(NetworkViewIconInfoFirewall));
                break;
            case NetWorkViewTypeIcons.FirewallLock:
                networkView = (GameObject)Instantiate(buttonNetworViewFirewallLock, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoFirewallLock networkViewFirewallLockScript = (NetworkViewIconInfoFirewallLock)networkView.AddComponent(typeof(NetworkViewIconInfoFirewallLock));
                break;
            case NetWorkViewTypeIcons.PC:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoPC networkViewPCScript = (NetworkViewIconInfoPC)networkView.AddComponent(typeof(NetworkViewIconInfoPC));
                networkView.AddComponent(typeof(SendMessageToTacticalMap));
                break;
            case NetWorkViewTypeIcons.PCOff:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoPCOff networkViewPCOffScript = (NetworkViewIconInfoPCOff)networkView.AddComponent(typeof(NetworkViewIconInfoPCOff));
                break;
            case NetWorkViewTypeIcons.Server:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoServer networkViewServerScript = (NetworkViewIconInfoServer)networkView.AddComponent(typeof(NetworkViewIconInfoServer));
                break;
            case NetWorkViewTypeIcons.Lights:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoLight networkViewLightScript = (NetworkViewIconInfoLight)networkView.AddComponent(typeof(NetworkViewIconInfoLight));
                break;
            case NetWorkViewTypeIcons.Connector:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoConnector networkViewConnectorScript = (NetworkViewIconInfoConnector)networkView.AddComponent(typeof(NetworkViewIconInfoConnector));
                break;
            case NetWorkViewTypeIcons.PressureControl:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoPressureControl networkViewPressureControlScript = (NetworkViewIconInfoPressureControl)networkView.AddComponent(typeof(NetworkViewIconInfoPressureControl));
                break;
            case NetWorkViewTypeIcons.Power:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                NetworkViewIconInfoTransformer networkViewTransformerScript = (NetworkViewIconInfoTransformer)networkView.AddComponent(typeof(NetworkViewIconInfoTransformer));
                break;
            case NetWorkViewTypeIcons.PCHomenode:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                networkView.AddComponent<NetworkViewIconInfo>();
                break;
            default:
                networkView = (GameObject)Instantiate(buttonNetworView, Vector3.zero, Quaternion.Euler(Vector3.zero));
                networkView.AddComponent(typeof(NetworkViewIconInfo));
                break;
        }

        if (icon.type != NetWorkViewTypeIcons.Door) // Door passwords are generated later
        {
            // PasswordGeneration must sit on this same object; non-door passwords are generated
            // before the icon data is applied.
            GetComponent<PasswordGeneration>().GeneratePassword(icon, networkView);
        }

		// The node is parented first and its local transform reset afterwards, so it starts at the
		// root's origin with unit scale.
		networkView.transform.parent = nodesParent.transform;
		networkView.transform.localPosition = Vector3.zero;
		networkView.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		networkView.transform.localRotation = Quaternion.Euler(Vector3.zero);
		networkView.transform.parent = nodesParent.transform;

        // GetComponent<NetworkViewIconInfo> also returns the derived component added in the
        // switch, so every case is handled the same way from here on.
        NetworkViewIconInfo networkViewInfo = networkView.GetComponent<NetworkViewIconInfo>();
        networkViewInfo.InitSprites();
        networkViewInfo.localizedDateDic = _localizationDict;
        networkViewInfo.UpdateIcon(icon);

        // The node's PhotonView observes the info component itself with reliable delta-compressed
        // sync, which needs a PhotonView on the prefab.
        networkViewInfo.photonView.synchronization = ViewSynchronization.ReliableDeltaCompressed;
        networkViewInfo.photonView.ObservedComponents.Add(networkViewInfo);

        // Door passwords come after UpdateIcon, so the icon data is already applied to the node
        // when they are generated.
        if (icon.type == NetWorkViewTypeIcons.Door)
        {
            GetComponent<PasswordGeneration>().GenerateDoorPassword(icon, networkView);
        }

        return networkViewInfo;
    }

    /// <summary>
    /// Walks door nodes in list order, setting each related keypad it meets back to Normal, and
    /// stops at the door whose keypad is secKeyPad, copying that keypad's code into the door's
    /// NetworkViewIPAddress password. Doors after the match keep their keypad state, and if no door
    /// matches, no password changes.
    /// </summary>
    public void AssignPasswordToDoors(SecurityKeyPad secKeyPad)
    {
        for (int i = 0; i < listNetworkNodes.Count; i++)
        {
            // Unity's null comparison skips destroyed node entries.
            if (listNetworkNodes[i] && listNetworkNodes[i].type == NetWorkViewTypeIcons.Door)
            {
                SecurityKeyPad relatedKeypad = (SecurityKeyPad)listNetworkNodes[i].GetRelatedInteractableObject();
                if (relatedKeypad != null)
                {
                    relatedKeypad.currentKeyPadState = SecurityKeyPad.SecurityKeyPadStates.Normal;
                    if (relatedKeypad == secKeyPad)
                    {
                        listNetworkNodes[i].GetComponent<NetworkViewIPAddress>().password = relatedKeypad.keypadCode;
                        break;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Reads the dictionary fresh on each call rather than returning _localizationDict.
	/// </summary>
	public static Dictionary<string, string> GetLocalizationDict()
	{
		return LocalizationNetworkViewIcons.GetLocalizationDictionary();
	}

	/// <summary>
	/// Builds the graph and the lines in stages. First come per-node connector and connection
	/// discovery and an anchor choice for each direct link, then allConnections, then one
	/// ConnectionLineInfo per logical connection, then a search that fills in each one's
	/// connectors, and finally the line drawing. Each stage reads what the earlier one wrote, so
	/// their order must stay.
	/// </summary>
	private void GetNetworkViewInfo()
	{
		linesNetworkView = new List<PairVectorGameObject>();

		List<PairOriginEndingPoint> pairOriginEndList = new List<PairOriginEndingPoint>();
		List<PairOriginEndingGameObject> pairOriginEndGameObjects = new List<PairOriginEndingGameObject>();
		List<PairOriginEndingPoint_GameObject> pairDictionary = new List<PairOriginEndingPoint_GameObject>();
		List<NetworkViewIconInfo> linksTo = new List<NetworkViewIconInfo>();

		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			linksTo = new List<NetworkViewIconInfo>();
			// The helper sets the node's closest connector; connections are then followed through
			// up to eight levels of connector and firewall nodes.
			FindNetworkViewHelper.SetClosestConnector(listNetworkNodes[i]);
			SetImmediateConnection(i, listNetworkNodes[i], 8);
			SetConnectorNames(listNetworkNodes[i]);

			// Direct links only: the nodes whose id is in this node's immediate connection ids.
			linksTo = GetLinks(i, listNetworkNodes);
			for (int j = 0; j < linksTo.Count; j++)
			{
				Vector3 originClosest = Vector3.zero;
				Vector3 endClosest = Vector3.zero;
				Vector3 transformOriginIO = listNetworkNodes[i].position;
				Vector3 transformEndIO = linksTo[j].position;
				// Anchors are chosen by relative position with a 1-unit dead zone: a horizontal
				// difference is tested first, then a vertical one, and otherwise the
				// output-to-input fallback is used. Example: origin (10, 50) and link (10.5, 20)
				// differ by only 0.5 in x, so the vertical branch joins the origin's input to the
				// link's output.
				if (transformOriginIO.x > transformEndIO.x && Mathf.Abs(transformOriginIO.x - transformEndIO.x) > 1)
				{
					RightToLeftPair(i, linksTo, j, pairOriginEndList, pairOriginEndGameObjects, pairDictionary);
				}
				else
					if (transformOriginIO.x < transformEndIO.x && Mathf.Abs(transformOriginIO.x - transformEndIO.x) > 1)
				{
					LeftoToRightPair(i, linksTo, j, pairOriginEndList, pairOriginEndGameObjects, pairDictionary);
				}
				else
						if (transformOriginIO.y > transformEndIO.y && Mathf.Abs(transformOriginIO.y - transformEndIO.y) > 1)
				{
					originClosest = listNetworkNodes[i].input.transform.position;
					endClosest = linksTo[j].output.transform.position;

					PairOriginEndingPoint_GameObject pair = new PairOriginEndingPoint_GameObject();
					PairOriginEndingPoint_GameObject pair2 = new PairOriginEndingPoint_GameObject();

					pair.vec = new PairOriginEndingPoint(endClosest, originClosest);
					pair.go = new PairOriginEndingGameObject(linksTo[j].gameObject, listNetworkNodes[i].gameObject);

					pair2.vec = new PairOriginEndingPoint(originClosest, endClosest);
					pair2.go = new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject);

					// Adds the forward pair only when neither direction is already present in
					// pairDictionary.
					if (!pairDictionary.Contains(pair) && !pairDictionary.Contains(pair2))
					{
						pairDictionary.Add(pair2);
					}

					linksTo[j].outputSprite.enabled = true;
					listNetworkNodes[i].inputSprite.enabled = true;
				}
				else
				{
					// Reached when the nodes are within 1 unit horizontally and the origin's y is
					// not more than 1 greater than the link's, which includes nodes at the same
					// position.
					originClosest = listNetworkNodes[i].output.transform.position;
					endClosest = linksTo[j].input.transform.position;

					PairOriginEndingPoint_GameObject pair = new PairOriginEndingPoint_GameObject();
					PairOriginEndingPoint_GameObject pair2 = new PairOriginEndingPoint_GameObject();

					pair.vec = new PairOriginEndingPoint(endClosest, originClosest);
					pair.go = new PairOriginEndingGameObject(linksTo[j].gameObject, listNetworkNodes[i].gameObject);

					pair2.vec = new PairOriginEndingPoint(originClosest, endClosest);
					pair2.go = new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject);

					if (!pairDictionary.Contains(pair) && !pairDictionary.Contains(pair2))
					{
						pairDictionary.Add(pair2);
					}

					linksTo[j].inputSprite.enabled = true;
					listNetworkNodes[i].outputSprite.enabled = true;
				}
			}
		}

		// allConnections must be complete for every node before any search runs, so this is a
		// separate pass.
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			SetAllConnections(i, listNetworkNodes[i]);
		}

		// One ConnectionLineInfo per logical connection; its connectors are replaced by the search
		// pass below.
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			for (int j = 0; j < listNetworkNodes[i].connections.Count; j++)
			{
				List<NetworkViewIconInfo> connectors = GetConnectorsBetween(listNetworkNodes[i], listNetworkNodes[i].connections[j]);
				ConnectionLineInfo connectionLineInfo = new ConnectionLineInfo(listNetworkNodes[i].connections[j].gameObject, connectors, null, null);
				// Self entries are skipped because the connector recursion can lead back to the
				// starting node through a connector that lists it.
				if (listNetworkNodes[i].gameObject != listNetworkNodes[i].connections[j].gameObject)
				{
					listNetworkNodes[i].connectionsLinesInfo.Add(connectionLineInfo);
				}
			}
		}

		// Each logical connection gets its own depth-first search from its start node to its
		// target, passing through connectors and firewalls only.
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			for (int j = 0; j < listNetworkNodes[i].connections.Count; j++)
			{
				// Colors persist on every node between searches, so without this reset any node
				// blackened by an earlier search would be skipped.
				ResetGraphColorToAllNetworkButtons();
				graphStack.Clear();
				PathDepthFirstSearch(listNetworkNodes, listNetworkNodes[i], listNetworkNodes[i], listNetworkNodes[i].connections[j]);		
			}
		}
		// Flattens the deduplicated links into endpoint pairs; any earlier "Cracked Lines" object
		// is then removed before drawing.
		SetupConnectionsPointList(linesNetworkView, pairDictionary);
		GameObject toDestroyCracked = GameObject.Find("Cracked Lines");
		if (GameObject.Find("Cracked Lines") != null) DestroyImmediate(toDestroyCracked);
		// All links are drawn in the cracked state with the crackedLine material, and their parent
		// is pushed 20 units along local z.
		if (linesNetworkView.Count > 0)
		{
			DrawVectorLine(linesNetworkView, "MyCrackedLine", crackedLine, ref crackedVectorLine, "Networkview_VectorLines_Cracked", "Cracked Lines", false, 20);
		}

		// Marks setup as complete, then resizes the panel to fit the new content.
		networkInitializationDone = true;		
		GetNetworkViewSize();
	}

	/// <summary>
	/// Each time the object is enabled outside these levels, the access points and the network view
	/// collider are reset.
	/// </summary>
	private void OnEnable()
	{
        if (GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString())
        {
            return;
        }

        ResetHomesNodes();
	}

	private void ResetHomesNodes()
	{
		GetComponent<AddNetworkAccessPoint>().ResetAccessPoints();
        FindNetworkViewHelper.ResetNetworkViewCollider();
	}

    /// <summary>
    /// Sets every node back to White, the unvisited color for PathDepthFirstSearch.
    /// </summary>
    private void ResetGraphColorToAllNetworkButtons()
    {
        for (int i = 0; i < listNetworkNodes.Count; i++)
        {                        
            listNetworkNodes[i].graphProperties.graphColor = GraphColor.White;
        }
    }

	public List<NetworkViewIconInfo> GetNetworkViewButtonsList()
	{
		return listNetworkNodes;
	}

	/// <summary>
	/// The nodes shown to the player: everything except Connector and Firewall nodes, in list
	/// order, returned as a new list on each call.
	/// </summary>
	public List<NetworkViewIconInfo> GetVisibleNetworkViewButtonsList()
	{
		var filterNodeList = from node in listNetworkNodes
							 where node.type != NetWorkViewTypeIcons.Connector
							 where node.type != NetWorkViewTypeIcons.Firewall
							 select node;

		return filterNodeList.ToList();
	}

	/// <summary>
	/// Applies the same filter to a caller-supplied list.
	/// </summary>
	public List<NetworkViewIconInfo> GetVisibleNetworkViewButtonsList(List<NetworkViewIconInfo> listNodes)
	{
		var filterNodeList = from node in listNodes
							 where node.type != NetWorkViewTypeIcons.Connector
							 where node.type != NetWorkViewTypeIcons.Firewall
							 select node;

		return filterNodeList.ToList();
	}

	public List<VectorLine> GetNetworkViewConnectedLine()
	{
		return connectedVectorLine;
	}

	public List<VectorLine> GetNetworkViewCrackedLine()
	{
		return crackedVectorLine;
	}

	public List<VectorLine> GetNetworkViewDisconnectedLine()
	{
		return disconnectedVectorLine;
	}

	public Camera GetCurrentCamera()
	{
		return currentCamera;
	}

	/// <summary>
	/// Returns a new empty list and clears connectorsTemp; the connectors stored on each
	/// ConnectionLineInfo are set afterwards by PathDepthFirstSearch.
	/// </summary>
	private List<NetworkViewIconInfo> GetConnectorsBetween(NetworkViewIconInfo node, NetworkViewIconInfo connectedTo)
	{
		List<NetworkViewIconInfo> connectors = new List<NetworkViewIconInfo>();
		connectorsTemp.Clear();

		return connectors;
	}
	
	private void SetImmediateConnectionLine(int index, NetworkViewIconInfo startingNode, NetworkViewIconInfo endNode)
	{
		NetworkViewIcon networkViewIcon = listNetworkNodes[index].NetworkIcon;

		for (int i = 0; i < networkViewIcon.trueInmediateConnectionsIDs.Count; i++)
		{
			for (int j = 0; j < networkViewIcon.allConnections.Count; j++)
			{
				GameObject goAllConnections = networkViewIcon.allConnections[j];
				NetworkViewIconInfo goAllConnectionsInfo = goAllConnections.GetComponent<NetworkViewIconInfo>();
				NetworkViewIcon root = goAllConnectionsInfo.NetworkIcon;
				if (root != networkViewIcon && root.id == networkViewIcon.trueInmediateConnectionsIDs[i])
				{
					goAllConnections.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor = GraphColor.Black;
					goAllConnections.GetComponent<NetworkViewIconInfo>().graphProperties.GraphTime = 1;
				}
			}
		}
	}

	private void ConPathDepthFirstSearch(List<NetworkViewIconInfo> listNetworkButtons, NetworkViewIconInfo startNode, NetworkViewIconInfo node, NetworkViewIconInfo goalNode)
	{
		node.graphProperties.graphColor = GraphColor.Gray;
		if (!node.isConnector())
		{
			connectedStack.Push(node);
		}

		if (node == goalNode)
		{
			showList = connectedStack.Distinct().ToList();
			return;
		}
        foreach (GameObject connection in node.allConnections)
        {
            {
				//Add Connectors as a graph
                if (!connection.GetComponent<NetworkViewIconInfo>().isConnector() || (connection.GetComponent<NetworkViewIconInfo>() == goalNode))
                {
                    if (connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor == GraphColor.White)
                    {
                        NetworkViewIconInfo nodeComponent = connection.GetComponent<NetworkViewIconInfo>();

                        if (nodeComponent.graphProperties.graphColor == GraphColor.White)
                        {
                            connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor = GraphColor.Black;
                            if (!connectedStack.Contains(connection.GetComponent<NetworkViewIconInfo>()))
                            {
                                connectedStack.Push(connection.GetComponent<NetworkViewIconInfo>());

                            }
                            Debug.LogError(connectedStack.Count);
                            PathDepthFirstSearch(listNetworkButtons, startNode, nodeComponent, goalNode);
                            if (connectedStack.Count > 0)
                            {
                                connectedStack.Pop();
                            }
                        }
                        else
                        {
                            connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor = GraphColor.Red;
                        }
                    }
                }
            }
        }

		if (connectedStack.Count > 0)
			connectedStack.Pop();
	}
	
	/// <summary>
	/// Depth-first search from node toward goalNode that passes only through Connector and Firewall
	/// nodes, plus the goal itself. A node turns Gray when entered and Black when queued from a
	/// neighbour, and any neighbour that is not White is not visited again. On reaching the goal,
	/// the distinct nodes on graphStack become the connectors of startNode's ConnectionLineInfo for
	/// that goal.
	/// </summary>
	private void PathDepthFirstSearch(List<NetworkViewIconInfo> listNetworkButtons, NetworkViewIconInfo startNode, NetworkViewIconInfo node, NetworkViewIconInfo goalNode)
	{
		node.graphProperties.graphColor = GraphColor.Gray;
		if (((Component)node).GetComponent<NetworkViewIconInfo>().NetworkIcon.type == NetWorkViewTypeIcons.Connector
			|| ((Component)node).GetComponent<NetworkViewIconInfo>().NetworkIcon.type == NetWorkViewTypeIcons.Firewall)
		{
			graphStack.Push(node);
		}

		if (node == goalNode)
		{
			foreach (ConnectionLineInfo connectionLineInfo in startNode.connectionsLinesInfo)
			{
				if (connectionLineInfo.connectsTo == goalNode.gameObject)
				{					
					// The goal is reached at most once per search, because it is blackened when
					// first queued and later visits require White; Distinct drops any node pushed
					// twice.
					connectionLineInfo.connectors = graphStack.Distinct().ToList();
				}
			}
			return;
		}

		foreach (GameObject connection in node.allConnections)
		{			
			if (connection.GetComponent<NetworkViewIconInfo>().NetworkIcon.type == NetWorkViewTypeIcons.Connector
				|| connection.GetComponent<NetworkViewIconInfo>().NetworkIcon.type == NetWorkViewTypeIcons.Firewall
				|| (connection.GetComponent<NetworkViewIconInfo>() == goalNode))
			{
				//Add Connectors as a graph
				if (connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor == GraphColor.White)
				{
					NetworkViewIconInfo nodeComponent = connection.GetComponent<NetworkViewIconInfo>();
					if (nodeComponent.graphProperties.graphColor == GraphColor.White)
					{
						connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor = GraphColor.Black;
						if (!graphStack.Contains(connection.GetComponent<NetworkViewIconInfo>()))
						{
							graphStack.Push(connection.GetComponent<NetworkViewIconInfo>());
						}
						PathDepthFirstSearch(listNetworkButtons, startNode, nodeComponent, goalNode);

						if (graphStack.Count > 0)
						{
							graphStack.Pop();
						}
					} else
					{
						connection.GetComponent<NetworkViewIconInfo>().graphProperties.graphColor = GraphColor.Red;
					}
				}
			}
		}

		if (graphStack.Count > 0)
			graphStack.Pop();
	}

	/// <summary>
	/// Fills the node's allConnections with the GameObjects of its immediate connections and of its
	/// parent, skipping itself and duplicates; these are the edges PathDepthFirstSearch walks.
	/// </summary>
	private void SetAllConnections(int index, NetworkViewIconInfo nodeToAdd)
	{
		NetworkViewIcon networkViewIcon = listNetworkNodes[index].NetworkIcon;
		for (int i = 0; i < networkViewIcon.inmediateConnectionsIDs.Count; i++)
		{
			for (int j = 0; j < listNetworkNodes.Count; j++)
			{
				NetworkViewIcon root = listNetworkNodes[j].NetworkIcon;
				if (root != networkViewIcon && root.id == networkViewIcon.inmediateConnectionsIDs[i])
				{
					if (!nodeToAdd.NetworkIcon.allConnections.Contains(listNetworkNodes[j].transform.gameObject))
					{
						nodeToAdd.NetworkIcon.allConnections.Add(listNetworkNodes[j].transform.gameObject);
					}
				}
			}
		}
		for (int j = 0; j < listNetworkNodes.Count; j++)
		{			
			NetworkViewIcon root = listNetworkNodes[j].NetworkIcon;
			if (root != networkViewIcon && root.id == networkViewIcon.inmediateParentId)
			{
				if (!nodeToAdd.NetworkIcon.allConnections.Contains(listNetworkNodes[j].transform.gameObject))
				{
					nodeToAdd.NetworkIcon.allConnections.Add(listNetworkNodes[j].transform.gameObject);
				}
			}
		}
	}

	private void SetConnectorNames(NetworkViewIconInfo currentNode)
	{
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			SetNameToConnectorGO(currentNode);
		}
	}

	/// <summary>
	/// Follows connector and firewall chains from the node at index, collecting every connector it
	/// meets into nodeToAdd.connectors and every ordinary node it reaches into
	/// nodeToAdd.NetworkIcon.connections. nodeToAdd stays the same through the recursion, so nodes
	/// beyond connectors count as its direct connections. Example: A -&gt; C1 -&gt; C2 -&gt; B
	/// gives A the connectors C1 and C2 and the connection B.
	/// </summary>
	private void SetImmediateConnection(int index, NetworkViewIconInfo nodeToAdd, int depth)
	{
		// depth limits the recursion: when called with 8, the start node and up to seven chained
		// connectors have their ids read, and a connector found at the last level is recorded but
		// not expanded.
		if (depth == 0) return;

		NetworkViewIcon networkViewIcon = listNetworkNodes[index].NetworkIcon;
		for (int i = 0; i < networkViewIcon.inmediateConnectionsIDs.Count; i++)
		{
			for (int j = 0; j < listNetworkNodes.Count; j++)
			{
				NetworkViewIcon root = listNetworkNodes[j].NetworkIcon;
				if (root != networkViewIcon && root.id == networkViewIcon.inmediateConnectionsIDs[i])
				{
					if (root.type == NetWorkViewTypeIcons.Connector || root.type == NetWorkViewTypeIcons.Firewall)
					{
						if (!nodeToAdd.connectors.Contains(listNetworkNodes[j]))
						{
							nodeToAdd.connectors.Add(listNetworkNodes[j]);
						}
						SetImmediateConnection(j, nodeToAdd, depth - 1);
					}

					// Ordinary nodes become connections once each; connector and firewall nodes
					// never enter connections in this method.
					if (!nodeToAdd.NetworkIcon.connections.Contains(listNetworkNodes[j]) 
									&& listNetworkNodes[j].type != NetWorkViewTypeIcons.Connector
									&& listNetworkNodes[j].type != NetWorkViewTypeIcons.Firewall)
					{
						nodeToAdd.NetworkIcon.connections.Add(listNetworkNodes[j]);
					}
					else
					{
						if (!nodeToAdd.NetworkIcon.connections.Contains(listNetworkNodes[j]))
						{
							if (listNetworkNodes[j].type == NetWorkViewTypeIcons.Connector || listNetworkNodes[j].type == NetWorkViewTypeIcons.Firewall)
							{
								if (!nodeToAdd.connectors.Contains(listNetworkNodes[j]))
								{
									nodeToAdd.connectors.Add(listNetworkNodes[j]);
								}
							}
						}						
					}				
				}
			}
		}
	}

	private void DeactivatePopUpMenu()
	{
		popupMenu.SetActive(false);
	}
	
	/// <summary>
	/// Returns the nodes whose id appears in the immediate connection ids of the node at index, in
	/// list order and each once; ids that match no node are ignored.
	/// </summary>
	private List<NetworkViewIconInfo> GetLinks(int index, List<NetworkViewIconInfo> listNetworkbuttons)
	{
		List<NetworkViewIconInfo> LinksTo = new List<NetworkViewIconInfo>();
		for (int i = 0; i < listNetworkbuttons.Count; i++)
		{
			foreach (string iD in listNetworkbuttons[index].NetworkIcon.inmediateConnectionsIDs)
			{
				if (iD == listNetworkbuttons[i].id)
					if (!LinksTo.Contains(listNetworkbuttons[i]))
					{
						LinksTo.Add(listNetworkbuttons[i]);
					}
			}
		}
		return LinksTo;
	}

	/// <summary>
	/// Used when the origin's x exceeds the link's by more than 1: the line joins the origin's
	/// rightIO anchor to the link's leftIO anchor, and both anchor sprites are shown.
	/// </summary>
	private void RightToLeftPair(int i, List<NetworkViewIconInfo> linksTo, int j, List<PairOriginEndingPoint> pairOriginEndList,
											List<PairOriginEndingGameObject> pairOriginEndGameObjects, List<PairOriginEndingPoint_GameObject> pairDictionary)
	{
		Vector3 originClosest = listNetworkNodes[i].rightIO.transform.position;
		Vector3 endClosest = linksTo[j].leftIO.transform.position;
		pairOriginEndList.Add(new PairOriginEndingPoint(originClosest, endClosest));

		linksTo[j].leftIOSprite.enabled = true;
		listNetworkNodes[i].rightIOSprite.enabled = true;

		pairOriginEndGameObjects.Add(new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject));

		PairOriginEndingPoint_GameObject pair = new PairOriginEndingPoint_GameObject();
		PairOriginEndingPoint_GameObject pair2 = new PairOriginEndingPoint_GameObject();

		pair.vec = new PairOriginEndingPoint(endClosest, originClosest);
		pair.go = new PairOriginEndingGameObject(linksTo[j].gameObject, listNetworkNodes[i].gameObject);

		pair2.vec = new PairOriginEndingPoint(originClosest, endClosest);
		pair2.go = new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject);

		if (!pairDictionary.Contains(pair) && !pairDictionary.Contains(pair2))
		{
			pairDictionary.Add(pair2);
		}
	}

	/// <summary>
	/// Mirror of RightToLeftPair for an origin more than 1 unit to the left of the link: it joins
	/// the origin's leftIO to the link's rightIO.
	/// </summary>
	private void LeftoToRightPair(int i, List<NetworkViewIconInfo> linksTo, int j, List<PairOriginEndingPoint> pairOriginEndList,
												List<PairOriginEndingGameObject> pairOriginEndGameObjects, List<PairOriginEndingPoint_GameObject> pairDictionary)
	{
		Vector3 originClosest = listNetworkNodes[i].leftIO.transform.position;
		Vector3 endClosest = linksTo[j].rightIO.transform.position;
		pairOriginEndList.Add(new PairOriginEndingPoint(originClosest, endClosest));
		pairOriginEndGameObjects.Add(new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject));

		PairOriginEndingPoint_GameObject pair = new PairOriginEndingPoint_GameObject();
		PairOriginEndingPoint_GameObject pair2 = new PairOriginEndingPoint_GameObject();

		pair.vec = new PairOriginEndingPoint(endClosest, originClosest);
		pair.go = new PairOriginEndingGameObject(linksTo[j].gameObject, listNetworkNodes[i].gameObject);
		pair2.vec = new PairOriginEndingPoint(originClosest, endClosest);
		pair2.go = new PairOriginEndingGameObject(listNetworkNodes[i].gameObject, linksTo[j].gameObject);

		if (!pairDictionary.Contains(pair) && !pairDictionary.Contains(pair2))
		{
			pairDictionary.Add(pair2);
		}

		linksTo[j].rightIOSprite.enabled = true;
		listNetworkNodes[i].leftIOSprite.enabled = true;
	}

	/// <summary>
	/// Flattens each pair into two consecutive entries, origin then end, so DrawVectorLine can read
	/// entries i and i+1 as one line.
	/// </summary>
	private static void SetupConnectionsPointList(List<PairVectorGameObject> linesNetworkView, List<PairOriginEndingPoint_GameObject> pairOriginEndList)
	{
		foreach (PairOriginEndingPoint_GameObject pair in pairOriginEndList)
		{
			PairVectorGameObject pairVectorGameObjectOrigin = new PairVectorGameObject();
			pairVectorGameObjectOrigin.vec = pair.vec.origin;
			pairVectorGameObjectOrigin.go = pair.go.origin;

			PairVectorGameObject pairVectorGameObjectEnd = new PairVectorGameObject();
			pairVectorGameObjectEnd.vec = pair.vec.ending;
			pairVectorGameObjectEnd.go = pair.go.ending;

			linesNetworkView.Add(pairVectorGameObjectOrigin);
			linesNetworkView.Add(pairVectorGameObjectEnd);
		}		
	}

	/// <summary>
	/// Creates a parent object with the given name and tag under the ContextMenu root, then one
	/// Vectrosity line per endpoint pair, each with a SetOriginEnd recording its two nodes in the
	/// Cracked state. The offset moves the whole parent along local z once all the lines exist.
	/// </summary>
	private void DrawVectorLine(List<PairVectorGameObject> connectionsPointsList, string lineName, Material lineMaterial, ref List<VectorLine> vectorLine, string tag, string name, bool showLine, float offset)
	{
		VectorLine.SetCamera3D(currentCamera);
		GameObject goParentForLines = new GameObject(name);
		goParentForLines.tag = tag;
		goParentForLines.transform.parent = buttonsRootGO.transform;
		
		// Steps through the entries in pairs; Count - 1 keeps i + 1 in range, so an odd trailing
		// entry is ignored.
		for (int i = 0; i < connectionsPointsList.Count - 1; i += 2)
		{
			List<Vector3> vertex = new List<Vector3>();
			List<Vector3> points3 = new List<Vector3>();
			vertex.Clear();
			vertex.Add(connectionsPointsList[i].vec);
			vertex.Add(connectionsPointsList[i + 1].vec);

			// Each segment is split into quality equal steps, giving quality + 1 points. Example:
			// a segment of length 100 with lineQuality 4 gives space 25 and points at 0, 25, 50,
			// 75 and 100 along it.
			Vector3 diffVertices = vertex[1] - vertex[0];
			float diffMagnitude = diffVertices.magnitude;
			Vector3 normalizedVec = diffVertices.normalized;
			float quality = GetComponent<ConnectionLinesAnimation>().lineQuality;
			float space = diffMagnitude / quality;

			for (int j = 0; j < (int) quality + 1; j++)
			{
				points3.Add(vertex[0] + normalizedVec * space * j);
			}

			Color color = lineMaterial.color;
			vectorLine.Add(new VectorLine(lineName, points3.ToArray(), color, lineMaterial, networkLineThickness + 0.1f, LineType.Continuous, Joins.Fill));
			// vectorLine[i / 2] is the line just added only because the list starts empty; drawing
			// from 0 to quality covers every segment.
			vectorLine[i / 2].drawStart = 0;
			vectorLine[i / 2].drawEnd = (int)quality;
			GameObject go = vectorLine[i / 2].vectorObject.gameObject;
			go.AddComponent<SetOriginEnd>();
			go.GetComponent<SetOriginEnd>().origin = connectionsPointsList[i].go;
			go.GetComponent<SetOriginEnd>().end = connectionsPointsList[i + 1].go;
			go.GetComponent<SetOriginEnd>().lineState = SetOriginEnd.LineState.Cracked;
			go.GetComponent<SetOriginEnd>().drawEnd = (int)quality;			
			go.name = go.name.Replace("Vector MyLine", string.Empty) + connectionsPointsList[i].go.name + " to " + connectionsPointsList[i + 1].go.name;
			vectorLine[i / 2].vectorObject.renderer.sharedMaterial.color = color;
			vectorLine[i / 2].layer = LayerMask.NameToLayer("GUI_Layer");
			go.transform.parent = goParentForLines.transform;
			vectorLine[i / 2].depth = 2;
			vectorLine[i / 2].SetTextureScale(1f);
			vectorLine[i / 2].Draw3D();
		}

		goParentForLines.transform.localPosition = new Vector3(goParentForLines.transform.localPosition.x,
															goParentForLines.transform.localPosition.y,
															goParentForLines.transform.localPosition.z + offset);
	}
	
	/// <summary>
	/// For a Connector node with connections, renames it to "Connecting n first, second, ..." from
	/// the connected GameObjects' names; two connections A and B give "Connecting 2 A, B". Nodes
	/// that are not connectors, or have no connections, keep their name.
	/// </summary>
	private void SetNameToConnectorGO(NetworkViewIconInfo currentNode)
	{
		if (currentNode.isConnector())
		{
			List<NetworkViewIconInfo> listConnections = currentNode.NetworkIcon.connections;
			string namesList = string.Empty;

			for (int i = 1; i < listConnections.Count; i++)
			{
				namesList += ", " + listConnections[i].gameObject.name; ;
			}

			if (listConnections.Count > 0)
			{
				currentNode.name = "Connecting " + listConnections.Count + " " + listConnections[0].gameObject.name + namesList;
			}			
		}
	}
		
	/// <summary>
	/// Fits the panel's clip region and anchors to the bounds of every widget under ContextMenu
	/// while the clip centre stays fixed. For example, extents (400, 300) give an 800 x 600 clip
	/// size and anchors at -400/400 horizontally and -300/300 vertically.
	/// </summary>
	private void GetNetworkViewSize()
	{
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(GameObject.FindGameObjectWithTag("ContextMenu").transform);
        networkViewPanel.baseClipRegion = new Vector4(362.030f, -399.462f, 2.0f * bounds.extents.x, 2.0f * bounds.extents.y);
        
        networkViewPanel.leftAnchor.absolute = (int)-bounds.extents.x;
        networkViewPanel.rightAnchor.absolute = (int)bounds.extents.x;

        networkViewPanel.bottomAnchor.absolute = (int)-bounds.extents.y;
        networkViewPanel.topAnchor.absolute = (int)bounds.extents.y;

		CalculateNetworkViewZoomBounds();
	}
		
	/// <summary>
	/// The minimum zoom is the larger of half the absolute height and a quarter of the absolute
	/// width, each plus 0.2. Example: size (8, 3) gives 1.7 and 2.2, so minZoom becomes 2.2.
	/// </summary>
	private void CalculateNetworkViewZoomBounds() {
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(GameObject.FindGameObjectWithTag("ContextMenu").transform);
		float offsetMaxX = bounds.size.y / 2.0f + 0.2f;
		float offsetMaxY = bounds.size.x / 4.0f + 0.2f;
		float minZoom = Mathf.Max(offsetMaxY, offsetMaxX);
		GetComponent<SetZoomBounds>().zoomBounds.minZoom = minZoom;
	}
		
	/// <summary>
	/// For each non-connector, non-firewall node in every island, collects the nodes within radius
	/// 1 to maxSearchRadius, looked up among that island's nodes only. A node listed in two islands
	/// keeps the entry from the later island.
	/// </summary>
	private Dictionary<NetworkViewIconInfo, Dictionary<int, List<NetworkViewIconInfo>>> GetAdminNodesnRadiusDictionary()
    {
        Dictionary<NetworkViewIconInfo, Dictionary<int, List<NetworkViewIconInfo>>> dictionaryRadius = new Dictionary<NetworkViewIconInfo, Dictionary<int, List<NetworkViewIconInfo>>>();
        // Indexes the islands by loop counter, which needs the keys 0..Count-1 that
        // GenerateNVIslands creates.
        for (int j = 0; j < IslandNodesDictionary.Count; j++)
        {
            List<NetworkViewIconInfo> islandNodes = IslandNodesDictionary[j];
            for (int i = 0; i < islandNodes.Count; i++)
            {
                NetworkViewIconInfo node = islandNodes[i];
                if ((node.type == NetWorkViewTypeIcons.Connector) || (node.type == NetWorkViewTypeIcons.Firewall))
                {
                    continue;
                }
                Dictionary<int, List<NetworkViewIconInfo>> radiusNodeListDictionary = new Dictionary<int, List<NetworkViewIconInfo>>();
                for (int radius = 1; radius <= maxSearchRadius; radius++)
                {
                    radiusNodeListDictionary[radius] = new List<NetworkViewIconInfo>(FindNetworkViewHelper.GetNodesWithinRadius(islandNodes, node, radius));
                }
                dictionaryRadius[node] = radiusNodeListDictionary;
            }
        }
        Debug.Log("dictionaryRadius: " + dictionaryRadius.Count);

        return dictionaryRadius;
    }
	
	/// <summary>
	/// All-pairs shortest paths within each island between non-connector, non-firewall nodes, one
	/// Dijkstra run per ordered pair, so an island with n such nodes costs n(n-1) runs; for
	/// example, 10 nodes give 90.
	/// </summary>
	private Dictionary<NetworkViewIconInfo, Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>>> GetPathFromNodeToNodeDictionary()
    {
        Dictionary<NetworkViewIconInfo, Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>>> pathDictionary = new Dictionary<NetworkViewIconInfo, Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>>>();
        for (int j = 0; j < IslandNodesDictionary.Count; j++)
        {
            List<NetworkViewIconInfo> islandNodes = IslandNodesDictionary[j];
            for (int i = 0; i < islandNodes.Count; i++)
            {
                NetworkViewIconInfo currentNode = islandNodes[i];
                if ((currentNode.type == NetWorkViewTypeIcons.Connector) || (currentNode.type == NetWorkViewTypeIcons.Firewall))
                {
                    continue;
                }
                Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>> radiusNodeListDictionary = new Dictionary<NetworkViewIconInfo, Stack<NetworkViewIconInfo>>();
                for (int k = 0; k < islandNodes.Count; k++)
                {
                    NetworkViewIconInfo node = islandNodes[k];
                    if ((node == currentNode) || (node.type == NetWorkViewTypeIcons.Connector) || (node.type == NetWorkViewTypeIcons.Firewall))
                    {
                        continue;
                    }
                    radiusNodeListDictionary[node] = GraphAlgorithms.ShortestPathDijkstra(currentNode, node);                    
                }
                pathDictionary[currentNode] = radiusNodeListDictionary;
            }
        }
        Debug.Log("pathDictionary: " + pathDictionary.Count);
        return pathDictionary;
    }

	/// <summary>
	/// Returns the first live node whose GameObject tag equals tag, or null if none does; destroyed
	/// entries are skipped by Unity's null comparison.
	/// </summary>
	public NetworkViewIconInfo FindNodeWithTag(string tag) {
		for (int i = 0; i < listNetworkNodes.Count; i++)
		{
			if (listNetworkNodes[i] != null && listNetworkNodes[i].tag.Equals(tag))
				return listNetworkNodes[i];
		}

		return null;
	}
}
