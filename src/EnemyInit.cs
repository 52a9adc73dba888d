/*
 * Holds only a static conversation trigger radius, starting at eight.
 */
using UnityEngine;

public class EnemyInit : Photon.MonoBehaviour 
{
	public static int convTriggerRadius = 8;
}
