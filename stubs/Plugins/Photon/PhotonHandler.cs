// Stand-in for Photon PUN: PhotonHandler, the hidden object in the frame loop that delivers the server's answers and callbacks in the frame after the call.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PhotonHandler : MonoBehaviour
{
	struct Message
	{
		public int frame;
		public int session;
		public Action deliver;
	}

	static PhotonHandler s_Instance;
	static readonly List<Message> s_Pending = new List<Message>();
	// Disconnect starts a new session: answers sent before it are dropped.
	static int s_Session;

	internal static void Ensure()
	{
		if (s_Instance != null)
			return;
		GameObject go = new GameObject("PhotonMono");
		DontDestroyOnLoad(go);
		s_Instance = go.AddComponent<PhotonHandler>();
	}

	internal static void Queue(Action deliver)
	{
		Ensure();
		Message m;
		m.frame = Time.frameCount;
		m.session = s_Session;
		m.deliver = deliver;
		s_Pending.Add(m);
	}

	internal static void DropPending()
	{
		s_Session++;
	}

	void Update()
	{
		Dispatch();
	}

	// Delivers, in order, what was sent before this frame, while the message queue runs.
	internal static void Dispatch()
	{
		while (PhotonNetwork.isMessageQueueRunning && s_Pending.Count > 0 && s_Pending[0].frame < Time.frameCount)
		{
			Message m = s_Pending[0];
			s_Pending.RemoveAt(0);
			if (m.session == s_Session)
				m.deliver();
		}
	}

	// The PlayerLoop's reset destroys this object: the in-process server and the client start over.
	void OnDestroy()
	{
		if ((object)s_Instance != this)
			return;
		s_Pending.Clear();
		s_Session++;
		PhotonNetwork.ResetState();
	}

	// A callback goes to every script of every active object that has the method (as SendMessage calls it).
	internal static void SendToAll(string methodName)
	{
		SendToAll(methodName, null, false);
	}

	internal static void SendToAll(string methodName, object value)
	{
		SendToAll(methodName, value, true);
	}

	static void SendToAll(string methodName, object value, bool hasValue)
	{
		HashSet<GameObject> seen = new HashSet<GameObject>();
		List<GameObject> targets = new List<GameObject>();
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
			if (seen.Add(mb.gameObject))
				targets.Add(mb.gameObject);
		foreach (GameObject go in targets)
		{
			if (go == null)
				continue;
			if (hasValue)
				go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			else
				go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
