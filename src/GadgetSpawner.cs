/*
 * Spawns a networked pickup for the configured gadget type at the spawner's position and rotation.
 * It switches on the pickup's interaction trigger and registers a GUID tagged Dynamic through
 * SaveManager.
 */
using UnityEngine;
using Pathfinding.Behave;

public class GadgetSpawner : SpawnerBase {

	protected const string gadgetsPrefabPath = "Items/Gadgets/";

	public GadgetType gadgetType;

	public override GameObject Spawn()
	{
		// The enum name is appended to the folder, so GadgetType.GrenadeFlashbang loads
		// Items/Gadgets/GrenadeFlashbang.
		GameObject newLootGO = PhotonNetwork.Instantiate (gadgetsPrefabPath + gadgetType, transform.position,
		                                                  transform.rotation, 0);
		
		InteractableObjectTrigger colScript = newLootGO.GetComponentInChildren<InteractableObjectTrigger>();
		colScript.gameObject.SetActive(true);
		
		SaveManager.SetGuid(newLootGO.GetComponent<InteractableObject>(), "Dynamic");

		return newLootGO;
	}

	public override void Init ()
	{
	}

}
