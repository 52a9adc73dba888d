// Stand-in for Steamworks.NET's SteamManager script: starts the Steam API in Awake; with no Steam client here Initialized stays false.
using System;
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;

	[NonSerialized]
	private bool m_bInitialized;

	public static bool Initialized
	{
		get { return s_instance != null && s_instance.m_bInitialized; }
	}

	private void Awake()
	{
		s_instance = this;
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
			Debug.Log("SteamAPI.Init() failed: no Steam client is running.");
	}

	private void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}
}
