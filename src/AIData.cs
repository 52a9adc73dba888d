/*
 * Holds one AI character's state between level setup, play and save files, and turns it back into
 * a networked character. A constructor fills it from level-setup arguments, from the components of
 * a live character, or from a saved key/value dictionary. Spawn then creates the character over
 * Photon and restores health and awareness, Init restores knowledge fields, and
 * InitAfterLoadingFromSave restores known characters, target and orders. These steps need the
 * object that Spawn creates. SaveData writes the fields back as one string, keyed by the
 * SavedAIData names. Subclasses supply the template, model, gender and spawn-controller type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using EnumOptimization.Generics;

public abstract class AIData
{
	/// <summary>
	/// Set only by the save-dictionary constructor; LoadOrder reads the order chain from it later,
	/// during InitAfterLoadingFromSave.
	/// </summary>
	private readonly SaveDictionary saveData;

	/// <summary>
	/// Null until AddGameObject runs, so GetComponent and the setup steps only work after Spawn has
	/// instantiated the character.
	/// </summary>
	protected GameObject gameObject;
	protected Transform transform;
	protected AISpawnController spawnController;

	protected Vector3 spawnPosition;
	protected Quaternion spawnRotation;
	protected string bindName;
	protected bool disableIdleBarks;

	protected float health;
	protected bool isConscious;
	protected bool bodyArmor;
	protected bool headArmor;

	protected AIType aiType;
	protected int id;

	protected CharacterMemory target;

	protected Faction faction;

	protected bool bribed;
	protected bool waitingForConversation;
	protected bool takedownable;
	protected bool hasMarker;
	protected bool beenInCombat;

	protected Order order;

	/// <summary>
	/// The live-object constructor copies the knowledge list reference, so this list is the same
	/// instance the AIKnowledge component holds.
	/// </summary>
	protected List<CharacterMemory> knownCharacters;

	protected SuspiciousInvestigation suspiciousInvestigation;

	protected bool reinforcement;

	protected float playerAwareness;
	protected float awarenessResetTimer;

	/// <summary>
	/// Waypoints are kept by name so they can be looked up again with Waypoint.GetWaypointByName
	/// once a new character exists.
	/// </summary>
	protected string firstWaypointName;
	protected string targetWaypointName;
	protected float waypointTimer;
	protected bool waiting;

	/// <summary>
	/// Each entry's ToString() is a key in the saved dictionary, so renaming an entry changes the
	/// key and older saves would no longer be found under it.
	/// </summary>
	public enum SavedAIData
	{
		aiDataType,

		spawnPosition,
		spawnRotation,
		bindName,
		disableIdleBarks,

		health,
		isConscious,
		bodyArmor,
		headArmor,

		aiType,
		id,
		civType,

		target,
		aiTarget,

		faction,

		bribed,
		waitingForConversation,
		takedownable,
		beenInCombat,

		orders,

		knownCharacters,

		suspiciousInvestigation,

		reinforcement,
		
		hasMarker,

		playerAwareness,
		awarenessResetTimer,

		initialWaypointName,
		targetWaypointName,
		waypointTimer
	}

	/// <summary>
	/// Level-setup path: health, armor, faction, orders and the rest keep their defaults here, and
	/// a null firstWaypoint leaves firstWaypointName null, so Spawn skips that lookup.
	/// </summary>
	protected AIData( Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, bool hasMarker )
	{
		this.spawnPosition = spawnPosition;
		this.spawnRotation = spawnRotation;
		if( firstWaypoint != null )
		{
			firstWaypointName = firstWaypoint.name;
		}

		this.waitingForConversation = waitingForConversation;

		this.bindName = bindName;
		this.disableIdleBarks = disableIdleBarks;

		this.takedownable = takedownable;
		this.hasMarker = hasMarker;
	}

	/// <summary>
	/// Snapshot path: the character must carry AIHealth, AIKnowledge, AISensors and
	/// WaypointController; only AIConversationInfo may be absent, which leaves bindName null and
	/// disableIdleBarks false.
	/// </summary>
	protected AIData( GameObject go )
	{
		spawnPosition = go.transform.position;
		spawnRotation = go.transform.rotation;

		var conversationInfo = go.GetComponent<AIConversationInfo>();
		if( conversationInfo != null )
		{
			bindName = conversationInfo.BindName;
			disableIdleBarks = conversationInfo.DisableIdleBarks;
		}

		var health = go.GetComponent<AIHealth>();
		this.health = health.health;
		isConscious = health.IsConscious();
		bodyArmor = health.BodyArmor;
		headArmor = health.HeadArmor;

		var knowledge = go.GetComponent<AIKnowledge>();
		aiType = knowledge.aiType;
		id = knowledge.id;
		target = knowledge.target;

		faction = knowledge.faction;

		bribed = knowledge.bribed;
		waitingForConversation = knowledge.waitingForConversation;
		takedownable = knowledge.takedownable;
		beenInCombat = knowledge.beenInCombat;

		order = knowledge.order;

		knownCharacters = knowledge.knownCharacters;

		suspiciousInvestigation = knowledge.suspiciousInvestigation;

		reinforcement = knowledge.reinforcement;

		hasMarker = knowledge.hasMarker;

		var sensors = go.GetComponent<AISensors>();

		playerAwareness = sensors.playerAwareness;
		awarenessResetTimer = sensors.awarenessResetTimer;

		var waypointController = go.GetComponent<WaypointController>();
		if( waypointController.initialWaypoint != null )
		{
			firstWaypointName = waypointController.initialWaypoint.name;
		}
		if( waypointController.targetWaypoint != null )
		{
			targetWaypointName = waypointController.targetWaypoint.name;
		}
		waypointTimer = waypointController.timer;
	}

	/// <summary>
	/// Load path: apart from the disable-idle-barks flag, a missing or badly formatted value throws
	/// out of this constructor. Orders are not read here; they are rebuilt later from saveData by
	/// LoadOrder.
	/// </summary>
	protected AIData( SaveDictionary aiInfo, GameVersion gameVersion )
	{
		saveData = aiInfo;

		spawnPosition = SaveSerialization.ParseVec3( aiInfo, SavedAIData.spawnPosition.ToString() );
		spawnRotation = SaveSerialization.ParseQuaternion( aiInfo, SavedAIData.spawnRotation.ToString() );
		bindName = aiInfo[SavedAIData.bindName.ToString()];
		try
		{
			// Saves older than this version have no such key and leave the flag false; any failure
			// while reading it is logged and the flag stays false.
			if( gameVersion >= GameVersion.V_Nov_7th_2012_Device )
			{
				disableIdleBarks = Boolean.Parse( aiInfo[SavedAIData.disableIdleBarks.ToString()] );
			}
		}
		catch( Exception e )
		{
			Debug.LogError( "Disabled idle barks missing " + e );
		}

		// Floats are parsed with the invariant culture, as SaveSerialization writes them.
		health = Single.Parse( aiInfo[SavedAIData.health.ToString()], CultureInfo.InvariantCulture );
		isConscious = Boolean.Parse( aiInfo[SavedAIData.isConscious.ToString()] );
		bodyArmor = Boolean.Parse( aiInfo[SavedAIData.bodyArmor.ToString()] );
		headArmor = Boolean.Parse( aiInfo[SavedAIData.headArmor.ToString()] );

		aiType = Enum<AIType>.Parse( aiInfo[SavedAIData.aiType.ToString()] );
		id = Int32.Parse( aiInfo[SavedAIData.id.ToString()] );
		// The target is read under the aiTarget key, which SaveData writes only when a target
		// exists.
		target = CharacterMemory.DeserializeCharacterMemory( SavedAIData.aiTarget.ToString(), aiInfo );
		faction = Enum<Faction>.Parse( aiInfo[SavedAIData.faction.ToString()] );

		bribed = Boolean.Parse( aiInfo[SavedAIData.bribed.ToString()] );
		waitingForConversation = Boolean.Parse( aiInfo[SavedAIData.waitingForConversation.ToString()] );
		takedownable = Boolean.Parse( aiInfo[SavedAIData.takedownable.ToString()] );
		beenInCombat = Boolean.Parse( aiInfo[SavedAIData.beenInCombat.ToString()] );

		// Older saves have no marker key, so hasMarker stays false for them.
		if( gameVersion >= GameVersion.V_Nov_15th_2012_Device )
		{
			hasMarker = Boolean.Parse( aiInfo[SavedAIData.hasMarker.ToString()] );
		}

		knownCharacters = SaveSerialization.ParseCharacterMemoryList( aiInfo, SavedAIData.knownCharacters.ToString() );

		reinforcement = Boolean.Parse( aiInfo[SavedAIData.reinforcement.ToString()] );

		playerAwareness = Single.Parse( aiInfo[SavedAIData.playerAwareness.ToString()], CultureInfo.InvariantCulture );
		awarenessResetTimer = Single.Parse( aiInfo[SavedAIData.awarenessResetTimer.ToString()], CultureInfo.InvariantCulture );

		firstWaypointName = aiInfo[SavedAIData.initialWaypointName.ToString()];
		targetWaypointName = aiInfo[SavedAIData.targetWaypointName.ToString()];
		waypointTimer = Single.Parse( aiInfo[SavedAIData.waypointTimer.ToString()], CultureInfo.InvariantCulture );
	}

	/// <summary>
	/// Walks the saved orders in index order and links them back into their follow-up chain. Any
	/// parse error is logged and whatever is built so far is returned.
	/// </summary>
	private Order LoadOrder( SaveDictionary aiInfo )
	{
		Order resultOrder = null;
		Order lastOrder = null;
		try
		{
			// Keys are the enum name plus a suffix, so the count sits under "ordersCount" and each
			// order's values under "orders0", "orders1" and so on.
			int count = Int32.Parse( aiInfo[SavedAIData.orders + "Count"] );
			for( int i = 0; i < count; i++ )
			{
				var orderDataName = SavedAIData.orders + i.ToString( CultureInfo.InvariantCulture );
				var orderTypeType = aiInfo[orderDataName + Order.SavedOrder.orderType];
				// The stored value is a type name; a name that does not resolve gives null and
				// falls to the unknown branch. For saved types RunToOrder, an unknown one, then
				// OverwatchOrder, the rebuilt chain is RunToOrder followed by OverwatchOrder.
				Type type = Type.GetType( orderTypeType );
				Order readOrder = null;
				if( type == typeof( ApproachArrestOrder ) )
				{
					readOrder = new ApproachArrestOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( ApproachLostTargetOrder ) )
				{
					readOrder = new ApproachLostTargetOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( DeadBodyInvestigationOrder ) )
				{
					readOrder = new DeadBodyInvestigationOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( HeatMapInvestigationOrder ) )
				{
					readOrder = new HeatMapInvestigationOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( OverwatchOrder ) )
				{
					readOrder = new OverwatchOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( PerformArrestOrder ) )
				{
					readOrder = new PerformArrestOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( RunToOrder ) )
				{
					readOrder = new RunToOrder( aiInfo, orderDataName );
				}
				else if( type == typeof( TurnOffAlarmOrder ) )
				{
					readOrder = new TurnOffAlarmOrder( aiInfo, orderDataName );
				}
				else
				{
					Debug.LogError( "Loading uknown order type" );
				}

				if( readOrder != null )
				{
					// The saved chain is rebuilt in its order: the first order read is the head,
					// each later one the follow-up of the one before.
					if( resultOrder == null )
						resultOrder = readOrder;
					else
						lastOrder.followUpOrder = readOrder;
					lastOrder = readOrder;
				}
				else
				{
					Debug.LogError( "Skipping this order" );
				}
			}
		}
		catch( Exception e )
		{
			Debug.LogError( "error loading order " + e );
		}
		return resultOrder;
	}

	public virtual GameObject Spawn()
	{
		// AddGameObject must come first, because every later step reads gameObject, either
		// directly or through GetComponent.
		AddGameObject( PhotonNetwork.Instantiate( GetTemplateName(), spawnPosition, spawnRotation, 0 ) );

		AICoordinator.AddAI( gameObject );

		bool female = GetGender() == AIGender.Female;

		// Buffered to all, so players who join later still receive the model and gender for this
		// view id.
		SpawnManager.instance.photonView.RPC( "SpawnCharacter", PhotonTargets.AllBuffered, gameObject.GetPhotonView().viewID, GetModelName(), female );

		SetupConversation( gameObject, bindName, waitingForConversation, disableIdleBarks );

		var waypointController = GetComponent<WaypointController>();
		// An empty name leaves that waypoint on the controller unchanged, but the timer is always
		// overwritten.
		if( !String.IsNullOrEmpty( firstWaypointName ) )
		{
			waypointController.initialWaypoint = Waypoint.GetWaypointByName( firstWaypointName );
		}
		if( !String.IsNullOrEmpty( targetWaypointName ) )
		{
			waypointController.targetWaypoint = Waypoint.GetWaypointByName( targetWaypointName );
		}
		waypointController.timer = waypointTimer;

		// Health and awareness come back only on a real save load, not on a level transition, and
		// never for the "Alnevan" binding.
		if( MissionFlowManager.IsLoadingFromSave && ( MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition ) && bindName != "Alnevan" )
		{
			var health = GetComponent<AIHealth>();

			health.SetConsciousness( isConscious );
			// An unconscious character is ragdolled. A character with health at or below zero is
			// also killed and ragdolled, so one that is both unconscious and at zero health
			// reaches both calls.
			if( !isConscious )
			{
				health.ActivateRagdollFromLoad();
			}
			health.SetHealthFromLoad( this.health );
			if( this.health <= 0F )
			{
				health.Kill( IncapacitationType.ShotDead );
				health.ActivateRagdollFromLoad();
			}

			health.BodyArmor = bodyArmor;
			health.HeadArmor = headArmor;

			var sensors = GetComponent<AISensors>();

			sensors.playerAwareness = playerAwareness;
			sensors.awarenessResetTimer = awarenessResetTimer;
		}

		// The spawn controller is added by name through an RPC. ReferenceSpawnController then
		// fetches it, and it must be set before GeneralAISetup is sent through its photonView.
		SpawnManager.instance.photonView.RPC( "AddSpawnController", PhotonTargets.AllBuffered, gameObject.GetPhotonView().viewID, GetSpawnControllerName() );
		ReferenceSpawnController();
		spawnController.photonView.RPC( "GeneralAISetup", PhotonTargets.AllBuffered, takedownable, female, hasMarker );

		return gameObject;
	}

	public void Init()
	{
		// Without a baked heat map nothing is applied and the components' inits are not called.
		if( !HeatMapGenerator.instance.isBakedHeatMapLoaded )
		{
			return;
		}

		if( MissionFlowManager.IsLoadingFromSave && ( MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition ) )
		{
			var knowledge = GetComponent<AIKnowledge>();

			if( bindName != "Alnevan" )
			{
				knowledge.aiType = aiType;
				knowledge.id = id;
				// Keeps the shared counter at least as high as every restored id; loading id 12
				// while the counter is 7 raises it to 12.
				if( id > AISpawnController.IdCounter )
				{
					AISpawnController.IdCounter = id;
				}
			}

			knowledge.faction = faction;

			if( bribed )
			{
				knowledge.BribeSmall();
			}

			knowledge.waitingForConversation = waitingForConversation;
			knowledge.takedownable = takedownable;
			knowledge.beenInCombat = beenInCombat;

			knowledge.suspiciousInvestigation = suspiciousInvestigation;

			knowledge.reinforcement = reinforcement;
		}
		if( bindName == "Alnevan" )
		{
			var knowledge = GetComponent<AIKnowledge>();
			// The "Alnevan" binding always gets id -1, loaded or not.
			knowledge.id = -1;
		}
		MiscUtils.CallInits( gameObject );
	}

	public void InitAfterLoadingFromSave()
	{
		if( MissionFlowManager.IsLoadingFromSave )
		{
			var knowledge = GetComponent<AIKnowledge>();
			// Memories whose Init(name) fails are set to null in place, then all removed in one
			// pass, so the loop's indices stay valid while it runs.
			if( knownCharacters != null )
			{
				knowledge.knownCharacters = knownCharacters;

				for( int i = 0; i < knowledge.knownCharacters.Count; i++ )
				{
					if( !knowledge.knownCharacters[i].Init( knowledge.knownCharacters[i].name ) )
					{
						knowledge.knownCharacters[i] = null;
					}
				}

				knowledge.knownCharacters.RemoveAll( x => x == null );
				knowledge.knownCharacters.Sort();
			}
			else
			{
				// Only this object's field gets the empty list; the knowledge component's list is
				// left as it was.
				knownCharacters = new List<CharacterMemory>();
			}
			if( target != null )
			{
				target.Init( target.name );
				knowledge.target = target;
			}

			// Rebuilt here rather than in the constructor; for an object not built from a save
			// dictionary, saveData is null.
			order = LoadOrder( saveData );
			knowledge.order = order;
		}
	}

	public void AddGameObject( GameObject newGameObject )
	{
		gameObject = newGameObject;
		transform = newGameObject.transform;
	}

	/// <summary>
	/// Resolves against the character set by AddGameObject, not against this object, which is not a
	/// Component.
	/// </summary>
	protected T GetComponent<T>() where T : Component
	{
		return gameObject.GetComponent<T>();
	}

	protected void Destroy( UnityEngine.Object obj )
	{
		UnityEngine.Object.Destroy( obj );
	}

	/// <summary>
	/// Static so it works on any character object. waitingForConversation is always set, but the
	/// binding and the idle-barks flag are applied only for a non-empty bindName.
	/// </summary>
	protected static void SetupConversation( GameObject character, string bindName, bool waitingForConversation, bool disableIdleBarks )
	{
		var knowledge = character.GetComponent<AIKnowledge>();
		knowledge.waitingForConversation = waitingForConversation;

		// Conversation binding is registered only when the game role is Agent.
		if( !String.IsNullOrEmpty( bindName ) && GameInfo.gameRole == GameRole.Agent )
		{
			var conversationInfo = character.GetComponent<AIConversationInfo>();
			conversationInfo.BindName = bindName;
			conversationInfo.ConversationParticipant = ConversationBindNames.RegisterBindName( bindName, character.transform );
			conversationInfo.DisableIdleBarks = disableIdleBarks;
		}
	}

	protected abstract string GetSpawnControllerName();
	protected abstract string GetTemplateName();

	protected abstract AIGender GetGender();

	public virtual void SaveData( ref MissionSaveData data )
	{
		var serializer = SaveSerialization.GetNewSerializer();
		// The first key records the runtime subclass name ahead of all shared fields.
		SaveSerialization.Append( ref serializer, SavedAIData.aiDataType.ToString(), GetType().Name );

		SaveSerialization.AppendVec3( ref serializer, SavedAIData.spawnPosition.ToString(), spawnPosition );
		SaveSerialization.AppendQuaternion( ref serializer, SavedAIData.spawnRotation.ToString(), spawnRotation );
		SaveSerialization.Append( ref serializer, SavedAIData.bindName.ToString(), bindName );
		SaveSerialization.Append( ref serializer, SavedAIData.disableIdleBarks.ToString(), disableIdleBarks );

		SaveSerialization.Append( ref serializer, SavedAIData.health.ToString(), health );
		SaveSerialization.Append( ref serializer, SavedAIData.isConscious.ToString(), isConscious );
		SaveSerialization.Append( ref serializer, SavedAIData.bodyArmor.ToString(), bodyArmor );
		SaveSerialization.Append( ref serializer, SavedAIData.headArmor.ToString(), headArmor );

		SaveSerialization.Append( ref serializer, SavedAIData.aiType.ToString(), aiType );
		SaveSerialization.Append( ref serializer, SavedAIData.id.ToString(), id );

		if( target != null )
		{
			CharacterMemory.SerializeCharacterMemory( ref serializer, target, SavedAIData.aiTarget.ToString() );
		}

		SaveSerialization.Append( ref serializer, SavedAIData.faction.ToString(), faction );

		SaveSerialization.Append( ref serializer, SavedAIData.bribed.ToString(), bribed );
		SaveSerialization.Append( ref serializer, SavedAIData.waitingForConversation.ToString(), waitingForConversation );
		SaveSerialization.Append( ref serializer, SavedAIData.takedownable.ToString(), takedownable );
		SaveSerialization.Append( ref serializer, SavedAIData.hasMarker.ToString(), hasMarker );
		SaveSerialization.Append( ref serializer, SavedAIData.beenInCombat.ToString(), beenInCombat );

		SaveSerialization.AppenCharacterMemoryList( ref serializer, SavedAIData.knownCharacters.ToString(), knownCharacters );

		// Walks the follow-up chain from the head order, giving each order its own "orders" plus
		// index prefix. The count is written after the loop, so a chain of three orders saves
		// "ordersCount" as 3.
		var iterOrder = order;
		int orderCounter = 0;
		while( iterOrder != null )
		{
			var orderDataName = SavedAIData.orders + orderCounter.ToString( CultureInfo.InvariantCulture );
			var orderData = iterOrder.GetSaveData( orderDataName );
			serializer.Append( orderData );

			iterOrder = iterOrder.followUpOrder;
			orderCounter++;

			MiscUtils.RegisterWhileLoop( this );
		}

		SaveSerialization.Append( ref serializer, SavedAIData.orders + "Count", orderCounter.ToString( CultureInfo.InvariantCulture ) );

		SaveSerialization.Append( ref serializer, SavedAIData.reinforcement.ToString(), reinforcement );

		SaveSerialization.Append( ref serializer, SavedAIData.playerAwareness.ToString(), playerAwareness );
		SaveSerialization.Append( ref serializer, SavedAIData.awarenessResetTimer.ToString(), awarenessResetTimer );

		SaveSerialization.Append( ref serializer, SavedAIData.initialWaypointName.ToString(), firstWaypointName );
		SaveSerialization.Append( ref serializer, SavedAIData.targetWaypointName.ToString(), targetWaypointName );
		SaveSerialization.Append( ref serializer, SavedAIData.waypointTimer.ToString(), waypointTimer );

		// Each AI adds exactly one entry here, and subclasses append their own keys to that same
		// last entry.
		data.enemiesInfo.Add( serializer.ToString() );
	}

	public abstract string GetModelName();

	protected abstract void ReferenceSpawnController();
}
