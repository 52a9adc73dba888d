/*
 * Builds lookup tables from XML domain definitions, mapping element GUIDs to name text, to CName
 * enum values, to category GUIDs, and to membership of the four connector types. LoadFolder and
 * LoadFile read text assets from Resources, parse each as XML and pass the root's child nodes to
 * Load. Load keeps only the nodes CNode accepts, registers connector instances, takes each node's
 * name from its first matching name parameter, and stores its category GUID. At the end of every
 * Load, all stored name strings are converted to CName again, so the getters reflect every file
 * loaded so far. Lookups for unknown GUIDs return string.Empty or CName.UNDEFINED instead of
 * throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class CDomain {
	// Connectors
	private const string GUID_CINEMATIC_NODE = "430e6b72-0caa-476e-8da6-8bd1f127127a";
	private const string GUID_CONTROLLER_NODE = "5c80f036-9bf8-43b7-afd5-0c4d619917c1";
	private const string GUID_INPUT_NODE = "73e5cff2-7d6c-45e8-8f0e-08bcb780acc9";
	private const string GUID_OUTPUT_NODE = "a800357f-5013-44c1-8637-c8a60cff240b";
	// Parameters
	private const string GUID_ENUMERATIONNAME_PARAMETER = "65ff02e9-3474-4892-b54d-6abbbfadd667";
	private const string GUID_ENUMERATIONVALUENAME_PARAMETER = "4467ec81-1e43-40c6-9703-df31b629c680";
	private const string GUID_CATEGORYNAME_PARAMETER = "a55c1343-1e54-4b84-a6ba-a0ecd31d7839";
	private const string GUID_NODENAME_PARAMETER = "bb08a9ae-dc69-44e7-bef9-6c2fc8a615b2";
	private const string GUID_PARAMETERNAME_PARAMETER = "c867cb04-e7d9-448b-aad2-dd7f2cb0a549";
	private const string GUID_OUTPUTNAME_PARAMETER = "ec0c0b5c-57d9-484b-8946-c8dcf3e09b38";
	private const string GUID_DECIMALNAME_PARAMETER = "84c24890-7301-4bb8-b702-6dee963b25fc";
	private const string GUID_DYNENUMNAME_PARAMETER = "a3e258c8-5446-4272-80ba-a5b9417a46f6";
	private const string GUID_INTEGERNAME_PARAMETER = "f113eb22-59d0-4929-ae36-d5a4d7150dfa";
	private const string GUID_NODECATEGORY_PARAMETER = "a4078e53-072c-4889-81bd-268f3a6a04f1";
	// Objects
	private const string GUID_NOCATEGORY_ENUM = "a5142af5-3d14-4169-9638-df2e52e97963";

	/// <summary>
	/// Maps a connector name such as "Input" to the GUIDs of the nodes whose type GUID is that
	/// connector; Load fills it and GuidIsInstanceOfConnector reads it.
	/// </summary>
	private Dictionary<string, HashSet<string>> _connectorInstances;
	/// <summary>
	/// Fixed map from the four connector type GUIDs to their names; Load checks its keys to decide
	/// whether a node is a connector instance.
	/// </summary>
	private Dictionary<string, string> _connectorGuidToName;

	/// <summary>
	/// Maps a node GUID to the text of its node-category parameter, which is itself a GUID that is
	/// resolved through the name maps.
	/// </summary>
	private Dictionary<string, string> _nodeGuidToCategoryGuid;
	/// <summary>
	/// Maps a GUID to raw name text; it starts with the connector names and the no-category entry,
	/// and Load adds names taken from node parameters.
	/// </summary>
	private Dictionary<string, string> _guidToNameString;
	/// <summary>
	/// Holds the same keys as _guidToNameString, with each value converted by ParseStringToCName.
	/// </summary>
	private Dictionary<string, CName> _guidToName;
	private Dictionary<ConversationNodeType, string> _nodeTypeNames;
	/// <summary>
	/// Name parameter GUIDs tried in array order; the first one a node carries supplies that node's
	/// name.
	/// </summary>
	private string[] _nameParameterGuids;

	public CDomain() {
		_connectorInstances = new Dictionary<string, HashSet<string>>();

		_connectorGuidToName = new Dictionary<string, string>() {
			{ GUID_INPUT_NODE, "Input" },
			{ GUID_OUTPUT_NODE, "Output" },
			{ GUID_CINEMATIC_NODE, "Cinematic" },
			{ GUID_CONTROLLER_NODE, "Controller" }
		};

		// Copies the connector names, so connector type GUIDs also resolve to "Input", "Output"
		// and so on, and adds the no-category enum GUID as "None".
		_guidToNameString = new Dictionary<string, string> (_connectorGuidToName) {
			{ GUID_NOCATEGORY_ENUM, "None" }
		};

		_guidToName = new Dictionary<string, CName> ();
		_nodeGuidToCategoryGuid = new Dictionary<string, string> ();

		_nameParameterGuids = new string[] {
			GUID_ENUMERATIONNAME_PARAMETER, GUID_ENUMERATIONVALUENAME_PARAMETER,
			GUID_CATEGORYNAME_PARAMETER, GUID_NODENAME_PARAMETER, GUID_PARAMETERNAME_PARAMETER,
			GUID_OUTPUTNAME_PARAMETER, GUID_DECIMALNAME_PARAMETER, GUID_DYNENUMNAME_PARAMETER,
			GUID_INTEGERNAME_PARAMETER
		};
	}
	/// <summary>
	/// Substrings removed by FormatName before enum parsing, so "Fade Out" and "Fade-Out" both
	/// become "FadeOut".
	/// </summary>
	private static string[] _inalidCharacters = new string[] { " ", ":", ".", "-", ";" };

	public bool GuidIsInput(string guid) {
		return GuidIsInstanceOfConnector("Input", guid);
	}
	public bool GuidIsOutput(string guid) {
		return GuidIsInstanceOfConnector("Output", guid);
	}
	public bool GuidIsCinematic(string guid) {
		return GuidIsInstanceOfConnector("Cinematic", guid);
	}
	public bool GuidIsController(string guid) {
		return GuidIsInstanceOfConnector("Controller", guid);
	}
	/// <summary>
	/// Returns false rather than throwing while no node of that connector type has been loaded.
	/// </summary>
	private bool GuidIsInstanceOfConnector(string name, string guid) {
		if(!_connectorInstances.ContainsKey(name))
			return false;
		return _connectorInstances[name].Contains(guid);
	}
	public string GetNameStringFromGuid(string guid) {
		if(!_guidToNameString.ContainsKey(guid))
			return string.Empty;
		return _guidToNameString[guid];
	}
	public CName GetNameFromGuid(string guid) {
		if(!_guidToName.ContainsKey(guid))
			return CName.UNDEFINED;
		return _guidToName[guid];
	}
	/// <summary>
	/// Resolves in two steps, node GUID to category GUID to category name; the result is empty when
	/// the node has no category parameter or the category GUID has no name.
	/// </summary>
	public string GetCategoryNameStringFromGuid(string guid) {
		if(!_nodeGuidToCategoryGuid.ContainsKey(guid))
			return string.Empty;
		var categoryGuid = _nodeGuidToCategoryGuid[guid];
		return GetNameStringFromGuid(categoryGuid);
	}
	public CName GetCategoryNameFromGuid(string guid) {
		if(!_nodeGuidToCategoryGuid.ContainsKey(guid))
			return CName.UNDEFINED;
		var categoryGuid = _nodeGuidToCategoryGuid[guid];
		return GetNameFromGuid(categoryGuid);
	}

	/// <summary>
	/// Each TextAsset under the Resources folder must be XML whose root element's children are node
	/// definitions; every asset is unloaded after parsing, and returning this lets the call chain
	/// onto the constructor.
	/// </summary>
	public CDomain LoadFolder(string folder) {
		var textAssets = Resources.LoadAll<TextAsset> (folder);
		foreach(var asset in textAssets) {
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(asset.text);
			Load(xmlDocument.DocumentElement.ChildNodes);
			Resources.UnloadAsset(asset);
		}
		return this;
	}
	/// <summary>
	/// Single-asset form of LoadFolder for one Resources path.
	/// </summary>
	public CDomain LoadFile(string filePath) {
		var asset = Resources.Load<TextAsset> (filePath);
		var xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(asset.text);
		Load(xmlDocument.DocumentElement.ChildNodes);
		Resources.UnloadAsset(asset);
		return this;
	}

	/// <summary>
	/// All valid nodes are collected first, then processed in document order.
	/// </summary>
	private void Load(XmlNodeList nodeList) {
		var validNodes = new List<CNode>();
		foreach(XmlNode node in nodeList) {
			if(CNode.IsValidNode(node))
				validNodes.Add(new CNode(node));
		}
		foreach(var node in validNodes) {
			// Connectors
			if(_connectorGuidToName.ContainsKey(node.TypeGuid)) {
				// A node can be registered under a connector name only when its type GUID is one
				// of the four connector GUIDs; the HashSet keeps each node GUID once.
				var name = _connectorGuidToName[node.TypeGuid];
				if(!_connectorInstances.ContainsKey(name))
					_connectorInstances[name] = new HashSet<string>();
				var instancesSet = _connectorInstances[name];
				if(!instancesSet.Contains(node.Guid))
					instancesSet.Add(node.Guid);
			}
			// Name Strings
			CNodeParameter nameParameter = null;
			// The loop stops at the first parameter found, so array order decides which name wins
			// when a node carries several name parameters.
			foreach(var nameParamGuid in _nameParameterGuids) {
				nameParameter = node.GetParameterByGuid(nameParamGuid, true);
				if(nameParameter != null) break;
			}
			// A GUID named again in a later file overwrites the earlier name.
			if(nameParameter != null)
				_guidToNameString[node.Guid] = nameParameter.StringValue;

			// Category parameter
			nameParameter = node.GetParameterByGuid(GUID_NODECATEGORY_PARAMETER, true);
			// Only the category GUID is stored here; GetCategoryName* resolve it to text when
			// called.
			if(nameParameter != null)
				_nodeGuidToCategoryGuid[node.Guid] = nameParameter.StringValue;
		}
		// Guid -> String -> CName
		foreach(var kVP in _guidToNameString) {
			// Covers every entry, including the constructor seeds and entries from earlier loads,
			// so the CName map stays in step with the latest strings.
			_guidToName[kVP.Key] = ParseStringToCName(kVP.Value);
		}
	}

	/// <summary>
	/// Enum.Parse throws when the text matches no CName member, and the exception is swallowed, so
	/// unknown names become CName.UNDEFINED; for example "Play Sound" becomes "PlaySound" and
	/// parses only if that member exists.
	/// </summary>
	private CName ParseStringToCName(string name) {
		var correctName = FormatName(name);
		var node = CName.UNDEFINED;
		try {
			node = (CName) Enum.Parse(typeof(CName), correctName);
		} catch(Exception) {
		}
		return node;
	}
	/// <summary>
	/// The "Number" prefix exists because Enum.Parse reads a plain numeric string as an underlying
	/// value; with the prefix, "1.5" becomes "15" and then "Number15", which must match a member by
	/// name.
	/// </summary>
	public static string FormatName(string name) {
		var formatName = name;
		foreach(var character in _inalidCharacters)
			formatName = formatName.Replace(character, string.Empty);
		int tmp;
		if(int.TryParse(formatName, out tmp)) formatName = "Number" + formatName;
		return formatName;
	}
}
