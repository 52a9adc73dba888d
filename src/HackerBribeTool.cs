/*
 * Carries out a bribe for the hacker and keeps each client's list of bribed guards in step. Bribe
 * recolours the guard's map marker, marks the guard bribed locally, posts a start line to the
 * console and a finished line three seconds later, then sends the guard's PhotonView id to the
 * other clients. A receiving client applies the bribe and the footprint only when the master
 * client owns that guard. A player who joins later gets one RPC for each listed entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class HackerBribeTool : Photon.MonoBehaviour
{
	private const int MAX_BRIBE_COUNT = 3;
	
	public static HackerBribeTool instance;
	private ConsoleWindow consoleWindow;

	/// <summary>
	/// The capacity is only an initial size; the list can grow past MAX_BRIBE_COUNT.
	/// </summary>
	private List<GameObject> currentEnemiesBribed = new List<GameObject>(MAX_BRIBE_COUNT);
	
	void Awake()
	{
		instance = this;
		if(GameObject.FindGameObjectWithTag("Console") != null) {
			consoleWindow = GameObject.FindGameObjectWithTag("Console").GetComponent<ConsoleWindow>();
		}
	}

	public void Bribe(Transform aiTransform)
	{
		GameObject aI_MarkerGo = aiTransform.GetComponent<MissionCtrlElements>().markers.GetComponent<SetMarker>().aliveMarker;
		aI_MarkerGo.GetComponent<UISprite>().color = ColorHelper.KatyaTacMapColor;

		currentEnemiesBribed.Add(aI_MarkerGo);

		aiTransform.GetComponent<AIKnowledge>().BribeSmall();
		string bribeMessageToCons;
		// The key uses the zero-based position of this bribe, so the first reads BribeStart0; a
		// missing key leaves the message null.
		LocalizationGUI.instance.Localized_Data.TryGetValue("BribeStart" + (currentEnemiesBribed.Count-1), out bribeMessageToCons);

		consoleWindow.PostNewLineText("<Bag Man>" + bribeMessageToCons, ConsoleColors.ConsoleColor.Conversation, false);
		// Post_MessageToConsole reads the count when it runs three seconds later, so a bribe made
		// in between changes which key it uses.
		Invoke("Post_MessageToConsole", 3f);

		//Get Networked
		int id = aiTransform.GetComponent<PhotonView>().viewID;

		// In single player the RPC to Others would reach nobody, so the agent's side is applied
		// locally: the guard is bribed and listed above already, only the footprint is left.
		if(GameInfo.IsSingle()) {
			FootprintManager.instance.HasSmallBribed();
		}

		photonView.RPC("RPC_BribeToAgent", PhotonTargets.Others, id);

		//Analytics
		Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.BribeCount);

		//Steam Achievements
		SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
		if(steamAchievements)
		{
			steamAchievements.IncreaseBribesStat();
		}
	}
	
	private void Post_MessageToConsole()
	{
		string bribeMessageToCons1;
		LocalizationGUI.instance.Localized_Data.TryGetValue("BribeFinished" + (currentEnemiesBribed.Count-1), out bribeMessageToCons1);
		consoleWindow.PostNewLineText("<Bag Man>" + bribeMessageToCons1, ConsoleColors.ConsoleColor.Conversation, false);
	}

	[RPC]
	void RPC_BribeToAgent(int id) {
		if(id != -1) {
		GameObject go = ((PhotonView) PhotonView.Find(id)).gameObject;
			// Applied only when the guard's owner is the master client.
			if(go.GetPhotonView().owner.isMasterClient) {
				go.GetComponent<AIKnowledge>().BribeSmall();
				currentEnemiesBribed.Add(go);
				FootprintManager.instance.HasSmallBribed();
			}
		}
	}

	[RPC]
	void RPC_BribeToHacker(int id) {
		if(id != -1) {
		PhotonView pv1 = (PhotonView) PhotonView.Find(id);
		pv1.GetComponent<AIKnowledge>().BribeSmall();
		currentEnemiesBribed.Add(pv1.gameObject);
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer player) {
		for(int i = 0; i < currentEnemiesBribed.Count; i++) {
			// Sends the view id of each entry's root object to the new player only.
			photonView.RPC("RPC_BribeToHacker", player, currentEnemiesBribed[i].transform.root.GetComponent<PhotonView>().viewID);
		}
	}
}
