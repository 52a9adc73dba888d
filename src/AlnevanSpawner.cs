/*
 * Agent spawner variant that skips outfit selection and always instantiates the Alnevan prefab,
 * then initialises it with an empty weapon name and no silencer.
 */
using UnityEngine;
using EnumOptimization.Generics;

public class AlnevanSpawner : AgentSpawner
{


	public override void Awake()
	{
		if (GameInfo.gameRole == GameRole.MC) Destroy(gameObject);
	}

	public override GameObject Spawn()
	{
		
		string prefabName = "Characters/Player/Variations/Alnevan";

		spawnedObject = PhotonNetwork.Instantiate(
			prefabName, 
			transform.position + Vector3.up * 1.2f, 
			transform.rotation, 
			0);

		AgentInit agentInit = spawnedObject.GetComponent<AgentInit>();
		agentInit.photonView.RPC("SpawnSetupRPC", PhotonTargets.AllBuffered);
		agentInit.outfitType = AgentEnum.Alnevan;

		return spawnedObject;
	}

	public override void Init()
	{
		// The null check lets Init run even when Spawn never did; the spawner is removed either
		// way.
		if (spawnedObject != null)
		{
			spawnedObject.GetComponent<AgentInit>().InitAgent(string.Empty, false);
		}

		Destroy(gameObject);
	}
}
