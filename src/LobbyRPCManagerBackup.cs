/*
 * Repeats LobbyRPCManager's helpers with the same LobbyRPCManager tag, so both classes find, count
 * and destroy the same objects.
 */
using System;
using UnityEngine;

public class LobbyRPCManagerBackup : MonoBehaviour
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
		int result = GameObject.FindGameObjectsWithTag("LobbyRPCManager").Length;
		// Returns the count found before DestroyAnyLM runs, not the number left afterwards.
		LobbyRPCManagerBackup.DestroyAnyLM();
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
