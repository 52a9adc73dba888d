// Stand-in for Photon PUN: PhotonView (view id, owner, RPCs run for the local player), the targets of an RPC and the GetPhotonView() extension.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}

public enum ViewSynchronization
{
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}

public class PhotonView : Photon.MonoBehaviour
{
	// the live views by view id
	internal static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();

	internal int m_ViewID;
	// the owner's player ID; 0: a scene object, owned by the master client
	public int ownerId;
	public ViewSynchronization synchronization;
	public List<Component> ObservedComponents = new List<Component>();

	public int viewID
	{
		get { return m_ViewID; }
	}

	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
	}

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.FindPlayer(ownerId); }
	}

	// A view of the scene gets its id here (PhotonNetwork.Instantiate gives its views theirs before).
	void Awake()
	{
		if (m_ViewID == 0)
			m_ViewID = PhotonNetwork.AllocateViewID();
		PhotonView other;
		if (s_Views.TryGetValue(m_ViewID, out other) && other != null && other != this)
		{
			Debug.LogError("PhotonView ID duplicate found: " + m_ViewID + " on '" + name + "' and '" + other.name + "'.");
			return;
		}
		s_Views[m_ViewID] = this;
		PhotonHandler.Ensure();
	}

	void OnDestroy()
	{
		PhotonView registered;
		if (s_Views.TryGetValue(m_ViewID, out registered) && (object)registered == this)
			s_Views.Remove(m_ViewID);
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		return s_Views.TryGetValue(viewID, out view) && view != null ? view : null;
	}

	public static PhotonView Get(GameObject gameObj)
	{
		return gameObj.GetComponent<PhotonView>();
	}

	// Runs here only for targets that include the local player; the others' copies are not in this process.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
			Execute(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == PhotonNetwork.player)
			Execute(methodName, parameters);
	}

	// Calls the [RPC] method of that name taking these arguments (and a PhotonMessageInfo, if it takes one) on every script of the object.
	void Execute(string methodName, object[] parameters)
	{
		object[] args = parameters ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = FindRpc(script.GetType(), methodName, args);
			if (method == null)
				continue;
			found = true;
			object[] call = args;
			if (method.GetParameters().Length > args.Length)
			{
				call = new object[args.Length + 1];
				args.CopyTo(call, 0);
				call[args.Length] = new PhotonMessageInfo();
			}
			try
			{
				method.Invoke(script, call);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + m_ViewID + " has no method \"" + methodName + "\" marked with [RPC] that takes " + args.Length + " argument(s).");
	}

	static MethodInfo FindRpc(Type type, string methodName, object[] args)
	{
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && m.IsDefined(typeof(RPC), true) && Fits(m.GetParameters(), args))
					return m;
		return null;
	}

	static bool Fits(ParameterInfo[] p, object[] args)
	{
		int count = p.Length;
		if (count == args.Length + 1 && p[count - 1].ParameterType == typeof(PhotonMessageInfo))
			count--;
		if (count != args.Length)
			return false;
		for (int i = 0; i < count; i++)
			if (args[i] == null ? p[i].ParameterType.IsValueType : !p[i].ParameterType.IsInstanceOfType(args[i]))
				return false;
		return true;
	}
}

public static class PhotonViewExtensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}
