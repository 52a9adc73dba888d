/*
 * Per-scene conversation store holding node structures loaded from Resources, character bind-name
 * mappings, and a blackboard of named integers, floats, bools, strings and objects.
 * LoadMissionFolder loads the current mission's conversation folder and then the AI bark folder,
 * registering each asset as a CNodeStructure by name and by load order. An asset named
 * "CharacterProperties" also fills the bind-name and display-name maps. After both folders are
 * loaded, each bark bind name that has an AIBark structure gets that structure's asset bundle
 * loaded and retained. Blackboard getters return 0, false, empty or default for missing keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CLocalData : MonoBehaviour {
	private static CLocalData _instance;

	/// <summary>
	/// Structures in load order; each one's list index equals the ID given to its constructor,
	/// which GetNodeStructure(int) relies on.
	/// </summary>
	private readonly List<CNodeStructure> _nodeStructuresList = new List<CNodeStructure>();
	private readonly Dictionary<string, CNodeStructure> _nodeStructures = new Dictionary<string, CNodeStructure>();

	/// <summary>
	/// Maps a bark bind name to its AIBark structure; a later structure with the same bark bind
	/// name replaces the earlier one.
	/// </summary>
	private readonly Dictionary<string, CNodeStructure> _barkBindNameToNodeStructure = new Dictionary<string, CNodeStructure>();
	/// <summary>
	/// Bark bind names collected from CharacterProperties nodes; they decide which asset bundles
	/// LoadMissionFolder loads.
	/// </summary>
	private readonly HashSet<string> _barkBindNames = new HashSet<string>();

	/// <summary>
	/// Both maps are keyed by the character bind name and filled only by LoadCharacterProperties.
	/// </summary>
	private readonly Dictionary<string, string> _bindNameToBarkBindName = new Dictionary<string, string>();
	private readonly Dictionary<string, string> _bindNameToDisplayName = new Dictionary<string, string>();

	private Dictionary<string, int> _integers = new Dictionary<string, int>();
	private Dictionary<string, float> _floats = new Dictionary<string, float>();
	private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
	private Dictionary<string, string> _strings = new Dictionary<string, string>();
	private Dictionary<string, object> _objects = new Dictionary<string, object>();

	/// <summary>
	/// When no component exists, it attaches to the "ConversationHandler" object if there is one,
	/// otherwise to a new "_LocalConversationData" object.
	/// </summary>
	public static CLocalData Instance {
		get {
			if(_instance == null) {
				_instance = GameObject.FindObjectOfType<CLocalData>();

				if (_instance == null) {
					var handler = GameObject.Find("ConversationHandler");
					if(handler == null)
						handler = new GameObject("_LocalConversationData");

					_instance = handler.AddComponent<CLocalData>();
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

	public CNodeStructure GetNodeStructure(string name) {
		if(!_nodeStructures.ContainsKey(name)) {
			Debug.Log("Could not find node structure for: " + name);
			return null;
		}
		return _nodeStructures[name];
	}

	/// <summary>
	/// IDs at or beyond the number of loaded structures log a message and return null.
	/// </summary>
	public CNodeStructure GetNodeStructure(int id) {
		if(id >= _nodeStructuresList.Count) {
			Debug.Log("No node structure with ID: " + id);
			return null;
		}
		return _nodeStructuresList[id];
	}

	/// <summary>
	/// The bark bundle step must follow both LoadFolder calls, since it needs the
	/// CharacterProperties bark names and the AIBark structures from both folders.
	/// </summary>
	public void LoadMissionFolder() {
		string mission = InfoLevel.instance.dialogueFolder.ToString();
		LoadFolder("Conversations/" + mission);
		LoadFolder("Conversations/AIBarks");

		foreach(var bindName in _barkBindNames) {
			if(_barkBindNameToNodeStructure.ContainsKey(bindName)) {
				var path = _barkBindNameToNodeStructure[bindName].DefaultContext.AssetBundlePath;
				AssetBundlesCache.LoadAssetBundle(path);
				AssetBundlesCache.RetainAssetBundle(path);
			}
		}
	}
	private void LoadFolder(string folder) {
		var textAssets = Resources.LoadAll<TextAsset> (folder);
		foreach(var asset in textAssets) {
			var structure = LoadStructure(asset, folder);
			// The CharacterProperties asset is registered as an ordinary structure first, and its
			// nodes are then read for bind names.
			if(asset.name == "CharacterProperties") {
				LoadCharacterProperties(structure);
			}
			Resources.UnloadAsset(asset);
		}
	}

	/// <summary>
	/// The first asset loaded under a name wins; a later asset with the same name returns the
	/// cached structure and is not parsed.
	/// </summary>
	private CNodeStructure LoadStructure(TextAsset asset, string folder) {
		if(_nodeStructures.ContainsKey(asset.name))
			return _nodeStructures[asset.name];

		// The ID is the list count before the Add, for example 0 for the first structure, so it
		// matches the list index.
		var nodeStructure = new CNodeStructure (_nodeStructuresList.Count).LoadAsset (asset, folder);
		_nodeStructuresList.Add (nodeStructure);
		_nodeStructures [nodeStructure.Name] = nodeStructure;

		if (nodeStructure.Meta.Type == CNodeStructureMeta.StructureType.AIBark) {
			_barkBindNameToNodeStructure[nodeStructure.Meta.BarkBindName] = nodeStructure;
		}
		return nodeStructure;
	}

	/// <summary>
	/// Each node is read for its BindName, BarkBindName and DisplayName parameters; a repeated bind
	/// name overwrites the earlier mapping.
	/// </summary>
	private void LoadCharacterProperties(CNodeStructure nodeStructure) {
		foreach (var node in nodeStructure.Nodes) {
			var bindName = node.GetParameter(CName.BindName).EnumStringValue;
			var barkName = node.GetParameter(CName.BarkBindName).EnumStringValue;
			var displayName = node.GetParameter(CName.DisplayName).StringValue;
			_bindNameToBarkBindName[bindName] = barkName;
			_bindNameToDisplayName[bindName] = displayName;

			if(!_barkBindNames.Contains(barkName)) {
				_barkBindNames.Add(barkName);
			}
		}
	}



	/// <summary>
	/// Unknown bind names return "BindName: " followed by the name; a known display name without a
	/// localized entry is returned as it is.
	/// </summary>
	public string GetLocalizedDisplayName(string bindName) {
		if(!_bindNameToDisplayName.ContainsKey(bindName))
			return "BindName: " + bindName;
		var displayName = _bindNameToDisplayName [bindName];
		var localized = LocalizationConversation.instance.Localized_Data;
		if(!localized.ContainsKey(displayName))
			return displayName;
		return localized[displayName];
	}
	public string GetBarkBindName(string bindName) {
		if(!_bindNameToBarkBindName.ContainsKey(bindName))
			return string.Empty;
		return _bindNameToBarkBindName[bindName];
	}

	public void SetInteger(string name, int value) {
		_integers[name] = value;
	}
	public int GetInteger(string name) {
		if(!_integers.ContainsKey(name)) return 0;
		return _integers[name];
	}
	public bool HasInteger(string name) {
		return _integers.ContainsKey(name);
	}
	public void SetFloat(string name, float value) {
		_floats[name] = value;
	}
	public float GetFloat(string name) {
		if(!_floats.ContainsKey(name)) return 0.0f;
		return _floats[name];
	}
	public bool HasFloat(string name) {
		return _floats.ContainsKey(name);
	}
	public void SetBool(string name, bool value) {
		_bools[name] = value;
	}
	public bool GetBool(string name) {
		if(!_bools.ContainsKey(name)) return false;
		return _bools[name];
	}
	public bool HasBool(string name) {
		return _bools.ContainsKey(name);
	}
	public void SetString(string name, string value) {
		_strings[name] = value;
	}
	public string GetString(string name) {
		if(!_strings.ContainsKey(name)) return string.Empty;
		return _strings[name];
	}
	public bool HasString(string name) {
		return _strings.ContainsKey(name);
	}
	public void SetObject<T>(string name, T value) {
		_objects[name] = value;
	}
	/// <summary>
	/// The cast throws InvalidCastException when the stored value is not a T; HasObject&lt;T&gt;
	/// checks the stored type first.
	/// </summary>
	public T GetObject<T>(string name) {
		if(!_objects.ContainsKey(name)) return default(T);
		return (T) _objects[name];
	}
	public bool HasObject<T>(string name) {
		if(!_objects.ContainsKey(name)) return false;
		return _objects[name] is T;
	}
	public void SetTimer(string name, float time) {

	}
	public float GetRemainingTimeFromTimer(string name) {
		return 0.0f;
	}
	public bool TimerIsDone(string name) {
		return false;
	}
}
