// Stand-in for Photon PUN: Photon.MonoBehaviour, PhotonPlayer, PhotonStream, PhotonMessageInfo, PhotonTransformView and DisconnectCause.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}

// A player on the server: the local one, or another client's (who runs no code here).
public class PhotonPlayer
{
	// the actor ID in the current room; -1 outside a room
	public int ID { get; internal set; }
	public string name { get; internal set; }

	internal PhotonPlayer(string playerName)
	{
		ID = -1;
		name = playerName;
	}

	public bool isMasterClient
	{
		get { return PhotonNetwork.masterClient == this; }
	}
}

// What OnPhotonSerializeView writes to or reads from, value by value in the same order.
public class PhotonStream
{
	readonly bool m_Writing;
	readonly List<object> m_Data = new List<object>();
	int m_Read;

	internal PhotonStream(bool writing)
	{
		m_Writing = writing;
	}

	public bool isWriting
	{
		get { return m_Writing; }
	}

	public bool isReading
	{
		get { return !m_Writing; }
	}

	public void SendNext(object obj)
	{
		if (m_Writing)
			m_Data.Add(obj);
		else
			Debug.LogError("PhotonStream.SendNext on a stream being read.");
	}

	public object ReceiveNext()
	{
		if (m_Writing)
		{
			Debug.LogError("PhotonStream.ReceiveNext on a stream being written.");
			return null;
		}
		return m_Read < m_Data.Count ? m_Data[m_Read++] : null;
	}

	// Writes the value, or reads the next one into it.
	public void Serialize<T>(ref T obj)
	{
		if (m_Writing)
			m_Data.Add(obj);
		else if (m_Read < m_Data.Count)
			obj = (T)m_Data[m_Read++];
	}
}

public class PhotonMessageInfo
{
}

public class PhotonTransformView : UnityEngine.MonoBehaviour
{
}

// The in-process server never refuses a connection, so no cause is ever sent.
public enum DisconnectCause
{
}
