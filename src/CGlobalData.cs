/*
 * Lazily created singleton that holds the loaded CDomain and maps node types and categories to
 * node-logic classes. The first access to Instance looks for an existing component and otherwise
 * creates a "_GlobalConversationData" object and runs Init. Init loads the "Domain" Resources
 * folder and scans this assembly for CNodeLogicBinding attributes to fill both maps.
 * GetNodeLogicTypeForNode then picks a logic class for each node.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

public class CGlobalData : MonoBehaviour {
	private static CGlobalData _instance;

	/// <summary>
	/// Logic classes bound to an exact node type name.
	/// </summary>
	private Dictionary<CName, Type> _nodeNameToType = new Dictionary<CName, Type>();
	/// <summary>
	/// Logic classes bound to a whole node category, used when no type binding matches.
	/// </summary>
	private Dictionary<CName, Type> _nodeCategoryToType = new Dictionary<CName, Type>();

	public static CGlobalData Instance {
		get {
			if(_instance == null) {
				_instance = GameObject.FindObjectOfType<CGlobalData>();

				if (_instance == null) {
					GameObject obj = new GameObject("_GlobalConversationData");
					_instance = obj.AddComponent<CGlobalData>();
					_instance.Init();
				}
			}

			return _instance;
		}
	}

	public static bool IsInstantiated {
		get {
			return _instance != null;
		}
	}

	/// <summary>
	/// A second component destroys only itself, so Instance keeps pointing at the first one, which
	/// survives scene loads.
	/// </summary>
	private void Start() {
		if(Instance != this) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this);
	}

	public CDomain Domain { get; private set; }

	private void AddNodeTypeToNameMap(CName name, Type type) {
		_nodeNameToType[name] = type;
	}

	private void AddNodeTypeToCategoryMap(CName categoryName, Type type) {
		_nodeCategoryToType[categoryName] = type;
	}

	/// <summary>
	/// Precedence is node type first, then category, then CNodeLogicDefault, so the result is never
	/// null.
	/// </summary>
	public Type GetNodeLogicTypeForNode(CNode node) {
		Type type = null;
		if(_nodeNameToType.ContainsKey(node.TypeName))
			type = _nodeNameToType[node.TypeName];

		if(type == null && _nodeCategoryToType.ContainsKey(node.CategoryName))
			type = _nodeCategoryToType[node.CategoryName];

		if(type == null)
			type = typeof(CNodeLogicDefault);
		return type;
	}

	protected void Init() {
		Domain = new CDomain ();
		Domain.LoadFolder ("Domain");

		var assembly = typeof (CGlobalData).Assembly;
		foreach (var type in assembly.GetTypes()) {
			// Inherited attributes are included, so subclasses of a bound class register as well;
			// when several types bind the same CName, the last one scanned replaces the earlier
			// ones.
			var attributes = type.GetCustomAttributes (typeof(CNodeLogicBindingAttribute), true);
			foreach(CNodeLogicBindingAttribute attribute in attributes) {
				if(attribute.NodeType != CName.UNDEFINED) {
					AddNodeTypeToNameMap(attribute.NodeType, type);
				}
				if(attribute.NodeCategory != CName.UNDEFINED) {
					AddNodeTypeToCategoryMap(attribute.NodeCategory, type);
				}
			}
		}
	}
}
