/*
 * Adds a prefab name, gender and civilian type to the shared AI data, with one constructor for
 * each of the base's three sources. SaveData appends these three keys to the entry the base has
 * just written, and Spawn runs the shared spawn and then sets up the civilian-specific parts.
 */
using System;
using UnityEngine;
using EnumOptimization.Generics;

public class CivilianAIData : AIData
{
	public enum SavedAIDataCivilian
	{
		prefabName,
		gender,
		civType
	}

	public string prefabName;
	public AIGender gender;
	public AICivilianType civType;

	public CivilianAIData( Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, string prefabName, AIGender gender, AICivilianType civType, bool hasMarker )
		: base( spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, hasMarker )
	{
		this.prefabName = prefabName;
		this.gender = gender;
		this.civType = civType;
	}

	/// <summary>
	/// Requires AIKnowledge, AIAnimationController and CivilianSpawnController on the object, on
	/// top of what the base snapshot reads.
	/// </summary>
	public CivilianAIData( GameObject go )
		: base( go )
	{
		var knowledge = go.GetComponent<AIKnowledge>();
		civType = knowledge.civType;
		var animationController = go.GetComponent<AIAnimationController>();
		gender = animationController.gender;

		var spawnController = go.GetComponent<CivilianSpawnController>();
		prefabName = spawnController.PrefabName;
	}

	public CivilianAIData( SaveDictionary aiInfo, GameVersion gameVersion )
		: base( aiInfo, gameVersion )
	{
		prefabName = aiInfo[SavedAIDataCivilian.prefabName.ToString()];
		gender = Enum<AIGender>.Parse( aiInfo[SavedAIDataCivilian.gender.ToString()] );
		civType = Enum<AICivilianType>.Parse( aiInfo[SavedAIDataCivilian.civType.ToString()] );
	}

	public override void SaveData( ref MissionSaveData data )
	{
		// The base must run first: AppendToLastListItem adds these keys to the entry that
		// base.SaveData added last to enemiesInfo.
		base.SaveData( ref data );

		var serializer = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append( ref serializer, SavedAIDataCivilian.prefabName.ToString(), prefabName );
		SaveSerialization.Append( ref serializer, SavedAIDataCivilian.gender.ToString(), gender );
		SaveSerialization.Append( ref serializer, SavedAIDataCivilian.civType.ToString(), civType );
		SaveManager.AppendToLastListItem( ref data, ref data.enemiesInfo, serializer.ToString() );
	}

	public override GameObject Spawn()
	{
		// Returns null and instantiates nothing until a baked heat map is loaded.
		if( !HeatMapGenerator.instance.isBakedHeatMapLoaded )
		{
			return null;
		}

		base.Spawn();

		var spawnController = gameObject.GetComponent<CivilianSpawnController>();
		spawnController.PrefabName = prefabName;
		// The civilian type is sent as an int and goes through the controller that
		// ReferenceSpawnController set during base.Spawn.
		this.spawnController.photonView.RPC( "SetupCivilian", PhotonTargets.AllBuffered, (int)civType );

		return gameObject;
	}

	public override string GetModelName()
	{
		// The prefab name is a resource path suffix, so a prefabName of "Civ01" gives
		// "AI/Models/Civ01".
		return "AI/Models/" + prefabName;
	}

	protected override string GetTemplateName()
	{
		return "AI/AITemplateCivilian";
	}

	protected override AIGender GetGender()
	{
		return gender;
	}

	protected override string GetSpawnControllerName()
	{
		// The type name is what the base's AddSpawnController RPC receives.
		return typeof( CivilianSpawnController ).Name;
	}

	protected override void ReferenceSpawnController()
	{
		spawnController = gameObject.GetComponent<CivilianSpawnController>();
	}
}
