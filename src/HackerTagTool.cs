/*
 * Keeps the list of up to three AIs the hacker has tagged and keeps it in step across the Photon
 * session. TryChangeTagState toggles a tag locally. Each change through ChangeTagState updates the
 * AI's tag marker and sends the whole list, packed as a byte array of view IDs, to the master
 * client. There RPC_SyncTaggedAis rebuilds the list from scratch. The master also sends the list
 * to each newly connected player. Knock-down, death and takedown events from FootprintManager go
 * through TryRemoveTagFromAi, so those AIs drop out of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HackerTagTool : Photon.MonoBehaviour
{

    #region Singleton
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one others reach.
    /// </summary>
    public static HackerTagTool instance;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        instance = this;
        minimapCamera = GameObject.FindGameObjectWithTag("MinimapCamera");
    }
    #endregion

    private const int MAX_TAG_COUNT = 3;

    private GameObject minimapCamera;
    /// <summary>
    /// Oldest tag first, since AddTag appends, so index 0 is the one evicted when the list is full.
    /// </summary>
    private List<AIKnowledge> taggedAis = new List<AIKnowledge>(MAX_TAG_COUNT);

    /// <summary>
    /// <para>Contains the 3 most recently tagged AIs when hacking.</para>
    /// </summary>
    public List<AIKnowledge> TaggedAis
    {
        get
        {
            return taggedAis;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Subscribed in Start rather than Awake so FootprintManager.instance has had its own
        // Awake; the takedown handler ignores the lethal flag.
        FootprintManager.instance.AIKnockedDownEvent += TryRemoveTagFromAi;
        FootprintManager.instance.AIDiedEvent += TryRemoveTagFromAi;
        FootprintManager.instance.AITakeDownEvent += (sender, lethal) => TryRemoveTagFromAi(sender);
    }

    public void TryRemoveTagFromAi(GameObject aiToUntag)
    {
        AIKnowledge aik = aiToUntag.GetComponent<AIKnowledge>();
        // With a single local player the tag is removed and synced directly. A server with other
        // players doesn't touch its own list here: each other peer removes the tag in
        // RemoveAIMarker and sends its list back to the master. A non-server multiplayer peer does
        // nothing.
        if (GameInfo.IsSingle() || GameInfo.IsOnlyPlayerInCoop) // single player or coop with only the host playing
        {
            ChangeTagState(aik, false);
        }
        else if (GameInfo.IsMulti() && GameInfo.isServer)
        {
            photonView.RPC("RemoveAIMarker", PhotonTargets.Others, aik.photonView.viewID);
        }
    }

    #region multiplayer
    [RPC]
    void RemoveAIMarker(int id)
    {
        // The AI is found again by its view ID, because a GameObject can't be sent over RPC.
        PhotonView view = PhotonView.Find(id);
        AIKnowledge aik = view.gameObject.GetComponent<AIKnowledge>();
        ChangeTagState(aik, false);
    }
    //Utility method which checks if the ai specified as a paramater is tagged
    public bool IsAiTagged(AIKnowledge ai)
    {
        return taggedAis.Contains(ai);
    }
    #endregion

    /// <summary>
    /// Gate set through SetToolActive; while false, TryChangeTagState ignores every click.
    /// </summary>
    bool isAllowedToRun = true;
    public void SetToolActive(bool isAllowedToRunPar)
    {
        isAllowedToRun = isAllowedToRunPar;
    }
    /// <summary>
    /// Tries to change the hack state (tagged and untagged) of the specified ai.
    /// Called from the TacticalMapInputManager
    /// </summary>
    public void TryChangeTagState(Transform rootTrans)
    {
        // While the Bribe asset is selected, clicks on AIs aren't treated as tagging.
        if (HackerController.instance.SelectedLocalAsssetType != LocalAssetType.Bribe)
        {
            // Only conscious objects tagged "AI" can be tagged; the root is expected to carry an
            // AIHealth component.
            if (isAllowedToRun && rootTrans.CompareTag("AI") && rootTrans.GetComponent<AIHealth>().IsConscious())
            {
                //gets the AIknowledge this is an identifier on the root element of the AIInfo FSM. 
                AIKnowledge aiKnowledge = rootTrans.GetComponent<AIKnowledge>();
                if (aiKnowledge != null)
                {
                    bool containingAi = taggedAis.Contains(aiKnowledge);

                    // Eviction happens before the add, e.g. with [A, B, C] tagging D removes A and
                    // then adds D, giving [B, C, D]; each step sends its own sync RPC.
                    if (taggedAis.Count == MAX_TAG_COUNT && !containingAi)
                    {
                        //Remove the first AI in the queue
                        ChangeTagState(taggedAis[0], false);
                    }

                    //mark the tagged Ai and add it to the list 
                    if (containingAi)
                    {
                        // containingAi already proved membership, so this loop only finds the
                        // entry with the same view ID and then removes the clicked AI itself.
                        for (int i = 0; i < taggedAis.Count; i++)
                        {
                            if (taggedAis[i].photonView.viewID == aiKnowledge.photonView.viewID)
                            {
                                ChangeTagState(aiKnowledge, false);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Only new tags are reported to FootprintManager; untagging reports
                        // nothing.
                        ChangeTagState(aiKnowledge, true);

                        //Code Footprint and MissionObjective performance
                        FootprintManager.instance.TaggedEnemy();
                    }
                }
                else
                {
                    Debug.LogError("Is it possible there's an AI wihout AIKnowledge script?", this);
                }
            }
        }
    }

    [RPC]
    private void RPC_SyncTaggedAis(byte[] newtaggedAisIDs)
    {
        try
        {
            // A malformed payload throws here, before the list is touched; the catch below logs
            // it.
            int[] viewIds = BytesToViewIds(newtaggedAisIDs);
            //Remove all current taggedAis
            for (int i = taggedAis.Count - 1; i >= 0; i--)
            {
                RemoveTag(taggedAis[i]);
            }
            taggedAis.Clear();

            // Views that can't be found are logged and skipped, so the rebuilt list can be shorter
            // than the payload.
            for (int i = 0; i < viewIds.Length; i++)
            {
                int viewId = viewIds[i];
                PhotonView view = PhotonView.Find(viewId);
                if (view != null)
                {
                    AIKnowledge aik = view.gameObject.GetComponent<AIKnowledge>();
                    AddTag(aik);
                }
                else
                {
                    Debug.LogError("Can't find one of the tagged AIs with ID: " + viewId);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /// <summary>
    /// Shared path for every local tag change: update the list and marker first, then send the full
    /// current list rather than just the change.
    /// </summary>
    private void ChangeTagState(AIKnowledge aiKnowledge, bool isEnabled)
    {
        if (isEnabled)
        {
            AddTag(aiKnowledge);
        }
        else
        {
            RemoveTag(aiKnowledge);
        }

        //Syncing the tagged AIs with the others:
        int[] newTaggedAis = taggedAis.Select(item => item.photonView.viewID).ToArray();
        photonView.RPC("RPC_SyncTaggedAis", PhotonTargets.MasterClient, ViewIdsToBytes(newTaggedAis));
    }

    /// <summary>
    /// Copies the ints' raw memory, four bytes per ID, e.g. two IDs give an 8-byte array; byte
    /// order is the platform's own.
    /// </summary>
    private static byte[] ViewIdsToBytes(int[] viewIds)
    {
        byte[] bytes = new byte[viewIds.Length * sizeof(int)];
        Buffer.BlockCopy(viewIds, 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private static int[] BytesToViewIds(byte[] bytes)
    {
        // The length must be a multiple of four, e.g. 6 bytes throws; an empty array gives no IDs,
        // which clears the list on the receiver.
        if (bytes == null || bytes.Length % sizeof(int) != 0)
        {
            throw new ArgumentException("Invalid tagged AI id data.");
        }
        int[] viewIds = new int[bytes.Length / sizeof(int)];
        Buffer.BlockCopy(bytes, 0, viewIds, 0, bytes.Length);
        return viewIds;
    }

    /// <summary>
    /// No duplicate check here; callers decide membership. The AI must have a MissionCtrlElements
    /// component for its marker.
    /// </summary>
    private void AddTag(AIKnowledge aiKnowledge)
    {
        taggedAis.Add(aiKnowledge);
        MissionCtrlElements ex = aiKnowledge.GetComponent<MissionCtrlElements>();
        ex.missionCtrlTagMarker.SetActive(true);
    }
    private void RemoveTag(AIKnowledge aiKnowledge)
    {
        taggedAis.Remove(aiKnowledge);
        MissionCtrlElements ex = aiKnowledge.GetComponent<MissionCtrlElements>();
        ex.missionCtrlTagMarker.SetActive(false);
    }

    // SERVER ONLY
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        // Only the master answers, and only to the joining player, so that player's list matches
        // the master's.
        if (PhotonNetwork.isMasterClient)
        {
            int[] newTaggedAis = taggedAis.Select(item => item.photonView.viewID).ToArray();
            photonView.RPC("RPC_SyncTaggedAis", player, ViewIdsToBytes(newTaggedAis));
        }
    }

}
