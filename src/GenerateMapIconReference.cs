/*
 * Holds an interactableObject reference; Awake has an empty body.
 */
using UnityEngine;

public class GenerateMapIconReference : MonoBehaviour {
	public GameObject interactableObject;

	public void Awake() {

	}
}
