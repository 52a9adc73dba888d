/*
 * Spawns the networked player agent on every role except MC. Spawn picks an outfit from the
 * inspector, save data, the mission info carrier or the tutorial rule. It then maps that outfit to
 * a Resources prefab path, instantiates the prefab through Photon and runs its setup RPC. Init
 * runs afterwards on the same spawnedObject to equip the weapon, then removes the spawner.
 */
using System;
using UnityEngine;
using EnumOptimization.Generics;

public class AgentSpawner : SpawnerBase
{
	public AgentEnum agentEnum;
	public WeaponType weapon;
	public Objective.MissionType missionTypeSpawner; //The mission type that this spawner is used in

	public bool silencer = true;

	public virtual void Awake()
	{
		// On the MC role the spawner removes its own GameObject at start, so only the other side
		// creates the agent.
		if (GameInfo.gameRole == GameRole.MC)
		{
			Destroy(gameObject);
		}
	}

	public override GameObject Spawn()
	{
		GameObject missionInfoGO = GameObject.FindGameObjectWithTag("MissionInfoCarrier");
		if (MissionFlowManager.IsLoadingFromSave)
		{
			// A save with an empty outfit name falls back to the low-profile warm default. KBE
			// loading and then the tutorial check below can still override this choice.
			agentEnum = Enum<AgentEnum>.Parse(
				string.IsNullOrEmpty(SaveManager.instance.saveData.agentOutfit)
				? AgentEnum.KatyaLowProfileWarm
					.ToString()
				: SaveManager.instance.saveData.agentOutfit,
				false,
				true
			);
		}

		// we were loading from KBE. Overwrite the inspector agent variants with the ones we got from the KBE machine
		// we don't change Key Missions from e.g. lowprofile to assault mode just because the player has it equipped
		if (GameInfo.IsLoadingFromKBE && missionInfoGO != null)
		{
			agentEnum = missionInfoGO.GetComponent<MissionInfoCarrier>().GetAgentEnumOutfit();
		}

		if(GameInfo.IsTutorial())
		{
			// Checked last, so the tutorial always gets this outfit whatever the save or KBE data
			// says.
			agentEnum = AgentEnum.KatyaLowProfileWarm;
		}
		
		string prefabName;
		switch (agentEnum)
		{
			case AgentEnum.KatyaCovertOpsWarm:
				prefabName = "Characters/Player/Variations/Katya_CovertOps_Warm";
				break;
			case AgentEnum.KatyaHeadquarters:
				prefabName = "Characters/Player/Variations/Katya_Headquarters";
				break;
			case AgentEnum.KatyaLowProfileWarm:
				prefabName = "Characters/Player/Variations/Katya_LowProfile_Warm";
				break;
			case AgentEnum.KatyaParty:
				prefabName = "Characters/Player/Variations/Katya_Party";
				break;
			case AgentEnum.KatyaCovertOpsWarmBuzzcut:
				prefabName = "Characters/Player/Variations/Katya_CovertOps_Warm_Buzzcut";
				break;
			case AgentEnum.KatyaLowProfileWarmBuzzcut:
				prefabName = "Characters/Player/Variations/Katya_LowProfile_Warm_Buzzcut";
				break;
			case AgentEnum.KatyaHeadquartersBuzzcut:
				prefabName = "Characters/Player/Variations/Katya_Headquarters_Buzzcut";
				break;
			case AgentEnum.WenZhi:
				prefabName = "Characters/Player/Variations/Katya_WenZhi";
				break;
			case AgentEnum.Alnevan:
				prefabName = "Characters/Player/Variations/Alnevan";
				break;
			default:
				// An enum value with no prefab path ends the spawn with an exception before
				// anything is instantiated.
				throw new NullReferenceException();
		}

		// The agent appears 1.2 units above the spawner with the spawner's rotation, in Photon
		// group 0.
		spawnedObject = PhotonNetwork.Instantiate(prefabName, transform.position + Vector3.up * 1.2f, transform.rotation, 0);
		ConversationBindNames.RegisterBindName(spawnedObject.tag, spawnedObject.transform);

		AgentInit agentInit = spawnedObject.GetComponent<AgentInit>();
		// AllBuffered means players who join later also receive the setup call.
		agentInit.photonView.RPC("SpawnSetupRPC", PhotonTargets.AllBuffered);
		agentInit.outfitType = agentEnum;

		return spawnedObject;
	}

	public override void Init()
	{
		// Depends on Spawn having set spawnedObject first.
		AgentInit agentInit = spawnedObject.GetComponent<AgentInit>();

		agentInit.InitAgent(weapon.ToString(), silencer);

		// A low-profile agent whose inventory holster holds a weapon that isn't concealable starts
		// unholstering at once.
		if(agentInit.IsLowProfile() && Inventory.instance.holster != null && !Inventory.instance.holster.GetComponent<Weapon>().concealable)
		{
			spawnedObject.GetComponent<AgentAnimationController>().StartUnholster();
		}

		Destroy(gameObject);
	}
}
