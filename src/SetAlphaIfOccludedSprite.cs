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

		RaycastHit hit;
		bool isOccluded = Physics.Linecast(Camera.main.transform.position, objectToCheckPos.position, out hit)
			&& !hit.transform.IsChildOf(objectToCheckPos);
		sprite.alpha = isOccluded ? occludedAlpha : 1f;
	}
}
