using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a level load to a running mission: loads the level through Photon and, once the new
/// scene's objects have started, runs the new scene's MissionFlowManager.StartFlow. Callers set
/// MissionFlowManager.LoadingType and the game role before calling.
/// </summary>
public class LoadAndInitializeLevel : MonoBehaviour
{
	private static LoadAndInitializeLevel instance;

	private string levelToLoad;

	/// <summary>
	/// A second call before the first load is done only changes the level, so the flow starts
	/// once.
	/// </summary>
	public static void StartMultiTransferSequence(string levelName)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("LoadAndInitializeLevel");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<LoadAndInitializeLevel>();
		}
		instance.levelToLoad = levelName;
		// The new level has not started yet: objects loaded from its save replay their actions as
		// before the start.
		MissionFlowManager.gameHasStarted = false;

		Debug.Log("Transferring to level: " + levelName);
		// Non-master clients hold the master's RPCs until the new scene exists;
		// MissionFlowManager.Awake lets them through again.
		if (!PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.isMessageQueueRunning = false;
		}
		PhotonNetwork.LoadLevel(levelName);
	}

	void OnLevelWasLoaded(int level)
	{
		// A cinematic scene (the ending movies) plays its movie; it has no mission flow.
		if (Application.loadedLevelName == levelToLoad && !GameInfo.IsCinematicScene())
		{
			StartCoroutine(StartFlowWhenStarted());
		}
	}

	/// <summary>
	/// Waits one frame, so the scene's Start methods (NetworkViewLayout sizes its view there) have
	/// run before the flow uses them.
	/// </summary>
	IEnumerator StartFlowWhenStarted()
	{
		yield return null;
		instance = null;
		Destroy(gameObject);
		MissionFlowManager.instance.StartFlow();
	}
}
