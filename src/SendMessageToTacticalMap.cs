/*
 * Clicking a network view icon pans the minimap camera to the interactable object linked to that
 * icon, then pulses and selects its map marker. For a keypad, the first object sharing its tag is
 * used to find the floor. A security door linked directly is skipped. The floor is looked for
 * first on the player's current floor, then on the others, and the pan uses that floor when one is
 * found.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class SendMessageToTacticalMap : MonoBehaviour 
{
	private void OnClick()
	{
		if (GameObject.FindGameObjectWithTag("MinimapCamera") != null)
		{
			CameraFollow camFollowScript = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();
			
			InteractableObject relatedInteractableObject = gameObject.GetComponent<NetworkViewIconInfo>().GetRelatedInteractableObject();
			
			if(relatedInteractableObject != null) 
			{
				//This is to override the fact that the KeyPads and the Doors sometimes have different positions in the Network View
		        if(relatedInteractableObject.GetType() == typeof(SecurityKeyPad))
		        {
					List<InteractableObject> securityDoors = new List<InteractableObject>();
					securityDoors = MiscUtils.GetInteractableObjectByTagName(relatedInteractableObject.tag);

					if(securityDoors.Count > 0)
					{
						// Only the first object found with the keypad's tag is used.
						InteractableObject securityDoor = securityDoors[0];
						SetFloorToInteractableObject(securityDoor, camFollowScript);
					}
		        }
				//This is to not call the Door when we really want the Key Pad
				else if(relatedInteractableObject.GetType() != typeof(DoorSecurity))
				{
					SetFloorToInteractableObject(relatedInteractableObject, camFollowScript);
				}
			}
		}
	}

	private void SetFloorToInteractableObject(InteractableObject io, CameraFollow camFollowScript)
	{
		Debug.Log("SetFloorToInteractableObject");

		GameObject panDestination = io.missionCtrlElements_GO;

		GameObject io_GO;
		if (io is SecurityKeyPad)
		{
			// A keypad is listed as a floor member through its parent object, so the parent is
			// what gets matched.
			io_GO = io.transform.parent.gameObject;
		}
		else 
		{
			io_GO = io.gameObject;
		}

		// find floor member for interactable
		int? floorNumber = null;
		FloorMember relatedAgentFloorMember = Singleton<FloorManager>.Instance.StaticFloorMembers[Singleton<FloorSelector>.Instance.PlayerFloor].Members.FirstOrDefault((member) => member.GameObject == io_GO);

		if (relatedAgentFloorMember != null) 
		{
			floorNumber = relatedAgentFloorMember.FloorNumber;
		}
		else 
		{
			// The outer loop stops once floorNumber is set, and the inner break ends the scan of
			// that floor, so the first match on the lowest-index other floor wins.
			for (int i = 0; i < Singleton<FloorManager>.Instance.StaticFloorMembers.Length && floorNumber == null; i++)
			{
				if (i != Singleton<FloorSelector>.Instance.PlayerFloor)
				{
					FloorMemberList floor = Singleton<FloorManager>.Instance.StaticFloorMembers[i];

					for (int j = 0; j < floor.Members.Length; j++)
					{
						FloorMember member = floor.Members[j];
						if (member.GameObject == io_GO)
						{
							floorNumber = member.FloorNumber;
							break;
						}
					}
				}
			}
		}

		// When no floor was found, the pan is made without a floor number.
		if (floorNumber != null) 
		{
			camFollowScript.PanWithDefaultZoom(panDestination.transform.position, floorNumber.Value, true);
		} 
		else 
		{
			camFollowScript.PanWithDefaultZoom(panDestination.transform.position, true);
		}

		// The pan destination must have a child named Markers that carries a SetMapIcon.
		SetMapIcon mapIcon = panDestination.transform.FindChild("Markers").GetComponent<SetMapIcon>();
		mapIcon.PulseIcon();
		mapIcon.EnableSelection();
	}
}
