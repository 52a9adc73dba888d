/*
 * Declares only a private GameObject field and no methods.
 */
using UnityEngine;

public class DisableFloorButtonSelector : MonoBehaviour {

	GameObject floorButtonSelector;

}
