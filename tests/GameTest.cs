using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the job tests: a fresh engine loop, and the persistent data and save folders pointed at
/// a new temporary folder, so each test starts from nothing.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string folder;

	protected GameTest()
	{
		folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(folder, "persistent"));
		// The game keeps its saves and ini files under the local application data folder, which
		// must exist for the runtime to give its path.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(folder, "local")).FullName);
		PlayerLoop.Reset();
		PlayerLoop.ClearAssets();
		RestoreStatics();
		Program.RegisterPrefabs();
		PlayerLoop.SceneLoader = Program.LoadScene;
	}

	/// <summary>
	/// Loads the scene through the start's scene loader; the job's level content, if any, is added
	/// as the scene loads, so the scene's scripts find it when they wake.
	/// </summary>
	protected static void Load(string scene, Action content = null)
	{
		Loader(scene, content);
		Application.LoadLevel(scene);
		PlayerLoop.RunFrame();
	}

	// The start's scene loader, adding the job's level content to that scene.
	static void Loader(string scene, Action content)
	{
		PlayerLoop.SceneLoader = name =>
		{
			Program.LoadScene(name);
			if (name == scene && content != null)
			{
				content();
			}
		};
	}

	/// <summary>Runs frames until the condition holds, at most max of them.</summary>
	protected static void RunUntil(Func<bool> done, int max = 3000)
	{
		for (int i = 0; i < max && !done(); i++)
		{
			PlayerLoop.RunFrame();
		}
	}

	/// <summary>
	/// A solo game of the level with a new profile, as the menu sets it up (the offline room), the
	/// level loaded by the game's level transfer, until it has started.
	/// </summary>
	protected static void Solo(string level, Action content = null)
	{
		ProfileManager.CreateNewCurrentProfile("Katya");
		SaveManager.SaveNewProfileData();
		LobbyNetworkLogic.SetSinglePlayerInfo();
		LobbyNetworkLogic.SetToOffline();
		Loader(level, content);
		LoadAndInitializeLevel.StartMultiTransferSequence(level);
		RunUntil(() => MissionFlowManager.gameHasStarted);
	}

	/// <summary>A new run of the game: the engine and the statics as a new process has them; the files on disk stay.</summary>
	protected static void NewRun()
	{
		PlayerLoop.Reset();
		RestoreStatics();
		PlayerLoop.SceneLoader = Program.LoadScene;
	}

	// The game's and the plugins' static state as a fresh process has it (flags, enums, numbers,
	// strings, singleton instances, references not set yet), taken once and put back before each
	// test, so no test sees what an earlier one left. Static collections are not copied: a test that
	// fills one empties it.
	static List<KeyValuePair<FieldInfo, object>> statics;

	static void RestoreStatics()
	{
		if (statics == null)
		{
			statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Assembly assembly in new[] { typeof(GameInfo).Assembly, typeof(PhotonNetwork).Assembly })
			{
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsGenericTypeDefinition)
					{
						continue;
					}
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type t = field.FieldType;
						if (!field.IsLiteral && !field.IsInitOnly && (t.IsValueType || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t) || field.GetValue(null) == null))
						{
							statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
						}
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> entry in statics)
		{
			entry.Key.SetValue(null, entry.Value);
		}
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		PlayerLoop.ClearAssets();
		try
		{
			Directory.Delete(folder, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// An inactive object with the given components, as a scene holds it before it loads: set the
	/// inspector fields, then SetActive(true) runs Awake and OnEnable.
	/// </summary>
	protected static GameObject Inactive(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>The same, active at once.</summary>
	protected static GameObject Active(string name, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.SetActive(true);
		return go;
	}
	/// <summary>A child of the parent with the given components, active.</summary>
	protected static GameObject Under(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.transform.parent = parent.transform;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The localisation object every game scene holds, with its six tables; inactive, so that it
	/// starts with the rest of the scene.
	/// </summary>
	protected static GameObject LocalizationObject()
	{
		return Inactive("LocalizationManager", typeof(LocalizationManager), typeof(LocalizationNetworkViewIcons), typeof(LocalizationConversation),
			typeof(LocalizationKBE_Backend), typeof(LocalizationPrompts), typeof(LocalizationGUI), typeof(LocalizationTutorial));
	}

	/// <summary>
	/// A popup window: its text, a one-button (OK) row and a two-button (OK, Cancel) row, the
	/// buttons calling the window's handlers.
	/// </summary>
	protected static PopupController PopupWindow(GameObject go)
	{
		PopupController popup = go.GetComponent<PopupController>();
		popup.UiLabel = Under(go, "Text", typeof(UILabel)).GetComponent<UILabel>();
		popup.buttonOK = Under(go, "ButtonOK", typeof(PopupButtons));
		PopupButtons one = popup.buttonOK.GetComponent<PopupButtons>();
		one.OK_Button = Under(popup.buttonOK, "OK", typeof(UIButton), typeof(UILabel));
		popup.buttonOK_Cancel = Under(go, "ButtonOKCancel", typeof(PopupButtons));
		PopupButtons two = popup.buttonOK_Cancel.GetComponent<PopupButtons>();
		two.OK_Button = Under(popup.buttonOK_Cancel, "OK", typeof(UIButton), typeof(UILabel));
		two.Cancel_Button = Under(popup.buttonOK_Cancel, "Cancel", typeof(UIButton), typeof(UILabel));
		foreach (GameObject ok in new[] { one.OK_Button, two.OK_Button })
		{
			ok.GetComponent<UIButton>().onClick.Add(new EventDelegate(popup.OKButtonPressed));
		}
		two.Cancel_Button.GetComponent<UIButton>().onClick.Add(new EventDelegate(popup.CancelButtonPressed));
		return popup;
	}

	/// <summary>The popup window prefab Popup.CreatePopup instantiates.</summary>
	protected static void PopupPrefab()
	{
		GameObject go = Inactive("PopupWindow", typeof(PopupController));
		go.tag = "PopupWindow";
		PopupWindow(go);
		PlayerLoop.RegisterAsset("PopupWindow", go);
		go.SetActive(true);
	}

	/// <summary>
	/// A scene's wiring of a HUD: each empty inspector reference of the component (and of its
	/// [Serializable] groups, down to depth) gets a child holding what it refers to; a widget
	/// reference, a sprite.
	/// </summary>
	protected static void Wire(object target, Transform parent, int depth)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
			{
				continue;
			}
			Type type = field.FieldType == typeof(UIWidget) ? typeof(UISprite) : field.FieldType;
			object value = field.GetValue(target);
			if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) && (UnityEngine.Object)value == null)
			{
				var child = new GameObject(field.Name);
				child.transform.parent = parent;
				object component = type == typeof(GameObject) ? (object)child : type == typeof(Transform) ? child.transform : child.AddComponent(type);
				field.SetValue(target, component);
				if (depth > 0 && component is Component)
				{
					Wire(component, child.transform, depth - 1);
				}
			}
			else if (value != null && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && depth > 0)
			{
				Wire(value, parent, depth - 1);
			}
		}
	}
}
