/*
 * Server-side trigger volume for a laser that records players and AI guards on the parent
 * LaserIObject. A player entering starts the laser's hit raycasts, and the last player leaving
 * stops them. A guard entering disables the beams and is added to the laser's list, so the beams
 * stay off while guards remain.
 */
using UnityEngine;

public class LaserTrigger : MonoBehaviour 
{
	private LaserIObject laser;

	// Use this for initialization
	public virtual void Start ()
	{
		gameObject.layer = 2; // Ignore Raycast layer
		laser = transform.parent.GetComponent<LaserIObject>();

		if(laser == null)
			ProdLog.Log("Laser trigger is not parented to a laser iObject!");
	}		

	// called when a gameobject enters the trigger zone
	public virtual void OnTriggerEnter(Collider collider)
	{
		// Only the server counts; clients get the counts through the laser's serialized stream.
		if(!GameInfo.isServer) {
			return;
		}
	 		
		if (collider.tag.Equals("Player")) 
		{			
			EnterTriggerPlayer();
		} 
		else if (collider.tag.Equals("AI")) 
		{			
			EnterTriggerNPC(collider.gameObject);
		}
	}

	// called when a player exit the zone
	public virtual void OnTriggerExit(Collider collider)
	{
		if(!GameInfo.isServer) {
			return;
		}
	
		if (collider.tag.Equals("Player"))
		{				
			ExitTriggerPlayer();
		}
		else if (collider.tag.Equals("AI")) 
		{			
			ExitTriggerNPC(collider.gameObject);
		}
	}

	private void EnterTriggerPlayer()
	{
		laser.PlayersInTrigger++;
		laser.StartUpdating();
	}

	private void EnterTriggerNPC(GameObject npcGameObject)
	{
		laser.NpcsInTrigger++;
		// Every guard entry disables the beams again, which restarts the off timer.
		laser.DisableEmitters();
		laser.ListNpcsGO.Add(npcGameObject);
	}

	private void ExitTriggerPlayer()
	{
		laser.PlayersInTrigger--;

		// Raycasts stop only when no players are left in the zone.
		if(laser.PlayersInTrigger < 1)
			laser.StopUpdating();
	}

	private void ExitTriggerNPC(GameObject npcGameObject)
	{
		laser.NpcsInTrigger--;	
		laser.ListNpcsGO.Remove (npcGameObject);
	}
}
