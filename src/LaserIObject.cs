/*
 * A laser barrier whose child LineRenderers are the beams. While a player is in the LaserTrigger
 * zone, the server raycasts each beam every physics step, stretches the line to the hit point, and
 * fires the linked event object when a beam hits anything whose root is tagged Player.
 * DisableEmitters turns the beams off for hackedDuration seconds; it is called by a hacker, a spy
 * tag or an AI guard entering the trigger. Update re-enables the beams on the master client,
 * holding the timer while guards remain inside, and the beams flicker randomly during the final
 * blinkingStartTime seconds. In co-op, state changes run locally and are mirrored through Photon
 * RPCs, and the trigger counts are streamed in OnPhotonSerializeView.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(PhotonView))]
public class LaserIObject : InteractableObject, IFloorMarkerAssignable, ISpyTaggable 
{	
	/// <summary>
	/// Seconds the beams stay off after DisableLaser.
	/// </summary>
	public int hackedDuration = 5;
	/// <summary>
	/// Flicker chance per visible beam per physics step: Random.Range(1, 100) yields 1 to 99, so a
	/// value of 3 succeeds only on 1 or 2.
	/// </summary>
	public int failureProbability = 3;
	/// <summary>
	/// Seconds a flickered beam stays dark, plus or minus downtimeVariation; the variation is
	/// clamped to the average so the result is never negative.
	/// </summary>
	public float averageDowntime = 0.2f;
	public float downtimeVariation = 0.1f;
	public bool showtrigger = false;

	[Tooltip("Just attach its collider so it easy to visualize")]
	public CapsuleCollider LaserCapsuleCollider;

	private float targetDowntime;
	private float currentDowntime;
	/// <summary>
	/// Length of the blinking window at the end of the off period; with hackedDuration 5, blinking
	/// starts once more than 3 s have passed.
	/// </summary>
	private float blinkingStartTime = 2.0f;
	private bool isDisabled = false;
	/// <summary>
	/// Set while at least one player is inside the LaserTrigger, so hit raycasts run only when
	/// someone could be hit.
	/// </summary>
	private bool updateRaycasts = false;
	private LayerMask layerMask;	
	private LineRenderer[] lineRenderers;
	private float laserDisabledStartingTime = 0;
	private float timerLaser = 0;
	/// <summary>
	/// Maintained by LaserTrigger on the server and streamed to other clients.
	/// </summary>
	private int playersInTrigger = 0;
	private int npcsInTrigger = 0;
	private SpyTagHelper spyTagHelper;
	private List<GameObject> listNpcsGO;

	public MonoBehaviour EO_ControllingBehaviour 
	{
		get 
		{ 
			// Return a behaviour that represents the Event Object
			return null; 
		}
	}	

	public bool IsLasersDisabled
	{
		get{ return isDisabled; }
	}

	public int PlayersInTrigger
	{
		get{ return playersInTrigger; }
		set{ playersInTrigger = value; }
	}

	public int NpcsInTrigger
	{
		get{ return npcsInTrigger; }
		set{ npcsInTrigger = value; }
	}

	public List<GameObject> ListNpcsGO
	{
		get{ return listNpcsGO; }
		set{ listNpcsGO = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		listNpcsGO = new List<GameObject>();

		// Add SpyTag helper and initialize it
		spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
		// Passes null rather than an empty array when no highlight objects are assigned.
		GameObject[] tmpSpyTagHighlightableObjects = spyTagHighlightableObjects.Length > 0 ? spyTagHighlightableObjects : null;

		spyTagHelper.InitHelper(this, controlMapIconScale, tmpSpyTagHighlightableObjects, true);
	}

	// Use this for initialization
	void Start () 
	{
		// Beams stop at colliders on these layers only.
		layerMask = MiscUtils.MakeLayerMask("Default","HitBox","Door","FenceDoor","Reflected","AI");

		lineRenderers = GetComponentsInChildren<LineRenderer>();

		for (int i = 0; i < lineRenderers.Length; i++)
		{
			// Reading .material gives each renderer its own material instance, so the offset
			// change affects that beam alone.
			lineRenderers[i].material.mainTextureOffset = new Vector2(lineRenderers[i].material.mainTextureOffset.x, lineRenderers[i].material.mainTextureOffset.y + i * 2); // Desync the wave animation of both lasers
		}

		UpdateEmitters();
	}

	public override void FirstStart()
	{
	}

	// Disable all Emitters if a hit is detected
	void FixedUpdate()
	{
		if (!MissionFlowManager.gameHasStarted)
			return;

		// Only the server tests for hits, and only while the beams are on and a player is near.
		if (GameInfo.isServer && !IsLasersDisabled && updateRaycasts)
		{
			UpdateEmitters();
		}

		if (IsBlinking())
			BlinkingLaserRenderers();
	}

	private void BlinkingLaserRenderers()
	{
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			LineRenderer line = lineRenderers[i];

			if (line.enabled == true)
			{
				int rand = UnityEngine.Random.Range (1, 100);
				if (rand < failureProbability)
				{
					line.enabled = false;
					if (downtimeVariation > averageDowntime)
						downtimeVariation = averageDowntime;
					// For example, average 0.2 and variation 0.1 give a dark time between 0.1 s
					// and 0.3 s.
					targetDowntime = averageDowntime + UnityEngine.Random.Range (-downtimeVariation, downtimeVariation);
				}
			} 
			else
			{
				// currentDowntime and targetDowntime are shared by all beams rather than kept per
				// beam.
				currentDowntime += Time.fixedDeltaTime;
				if (currentDowntime >= targetDowntime)
				{
					line.enabled = true;
					currentDowntime = 0f;
				}
			}
		}
	}

	void Update ()
	{
		if (!MissionFlowManager.gameHasStarted)
			return;

		if (isDisabled)
		{
			CheckCleanedAI();

			// While guards remain, the start time is pinned so the elapsed time stays at
			// hackedDuration minus blinkingStartTime (5 − 2 = 3 s). Once they leave, the beams
			// blink for two more seconds before turning back on.
			if(NpcsInTrigger > 0 && listNpcsGO.Count > 0)
				laserDisabledStartingTime = Time.time - (hackedDuration - blinkingStartTime);
			else
			{
				// Past hackedDuration, only the master client re-enables the beams, and
				// EnableEmitters then mirrors that to the others.
				timerLaser = Time.time - laserDisabledStartingTime;
				if (timerLaser > hackedDuration) 
				{
					timerLaser = 0.0f;
					if(PhotonNetwork.isMasterClient)
						EnableEmitters();
				}
			}
		}
	}

	private void CheckCleanedAI()
	{
		// Drops entries for guards whose objects were destroyed, then makes the count match the
		// list.
		for(int i = 0; i < listNpcsGO.Count; i++)
		{
			if(listNpcsGO[i] == null)
				listNpcsGO.RemoveAt(i);
		}

		NpcsInTrigger = listNpcsGO.Count;
	}

	private void EnableLaser()
	{	
		isDisabled = false;
		timerLaser = 0.0f;
	}

	private void DisableLaser()
	{
		// Start time read by Update's timer.
		laserDisabledStartingTime = Time.time;
		isDisabled = true;
	}

	public void StopUpdating()
	{
		// Same pattern as the other public toggles: apply locally, then in co-op send the RPC to
		// every other client.
		StopUpdatingRPC();

		if (GameInfo.gameMode == GameMode.MultiCoop)
			photonView.RPC("StopUpdatingRPC", PhotonTargets.Others ); // Send message to AI Server
	}

	[RPC]
	private void StopUpdatingRPC()
	{
		updateRaycasts = false;
	}

	public void StartUpdating()
	{
		StartUpdatingRPC();

		if (GameInfo.gameMode == GameMode.MultiCoop)
			photonView.RPC("StartUpdatingRPC", PhotonTargets.Others ); // Send message to AI Server
	}

	[RPC]
	private void StartUpdatingRPC()
	{
		updateRaycasts = true;
		// UpdateEmitters() will be called by Fixed update only if laser is available, which is what we want here.
	}

	private void UpdateEmitters() 
	{
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			// Each beam starts at its own origin. Its end is the world offset to the hit, turned
			// into this object's local directions. If nothing is hit within 100 units, the
			// previous end point stays.
			lineRenderers[i].SetPosition(0, Vector3.zero);

			RaycastHit hit;
			if ( Physics.Raycast(lineRenderers[i].transform.position,
			                    lineRenderers[i].transform.forward, 
			                    out hit, 100f, layerMask) ) {
				lineRenderers[i].SetPosition(1, transform.InverseTransformDirection(hit.point - lineRenderers[i].transform.position));
			
				// A hit on the player fires the event object on every physics step the beam
				// touches them.
				if (hit.transform.root.tag.Equals("Player")) 
				{
					TriggerAction(false);
				}
			}
		}
	}
		
	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	public void DisableEmitters() 
	{
		DisableEmittersRPC();

		if (GameInfo.gameMode == GameMode.MultiCoop)
			photonView.RPC("DisableEmittersRPC", PhotonTargets.Others );
	}

	[RPC]
	private void DisableEmittersRPC()
	{
		DisableLaser();

		for (int i = 0; i < lineRenderers.Length; i++)
			lineRenderers[i].enabled = false;
	}

	public void EnableEmitters() 
	{
		EnableEmittersRPC();

		if (GameInfo.gameMode == GameMode.MultiCoop)
			photonView.RPC("EnableEmittersRPC", PhotonTargets.Others );
	}

	[RPC]
	private void EnableEmittersRPC()
	{
		EnableLaser();

		for (int i = 0; i < lineRenderers.Length; i++)
			lineRenderers[i].enabled = true;

		// Recomputes beam lengths at once, instead of waiting for FixedUpdate.
		UpdateEmitters();
	}

	public override void InitAfterLoading()
	{
	}

	public override void TriggerActionFromMC()
	{
	}

	public override void TriggerAction(bool isholding = false)
	{
		Action(-1000);
	}

	[RPC]
	public override void Action (int aiViewID=-1000)
	{
		// The linked event object receives the action; if there is none, nothing happens.
		InteractableObject io = GetEventObject();

		if(io != null)
			io.TriggerAction(false);
	}

	public override void SendPromptMessage() {}
	public override void RemovePromptMessage() {}

	public bool IsBlinking()
	{
		// Example: with hackedDuration 5 and blinkingStartTime 2, blinking runs while the beams
		// are off, more than 3 s have elapsed, and no guard is inside.
		return isDisabled && timerLaser > hackedDuration - blinkingStartTime && npcsInTrigger == 0;
	}

	public void DisconnectedByHacker()
	{
		// The master disables directly. Other clients ask the master, whose DisableEmitters then
		// reaches everyone.
		if(PhotonNetwork.isMasterClient)
			DisableEmitters();
		else
		{
			Debug.Log("Sending RPC to Server in order to disable the laser");
			photonView.RPC("DisconnectedByHacker_RPC", PhotonTargets.MasterClient); // Send message to AI Server
		}

		// Increase Steam achievement stat
		SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
		// The stat is raised only when a SteamStatsAndAchievements instance is returned.
		if(steamAchievements)
			steamAchievements.IncreaseLasersDisabledStat();
	}

	[RPC]
	void DisconnectedByHacker_RPC()
	{
		Debug.Log("Received RPC from hacker to disable the laser");
		DisableEmitters();
	}
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Send/receive the number of guards found in the trigger
		stream.Serialize(ref npcsInTrigger);
		// Photon reads fields in the order they were written, so sender and receiver must
		// serialize them in this same order.
		stream.Serialize(ref playersInTrigger);
	}

	public void OnTagHoverStart(Vector3 raycastHitPos) {
		if (SpyTagHelper.AssertHelperExists(spyTagHelper))
			spyTagHelper.HandleOnTagHoverStart();
	}
	public void OnTagHover (Vector3 raycastHitPos) {
		if (SpyTagHelper.AssertHelperExists(spyTagHelper))
			spyTagHelper.HandleOnTagHover();
	}
	public void OnTagHoverFinished() {
		if (SpyTagHelper.AssertHelperExists(spyTagHelper))
			spyTagHelper.HandleOnTagHoverFinished();
	}

	public void OnTagged ()
	{
		// A successful tag requests DisableEmitters.
		if (SpyTagHelper.AssertHelperExists(spyTagHelper))
			spyTagHelper.HandleOnTagged(DisableEmitters, true, SpyTagHelper.TypeOfAction.Request);
	}

	public bool CanBeTagged (out string reportMessage)
	{
		reportMessage = null;

		// Can be tagged only while the beams are on.
		return !isDisabled;
	}

	GameObject[] IFloorMarkerAssignable.AllMarkers 
	{
		get { return AllMarkers; }
	}
} 
