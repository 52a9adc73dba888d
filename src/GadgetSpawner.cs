using UnityEngine;
using Pathfinding.Behave;

public class GadgetSpawner : SpawnerBase {

	protected const string gadgetsPrefabPath = "Items/Gadgets/";

	public GadgetType gadgetType;

	public override GameObject Spawn()
	{
		// This spawns the gun prefab, not a path built from gadgetsPrefabPath and gadgetType.
		GameObject newLootGO = PhotonNetwork.Instantiate ("Items/Weapons/Gunprefab", transform.position,
		                                                  transform.rotation, 0);
		
		InteractableObjectTrigger colScript = newLootGO.GetComponentInChildren<InteractableObjectTrigger>();
		// The trigger is enabled so the spawned loot can be picked up.
		colScript.gameObject.SetActive(true);
		
		// A Guid is assigned so the save system can track the spawned loot.
		SaveManager.SetGuid(newLootGO.GetComponent<InteractableObject>(), "Dynamic");

		return newLootGO;
	}

}
