using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine host's part. For each scene being loaded it creates one GameObject for
/// each start class that scene holds (the managers the scripts find by tag, by instance or by
/// FindObjectOfType), loads the first scene, StartLogo, and runs frames until Application.Quit or the
/// frame limit given as the first argument. No scene content beyond that: no geometry, art or UI.
/// </summary>
public static partial class Program
{
	// Each entry: object name, tag ("" for none), then the classes on it, created by name.
	// The managers of every game scene (the lobby, the HQs and the missions).
	static readonly string[][] Managers =
	{
		new[] { "GameConnectionManager", "GameConnectionManager", "PhotonView", "LobbyNetworkLogic", "MissionFlowManager" },
		new[] { "SaveManager", "SaveManager", "PhotonView", "SaveManager" },
		new[] { "LocalizationManager", "", "LocalizationManager", "LocalizationNetworkViewIcons", "LocalizationConversation", "LocalizationKBE_Backend", "LocalizationPrompts", "LocalizationGUI", "LocalizationTutorial" },
		new[] { "GameOptions", "", "GameOptions", "SetupDefaultKeys" },
		new[] { "AudioManager", "", "AudioManager", "Audio.AudioGameFlowController", "GameModeAudioController", "MasterReverbZone" },
		new[] { "AnalyticsMB", "", "AnalyticsMB" },
		new[] { "SteamStatsAndAchievements", "", "PhotonView", "SteamManager", "SteamStatsAndAchievements", "GameAchievements" },
	};

	// A cutscene scene: its movie player and the scene it leads to.
	static readonly Dictionary<string, string> Cutscenes = new Dictionary<string, string>
	{
		{ "StartLogo", "Lobby" },
		{ "IntroCinematic", "Mission00_Mexico" },
		{ "EndCinematicRogue", "Lobby" },
		{ "EndCinematicLoyal", "Lobby" },
	};

	static readonly string[][] Lobby =
	{
		new[] { "MainMenu", "", "PhotonView", "MainMenuLobbyManager", "Audio.Music.MainMenuMTC" },
		new[] { "EarlyAccessInfo", "", "EarlyAccessInfo" },
		new[] { "VersionLabel", "", "UILabel", "ClandestineVersion" },
		new[] { "MultiplayerLobby", "", "LobbyCoopMenu" },
		new[] { "SpawnObjectsOnLoad", "GameSpawnerManager", "SpawnOnLoad" },
		new[] { "OptionsMenuManager", "", "OptionsMenuController" },
		new[] { "MusicController", "", "PhotonView", "Audio.Music.MusicController" },
	};

