/*
 * Tags a scene object with its DeadDropType, set in the Inspector.
 */
using UnityEngine;

public class DeadDropItem : MonoBehaviour
{
	public DeadDropType deadDropType;
}
