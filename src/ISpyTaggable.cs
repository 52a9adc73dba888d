using UnityEngine;

/// <summary>
/// An object the agent can tag (SpyTagCaster): hovered with the tag ray, then tagged.
/// </summary>
public interface ISpyTaggable
{
	void OnTagHoverStart(Vector3 raycastHitPos);
	void OnTagHover(Vector3 raycastHitPos);
	void OnTagHoverFinished();
	void OnTagged();
	bool CanBeTagged(out string reportMessage);
}
