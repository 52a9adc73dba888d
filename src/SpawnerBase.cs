/*
 * Base for networked spawners: Spawn creates and records spawnedObject, Init then finishes setup,
 * and DestroySelf can be called over RPC.
 */
using UnityEngine;

public abstract class SpawnerBase : Photon.MonoBehaviour 
{
	[HideInInspector] public GameObject spawnedObject;
	
	public abstract GameObject Spawn();
	public abstract void Init();

	[RPC]
	protected void DestroySelf()
	{
		Destroy(this.gameObject);
	}
}