	// The managers of a mission or HQ scene.
	static readonly string[][] Mission =
	{
		new[] { "StoryDictionaries", "", "PhotonView", "GlobalStoryDictionary", "LocalStoryDictionary" },
		new[] { "InfoLevel", "InfoLevel", "PhotonView", "InfoLevel", "CheatManager", "CC_ChannelMixer", "CC_Levels", "Tonemapping", "GlobalFog" },
		new[] { "MissionInit", "MissionInit", "MissionInit" },
		new[] { "MissionObjectiveManager", "MissionObjectiveManager", "PhotonView", "MissionObjectiveManager" },
		new[] { "AIManager", "AIManager", "PhotonView", "AICoordinator", "HeatMapGenerator", "HeatMapManager" },
		new[] { "PlayerControls", "PlayerControls", "PlayerControls" },
		new[] { "ContextMenu", "ContextMenu", "BoxCollider", "NetworkViewLogic", "CenterOnNetworkviewNode" },
		new[] { "Hacker", "Hacker", "PhotonView", "HackerController", "HackersControls", "FuckUpMessagesController", "UnlockProgressionManager" },
		new[] { "NetworkviewLogic", "NetworkviewLogic", "PhotonView", "NetworkViewLayout", "PasswordGeneration", "ConnectionLinesAnimation", "SetZoomBounds", "AddNetworkAccessPoint", "NetworkViewSelection", "NetworkviewMaximizeInfo" },
		new[] { "ConversationHandler", "", "PhotonView", "ConversationHandler" },
		new[] { "CheckPointManager", "", "CheckPointManager" },
		new[] { "GameParametersReader", "", "GameParametersReader" },
		new[] { "MissionSelectionLoadoutHandler", "", "PhotonView", "MissionSelectionLoadoutHandler", "WeaponsAddonManager" },
		new[] { "KBE_BackendParser", "", "KBE_BackendParser" },
		new[] { "Console", "Console", "PhotonView", "ConsoleWindow", "ConsoleMaximizeInfo" },
		new[] { "MusicController", "", "PhotonView", "Audio.Music.MusicController" },
		new[] { "PlayerMessageManager", "", "PhotonView", "PlayerMessageManager" },
		new[] { "TextChat", "", "PhotonView", "TextChatMessageManager" },
		new[] { "FootprintManager", "FootprintManager", "PhotonView", "FootprintManager" },
		new[] { "Managers", "", "TrajectorySimulation" },
		new[] { "HackerManagers", "", "PhotonView", "MissionControllerManager", "CameraEnemyDetection" },
		new[] { "MissionIntro", "", "PhotonView", "MissionIntro" },
		new[] { "DebugMissionController", "", "DebugMissionController" },
		new[] { "SecurityZoneManager", "", "SecurityZoneManager" },
		new[] { "AlarmsManager", "", "AlarmsManager" },
		new[] { "NetworkViewSaveData", "", "NetworkViewSaveData" },
		new[] { "AgentSpawner", "", "PhotonView", "AgentSpawner" },
		new[] { "SpawnManager", "", "PhotonView", "SpawnManager" },
		new[] { "CoverManager", "CoverManager", "CoverManager" },
		new[] { "QADebugTool", "", "QADebugTool" },
		new[] { "ItemsInfo", "ItemsInfo", "GadgetsInfo" },
	};

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		RegisterPrefabs();
		PlayerLoop.SceneLoader = LoadScene;
		Application.LoadLevel("StartLogo");
		PlayerLoop.Run(frames);
		Debug.Log("Start: stopped after " + Time.frameCount + " frames" + (PlayerLoop.quitRequested ? " (Application.Quit)" : ""));
		return 0;
	}

	// The prefabs the start chain instantiates from Resources.
	public static void RegisterPrefabs()
	{
		Prefab("NetworkCommunication/SpawnObjectsOnLoad", "GameSpawnerManager", typeof(SpawnOnLoad)).SetActive(true);
		Prefab("NetworkCommunication/LevelTransition", "", typeof(PhotonView), typeof(LevelTransition)).SetActive(true);
		DeadDrops();
		LoadingScreen();
		OptionsMenu();
		RoomRow();
		Agents();
		AIs();
		Gadgets();
		InfoDevices();
		PopupWindow(Prefab("PopupWindow", "PopupWindow", typeof(PopupController))).gameObject.SetActive(true);
		TutorialWindows();
		Base();
	}

	public static void LoadScene(string scene)
	{
		Debug.Log("Start: loading scene " + scene);
		var created = new List<GameObject>();
		string next;
		if (Cutscenes.TryGetValue(scene, out next))
		{
			created.Add(CreateCutscene(scene, next));
		}
		else if (scene != "Credits")
		{
			foreach (string[] entry in Managers)
			{
				// A manager kept over a load (DontDestroyOnLoad) is not made twice.
				if (GameObject.Find(entry[0]) == null)
				{
					created.Add(Create(entry));
				}
			}
			foreach (string[] entry in scene == "Lobby" ? Lobby : Mission)
			{
				created.Add(Create(entry));
			}
			if (scene == "Lobby")
			{
				LobbyContent(created);
			}
			else
			{
				MissionContent(created);
			}
		}
		if (scene == "StartLogo")
		{
			// The developer console, kept from the first scene on.
			created.Add(Create(new[] { "DeveloperConsole", "", "DeveloperConsole" }));
		}
		Wire(created);
		// Switched on; the engine wakes the scene's objects once the whole scene is built.
		foreach (GameObject go in created)
		{
			go.SetActive(true);
		}
	}

	static GameObject CreateCutscene(string scene, string next)
	{
		GameObject go = Create(new[] { "PlayCutscene", "", "PhotonView", "GUITexture", "GUIStyles", "LevelSelector", "PlayCutscene" });
		Component selector = Find(go, "LevelSelector");
		Component cutscene = Find(go, "PlayCutscene");
		if (selector != null && cutscene != null)
		{
			// The scene's inspector values: the scene it leads to, and its movie (a blank placeholder).
			selector.GetType().GetField("options").SetValue(selector, new[] { next });
			cutscene.GetType().GetField("MovieTextureList").SetValue(cutscene, new List<Texture> { Resources.Load<MovieTexture>("Movies/" + scene) });
		}
		return go;
	}

	static GameObject Create(string[] entry)
	{
		var go = new GameObject(entry[0]);
		go.SetActive(false);
		if (entry[1] != "")
		{
			go.tag = entry[1];
		}
		for (int i = 2; i < entry.Length; i++)
		{
			Type type = Type.GetType(entry[i] + ", Assembly-CSharp") ?? Type.GetType(entry[i] + ", Plugins") ?? Type.GetType("UnityEngine." + entry[i] + ", UnityEngine");
			if (type == null)
			{
				Debug.LogWarning("The referenced script (" + entry[i] + ") on this Behaviour (Game Object '" + entry[0] + "') is missing!");
				continue;
			}
			if (go.GetComponent(type) == null)
			{
				go.AddComponent(type);
			}
		}
		return go;
	}

	static Component Find(GameObject go, string className)
	{
		Type type = Type.GetType(className + ", Assembly-CSharp");
		return type == null ? null : go.GetComponent(type);
	}

	/// <summary>
	/// The scene's references between its managers: an empty inspector field of a component type
	/// gets the one component of that type that the scene holds.
	/// </summary>
	static void Wire(List<GameObject> created)
	{
		var components = new List<Component>();
		foreach (GameObject go in created)
		{
			components.AddRange(go.GetComponents<MonoBehaviour>());
		}
		foreach (Component component in components)
		{
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!typeof(Component).IsAssignableFrom(field.FieldType) || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || (Component)field.GetValue(component) != null)
				{
					continue;
				}
				Component only = null;
				int count = 0;
				foreach (Component candidate in components)
				{
					if (field.FieldType.IsInstanceOfType(candidate) && candidate != component)
					{
						only = candidate;
						count++;
					}
				}
				if (count == 1)
				{
					field.SetValue(component, only);
				}
			}
		}
	}
}
