using System;
using System.IO;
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
		// The game keeps its saves and ini files under the local application data folder.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "local"));
		PlayerLoop.Reset();
		PlayerLoop.ClearAssets();
		PlayerLoop.SceneLoader = null;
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
}
