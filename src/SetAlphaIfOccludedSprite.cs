using System;
using UnityEngine;

/// <summary>
/// Dims the sprite while something stands between the main camera and objectToCheckPos.
/// </summary>
public class SetAlphaIfOccludedSprite : MonoBehaviour
{
	public Transform objectToCheckPos;
	public float occludedAlpha = 0.3f;

	private UISprite sprite;

	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}

	void LateUpdate()
	{
		if (objectToCheckPos == null || Camera.main == null)
		{
			return;
		}

		// A collider nearer than the object, and not one of its own, hides it.
		Vector3 from = Camera.main.transform.position;
		Vector3 toObject = objectToCheckPos.position - from;
		RaycastHit hit;
		bool isOccluded = Physics.Raycast(from, toObject, out hit) && hit.distance < toObject.magnitude
			&& Array.IndexOf(objectToCheckPos.GetComponentsInChildren<Collider>(), hit.collider) < 0;
		sprite.alpha = isOccluded ? occludedAlpha : 1f;
	}
}
