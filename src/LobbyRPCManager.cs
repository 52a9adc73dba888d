/*
 * Static helpers that find every object tagged LobbyRPCManager to test for one, count them, or
 * destroy them all.
 */
using System;
using UnityEngine;

public class LobbyRPCManager : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Update()
	{
	}

	public static bool IsOpen()
	{
		if (GameObject.FindGameObjectsWithTag("LobbyRPCManager").Length > 0)
		{
			return true;
		}
		return false;
	}

	public static int GetLMCountAndDestroy()
	{
		// The count is taken before destruction. Object.Destroy takes effect at the end of the
		// frame, so the objects can still be found until then.
		int result = GameObject.FindGameObjectsWithTag("LobbyRPCManager").Length;
		LobbyRPCManager.DestroyAnyLM();
		return result;
	}

	public static void DestroyAnyLM()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("LobbyRPCManager");
		for (int i = array.Length - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(array[i]);
		}
	}
}
