using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the job tests: a fresh engine loop, and the persistent data and save folders pointed at
/// a new temporary folder, so each test starts from nothing.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string folder;
	// The log's errors: the game logs its own diagnostics as errors; an exception is what must not happen.
	protected readonly StringWriter errors = new StringWriter();
	readonly TextWriter oldError = Console.Error;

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
		Console.SetError(errors);
	}

	protected void NoExceptions()
	{
		Assert.False(errors.ToString().Contains("Exception"), errors.ToString());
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
	protected static void Loader(string scene, Action content)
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
		StartSolo(level, content);
		RunUntil(() => MissionFlowManager.gameHasStarted);
	}

	/// <summary>The same set-up and level transfer, without waiting for the level to start.</summary>
	protected static void StartSolo(string level, Action content = null)
	{
		ProfileManager.CreateNewCurrentProfile("Katya");
		SaveManager.SaveNewProfileData();
		LobbyNetworkLogic.SetSinglePlayerInfo();
		LobbyNetworkLogic.SetToOffline();
		Loader(level, content);
		LoadAndInitializeLevel.StartMultiTransferSequence(level);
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
		Console.SetError(oldError);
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

	/// <summary>
	/// A guard's or civilian's spawner of the level, facing yaw, with the child its gizmo is (which
	/// it hides as it wakes): a guard armed with the Ruger, a civilian made from the civilian model.
	/// </summary>
	protected static T Spawner<T>(Vector3 position, float yaw = 0f) where T : AISpawner
	{
		GameObject go = Inactive(typeof(T).Name, typeof(T));
		new GameObject("Gizmo").transform.SetParent(go.transform, false);
		go.transform.position = position;
		go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		T spawner = go.GetComponent<T>();
		if (spawner is AISpawnerEnemy)
		{
			(spawner as AISpawnerEnemy).initialWeapon = WeaponType.RugerMKII;
		}
		else
		{
			(spawner as AISpawnerCivilian).prefab = Resources.Load<GameObject>("AI/Models/Civilian");
		}
		go.SetActive(true);
		return spawner;
	}

	/// <summary>The same, active at once.</summary>
	protected static GameObject Active(string name, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.SetActive(true);
		return go;
	}
}
