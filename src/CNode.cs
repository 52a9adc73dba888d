/*
 * Wraps one XML "Node" element of a node structure. The constructor reads the Id and Guid
 * attributes and keeps only the child elements that pass CNodeParameter.IsValidParameterNode as
 * parameters. Type and category names are not stored: each access looks them up through the global
 * domain by TypeGuid. Connections are resolved lazily, so the first read of any connection
 * property splits the structure's connection list for this node's ID by outlet type and caches all
 * four arrays. Parameter lookups are linear scans that return the first match.
 */
using System.Linq;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class CNode
{
	/// <summary>
	/// With no structure, ResolveLinks returns early, so the connection properties stay null.
	/// </summary>
	public CNode(XmlNode node) : this(node, null, 0) { }
	
	public CNode(XmlNode node, CNodeStructure structure, int id, int contextID = 0)
	{
		// The structure, ID and context must be set before anything reads connections or Context,
		// because both index into the structure with these values.
		Structure = structure;
		ID = id;
		ContextID = contextID;
		
		// The "Id" attribute becomes Guid and the "Guid" attribute becomes TypeGuid. A missing
		// attribute makes the indexer return null, and reading Value then throws.
		Guid = node.Attributes["Id"].Value;
		TypeGuid = node.Attributes["Guid"].Value;

		// The list is sized by all child nodes, which is an upper bound because invalid children
		// are skipped.
		var parameterList = new List<CNodeParameter>(node.ChildNodes.Count);
		foreach (XmlNode param in node.ChildNodes) {
			if (! CNodeParameter.IsValidParameterNode(param)) continue;
			parameterList.Add( new CNodeParameter(param) );
		}
		Parameters = parameterList.ToArray();
	}
	
	public static bool IsValidNode(XmlNode node)
	{
		if (node == null) return false;
		return node.Name == "Node";
	}
		
	public int ID { get; private set; }
	public string Guid { get; private set; }
	public string TypeGuid { get; private set; }
	public string TypeNameString { get { return CGlobalData.Instance.Domain.GetNameStringFromGuid(TypeGuid); } }
	public CName TypeName { get { return CGlobalData.Instance.Domain.GetNameFromGuid(TypeGuid); } }
	public string CategoryNameString { get { return CGlobalData.Instance.Domain.GetCategoryNameStringFromGuid(TypeGuid); } }
	public CName CategoryName { get { return CGlobalData.Instance.Domain.GetCategoryNameFromGuid(TypeGuid); } }
	public CNodeParameter[] Parameters { get; private set; }
	public CNodeStructure Structure { get; private set; }
	
	CNodeConnection[] _outputs;
	CNodeConnection[] _inputs;
	CNodeConnection[] _cinematics;
	CNodeConnection[] _controllers;
	public CNodeConnection[] Outputs { get { if (_outputs == null) ResolveLinks(); return _outputs; } }
	public CNodeConnection[] Inputs { get { if (_inputs == null) ResolveLinks(); return _inputs; } }
	public CNodeConnection[] Cinematics { get { if (_cinematics == null) ResolveLinks(); return _cinematics; } }
	public CNodeConnection[] Controllers { get { if (_controllers == null) ResolveLinks(); return _controllers; } }
	
	public int ContextID { get; private set; }
	public CNodeContext Context { get { return Structure.Contexts[ContextID]; } }
	
	/// <summary>
	/// Returns CNodeParameter.Empty by default so callers can chain value reads without null
	/// checks; pass true to detect a missing parameter.
	/// </summary>
	public CNodeParameter GetParameterByGuid(string guid, bool returnNullIfNotFound = false)
	{
		foreach (var p in Parameters)
			if (p.Guid == guid) return p;
		return returnNullIfNotFound ? null : CNodeParameter.Empty;
	}
	
	public CNodeParameter GetParameterByName(string name, bool returnNullIfNotFound = false)
	{
		foreach (var p in Parameters)
			if (p.NameString == name) return p;
		return returnNullIfNotFound ? null : CNodeParameter.Empty;
	}
	
	public CNodeParameter GetParameter(CName name, bool returnNullIfNotFound = false)
	{
		foreach (var p in Parameters)
			if (p.Name == name) return p;
		return returnNullIfNotFound ? null : CNodeParameter.Empty;
	}
	
	/// <summary>
	/// Converts a time parameter to seconds according to the structure's parsing unit.
	/// </summary>
	public float GetSecondsFromParameter(CName name)
	{
		var p = GetParameter(name, true);
		if (p == null)
			return 0f; // To be safe
		var parsingUnits = Structure.Meta.ParsingTimeUnit;
		switch (parsingUnits) {
		case CNodeStructureMeta.TimeUnit.Milliseconds:
			// Values are stored in milliseconds when the structure is set to Milliseconds, e.g. 2500 gives
			// 2.5 s.
			return p.FloatValue * 0.001f;
		default:
			// Any other unit is taken to already be seconds.
			return p.FloatValue;
		}
	}
	
	/// <summary>
	/// Returns null when no output has that name.
	/// </summary>
	public CNodeConnection GetOutput(CName name)
	{
		foreach (var o in Outputs)
			if (o.Name == name) return o;
		return null;
	}

	/// <summary>
	/// All four arrays are filled in one pass, so after the first call every connection getter
	/// returns its cached array. Structure.Connections is indexed by this node's ID.
	/// </summary>
	void ResolveLinks()
	{
		if (Structure == null) return;
		
		var connections = Structure.Connections[ID];
		_outputs     = connections.Where( c => c.OutletType == CNodeConnection.ConnectorType.Output     ).ToArray();
		_inputs      = connections.Where( c => c.OutletType == CNodeConnection.ConnectorType.Input      ).ToArray();
		_cinematics  = connections.Where( c => c.OutletType == CNodeConnection.ConnectorType.Cinematic  ).ToArray();
		_controllers = connections.Where( c => c.OutletType == CNodeConnection.ConnectorType.Controller ).ToArray();
	}
}
