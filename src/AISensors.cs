/*
 * Gives each AI character its senses: on the host, every frame, it raises or lowers a 0-to-1
 * awareness of the player and feeds that value to the detectometer. The rate depends on where the
 * player sits in the AI's view cone, how far away they are and what they are doing. It also
 * rebuilds the AI's memory of the player each frame, while memories of the other AIs are refreshed
 * in small batches spread over several frames. Sight checks combine a distance cap, a raycast and
 * an awareness-zone sample, while hearing uses navmesh path length. Subclasses decide the
 * reactions to noise, events, bodies, impacts and shots, and ProcessCharacterMemory calls back
 * into them when it sees a body or a takedown.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using EnumOptimization.Generics;
#pragma warning disable 618

/// <summary>
/// Abstract base for AI senses; a concrete subclass must supply the six reaction handlers and may
/// override the two awareness callbacks, which UpdatePlayerAwareness fires once each per pickup.
/// </summary>
public abstract class AISensors : Photon.MonoBehaviour {
	#region Global constants
	/// <summary>	
	/// view distance of AI when in combat
	/// </summary>
	public const float combatViewDistance = 60; 
	/// <summary>
	/// Radius in metres around the coordinator's current investigation position; a player inside it
	/// counts as linked to that investigation, both for gating awareness and for raising the threat
	/// level to Threatening.
	/// </summary>
	protected const float investigationAssociationDistance = 10;
	/// <summary>
	/// Number of entries of aiCoordinator.allAI that UpdateAICharacterMemories visits per frame
	/// while a pass is running.
	/// </summary>
	private const int nAIsToUpdatePerFrane = 5;
	#endregion
	
	#region Variables
	protected HeatMapManager heatMapManager;
	protected HeatMapGenerator heatMapGenerator; 
	protected AIHealth health;
	protected AIKnowledge knowledge;
	protected Joints joints;
	protected PersonalHeatMapController personalHeatMapController;
	protected AIAnimationController animationController;
	protected AICoordinator aiCoordinator;
	protected AILocomotionController locomotionController;
	/// <summary>
	/// Layers that block sight in the CheckVision raycast; built once in Awake.
	/// </summary>
	private int layerMask;
	
	protected GameObject player;
	protected AgentAnimationController playerAnimationController;
	protected AgentWeaponController playerWeaponController;
	protected AgentCoverController playerCoverController;
	protected TakedownController playerTakedownController;
	protected AgentInit agentInit;
	protected Transform agentCameraTransform;
	protected AudioZoneActor audioZoneActor;

	/// <summary>
	/// Receives the awareness value every frame from Update, even while the AI is unconscious or in
	/// dialogue, with those cases passed in as a flag.
	/// </summary>
	public Detectometer detectometer;
	/// <summary>
	/// Set when awareness first passes 0.5 so OnPartialAwareness fires once; cleared only after
	/// awareness has fallen back to zero.
	/// </summary>
	[HideInInspector]
	public bool firstNotice;
	/// <summary>
	/// Set when awareness reaches 1 so OnFullAwareness fires once; cleared as soon as awareness
	/// drops below 0.5 while decaying, so a later full sighting can fire it again.
	/// </summary>
	[HideInInspector]
	public bool secondNotice;

	/// <summary>
	/// Seconds of grace after the last qualifying sighting before awareness starts to decay;
	/// UpdatePlayerAwareness sets it to 5 on every such frame. Saved and loaded together with the
	/// awareness value.
	/// </summary>
	public float awarenessResetTimer = 0;
	/// <summary>
	/// Starts a new pass over the other AIs' memories each time it fires.
	/// </summary>
	private LogicTimer aiUpdateTimer;
	/// <summary>
	/// Shared across instances; each Awake passes the current value to its LogicTimer and then
	/// raises it by 10/210, so each AI gets a different offset.
	/// </summary>
	private static float offset = 0;

	/// <summary>
	/// Player components cached lazily by CalcModifierSum on first use.
	/// </summary>
	private AgentLocomotionController alc;
	private AgentWeaponController awc;
	#endregion
	#region Abstract methods
	public abstract void ProcessNoise( Noise noise );
	public abstract void ProcessVisualEvent( VisualEvent visualEvent, GameObject character );
	public abstract void OnSeeDeadBody( GameObject character );
	public abstract void OnImpact( GameObject shooter );
	public abstract void OnBulletPassby( GameObject shooter );
	public abstract void OnSeeTakedown( );
	#endregion
	#region Virtual methods
	public virtual void OnPartialAwareness () {}
	public virtual void OnFullAwareness () {
		gameObject.GetComponent<BehaviourController> ().ManualInterrupt();
		ProcessCharacterMemory(player, true);
		this.aiCoordinator.FireAIFullAwarenessEvent(this.gameObject);
	}
	#endregion

	#region Properties
	/// <summary>
	/// Sight range in metres for an upright player outside combat, chosen by the sight-range
	/// difficulty; Normal and Hard share 30.
	/// </summary>
	public float defaultViewDistance {
		get {
			switch(GameOptions.instance.DifficultyOptions.EnemySightRange.Value) {
			case DifficultyLevel.Easy:		return 20;
			case DifficultyLevel.Normal:	return 30;
			case DifficultyLevel.Hard:		return 30;
			case DifficultyLevel.Insane:	return 40;
			default:
				Debug.LogError("This should never happen");
				return 30;
			}
		}
	}
	
	/// <summary>
	/// Shorter sight range used when the player is crouching and the AI is not in combat.
	/// </summary>
	public float crouchViewDistance {
		get {
			switch(GameOptions.instance.DifficultyOptions.EnemySightRange.Value) {
			case DifficultyLevel.Easy:		return 7.5f;
			case DifficultyLevel.Normal:	return 10f;
			case DifficultyLevel.Hard:		return 15; 
			case DifficultyLevel.Insane:	return 20;
			default:
				Debug.LogError("This should never happen");
				return investigationAssociationDistance;
			}
		}
	}
	
	/// <summary>
	/// Ordered so that larger values mean faster pickup; the &gt; comparisons and &gt; 0 tests
	/// elsewhere rely on this order.
	/// </summary>
	public enum AwarenessZone {
		Outside			= 0,
		Slow			= 1,
		Medium			= 2,
		Fast			= 3
		// See information about sample zones can be seen in SampleAwarenessZones
	};
		
	/// <summary>
	/// Awareness of the player from 0 to 1; reaching 1 is full detection, and SeePlayer treats only
	/// values above 0.99 as seeing the player.
	/// </summary>
	public float playerAwareness { get; set; }
	
	public bool isDeaf = false;

	private static int _soundLayerMask = 0;
	/// <summary>
	/// Navmesh layer bitmask for hearing paths, built on first read from the two named layers and
	/// cached; a zero result would be rebuilt on each read.
	/// </summary>
	public static int soundLayerMask {
		get {
			if (_soundLayerMask == 0) {
				_soundLayerMask = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("BlockMovement");
			}
			return _soundLayerMask;
		}
	}
	// used to track if AICharacterMemories are currently in the process of updating over multiple frames
	Int32 aicmindex = 0;
	/// <summary>
	/// aicmStopIndex is the exclusive end of the current frame's batch; aicmindex persists between
	/// frames so a pass resumes where it stopped.
	/// </summary>
	Int32 aicmStopIndex = 0;
	bool updatingAICharacterMemories = false;
	#endregion

	#region Awake
	/// <summary>
	/// On multiplayer clients with the IsAlnevan flag clear, no components are fetched. Update and
	/// FixedUpdate return early on clients, so the fields stay unused there.
	/// </summary>
	protected virtual void Awake () {
		if(GameInfo.IsMulti() && GameInfo.isClient && !GameInfo.IsAlnevan) {
			return;
		}

		health = gameObject.GetComponent<AIHealth>();
		knowledge = gameObject.GetComponent<AIKnowledge>();
		joints = gameObject.GetComponent<Joints>();
		animationController = gameObject.GetComponent<AIAnimationController> ();
		personalHeatMapController = gameObject.GetComponent<PersonalHeatMapController> ();
		locomotionController = gameObject.GetComponent<AILocomotionController> ();
		audioZoneActor = gameObject.GetComponent<AudioZoneActor>();

		// The coordinator, heat-map manager and generator are shared components on the object
		// tagged AIManager, which must exist when Awake runs.
		GameObject ai_manager = GameObject.FindGameObjectWithTag("AIManager");
		heatMapManager = ai_manager.GetComponent<HeatMapManager>();
		heatMapGenerator = ai_manager.GetComponent<HeatMapGenerator>();
		aiCoordinator = ai_manager.GetComponent<AICoordinator>();
		
		layerMask = MiscUtils.MakeLayerMask(new String[] { "Default", "BlockVisibility", "Cover", "Door", "Reflected" }); 

		aiUpdateTimer = new LogicTimer(2, 2, offset);

		detectometer = new Detectometer(transform, false);

		offset += 10f/210f;
	}
	#endregion
	#region Init
	/// <summary>
	/// Looks up the player and camera by tag; it must run after those objects exist and before the
	/// first Update, since Update, the sight checks and the memory code use these fields without
	/// null checks.
	/// </summary>
	public void Init ()
	{
		if(GameInfo.IsMulti() && GameInfo.isClient && !GameInfo.IsAlnevan) {
			return;
		}

		player = GameObject.FindGameObjectWithTag("Player");
		playerAnimationController = player.GetComponent<AgentAnimationController>();
		playerWeaponController = player.GetComponent<AgentWeaponController>();
		playerCoverController = player.GetComponent<AgentCoverController>();
		playerTakedownController = player.GetComponent<TakedownController>();
		agentInit = player.GetComponent<AgentInit>();
		agentCameraTransform = GameObject.FindGameObjectWithTag("AgentCamera").transform;
	}
	#endregion
	#region Update
	private void Update () {
		if(GameInfo.IsMulti() && GameInfo.isClient) {
			return;
		}

		if(!MissionFlowManager.gameHasStarted) {
			return;
		}

		if (health.IsConscious())
			UpdatePlayerAwareness();

		// conditionsOK is true when the AI cannot notice the player (unconscious or in dialogue);
		// iSeeYou is a raw line-of-sight check that ignores awareness.
		bool conditionsOK = !health.IsConscious() || ConversationHandler.IsInDialog();
		bool iSeeYou = SeeCharacter(player) && !CheatManager.instance.invisibility && !animationController.InStunnedState();
		detectometer.Update(playerAwareness, conditionsOK, iSeeYou);

		// Dead and unconscious characters don't update
		if (!health.IsConscious())
			return;
		
		// The player's memory is rebuilt every frame; other AIs are visited only during a batched
		// pass.
		ProcessCharacterMemory(player);
		
		// When the timer fires a pass begins, and UpdateAICharacterMemories then runs each frame
		// until the whole list is covered.
		if (aiUpdateTimer.Check()) 
		{
			InitAICharacterMemoryUpdate();
			aiUpdateTimer.Reset();
		}
		if (updatingAICharacterMemories)
		{
			UpdateAICharacterMemories();
		}
	}

	protected virtual void FixedUpdate ()
	{
		if(GameInfo.IsMulti() && GameInfo.isClient) {
			return;
		}

		if(!MissionFlowManager.gameHasStarted) {
			return;
		}
	}

	/// <summary>
	/// If the previous pass is still running this only warns; the index is not reset, so that pass
	/// simply continues.
	/// </summary>
	void InitAICharacterMemoryUpdate()
	{
		if (updatingAICharacterMemories)
		{
			Debug.LogWarning("UpdateAICharacterMemories didn't finish.");
		}
		updatingAICharacterMemories = true;
	}

	/// <summary>
	/// Updates the AI character memories but limits the amount of AI to Update per frame to 5.
	/// This would be a run away process that would add huge delay to the game.
	/// </summary>
	void UpdateAICharacterMemories()
	{
		// Example: with 12 AIs, successive frames visit indices 0 to 4, 5 to 9 and 10 to 11, after
		// which the pass ends and the index returns to 0. The stop index is recomputed from the
		// live count each frame.
		aicmStopIndex = Mathf.Min(aicmindex + nAIsToUpdatePerFrane, aiCoordinator.allAI.Count);
		while (aicmindex < aicmStopIndex)
		{
			// Skips this AI itself.
			if (aiCoordinator.allAI[aicmindex] != this.gameObject)
			{
				ProcessCharacterMemory(aiCoordinator.allAI[aicmindex]);
			}
			aicmindex++;
		}
		if (aicmindex >= aiCoordinator.allAI.Count)
		{
			updatingAICharacterMemories = false;
			aicmindex = 0;
		}
	}
	#endregion
	#region CheckVision
	/// <summary>
	/// Cheapest test first: straight-line distance from the head, then a ray cast from the point
	/// back toward the head that must hit nothing on the blocking layers, then the awareness-zone
	/// sample, which must not be Outside.
	/// </summary>
	public bool CheckVision(Vector3 point, float viewDistance)
	{
		if (!MiscUtils.WithinDistance(joints.head.position, point, viewDistance)) 
			return false;
		
		Vector3 viewDirection = joints.head.position - point;
		RaycastHit hit;
		// Check to make sure there is no view blockers between the AI and point
		bool canSee = !Physics.Raycast(point, viewDirection, out hit, viewDirection.magnitude, layerMask);
		if(!canSee)
			return false;
		
		// Return true if the AI can see the point and the player is in the awareness zone
		bool hit2 = SampleAwarenessZones (joints.head, point) > 0;
		return hit2;
	}
	#endregion
	#region CheckBakedVision
	/// <summary>
	/// Uses the precomputed visibility between the AI's occupied cell and the given cell instead of
	/// a raycast, then samples the awareness zone at that cell's node raised 1.6 m.
	/// </summary>
	public bool CheckBakedVision( int cell) {
		bool canSee = heatMapManager.CheckBakedVisibility(locomotionController.occupiedCell, cell);
		if(!canSee) 
			return false;

		Vector3 endPosition = heatMapGenerator.bakedHeatMap[cell].nodePosition.ToVector3()+Vector3.up*1.6f;

		bool hit2 = SampleAwarenessZones (joints.head, endPosition) > 0;
		return hit2;
	}
	#endregion
	#region CheckListening
	/// <summary>
	/// The straight-line range test runs before the costlier path query; a pathDistance below zero
	/// is treated as no path.
	/// </summary>
	public bool CheckListening( Vector3 position, float rangeThreshold, AudioZone audioZone)
	{
		if(this.isDeaf) 
			return false;
		
		if (!MiscUtils.WithinDistance( transform.position, position, rangeThreshold)) 
			return false;
		
		// Attempt to traverse the nav mesh to find the path distance to the point
		float pathDistance = MiscUtils.PathLength(
			transform.position,  
			position,
			soundLayerMask
		);

		// Sounds made in the AI's own audio zone are always heard if a path exists.
		if(pathDistance > 0 
		   && (audioZoneActor.AudioZone != null)
		   && AudioZoneManager.GetFirstAudioZoneInRadius(position, 0.5f) == audioZoneActor.AudioZone)
		    return true;

		if(pathDistance < 0) {
			return false;
		}

		// Otherwise the path length must be under rangeThreshold; for example, with a 12 m
		// threshold, a source 8 m away but reached only by a 14 m path around walls is not heard.
		return pathDistance < rangeThreshold;
	}
	#endregion
	#region CheckPlayerVisibility
	/// <summary>
	/// Uses the awareness-gated SeePlayer for the player and plain line of sight for any other
	/// target; knowledge.target must be set.
	/// </summary>
	public bool SeeTarget()
	{
		if(knowledge.target.gameObject.CompareTag("Player")) {
			return SeePlayer();
		} else {
			return SeeCharacter(knowledge.target.gameObject);
		}
	}

	/// <summary>
	/// True only when the friendly target's memory is Hostile; SeeFriendlyArresting is the same
	/// test for Threatening.
	/// </summary>
	public bool SeeFriendlyInCombat() {
		CharacterMemory cm = knowledge.GetFriendlyTarget();
		if(cm != null && cm.threatLevel == ThreatLevel.Hostile) {
			return true;
		} else {
			return false;
		}
	}
	
	public bool SeeFriendlyArresting() {
		CharacterMemory cm = knowledge.GetFriendlyTarget();
		if(cm != null && cm.threatLevel == ThreatLevel.Threatening) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Requires near-full awareness as well as line of sight, so a glimpse alone does not count;
	/// looks the player up by tag on each call.
	/// </summary>
	public bool SeePlayer()
	{
		if(CheatManager.instance.invisibility) {
			return false;
		}
		
		return playerAwareness > 0.99f && SeeCharacter(GameObject.FindGameObjectWithTag("Player"));
	}

	public bool SeeCharacter(GameObject otherCharacter)
	{
		// otherCharacter must have a Joints component.
		Joints otherJoints = otherCharacter.GetComponent<Joints>();
		// Check if AI can see player hip
		Vector3 viewPointHip = otherJoints.hip.position;
		// Check if AI can see player head
		Vector3 viewPointHead = otherJoints.head.position;

		// A player in cover who is not aiming is hidden from any AI lying within 45 degrees of the
		// direction opposite the player's facing, measured on the horizontal plane, whatever the
		// raycasts would say.
		if(otherCharacter.CompareTag("Player") && playerCoverController.inCover && !playerWeaponController.isAiming) {
			Vector3 characterFromPlayerXZ = MiscUtils.NormalizeXZ(transform.position - otherCharacter.transform.position);
			float playerCornerFovAngle = Vector3.Angle(-otherCharacter.transform.forward, characterFromPlayerXZ);
			if(playerCornerFovAngle < 45) {
				return false;
			}
		}

		// The hip and head are tried in turn; an aiming player is also tested at the camera
		// position.
		float viewDistance = GetViewDistance(otherCharacter);
		// Return true if the AI can see at least one of the points
		return CheckVision(viewPointHip, viewDistance) || 
			CheckVision(viewPointHead, viewDistance) ||
			(playerWeaponController.isAiming && otherCharacter.CompareTag("Player") && CheckVision(agentCameraTransform.position, viewDistance)
			);
	}

	/// <summary>
	/// Combat range takes priority over crouch range, so crouching does not shorten sight once the
	/// AI is in combat.
	/// </summary>
	public float GetViewDistance(GameObject otherCharacter) {
		if(knowledge.IsInCombat()) {
			return combatViewDistance;
		} else if(otherCharacter.CompareTag("Player") && otherCharacter.GetComponent<AgentLocomotionController>().isCrouching) {
			return crouchViewDistance;
		} else {
			return defaultViewDistance;
		}
	}
	#endregion
	#region UpdatePlayerAwareness
	/// <summary>
	/// Awareness grows only while every gating condition holds, the player does something
	/// suspicious (or the AI is Special) and line of sight exists; otherwise it is held for
	/// awarenessResetTimer seconds and then falls at 1 per second.
	/// </summary>
	void UpdatePlayerAwareness()
	{
		// True when an investigation is running and the player is within
		// investigationAssociationDistance of its position.
		bool hasInvestigation = aiCoordinator.currentInvestigation != InvestigationType.None &&
			MiscUtils.WithinDistance(aiCoordinator.currentInvestigationPosition, player.transform.position, investigationAssociationDistance);
		
		// Check if the player is inside the awareness boundary and the AI can see one of they're points.
		AwarenessZone getPlayerAwarenessZone = GetPlayerAwarenessZone();
		bool canSeePlayer = !CheatManager.instance.invisibility
			&& !animationController.InStunnedState()
			&& getPlayerAwarenessZone != AwarenessZone.Outside
			&& !knowledge.bribed
			&& health.IsConscious()
			&& !ConversationHandler.IsInDialog()
			&& knowledge.civType != AICivilianType.Friendly;

		if (canSeePlayer && (
				knowledge.civType == AICivilianType.Special 
				|| AgentWeaponController.instance.isArmed 
				|| hasInvestigation 
				|| PlayerIsThreat () 
				|| !SecurityZoneManager.PlayerHasClearance() 
				|| LockPickingHUD.instance.IsVisible 
				|| playerTakedownController.inTakedown
				) && SeeCharacter(this.player)) {

			awarenessResetTimer = 5;
			float baseTime = GetBasePlayerAwarenessTime(getPlayerAwarenessZone);
			float modifierSum = CalcModifierSum();
			// The rate is modifierSum / baseTime per second. Example: on Normal difficulty in the
			// Medium zone (3 s), a running (+1), armed but not aiming (+0.25) player gives 2.25 /
			// 3 = 0.75 per second, so awareness fills from zero in about 1.33 s.
			playerAwareness += (1 / (baseTime / modifierSum)) * Time.deltaTime;
			playerAwareness = Mathf.Clamp01(playerAwareness);
			
			// If the player can now be partially seen and they weren't
			// seen before, then execute any code associated with this.
			if(playerAwareness > 0.5f && !firstNotice)
			{
				OnPartialAwareness();
				firstNotice = true;
			}
			// If the player can now be fully seen and they weren't seen
			// before, then execute any code associated with this.
			if(playerAwareness >= 1f && !secondNotice)
			{
				OnFullAwareness();
				secondNotice = true;
			}
			// Returning here skips the decay branch, so awareness never rises and falls in the
			// same frame.
			return; 
		}
		
		// Decay example: from full awareness with no further sighting, the 5 s timer runs out
		// first, then awareness falls to zero in one more second.
		if (playerAwareness > 0f) 
		{
			if (playerAwareness < 0.5f)
				secondNotice = false;
			if(awarenessResetTimer <= 0) {
				playerAwareness -= Time.deltaTime * 1;
			} else {
				awarenessResetTimer -= Time.deltaTime;
			}
		}
		else
		{
			// Finally make sure all variables ready for the next pickup
			firstNotice = false;
			// Awareness may dip just below zero on the last decay step; this branch snaps it back
			// to zero on the next frame.
			playerAwareness = 0f;
		}
	}
	/// <summary>
	/// Samples the zone at the player's hip and head and returns the faster of the two.
	/// </summary>
	public AwarenessZone GetPlayerAwarenessZone()
	{
		if (playerJoints == null)
		{
			playerJoints = player.GetComponent<Joints>();
		}
		AwarenessZone footAwarenessZone = SampleAwarenessZones(joints.head, playerJoints.hip.position);
		AwarenessZone headAwarenessZone = SampleAwarenessZones(joints.head, playerJoints.head.position);
		return footAwarenessZone > headAwarenessZone ? footAwarenessZone : headAwarenessZone;
	}
	Joints playerJoints = null;
	/// <summary>
	/// Seconds to fill awareness from 0 to 1 when modifierSum is 1. Outside yields float.MaxValue,
	/// but UpdatePlayerAwareness never asks for Outside because canSeePlayer excludes it.
	/// </summary>
	public float GetBasePlayerAwarenessTime(AwarenessZone awarenessSample)
	{
		switch(GameOptions.instance.DifficultyOptions.EnemyAwareness.Value) {
		case DifficultyLevel.Easy:			
			switch(awarenessSample) {
			case AwarenessZone.Slow:		return 8;
			case AwarenessZone.Medium:		return 4;
			case AwarenessZone.Fast:		return 1;
			default:						return float.MaxValue;
			}
		case DifficultyLevel.Normal:		
			switch(awarenessSample) {
			case AwarenessZone.Slow:		return 6;
			case AwarenessZone.Medium:		return 3;
			case AwarenessZone.Fast:		return 1;
			default:						return float.MaxValue;
			}
		case DifficultyLevel.Hard:		
			switch(awarenessSample) {
			case AwarenessZone.Slow:		return 6;
			case AwarenessZone.Medium:		return 3;
			case AwarenessZone.Fast:		return 1;
			default:						return float.MaxValue;
			}
		case DifficultyLevel.Insane:
			switch(awarenessSample) {
			case AwarenessZone.Slow:		return 4;
			case AwarenessZone.Medium:		return 2;
			case AwarenessZone.Fast:		return 1;
			default:						return float.MaxValue;
			}
		default:
			Debug.LogError("This should never happen");
			return 0.5f;
		}
	}

	/// <summary>
	/// Speed multiplier for awareness: 1, plus bonuses for combat or investigation, player
	/// movement, weapon state, a lost-target approach order and an open lock-picking screen, minus
	/// 0.2 when low profile. The smallest possible sum is 0.8, so the division in
	/// UpdatePlayerAwareness stays positive. Example: in combat with the player sprinting and
	/// aiming, 1 + 1 + 2 + 1 = 5.
	/// </summary>
	public float CalcModifierSum() {
		float lowProfileModifier = agentInit.IsLowProfile() ? -0.2f : 0;
		float combatModifier = 0;
		if (knowledge.IsInCombat()) combatModifier = 1;
		else if (knowledge.IsInvestigating()) combatModifier = 0.5f;

		if(alc == null) alc = player.GetComponent<AgentLocomotionController>();
		float locomotionModifier = 0;
		if(alc.IsMoving()) {
			// Crouch is tested before sprint and move mode, so a moving, crouching player always
			// adds 0.5.
			if(alc.isCrouching) {
				locomotionModifier = 0.5f;
			} else if(alc.IsSprinting()) {
				locomotionModifier = 2;
			} else if(alc.moveMode == PlayerModeMode.Run) {
				locomotionModifier = 1;
			} else if(alc.moveMode == PlayerModeMode.Walk) {
				locomotionModifier = 0.5f;
			}
		}

		if(awc == null) awc = player.GetComponent<AgentWeaponController>();
		float weaponModifier = 0;
		if(awc.isAiming) {
			weaponModifier = 1;
		} else if(awc.isArmed) {
			weaponModifier = 0.25f;
		}

		float orderModifier = 0;
		if(knowledge.order != null && knowledge.order.GetType() == typeof(ApproachLostTargetOrder)) {
			orderModifier = 2;
		}

		float lockpickModifier = 0;
		if(LockPickingHUD.instance.IsVisible) {
			lockpickModifier = 1;
		}

		float modifierSum = 1 + lowProfileModifier + combatModifier + locomotionModifier + weaponModifier + orderModifier + lockpickModifier;
		return modifierSum;
	}
	#endregion
	#region IsPlayerThreat
	/// <summary>
	/// A linear Find rather than the binary search used in ProcessCharacterMemory; any threat level
	/// above None counts.
	/// </summary>
	bool PlayerIsThreat()
	{
		CharacterMemory playerMemory = knowledge.knownCharacters.Find(x => x.gameObject == this.player);
		return playerMemory != null && playerMemory.threatLevel > ThreatLevel.None;
	}
	#endregion
	#region SampleAwarenessZones
	/// <summary>
	/// Progress is (1 - angle/hAngle) times (1 - forward distance/60), with the angle measured from
	/// the head's negative up axis. Progress under phase1 gives Outside. Otherwise distance picks
	/// the band: beyond farZone is Slow, between nearZone and farZone is Slow or Medium, and within
	/// nearZone is Medium or Fast, taking the higher one when progress reaches phase2.
	/// </summary>
	public AwarenessZone SampleAwarenessZones(Transform headTransform, Vector3 samplePosition, float phase1Thresshold = 0.4f, float phase2Thresshold = 0.6f, float hAngle = 135, float nearZone = 5, float farZone = 15)
	{
		if (!MiscUtils.WithinDistance(headTransform.position, samplePosition, combatViewDistance))
			return AwarenessZone.Outside;
		
		Vector3 viewDirection = samplePosition - headTransform.position;
		// Generate the angle between the AI's forward (head) vector and the player vector
		float angle = Vector3.Angle (-headTransform.up, viewDirection);

		// Obtain the forward (head) axis distance from AI head to sample position.
		float forwardDistance = Mathf.Abs(headTransform.InverseTransformPoint(samplePosition).z);

		// Normalize the percentage of pick up
		float angleProgress = (1 - (angle / hAngle));
		// Example: straight ahead (angle 0) at 6 m gives 1 × 0.9 = 0.9, within 15 m but beyond 5
		// m, so Medium. At 67.5 degrees and 12 m, 0.5 × 0.8 = 0.4 just meets phase1 and stays
		// Slow. Angles over hAngle make angleProgress negative and return Outside.
		float forwardProgress = 1 - (forwardDistance / combatViewDistance);

		float progress = angleProgress * forwardProgress; 

		if (progress < phase1Thresshold)
			return AwarenessZone.Outside;

		if (!MiscUtils.WithinDistance(headTransform.position, samplePosition, farZone))
			return AwarenessZone.Slow;
		if (!MiscUtils.WithinDistance(this.joints.head.position, samplePosition, nearZone))
			return progress < phase2Thresshold ? AwarenessZone.Slow : AwarenessZone.Medium;
		else
			return progress < phase2Thresshold ? AwarenessZone.Medium : AwarenessZone.Fast;
	}
	#endregion
	#region ProcessCharacterMemroy
	/// <summary>
	/// knownCharacters must stay sorted for the BinarySearch, which is why adding an entry is
	/// followed by SortKnowCharacters. When the character is seen, or forced is true, a fresh
	/// memory copied from its CharacterDataController replaces the old one, and only trespass time,
	/// arrest totals and threat level are derived from the old entry.
	/// </summary>
	protected void ProcessCharacterMemory(GameObject character, bool forced = false)
	{
		if(character == null) {
			Debug.LogError(name + " is null. forced " + forced);
			return;
		}
		// For the player this needs near-full awareness, so the player's memory is refreshed only
		// once detected, unless forced.
		bool canSee = character.CompareTag("Player") ? SeePlayer() : SeeCharacter(character);
		int iKnow = knowledge.knownCharacters.BinarySearch(new CharacterMemory(character));
		CharacterMemory oldCharacterMemory = iKnow < 0 ? null : knowledge.knownCharacters[iKnow];
		if (canSee || forced)
		{
			CharacterDataController cdc = character.GetComponent<CharacterDataController>();
			CharacterMemory characterMemory = new CharacterMemory(character);
			characterMemory.isVisible = canSee;
			characterMemory.lastKnownPosition = cdc.lastKnownPosition;
			characterMemory.timeLastSeen = cdc.timeLastSeen;
			characterMemory.velocity = cdc.velocity;
			characterMemory.faction = cdc.faction;
			characterMemory.isArmed = cdc.isArmed;
			characterMemory.isAiming = cdc.isAiming;
			characterMemory.isInCombat = cdc.isInCombat;
			characterMemory.isConscious = cdc.isConscious;
			characterMemory.trespassing = cdc.trespassing;
			characterMemory.lockpicking = cdc.lockpicking;

			if (cdc.isConscious == false)
			{
				characterMemory.threatLevel = ThreatLevel.None; // Dead people are not a threat
				// Fires OnSeeDeadBody once per body, guarded by seenDeadBody on the previous
				// memory.
				if (oldCharacterMemory == null || !oldCharacterMemory.seenDeadBody)
					OnSeeDeadBody(character);
				characterMemory.seenDeadBody = true;
			}
			else
			{
				ThreatLevel newThreatLevel = ThreatLevel.None;
				if (character.CompareTag("Player"))
				{
					// Trespass time accumulates only while the player is trespassing and an
					// earlier memory exists; past 15 s the player becomes Threatening.
					if(cdc.trespassing == true && oldCharacterMemory != null) {
						characterMemory.timeTrespassing = oldCharacterMemory.timeTrespassing + Time.deltaTime;
					}
					if(characterMemory.timeTrespassing > 15) {
						newThreatLevel = ThreatLevel.Threatening;
					}
					if (aiCoordinator.currentInvestigation != InvestigationType.None &&
						MiscUtils.WithinDistance(aiCoordinator.currentInvestigationPosition, character.transform.position, investigationAssociationDistance)) {
						newThreatLevel = ThreatLevel.Threatening;
					}
					if (cdc.isArmed)
					{
						newThreatLevel = ThreatLevel.Threatening;
					}
					if(!agentInit.IsLowProfile() && SecurityZoneManager.GetSecurityLevel(character) == SecurityLevel.NoSecurity) {
						newThreatLevel = ThreatLevel.Threatening;
					}

					// While the player is already Threatening, the distance moved since the last
					// known position and the elapsed time are summed as arrest totals.
					if(oldCharacterMemory != null && oldCharacterMemory.threatLevel == ThreatLevel.Threatening) {
						// this is the player's estimated distance walked during this arrest, using coordinates since this function can't use animation
						float distFromLastKnowPos = Vector3.Distance(character.transform.position, oldCharacterMemory.lastKnownPosition);
						if(distFromLastKnowPos < 0.01f) distFromLastKnowPos = 0; // cancels out cop echolocation

						characterMemory.arrestDistanceMoved = oldCharacterMemory.arrestDistanceMoved + distFromLastKnowPos;
						characterMemory.arrestTime = oldCharacterMemory.arrestTime + Time.deltaTime;
					}

					// The Hostile checks come after the Threatening ones, so they override them
					// within the same call.
					if(!agentInit.IsLowProfile() && SecurityZoneManager.GetSecurityLevel(character) == SecurityLevel.LowSecurity) {
						newThreatLevel = ThreatLevel.Hostile;
					}
					if(SecurityZoneManager.GetSecurityLevel(character) == SecurityLevel.HighSecurity) {
						newThreatLevel = ThreatLevel.Hostile;
					}
					if (characterMemory.isAiming)
					{
						newThreatLevel = ThreatLevel.Hostile;
					}
					if (playerTakedownController.inTakedown)
					{
						newThreatLevel = ThreatLevel.Hostile;
						OnSeeTakedown();
					}

					// Hostile if the player is armed and has moved over 5 m during an arrest, or
					// has moved over 20 m while Threatening, or is armed and has been under arrest
					// for over 30 s.
					if((characterMemory.isArmed && characterMemory.arrestDistanceMoved > 5) || 
						(oldCharacterMemory != null && oldCharacterMemory.threatLevel == ThreatLevel.Threatening && characterMemory.arrestDistanceMoved > 20)) {
						newThreatLevel = ThreatLevel.Hostile;
					}
					if(characterMemory.isArmed && characterMemory.arrestTime > 30) {
						newThreatLevel = ThreatLevel.Hostile;
					}
				}
				// The threat level never drops here: the new level is kept only if it exceeds the
				// old one.
				if (oldCharacterMemory == null || newThreatLevel > oldCharacterMemory.threatLevel)
					characterMemory.threatLevel = newThreatLevel;
				else
					characterMemory.threatLevel = oldCharacterMemory.threatLevel;
			}
			
			if (oldCharacterMemory == null)
			{
				// The Contains guard prevents adding a duplicate before the list is re-sorted.
				if (!knowledge.knownCharacters.Contains(characterMemory))
				{
					knowledge.knownCharacters.Add(characterMemory);
					knowledge.SortKnowCharacters();
				}
			}
			else 
				knowledge.knownCharacters[iKnow] = characterMemory;
		}
		else
		{
			// Unseen characters keep their old memory; its position keeps following the character
			// for 3 s after the last sighting and then freezes.
			if (oldCharacterMemory != null)
			{
				// if we saw this character within the last three seconds
				if(Time.time - oldCharacterMemory.timeLastSeen < 3) {
					// we are still tracking his position
					oldCharacterMemory.lastKnownPosition = character.transform.position;
				}
				oldCharacterMemory.isVisible = false;
			}
		}
		Debug.DrawLine(joints.head.position, character.transform.position, canSee || forced ? Color.green : Color.red, 0.1f);
	}
	#endregion
	#region ForcePlayerAwareness
	/// <summary>
	/// Sets awareness straight to 1 only if the character is the player and is in raw line of
	/// sight; OnFullAwareness is not called here.
	/// </summary>
	public void ForcePlayerAwareness( GameObject character ) {
		if(!CheatManager.instance.invisibility && 
			character != null &&
			character.CompareTag("Player") && 
			SeeCharacter(character)) {
			playerAwareness = 1f;
		}
	}
	#endregion
	#region ForceTarget
	/// <summary>
	/// Forces a memory of the shooter even without line of sight, marks it Hostile when forceCombat
	/// is true, makes it the target, and raises player awareness if the shooter is the visible
	/// player. Does nothing when the AI is unconscious.
	/// </summary>
	public void ForceTarget( GameObject shooter, bool forceCombat = true)
	{
		if (!health.IsConscious()) 
			return;
		
		ProcessCharacterMemory(shooter, true);
		knowledge.SortKnowCharacters();
		CharacterMemory shooterMemory = knowledge.knownCharacters.Find(x => x.gameObject == shooter);
		if (shooterMemory == null) {
			Debug.LogError("Can't find shooter in known characters");
		} else {
			if(forceCombat) {
				shooterMemory.threatLevel = ThreatLevel.Hostile;
			}
		}
		knowledge.target = shooterMemory;
		if (knowledge.target == null) {
			Debug.LogError("Can't target shooter");
		}
		
		ForcePlayerAwareness( shooter );
	}
	#endregion
	#region SaveData/LoadData
	/// <summary>
	/// Stores awareness and the reset timer as keyed values appended to the latest AI record;
	/// LoadData reads the same keys from data[0] and parses them with the invariant culture.
	/// </summary>
	public void SaveData( ref MissionSaveData dataObject )
	{
		StringBuilder aiString = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref aiString, Enum<SavedAISensorsData>.ToString(SavedAISensorsData.playerAwarness), playerAwareness);
		SaveSerialization.Append(ref aiString, Enum<SavedAISensorsData>.ToString(SavedAISensorsData.awarenessResetTimer), awarenessResetTimer);
		SaveManager.instance.AppendToLastAI(ref dataObject, aiString.ToString());
	}
	
	public void LoadData( params object[] data ) 
	{
		SaveDictionary dataDictionary = SaveSerialization.DecodeSaveData(data[0]);
		playerAwareness = float.Parse(dataDictionary[Enum<SavedAISensorsData>.ToString(SavedAISensorsData.playerAwarness)], CultureInfo.InvariantCulture);
		awarenessResetTimer = float.Parse(dataDictionary[Enum<SavedAISensorsData>.ToString(SavedAISensorsData.awarenessResetTimer)], CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Each member supplies, through Enum&lt;SavedAISensorsData&gt;.ToString, the key for one saved
	/// value, used by both SaveData and LoadData.
	/// </summary>
	enum SavedAISensorsData {
		playerAwarness,
		awarenessResetTimer
	}
	#endregion
}
