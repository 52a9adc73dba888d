using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start: does the engine host's part. For each scene being loaded it creates one GameObject for
/// each start class that scene holds (the managers the scripts find by tag, by instance or by
/// FindObjectOfType), loads the first scene, StartLogo, and runs frames until Application.Quit or the
/// frame limit given as the first argument. No scene content beyond that: no geometry, art or UI.
/// </summary>
public static class Program
{
	// Each entry: object name, tag ("" for none), then the classes on it, created by name.
	static readonly string[][] Managers =
	{
		new[] { "GameConnectionManager", "GameConnectionManager", "PhotonView", "LobbyNetworkLogic", "MissionFlowManager" },
		new[] { "LevelTransition", "", "PhotonView", "LevelTransition" },
		new[] { "SaveManager", "SaveManager", "SaveManager" },
		new[] { "LocalizationManager", "", "LocalizationManager", "LocalizationNetworkViewIcons", "LocalizationConversation", "LocalizationKBE_Backend", "LocalizationPrompts", "LocalizationGUI", "LocalizationTutorial" },
		new[] { "GameOptions", "", "GameOptions", "SetupDefaultKeys" },
		new[] { "AnalyticsMB", "", "AnalyticsMB" },
		new[] { "SteamStatsAndAchievements", "", "PhotonView", "SteamStatsAndAchievements", "GameAchievements" },
	};

	static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "StartLogo", new[] { new[] { "PlayCutscene", "", "PhotonView", "LevelSelector", "PlayCutscene" } } },
		{ "IntroCinematic", new[] { new[] { "PlayCutscene", "", "PhotonView", "LevelSelector", "PlayCutscene" } } },
		{ "Lobby", new[]
			{
				new[] { "MainMenu", "", "PhotonView", "MainMenuLobbyManager", "EarlyAccessInfo", "ClandestineVersion", "MainMenuMTC" },
				new[] { "Profiles", "", "DropdownList", "NewProfilePopupManager", "DeleteProfileButton" },
				new[] { "LobbyCoopMenu", "", "LobbyCoopMenu" },
				new[] { "PopupController", "PopupWindow", "PopupController" },
			}
		},
		{ "Credits", new string[0][] },
	};

	// The managers of a mission or HQ scene: every scene that is not listed above.
	static readonly string[][] Mission =
	{
		new[] { "StoryDictionaries", "", "PhotonView", "GlobalStoryDictionary", "LocalStoryDictionary" },
		new[] { "InfoLevel", "InfoLevel", "PhotonView", "InfoLevel", "CheatManager" },
		new[] { "MissionObjectiveManager", "MissionObjectiveManager", "PhotonView", "MissionObjectiveManager" },
		new[] { "AIManager", "AIManager", "PhotonView", "AICoordinator", "HeatMapManager" },
		new[] { "PlayerControls", "PlayerControls", "PlayerControls" },
		new[] { "Hacker", "Hacker", "PhotonView", "HackerController", "HackersControls" },
		new[] { "NetworkViewLayout", "", "PhotonView", "NetworkViewLayout" },
		new[] { "ConversationHandler", "", "PhotonView", "ConversationHandler" },
		new[] { "CheckPointManager", "", "CheckPointManager" },
		new[] { "GameParametersReader", "", "GameParametersReader" },
		new[] { "MissionSelectionLoadoutHandler", "", "PhotonView", "MissionSelectionLoadoutHandler" },
		new[] { "KBE_BackendParser", "", "KBE_BackendParser" },
		new[] { "Console", "Console", "ConsoleWindow" },
		new[] { "MusicController", "", "PhotonView", "MusicController" },
		new[] { "AgentSpawner", "", "AgentSpawner" },
	};

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		PlayerLoop.SceneLoader = LoadScene;
		Application.LoadLevel("StartLogo");
		PlayerLoop.Run(frames);
		Debug.Log("Start: stopped after " + Time.frameCount + " frames" + (PlayerLoop.quitRequested ? " (Application.Quit)" : ""));
		return 0;
	}

	static void LoadScene(string scene)
	{
		Debug.Log("Start: loading scene " + scene);
		string[][] own;
		if (!Scenes.TryGetValue(scene, out own))
		{
			own = Mission;
		}
		var created = new List<GameObject>();
		foreach (string[] entry in Managers)
		{
			// The managers are in every scene; one kept over a load (DontDestroyOnLoad) is not made twice.
			if (GameObject.Find(entry[0]) == null)
			{
				created.Add(Create(entry, scene));
			}
		}
		foreach (string[] entry in own)
		{
			created.Add(Create(entry, scene));
		}
		// Activated together, as a scene's objects are: every Awake runs before any Start.
		foreach (GameObject go in created)
		{
			go.SetActive(true);
		}
	}

	static GameObject Create(string[] entry, string scene)
	{
		var go = new GameObject(entry[0]);
		go.SetActive(false);
		if (entry[1] != "")
		{
			go.tag = entry[1];
		}
		for (int i = 2; i < entry.Length; i++)
		{
			Type type = Type.GetType(entry[i] + ", Assembly-CSharp") ?? Type.GetType(entry[i] + ", Plugins");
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
		Type selectorType = Type.GetType("LevelSelector, Assembly-CSharp");
		Component selector = selectorType == null ? null : go.GetComponent(selectorType);
		if (selector != null)
		{
			// The inspector value of each cutscene scene: the scene it leads to.
			selector.GetType().GetField("options").SetValue(selector, new[] { scene == "StartLogo" ? "Lobby" : "Mission00_Mexico" });
		}
		return go;
	}
}
