/*
 * Links an object with a box collider to its interactable object.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class RelatedIObject : MonoBehaviour {
	public InteractableObject relatedIObject;
}
