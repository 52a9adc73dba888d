/*
 * Builds a list of NetworkViewIcon objects from an XML network description stored as a Unity text
 * resource for the current level. The constructor fills two lookup tables of GUID strings and then
 * parses at once, so the list is ready when construction returns. Parsing first collects the Id
 * values under each Group element into numbered sets. It then walks the root's children and turns
 * each one whose Guid is a known icon type into an icon. Each icon gets its centre position,
 * linked node ids, parameter values and group number.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

public class NetworkViewIconParser
{
		/// <summary>
		/// Parsed level document, kept as a field and also handed whole to LinksNodeHelper when
		/// looking up each node's links.
		/// </summary>
		private XmlDocument networkLevelXML;
		private List<NetworkViewIcon> listIcons;
		/// <summary>
		/// Maps an element's Guid attribute to the icon type it is drawn as; root children whose
		/// Guid is not a key here produce no icon.
		/// </summary>
		private Dictionary<string, NetWorkViewTypeIcons> networkViewGUIDS;
		private HashSet<string> outputNodesGuids;


/// <summary>
/// Initializes a new instance of the <see cref="NetworkViewIconParser"/> class.
/// </summary>
		public       NetworkViewIconParser ()
		{
				this.outputNodesGuids = new HashSet<string> ();
				this.networkViewGUIDS = new Dictionary<string, NetWorkViewTypeIcons> ();

				// Dictionary.Add throws on a repeated key, so each GUID may appear only once in
				// this table.
				this.networkViewGUIDS.Add ("1c41e0aa-cd39-48a2-b3d2-355eea769a0d", NetWorkViewTypeIcons.PC);
				this.networkViewGUIDS.Add ("82e91c2c-e8df-4d99-b2d8-d2a47e4714e3", NetWorkViewTypeIcons.PCOff);
				this.networkViewGUIDS.Add ("d43b1f2c-6515-4a91-8edd-26437f439557", NetWorkViewTypeIcons.Domain);
				this.networkViewGUIDS.Add ("e6ffc98d-9fca-4510-8436-25c09f9a4858", NetWorkViewTypeIcons.Firewall);
				this.networkViewGUIDS.Add ("529dfc9c-dfeb-4da0-ae56-d3c36d3940bd", NetWorkViewTypeIcons.FirewallLock);
				this.networkViewGUIDS.Add ("6c9190e1-4cd0-447b-83ab-2af4141f5a60", NetWorkViewTypeIcons.Server);
				this.networkViewGUIDS.Add ("9a1ee660-03b9-452a-a3a2-e79edc57e071", NetWorkViewTypeIcons.SurveillanceCamera);
				this.networkViewGUIDS.Add ("edd1651e-2ec7-4e11-880f-8db4765812cb", NetWorkViewTypeIcons.Door);
				this.networkViewGUIDS.Add ("910f6670-648b-42a1-b69e-f21177bcf09e", NetWorkViewTypeIcons.Elevator);
				this.networkViewGUIDS.Add ("fa20ef08-ee14-46b2-8e43-1ec5655ddcee", NetWorkViewTypeIcons.Printer);
				this.networkViewGUIDS.Add ("ca5159fe-826f-4bc8-ac34-83135574424d", NetWorkViewTypeIcons.Alarm);
				this.networkViewGUIDS.Add ("5de4c76c-18e7-486a-b579-cbedee11f0bf", NetWorkViewTypeIcons.Connector);
				this.networkViewGUIDS.Add ("77840c80-eeae-401f-a54e-6713b6282bdd", NetWorkViewTypeIcons.Lights);
				this.networkViewGUIDS.Add ("858fa332-4370-4612-abf4-b708763ac537", NetWorkViewTypeIcons.Ventilation);
				this.networkViewGUIDS.Add ("f1f26883-9722-4144-970a-aab6278d2ac5", NetWorkViewTypeIcons.Power);
				this.networkViewGUIDS.Add ("e0dc0073-59aa-4413-acbc-a51958e0e43d", NetWorkViewTypeIcons.PressureControl);
				this.networkViewGUIDS.Add("4dd88465-762f-4d13-92d0-899ab205b4b6",NetWorkViewTypeIcons.PCHomenode);
				
				this.outputNodesGuids.Add("833f7512-ebdd-4d48-83ba-2bb1e69ffca5");
				this.outputNodesGuids.Add("3d0a2de7-801a-4eb6-a0b5-456070d8bc58");
				this.outputNodesGuids.Add("fc898f3a-ac20-430a-bd51-e0a4fee99024");
				this.outputNodesGuids.Add("dd9289e1-3050-4e56-b2a3-35d8a0264e62");
				this.outputNodesGuids.Add("1e15897f-2946-4de3-b9db-8575e4629d5d");
				this.outputNodesGuids.Add("cbe74546-be0d-434e-b568-ee5f0700bb1f");
				this.outputNodesGuids.Add("fa9c5050-ea5d-4016-ac30-a54941a6e375");
				this.outputNodesGuids.Add("4dda8db4-51fb-490d-b7cd-f15e1e70d12b");
				this.outputNodesGuids.Add("122a23c1-f2e0-4fe5-ae6d-ec30afc51db2");
				this.outputNodesGuids.Add("47a0fa6c-455b-47c8-91f0-724564b39eeb");
				this.outputNodesGuids.Add("2fda1362-e1ec-4afb-87de-4335707aeb28");
				this.outputNodesGuids.Add("c84186a1-2699-485b-9ac0-ce8efa37b457");
				this.outputNodesGuids.Add("1e210271-41b7-409c-b109-93b851af3e4b");
				this.outputNodesGuids.Add("1f4148c3-0a86-4d86-8f7f-19716896ec72");
				this.outputNodesGuids.Add("4f8eba01-2d54-4d73-940e-a30c15b408d2");
				this.outputNodesGuids.Add("7dd210ef-82a2-48b3-9c35-6ffc1475f2ab");
				this.outputNodesGuids.Add("21ec7d9e-3192-4720-9f77-ee52ae595684");
				this.outputNodesGuids.Add("4cd9c3be-7cf3-4699-a741-4d04472cad20");
				this.outputNodesGuids.Add("13e3b60e-2388-452d-8eda-64b223e90d0d");
				this.outputNodesGuids.Add("dd078c69-de1a-40fd-bc1a-6c3ba1f69a35");
				
				
				// Must stay after both tables are filled, since parsing reads networkViewGUIDS to
				// decide which elements become icons.
				this.GetIconsList();
		}

/// <summary>
/// Gets or sets the list icons.
/// </summary>
/// <value>The list icons.</value>

		public List<NetworkViewIcon> ListIcons {
				get {
						return this.listIcons;
				}
				set {
						listIcons = value;
				}
		}

/// <summary>
/// Gets the icons list.
/// </summary>

		private void GetIconsList ()
		{
				// A fresh list on each call, so icons from an earlier parse are discarded rather
				// than appended to.
				this.listIcons = new List<NetworkViewIcon> ();

				TextAsset textFile;

				try {
						// The resource path is chosen by the name of the loaded scene;
						// Resources.Load returns null rather than throwing when no asset has that
						// name, which the check below handles.
						textFile = (TextAsset)Resources.Load ("Networks/" + Application.loadedLevelName);
				} catch (System.Exception) {

						Debug.LogError ("Error loading the networkview xml so loading the christianborg one instead");
						textFile = (TextAsset)Resources.Load ("Networks/CM_Corporate");

				}

				// Covers both the null result and the catch path, so parsing reads the
				// Networks/CM_Corporate asset whenever the level's own one is absent.
				if (textFile == null) {
						textFile = (TextAsset)Resources.Load ("Networks/CM_Corporate");
				}

				this.networkLevelXML = new XmlDocument ();
				this.networkLevelXML.LoadXml (textFile.text);

				// The IDs for the parameter nodes.
				string IDIPADDRESSPARAMETER = "49917797-c4aa-4828-b914-8f59a7e68f3d";
				string IDIPIDPARAMETER = "02c59e5b-f663-4cd1-be84-4cc72a93f065";
				string IDIPCONFIGTYPEPARAMETER = "9c49430b-4ecc-478c-8f07-cb1c4caf2dfb";
				string IDIPCOMPUTERNAMEPARAMETER = "d140d240-16ec-4843-b3d0-dcc7fa16ce92";

				// The four state parameters below all feed the same doorLockState variable in the
				// loop further down.
				string IDIPOPENSTATEPARAMETER = "7128928b-4b1e-4d8c-9237-68565547d725";
				string IDIPLOCKSTATEPARAMETER = "e3ad7289-fdd0-4b43-b202-116d5a15401a";
				string IDIPSERVERSTATEPARAMETER = "770ccce2-b711-4f09-8aad-bc65501c4ddf";
				string IDIPCOVERSTATEPARAMETER = "cc89ec5b-7823-4c2a-8d9b-6c54a210502d";

				string IDIPNODEBANDWIDHPARAMETER = "96a4d4a5-5e54-4336-b590-1067a5b5d7e1";
				
				string IDIPUSERNAMEPARAMETER = "a04b597d-9429-4ef9-9824-0a869a411873";
				
				string IDIPMONITOREDNODEIP = "b1473656-7414-42a3-99ba-a09327570565";
				
				string IDIPDEVIATEDSTATE = "8b874b3c-89ed-46c3-95c4-bf439f2fcd01";



				
				XmlElement root = this.networkLevelXML.DocumentElement;

				// Group numbers start at 1 because the counter is incremented before use, which
				// leaves 0 to mean the node is in no group; three Group elements give keys 1, 2
				// and 3.
				Dictionary<int, HashSet<string>> dictionaryGroupIds = new Dictionary<int, HashSet<string>>();
				int groupCounter = 0;

				// SelectNodes("Group") matches only Group elements directly under the root, not
				// nested ones.
				XmlNodeList listGroups = root.SelectNodes("Group");
				foreach (XmlNode groupNode in listGroups)
				{
						HashSet<string> groupIds = new HashSet<string>();

						foreach (XmlNode child in groupNode.ChildNodes)
						{
								// Children without an Id attribute are skipped, so the set holds
								// only the Id values of the group's members.
								if (null == child.Attributes["Id"])
								{
										continue;
								}

								groupIds.Add(child.Attributes["Id"].Value);
						}

						groupCounter++;
						dictionaryGroupIds.Add(groupCounter, groupIds);

				}

				// Walks the root's direct children; ones lacking a Guid attribute or whose Guid is
				// not in networkViewGUIDS are passed over.
				foreach (XmlNode node in root.ChildNodes){
						if (null != node.Attributes ["Guid"]) {

								string guid = node.Attributes ["Guid"].Value;

								if (this.networkViewGUIDS.ContainsKey (guid)) {

										string nodeName = string.Empty;
										int groupId = 0;
										string ipAddress = string.Empty;

										NetWorkViewTypeIcons netviewIconType;
										Vector2 coords = Vector2.zero;
										
										List<string> connectedNodesIds = new List<string>();
				
										string computerName = string.Empty;
										string userName = string.Empty;
										
										string doorLockState = string.Empty;
										string nodeBandwith = string.Empty;
										
										bool isHomeNode = false;
										bool isDeviated = false;
										
										// The Id doubles as the icon's name and as the key used
										// both for the link lookup and for group membership below.
										nodeName = node.Attributes ["Id"].Value;
										netviewIconType = this.networkViewGUIDS [node.Attributes ["Guid"].Value];
										
										connectedNodesIds = LinksNodeHelper.GetConnectedNodesIds (this.networkLevelXML, nodeName);
										
										//Check if HOME IP NODE
										if (this.networkViewGUIDS [guid] == NetWorkViewTypeIcons.PCHomenode) {
												isHomeNode = true;
										}
										
										
										// Each child may be an Area element giving the bounds, or
										// a parameter element identified by its lowercase guid
										// attribute; the two checks are independent.
										for (int i = 0; i < node.ChildNodes.Count; i++) {
				
												
												if (node.ChildNodes [i].Name == "Area") {
														if (null != node.ChildNodes [i].Attributes ["X"] && null != node.ChildNodes [i].Attributes ["Y"] && null != node.ChildNodes [i].Attributes ["Width"] && null != node.ChildNodes [i].Attributes ["Height"]) {
																// Values are parsed as floats with the invariant
																// culture so a dot decimal separator works under any
																// system locale, then truncated to int.
																int x = (int)float.
																		Parse (node.ChildNodes [i].Attributes ["X"].Value, CultureInfo.InvariantCulture);
																int y = (int)float.
																		Parse (node.ChildNodes [i].Attributes ["Y"].Value, CultureInfo.InvariantCulture);

																int width = (int)float.
																		Parse (node.ChildNodes [i].Attributes ["Width"].Value, CultureInfo.InvariantCulture);
																int height = (int)float.
																		Parse (node.ChildNodes [i].Attributes ["Height"].Value, CultureInfo.InvariantCulture);
								
																// Centre of the area using integer halves: X "10.7",
																// Width "31", Y "20", Height "8" give x 10 and y 20,
																// so coords become (10 + 15, 20 + 4) = (25, 24).
																coords = new Vector2 ((x + width / 2), (y + height / 2));
								
														} else {
																// If any of the four attributes is missing, coords
																// stays Vector2.zero.
																Debug.LogError ("Error trying to find the coordinates");
														}
												}

												if (null != node.ChildNodes [i].Attributes ["guid"]) {

														
														// Only these twelve parameter guids are read; any
														// other guid-tagged child is ignored.
														if (node.ChildNodes [i].Attributes ["guid"].Value == IDIPADDRESSPARAMETER ||
																node.ChildNodes [i].Attributes ["guid"].Value == IDIPIDPARAMETER 
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPCONFIGTYPEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPCOMPUTERNAMEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPSERVERSTATEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPLOCKSTATEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPOPENSTATEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPCOVERSTATEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPNODEBANDWIDHPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPDEVIATEDSTATE
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPUSERNAMEPARAMETER
																|| node.ChildNodes [i].Attributes ["guid"].Value == IDIPMONITOREDNODEIP
														) {
				
																if (node.ChildNodes [i].Attributes ["guid"].Value ==
																		IDIPDEVIATEDSTATE) {
																		// Exact, case-sensitive comparison: only the string
																		// "True" sets isDeviated, so "true" leaves it false.
																		isDeviated = (node.ChildNodes [i].Attributes ["value"].
																				Value == "True") ? true : false;
				
																} else if (node.ChildNodes [i].Attributes ["guid"].Value ==
																		IDIPADDRESSPARAMETER 
																		|| node.ChildNodes [i].Attributes ["guid"].Value	
																		== IDIPCONFIGTYPEPARAMETER
																		|| node.ChildNodes [i].Attributes ["guid"].Value
																		== IDIPIDPARAMETER
																) {
																		// Address, config type and ID parameters all write
																		// ipAddress, so whichever of them comes last among
																		// the children wins.
																		ipAddress = node.ChildNodes [i].Attributes ["value"].Value;
				
																} else if (node.ChildNodes [i].Attributes ["guid"].Value ==
																		IDIPCOMPUTERNAMEPARAMETER) {
																		computerName = node.ChildNodes [i].Attributes ["value"].Value;
				
																} 
																else if (node.ChildNodes[i].Attributes["guid"].Value ==
																		IDIPUSERNAMEPARAMETER) {
																		userName = node.ChildNodes[i].Attributes["value"].Value;
																}else if (node.ChildNodes[i].Attributes["guid"].Value ==
																		IDIPNODEBANDWIDHPARAMETER) {
																		nodeBandwith = node.ChildNodes[i].Attributes["value"].Value;
																}

																
																else if (node.ChildNodes [i].Attributes ["guid"].Value
																		== IDIPMONITOREDNODEIP) {
																		
																		// The monitored-node IP parameter passes the outer
																		// check but stores nothing; continue just moves on
																		// to the next child.
																		continue;
																   
																}  
																else if (node.ChildNodes [i].Attributes ["guid"].Value
																		==
																		IDIPSERVERSTATEPARAMETER ||
																		node.ChildNodes [i].Attributes ["guid"].Value
																		== IDIPLOCKSTATEPARAMETER ||
																		node.ChildNodes [i].Attributes ["guid"].Value
																		== IDIPOPENSTATEPARAMETER ||
																		node.ChildNodes [i].Attributes ["guid"].Value
																		==
																		IDIPCOVERSTATEPARAMETER) {

																		// Server, lock, open and cover states share
																		// doorLockState, so as with ipAddress the last one
																		// in document order is kept.
																		doorLockState = node.ChildNodes [i].Attributes ["value"].
																				Value;
																}

														}
												}
												

										}
										
										
										//Loop trough dictionary to get groupId for node. if no one found, id = 0
										foreach (int groupIdInDictionary in dictionaryGroupIds.Keys)
										{
												// Stops at the first group found whose set contains
												// this node's Id; if none does, groupId stays 0.
												if (dictionaryGroupIds[groupIdInDictionary].Contains(nodeName))
												{
														groupId = groupIdInDictionary;
														break;
												}
										}
										
										// Every icon gets a single space as the second argument
										// and its own new, empty list of PairOriginEndingPoint.
										NetworkViewIcon newNode = new NetworkViewIcon (nodeName, " ", netviewIconType, coords, 
												connectedNodesIds, ipAddress, computerName, doorLockState, userName, 
												nodeBandwith, isHomeNode, new List<PairOriginEndingPoint>(),isDeviated,groupId);

										this.listIcons.Add (newNode);
								}
						}
				}
		}
}
