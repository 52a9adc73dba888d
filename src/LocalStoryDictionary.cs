/*
 * Keeps a mission-scoped story dictionary in step across networked players through Photon RPCs.
 * The setters update the local dictionary and then send the value as text to the other clients.
 * Read and attachment flags go to every player, including the sender, and each of them adds the
 * flag key once. Loading mission data, or a new player joining, sends the whole dictionary as
 * UTF-8 bytes, and each receiving client replaces its own copy with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using EnumOptimization.Generics;
using System.Linq;
using System.Text;

// _______________________________ LOCAL STORY DICTIONARY

public class LocalStoryDictionary : StoryDictionaryBase
{
	public enum SavedLocalStoryDict
	{
		localStoryDictionary,
	};

    public const string ReadFlag = "_Read";
    public const string AttachmentFlag = "_Attachment";
    public const string ConversationPlayedFlag = "_Played";

    public static LocalStoryDictionary instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void SetVariable(string key, bool value)
    {
        base.SetVariable(key, value);
        // Remote copies store this value's ToString text, so on other clients the key holds a
        // string, not a bool, float or int.
        photonView.RPC("RPC_UpdateDictValueString", PhotonTargets.Others, key, value.ToString());
    }
    public override void SetVariable(string key, float value)
    {
        base.SetVariable(key, value);
        photonView.RPC("RPC_UpdateDictValueString", PhotonTargets.Others, key, value.ToString());
    }
    public override void SetVariable(string key, int value)
    {
        base.SetVariable(key, value);
        photonView.RPC("RPC_UpdateDictValueString", PhotonTargets.Others, key, value.ToString());
    }
    public override void SetVariable(string key, string value)
    {
        base.SetVariable(key, value);
        photonView.RPC("RPC_UpdateDictValueString", PhotonTargets.Others, key, value);
    }

    [RPC]
    protected void RPC_UpdateDictValueString(string key, string obj)
    {
        // Indexer assignment adds a new key or overwrites an existing one, so repeated updates
        // never throw.
        storyDictionary[key] = obj;
    }

    // __________________________________ Reads / Writes

    public void NewEmaiRead(string emailID)
    {
        // PhotonTargets.All runs the RPC on this client as well, so the sender adds the flag
        // through the same path as everyone else.
        photonView.RPC("AddNewReadEmail", PhotonTargets.All, emailID);
    }
    [RPC]
    void AddNewReadEmail(string emailID)
    {
        string readID = emailID + ReadFlag;
        // Add throws on a duplicate key, so this check makes a repeated read do nothing: email
        // "E1" stores "E1_Read" with the value true only once.
        if (!storyDictionary.ContainsKey(readID))
        {
            Debug.Log("New email read: " + readID);
            storyDictionary.Add(readID, true);
        }
    }

    public void AddAttachmentDownloaded(string currentEmailID)
    {
        photonView.RPC("AddAttachmentDownloadedRPC", PhotonTargets.All, currentEmailID);
    }
    [RPC]
    void AddAttachmentDownloadedRPC(string currentEmailID)
    {
        string attachID = currentEmailID + AttachmentFlag;
        if (!storyDictionary.ContainsKey(attachID))
        {
            Debug.Log("New attachment downloaded: " + attachID);
            storyDictionary.Add(attachID, true);
        }
    }
    public bool HasEmailAttachment(string currentEmailID)
    {
        string attachID = currentEmailID + AttachmentFlag;
        // Only the key's presence is checked here; the stored value is never read.
        return storyDictionary.ContainsKey(attachID);
    }

    // _______________________________ Save / Load

    public void SaveData(ref MissionSaveData data)
    {
        data.localStoryDictionary = SerializeStoryDictionary(storyDictionary, Enum<SavedLocalStoryDict>.ToString(SavedLocalStoryDict.localStoryDictionary));
    }
    public void LoadData(MissionSaveData data)
    {
        if (!string.IsNullOrEmpty(data.localStoryDictionary))
        {
            storyDictionary = DeserializeStoryDictionary(data.localStoryDictionary, Enum<SavedLocalStoryDict>.ToString(SavedLocalStoryDict.localStoryDictionary));
        }

        // This broadcast runs even when the saved string was empty, so other clients receive
        // whatever dictionary is currently held.
        photonView.RPC("ReplicateDictOnClient", PhotonTargets.Others, SerializeForReplication());
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Only the master client answers a join, so a newcomer receives one full copy rather than
        // one from every player.
        if (!PhotonNetwork.isMasterClient)
            return;

        photonView.RPC("ReplicateDictOnClient", newPlayer, SerializeForReplication());
    }
    [RPC]
    public void ReplicateDictOnClient(byte[] obj)
    {
        // Replaces the whole dictionary, so any values this client held before are discarded.
        storyDictionary = DeserializeStoryDictionary(Encoding.UTF8.GetString(obj), Enum<SavedLocalStoryDict>.ToString(SavedLocalStoryDict.localStoryDictionary));
    }

    private byte[] SerializeForReplication()
    {
        // Uses the same enum name as the mission save data, so the receiver's deserialize call
        // reads it under a matching key.
        return Encoding.UTF8.GetBytes(SerializeStoryDictionary(storyDictionary, Enum<SavedLocalStoryDict>.ToString(SavedLocalStoryDict.localStoryDictionary)));
    }
}
