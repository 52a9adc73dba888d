using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scans tagged AI objects from the local player's camera, marks each enemy once, and relays marks
/// over Photon and through save data.
/// </summary>
public class CameraEnemyDetection : Photon.MonoBehaviour
{
	public static CameraEnemyDetection instance;

	private List<GameObject> enemiesListGameObjects;
	public HashSet<GameObject> DetectedEnemies;

	public LayerMask applyOnLayer;
	public Camera missionControllerCamera;
	public Camera agentCamera;
	public Camera currentCam;

	public delegate void CharacterSeenHandler(GameObject CharacterSeen);

	public event CharacterSeenHandler CharacterSeenEvent;

	//used for multiplayer
	private HashSet<int> _visiblePhotonViewIds ;

	public void Awake()
	{
		instance = this;
		DetectedEnemies = new HashSet<GameObject>();
		_visiblePhotonViewIds = new HashSet<int>();
	}

	private void Start()
	{
		DetectEnemies();
	}

	private void DetectEnemies()
	{
		// The first scan runs after 1.1 seconds, then every 0.3 seconds until the component is
		// destroyed or CancelInvoke is called.
		InvokeRepeating("DoDetection", 1.1f, .3f);
	}

	private void DoDetection()
	{
		// No detection before the mission starts or while a dialog is running.
		if (!MissionFlowManager.gameHasStarted ||
			ConversationHandler.instance.ConversationState == ConversationStates.Dialog)
			return;

		if (GameInfo.gameRole == GameRole.Agent)
		{
			// currentCam keeps its last value when the role is neither Agent nor MC.
			currentCam = GameInfoHelper.GetAgentCamera().camera;
		}
		else if (GameInfo.gameRole == GameRole.MC)
		{
			currentCam = GameInfoHelper.GetMissionControllerCamera().camera;
		}

		// The enemy list is rebuilt on every scan, so enemies spawned later are still found.
		enemiesListGameObjects = GameObject.FindGameObjectsWithTag("AI").ToList();
		for (var i = 0; i < enemiesListGameObjects.Count; i++)
		{
			var enemy = enemiesListGameObjects[i];

			if (enemy == null)
				continue;

			//Detect only unknown enemies
			if (DetectedEnemies.Contains(enemy))
				continue;

			// Throws if an AI object has no MissionCtrlElements/CamDetectionRenderer child.
			var rend = enemy.transform.FindChild("MissionCtrlElements").FindChild("CamDetectionRenderer").renderer;

			//is the enemy visible via any camera
			if (!rend.IsVisibleFrom(currentCam))
				continue;

			//perform raycast cam -> enemy
			RaycastHit hit;
			//cast the ray to the head of the enemy
			var direction = (enemy.GetComponent<Joints>().head.transform.position - currentCam.transform.position).normalized;
			var origin = currentCam.transform.position;
			// The ray goes to the enemy's head and counts only if the first hit on applyOnLayer
			// within 100 units belongs to an AI root, so occluders block detection.
			if (Physics.Raycast(origin, direction, out hit, 100f, applyOnLayer))
			{
				Debug.DrawRay(origin, direction, Color.yellow);
				if (hit.collider.transform.root.CompareTag("AI"))
				{
					ActivateMarker(enemy);
				}
			}
		}
		//multiplayer game, the feed is coming from an agent to an MC, and there are multiple enemy markers sent.
		//so we don't do anything for Coop due to the fact that visible enemy ids would amass on the MC with each new enemy
		if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC && !GameInfo.IsOnlyPlayerInCoop && _visiblePhotonViewIds.Count > 0)
		{
			// Iterates a copy because ActivateEnemyMarker removes ids from the set during the
			// loop.
			List<int> tmp = _visiblePhotonViewIds.ToList();
			for (var i = 0; i < tmp.Count; i++)
			{
				Debug.Log("Activating enemy marker for id: " + tmp[i]);
				ActivateEnemyMarker(tmp[i]);
			}
			_visiblePhotonViewIds.Clear();
		}
	}

	/// <summary>
	/// Callers must pass an enemy not yet marked; otherwise the RPC and the event fire again.
	/// </summary>
	private void ActivateMarker(GameObject enemy)
	{
		DetectedEnemies.Add(enemy);

		if (GameInfo.gameRole == GameRole.Agent)
		{
			if (CharacterSeenEvent != null)
			{
				CharacterSeenEvent(enemy); //to let any subscribers know that an enemy has been seen.
			}
		}
		enemy.GetComponent<MissionCtrlElements>().markers.SetActive(true);

		//send new stuff to the Network!
		if (GameInfo.IsMulti())
		{
			if (GameInfo.gameRole == GameRole.Agent)
			{
				// On the agent the id is kept so OnPhotonPlayerConnected can replay it to late
				// joiners.
				_visiblePhotonViewIds.Add(enemy.GetPhotonView().viewID);
			}

			photonView.RPC("ActivateEnemyMarker", PhotonTargets.Others, enemy.GetPhotonView().viewID);
		}
	}

	/// <summary>
	/// Received from other players. An id whose view is not found locally yet is queued and retried
	/// on the MC's next scan.
	/// </summary>
	[RPC]
	void ActivateEnemyMarker(int viewID)
	{
		PhotonView enemy = PhotonView.Find(viewID);
		if (enemy == null)
		{
			Debug.Log("CameraEnemyDetection.ActivateEnemyMarker() could not find enemy with the viewID " + viewID);
			if (!_visiblePhotonViewIds.Contains(viewID))
				_visiblePhotonViewIds.Add(viewID);
			return;
		}

		if (_visiblePhotonViewIds.Contains(viewID))
		{
			_visiblePhotonViewIds.Remove(viewID);
			Debug.Log("Removing viewID as its marker has been updated");
		}

		if (GameInfo.gameRole == GameRole.Agent)
		{
			// On the agent the id is kept again after removal, so the set keeps every marked enemy
			// for replay.
			_visiblePhotonViewIds.Add(viewID);
		}

		GameObject player = PhotonView.Find(viewID).gameObject;
		player.GetComponent<MissionCtrlElements>().markers.SetActive(true);
		DetectedEnemies.Add(player);
	}

	/// <summary>
	/// Replays every known marker to a new player so it sees the same marks as the rest.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Send some data to the newly joined player.
		if (GameInfo.isServer) //Only the master-client is allowed to send markerstuff to a newly connected player.
		{
			foreach (var markerViewID in _visiblePhotonViewIds)
			{
				photonView.RPC("ActivateEnemyMarker", newPlayer, markerViewID);
			}
		}
	}

	public enum SavedIOData
	{
		detectedEnemies
	}

	/// <summary>
	/// Enemies destroyed since detection are pruned first so GetComponent is not called on a
	/// destroyed object.
	/// </summary>
	public void SaveData(ref MissionSaveData data)
	{
		List<int> tmp = new List<int>();
		DetectedEnemies.RemoveWhere(ai => ai == null);
		foreach (GameObject enemy in DetectedEnemies)
		{
			AIKnowledge knowledge = enemy.GetComponent<AIKnowledge>();
			int id = knowledge.id;
			tmp.Add(id);
		}
		data.detectedEnemies = tmp;
	}

	public void LoadData(MissionSaveData data)
	{
		// Saves below version 5 hold no detected-enemy list and are skipped.
		if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 5 && data.detectedEnemies != null)
		{
			for (int i = 0; i < data.detectedEnemies.Count; i++)
			{
				int id = data.detectedEnemies[i];
				for (int j = 0; j < AICoordinator.instance.allAI.Count; j++)
				{
					GameObject enemy = AICoordinator.instance.allAI[j];
					AIKnowledge knowledge = enemy.GetComponent<AIKnowledge>();
					if (knowledge.id == id)
					{
						// Re-marking through ActivateMarker also raises the seen event and the
						// network RPC.
						ActivateMarker(enemy);
						break;
					}
				}
			}
		}
	}
}
