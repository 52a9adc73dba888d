/*
 * Networked visibility toggle for a security zone display. IsDeactivated is the single entry
 * point: setting it hides or shows the renderers on this object and its children. The state
 * reaches other clients in two ways: the master client sends it by RPC to each player who joins,
 * and Photon's serialize callback streams it. The save system stores and restores it under the
 * isDeactivated key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[RequireComponent(typeof (PhotonView))]
public class SecurityZoneVisualisation : Photon.MonoBehaviour, IFloorMarkerAssignable, ISaveGenericGuidBased
{
	#region Substitue saves related variables
    /// <summary>
    /// The enum names, turned into text with ToString, serve as the save dictionary keys.
    /// </summary>
    public enum SavedSecZoneVis : int
    {
        guid = 0,
        isDeactivated = 1
    }
    [HideInInspector]
    [Obsolete("Used in the old GUID system, only kept here for potential backward compatibility if such reason arises")]
    [SerializeField] private string guid;
	#endregion

    public List<int> floor;        // the floor that represents the floor mapping

	private bool _isDeactivated;

	/// <summary>
	/// Recomputed on every read, covering the whole hierarchy under this object.
	/// </summary>
	public UnityEngine.GameObject[] AllMarkers
	{
		get { return MiscUtils.GetAllInHierarchy(gameObject, true); }
	}

    public MonoBehaviour EO_ControllingBehaviour
    {
        get { 
			return null;
		}
    }

	public bool IsDeactivated
	{
		get { return _isDeactivated; }
		set 
		{ 
			_isDeactivated = value;
			if(_isDeactivated)
			{
				Hide();
			} else {
				Show ();
			}
		}
	}

	[RPC]
	private void Sync_SecZoneVisualization(bool isDeactivated)
	{
		IsDeactivated = isDeactivated;
	}

	/// <summary>
	/// Only the master client replies, and it sends the current state to the newcomer alone, so a
	/// late joiner matches the others without a broadcast.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if(PhotonNetwork.isMasterClient && photonView != null)
		{
			photonView.RPC("Sync_SecZoneVisualization",newPlayer, IsDeactivated);
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(stream.isWriting)
		{
			stream.SendNext(_isDeactivated);
		} else {
			bool receivedVal = (bool)stream.ReceiveNext();
			// Applied only on a change, so Show or Hide runs just on a real transition and not for
			// every received packet.
			if(receivedVal != _isDeactivated)
			{
				IsDeactivated = receivedVal;
			}
		}
	}
	
	void Start()
	{
		gameObject.tag = "SecurityZoneVisualisation";		
	}
	
	private void Show()
	{
		if(renderer != null)
			renderer.enabled = true;

		// GetComponentsInChildren includes this object's own transform, so its renderer is set
		// again in the loop; inactive children are left out by default.
		Transform[] transformsInChildren = GetComponentsInChildren<Transform>();

		for (int i = 0; i < transformsInChildren.Length; ++i)
		{
			if (transformsInChildren[i].renderer != null)
			{
				transformsInChildren[i].renderer.enabled = true;
			}
		}
	}
	
	private void Hide()
	{
		if (renderer != null)
			renderer.enabled = false;

		Transform[] transformsInChildren = GetComponentsInChildren<Transform>();

		for (int i = 0; i < transformsInChildren.Length; ++i)
		{
			if(transformsInChildren[i].renderer != null)
			{
				transformsInChildren[i].renderer.enabled = false;
			}
		}
	}
	
	#region save/load
	public StringBuilder GetSaveData()
	{
		StringBuilder saveData = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref saveData, SavedSecZoneVis.isDeactivated.ToString(), _isDeactivated);
		return saveData;
	}
	public void LoadData(SaveDictionary saveDictionary, GameVersion version)
    {
		// bool.Parse throws when the stored text is not True or False, ignoring case.
		IsDeactivated = bool.Parse(saveDictionary[SavedSecZoneVis.isDeactivated.ToString()]);
    }
	#endregion
}
