/*
 * Holds fields for sector, floor and bounds lookups on this object; it defines no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetCurrentSector : MonoBehaviour 
{
	private List<SECTR_Sector> sectorList;
	public int floorNumber;
	public int floor;
	private Bounds newMinBounds;
	private float minBoundsSize;

	SECTR_Member SECTR_MemberVar;
	IntelPickupIObject intelPickupIObject;

	private bool stopCoroutine = false;
}
