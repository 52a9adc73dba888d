/*
 * Mission-control hub, reached through the static instance set in Awake. It forwards node events
 * between players over Photon RPCs and runs per-frame work for registered countdowns and tools.
 * Most public calls either send an RPC or, in single player, call the RPC body directly, so state
 * actually changes inside the RPC methods. Update also lifts the reboot screen after a timeout
 * measured from StartRebootScreenCoroutine. OnPhotonPlayerConnected lets the master client send
 * the network view state to a player who joins.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class MissionControllerManager : Photon.MonoBehaviour {

	#region Delegates

	public delegate void FinishedFileTransferHandler(FileTransferTool.FileTransferType type, string ID);
	#endregion

	#region Events

	public event FinishedFileTransferHandler FinishedFileTransferEvent;
	#endregion

	[HideInInspector]
	public LayerMask ignoreLayers;
	public HackersControls hackerControl;

	// only set from: RPC SetCrackTimingRemotely
	private float _timelimitCrack;
	public float TimelimitCrack { get { return _timelimitCrack; } }

	// only set from: RPC SetCrackTimingRemotely
	private string _crackNode;
	public string CrackNode { get { return _crackNode; } }

	public static MissionControllerManager instance = null;

	private List<UICountdown> _listUICounters;
	/// <summary>
	/// AddUpdateFunction checks Contains first, so each IUpdateLoop is held and ticked at most once
	/// per frame.
	/// </summary>
	private List<IUpdateLoop> _listUpdateFuntion;
	/// <summary>
	/// Cached in Start and looked up again in UpdateHackerPosition while still null.
	/// OnPhotonPlayerConnected reads its current node.
	/// </summary>
	private ShowHackerIcon hackerIconRef;

	/// <summary>
	/// Set by StartRebootScreenCoroutine. Until then it is 0, so the timeout in Update counts from
	/// game start.
	/// </summary>
	private float startRebootingTime;
	private float maxRebootingTime = 10f;

	public bool IsHackingNode;

	void Awake(){
		instance = this;
		_listUICounters = new List<UICountdown>();
		_listUpdateFuntion = new List<IUpdateLoop>();
	}

	void Start()
	{
		hackerIconRef = HackersControls.instance.hacker.GetComponentsInChildren<ShowHackerIcon>(true).FirstOrDefault();
	}

	public void NodeHasBeenCracked(string nodetag)
	{
		// Looked up before the branch because the analytics event below reads its type, so the tag
		// must resolve to a node.
		NetworkViewIconInfo node = FindNetworkViewHelper.GetRelatedNetworkIcon(nodetag);
		// RemoteCrackHandling
		if (GameInfo.IsMulti() && GameInfo.gameRole==GameRole.MC)
		{
			photonView.RPC("NodeHasBeenCracked_RPC", PhotonTargets.Others, nodetag);
		}
		else
		{
			CheckCrackedNodeInConversation(nodetag);
		}

		Analytics.ClandestineAnalytics.SendOneShotEvent(Analytics.AnalyticsEvent.NodeCracked, node.type.ToString());
	}


	[RPC]
	public void NodeHasBeenCracked_RPC(string nodetag)
	{
		CheckCrackedNodeInConversation(nodetag);
	}
	
	private void CheckCrackedNodeInConversation(string nodetag)
	{
		NetworkViewIconInfo node = FindNetworkViewHelper.GetRelatedNetworkIcon(nodetag);
		node.nodeState = NetworkViewIconInfo.NodeState.Hacked;
		PCLoginHUD.instance.HasBeenHacked(nodetag);
	}

	public void SetCrackTiming(float time, string crackNode)
	{
		// In multiplayer the timing goes to the other players only, so the sender's own crack
		// fields stay unchanged. In single player the RPC body runs directly.
		if(GameInfo.IsMulti())
		{
			//Update in Single Mission Ctrl, what node is cracking
			photonView.RPC("SetCrackTimingRemotely", PhotonTargets.Others, time, crackNode);
		}
		else
		{
			SetCrackTimingRemotely(time, crackNode);
		}
	}

	[RPC]
	void SetCrackTimingRemotely(float time, string crackNode)
	{
		_crackNode = crackNode;
		_timelimitCrack = time;

		NetworkViewIconInfo node = FindNetworkViewHelper.GetRelatedNetworkIcon(_crackNode);
		node.CrackNode(_timelimitCrack, true);
	}

	#region Highlight Node from Conversation
	
	public void HighlightIconFromConversation (string tag)
	{

		if(GameInfo.IsMulti())
		{
			photonView.RPC("HighlightIconRemotely", PhotonTargets.Others, tag);
		}
		else
		{
			HighlightIconRemotely(tag);
		}
	}
	
	[RPC]
	public void HighlightIconRemotely(string tag)
	{
		// Unknown tags are ignored. Otherwise the node is marked, the camera is stabilised and
		// centred on it, and the icon pulses.
		NetworkViewIconInfo node = FindNetworkViewHelper.GetRelatedNetworkIcon(tag);
		if(node != null){
			node.ShowSelectionMarker();
			FindNetworkViewHelper.StabilizeCamera(true);
			node.CenterNetworkViewCamera();
			node.PulseIcon();
		}
	}


	#endregion

	public void SetPCPasswordInAgent(string tag, string password)
	{
		// Sent only to the master client, which sets the password on its own copy of the node.
		photonView.RPC("SendPasswordToAgentNode", PhotonTargets.MasterClient, tag, password);
	}

	[RPC]
	void SendPasswordToAgentNode(string tag, string password)
	{
		NetworkViewIconInfo node = FindNetworkViewHelper.GetRelatedNetworkIcon(tag);
		// Only PC nodes take a password; a missing node or any other node type is logged as an
		// error.
		if (node != null && node as NetworkViewIconInfoPC != null)
		{
			(node as NetworkViewIconInfoPC).Password = password;
		}
		else
		{
			Debug.LogError("Node is null or not PC, tag: " + tag);
		}
	}

	public void StartRebootScreenCoroutine() {
		// This stamp lets Update end the reboot screen once maxRebootingTime has passed, if the
		// timer coroutine has not already finished it.
		startRebootingTime = Time.time;
		StopCoroutine(RebootingNetViewHUD.instance.RebootTimer());
		StartCoroutine(RebootingNetViewHUD.instance.RebootTimer());
	}

	public void StartFirewall(FirewallTool firewall, float time)
	{
		AddUpdateFunction(firewall);
	}

	public void RebootingSystem() {
		
		// Cleared locally before the RPC. The RPC goes to all players, this one included, so each
		// records the hacker as caught.
		IsHackingNode = false;
		
		photonView.RPC("RebootingSystemRpc", PhotonTargets.All);
	}
	
	[RPC]
	void RebootingSystemRpc() {
		FootprintManager.instance.HackerCaught();
	}
	
	public void StartDDOSCoroutine(DDOS dDOS) 
	{
		// Sent to all players, the caller included, so every FootprintManager records the DDOS.
		photonView.RPC("LaunchedDdosRpc", PhotonTargets.All);
	}

	[RPC]
	void LaunchedDdosRpc()
	{
		FootprintManager.instance.HackerLaunchedDDOS();
	}

	#region Update Loop
	
	public void RemoveUICounter(UICountdown uICountdown){
		_listUICounters.Remove(uICountdown);
	}
	
	public void AddUICounter(UICountdown uICountdown)
	{
		_listUICounters.Add(uICountdown);
	}
	
	void Update(){
		for (int i = 0; i < _listUICounters.Count; i++) {
			_listUICounters[i].UpdateLoop();
		}
		
		for (int i = 0; i < _listUpdateFuntion.Count; i++) {
			_listUpdateFuntion[i].UpdateLoop();
		}
		
		//Lift reboot screen after 10 seconds if still in network view
		if(!NetworkViewLogic.instance.IsDoneRebooting() && Time.time - startRebootingTime > maxRebootingTime){
			Debug.Log("Stopping reboting");
			StopCoroutine( RebootingNetViewHUD.instance.RebootTimer() );
			RebootingNetViewHUD.instance.FinishRebootingHacker();
		}
		
	}
	
	public void AddUpdateFunction(IUpdateLoop updateFuntion)
	{
		if(!_listUpdateFuntion.Contains(updateFuntion)){
			_listUpdateFuntion.Add(updateFuntion);
		}
	}
	
	public void RemoveUpdateFunction(IUpdateLoop updateFuntion){
		if(_listUpdateFuntion.Contains(updateFuntion)){
			_listUpdateFuntion.Remove(updateFuntion);
		}
	}
	
	#endregion
	
	#region Update Password
	
	public void StartPasswordNukerCoroutine(PasswordNukerBruteForceAttack passwordNukerBruteForceAttack, object[] parms) 
	{
		// Started on the tool itself by method name, so the coroutine lives with the tool and can
		// be stopped by that name.
		passwordNukerBruteForceAttack.StartCoroutine("BruteForceAttack", parms);
	}
	
	#endregion
	
	#region FileTransfer
	


	public void FileTransferFlashingCoroutine(FileTransferTool fileTransferTool) { 
		fileTransferTool.StartCoroutine("FlashingText");
	}

	public void FileTransferCloseCoroutine(FileTransferTool fileTransferTool, string ID) { 
		// The completion RPC is sent before the tool is told it finished.
		FinishedFileTransfer(fileTransferTool.TransferType, ID);
		fileTransferTool.FileTransferFinished();
	}

	[RPC]
	private void FinishedFileTransferEventRPC(string transferType, string IDFileTransfer){

		// The type travels as its enum name and is parsed back here; a name the enum does not know
		// makes Enum.Parse throw.
		FileTransferTool.FileTransferType enumType = (FileTransferTool.FileTransferType)System.Enum.Parse(typeof(FileTransferTool.FileTransferType), transferType);
		if (FinishedFileTransferEvent != null) {
			FinishedFileTransferEvent(enumType, IDFileTransfer);
		}
	}

	public void FinishedFileTransfer(FileTransferTool.FileTransferType transferType, string ID){
		// Sent to all players, the caller included, so the local FinishedFileTransferEvent fires
		// too.
		photonView.RPC("FinishedFileTransferEventRPC", PhotonTargets.All, transferType.ToString(), ID);
	}

	public void CloseFileTransfer(FileTransferTool fileTransferTool) {
		// Runs the delay coroutine on this manager rather than on the tool, so it does not depend
		// on the tool's GameObject staying active.
		StartCoroutine(fileTransferTool.CloseTransferAfterDelay());
	}

	public void StopFlashingTextFileTransfer(FileTransferTool fileTransferTool) {
		// Stops the FlashingText coroutine started by name on the tool.
		fileTransferTool.StopCoroutine("FlashingText");
	}

	#endregion

	#region Server Node State

	public void ChangeServerNodeState(string nodeTag, bool isHackable)
	{
		// An empty tag is only logged. Otherwise the change is applied locally by calling the RPC
		// body directly, then sent to the other players.
		if (nodeTag != string.Empty)
		{
			ChangeServerNodeRPC(nodeTag, isHackable);
			ChangeServerNodeOnMC(nodeTag, isHackable);
		}
		else
		{
			Debug.Log("Trying to disable node with empty tag");
		}
	}

	public void ChangeServerNodeOnMC(string nodeTag, bool state)
	{
		photonView.RPC("ChangeServerNodeRPC", PhotonTargets.Others, nodeTag, state);
	}

	[RPC]
	private void ChangeServerNodeRPC(string nodeTag, bool state)
	{
		SwitchServerHackableTo(nodeTag, state);
	}

	private void SwitchServerHackableTo(string nodeTag, bool ishackable)
	{
		NetworkViewIconInfo node = NetworkViewLogic.instance.GetNodeByTag(nodeTag);
		// An exact type match is required, so a subclass of NetworkViewIconInfoServer is rejected
		// and logged as an error.
		if (node != null && node.GetType() == typeof(NetworkViewIconInfoServer))
		{
			NetworkViewIconInfoServer serverNode = node as NetworkViewIconInfoServer;
			Debug.Log("Server with tag: " + nodeTag + " is now hackable=" + ishackable);
			serverNode.IsDeviceHackable = ishackable;
			serverNode.CenterNetworkViewCamera();
			serverNode.PulseIcon();
		}
		else
		{
			Debug.LogError("ERROR: The tag " + nodeTag + " does not correspond to a node of type Server");
		}
	}

	#endregion

	#region Node Sync

	[RPC]
	public void UpdateHackerPosition(string nodeId)
	{
		if (hackerIconRef == null)
		{
			hackerIconRef = HackersControls.instance.hacker.GetComponentsInChildren<ShowHackerIcon>(true).FirstOrDefault();
		}
		// GetNodeById returns null for an unknown id, which leaves the icon with no current node.
		hackerIconRef.currentNode = GetNodeById(nodeId);
	}

	[RPC]
	public void UpdateNodeRemoteModem(string nodeId, bool value)
	{
		// The id must match a node, since the result is used without a null check.
		GetNodeById(nodeId).AssignRemoteModemLocally(value);
	}

	/// <summary>
	/// The id must name a firewall node: the cast rejects other node types, and a missing node
	/// fails on the call.
	/// </summary>
	[RPC]
	public void UpdateFirewallHacked(string nodeId, bool value)
	{
		((NetworkViewIconInfoFirewall)GetNodeById(nodeId)).ForceStateTo(value);
	}

	private NetworkViewIconInfo GetNodeById(string nodeId)
	{
		// Linear search over the layout's node list; the first node with a matching id wins, or
		// null if there is none.
		return NetworkViewLayout.instance.listNetworkNodes.Where(x => x.id == nodeId).FirstOrDefault();
	}

	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		// Only the master client syncs a newly joined player.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		NetworkViewLayout.instance.SyncAllRemoteAccess(player);

		MissionSaveData saveData = new MissionSaveData();
		NetworkViewSaveData.instance.SaveNetworkViewIconData(ref saveData);
		// The icon data is serialized to a byte array and sent only to the new player, along with
		// the game version as an int.
		SaveManager.instance.photonView.RPC("SyncNetworkViewIconData", player, MiscUtils.ObjectToByteArray(saveData.networkViewIconInfo, true), (int)GameInfo.GameVersion);

		if (hackerIconRef != null && hackerIconRef.currentNode != null)
		{
			// The hacker's current node id goes to every other player, not only the one who
			// joined.
			SaveManager.instance.photonView.RPC("SyncNetworkViewHackerIconData", PhotonTargets.Others, hackerIconRef.currentNode.id);
		}
	}

	#endregion


}
