/*
 * Shares an NPC's bind name from the Photon master client to the other clients, which register it
 * with ConversationBindNames and keep the returned participant. The master sends it to all others
 * in Start and again to each player who joins later, and every copy deregisters the name when it
 * is destroyed.
 */
using UnityEngine;

public class AIConversationInfo : Photon.MonoBehaviour {
	
	ConversationNPCTrigger conversationTrigger;
	
	public string BindName;

	const int probabilityBark = 15;
	const int secCheckingIdle = 10;

	bool disableIdleBarks;
	
	public bool HasBindName {
		get {
			return !string.IsNullOrEmpty(BindName);
		}
	}
	AIKnowledge aIKnowledge;
	AIHealth heatlh;

	public ConversationParticipant ConversationParticipant { get; set; }

	/// <summary>
	/// True only while some conversation this participant belongs to is playing back and is not an
	/// AI bark, so barks alone never count as being in a conversation.
	/// </summary>
	public bool IsInConversation {
		get {
			if(ConversationParticipant == null) return false;
			foreach(Conversation conversation in ConversationParticipant.PartOfConversations) {
				if(conversation.CurrentPlaybackContext != null && conversation.NodeStructure.Meta.Type != CNodeStructureMeta.StructureType.AIBark) return true;
			}
			return false;
		}
	}

	public bool DisableIdleBarks {
	    get { return disableIdleBarks; }
	    set { disableIdleBarks = value; }
	}

	void OnDestroy() {
		if(HasBindName) {
			ConversationBindNames.DeregisterBindName(BindName);
		}
	}

	void Start () {
		if(GameInfo.IsMulti() && PhotonNetwork.isMasterClient) {
			if(string.IsNullOrEmpty(BindName)) {
				Debug.LogWarning("BindName for " + gameObject.name + " is null");
				return;
			}
			photonView.RPC("SendBindNameinfoToClient", PhotonTargets.Others, BindName);
		}
	}

	[RPC]
	void SendBindNameinfoToClient(string bindname)
	{
		if(bindname!=string.Empty)
		{
			BindName = bindname;
			ConversationParticipant = ConversationBindNames.RegisterBindName(BindName, transform);
		} else {
			Debug.LogError("BindName for " + gameObject.name + " is null");
		}
	}
	/// <summary>
	/// Covers players who join after Start has already sent the name, so late joiners also register
	/// it.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		if (PhotonNetwork.isMasterClient) {
			if(BindName==string.Empty) {
				Debug.LogWarning("BindName for " + gameObject.name + " is null");
				return;
			}
			photonView.RPC("SendBindNameinfoToClient", newPlayer, this.BindName);
		}
	}
}
