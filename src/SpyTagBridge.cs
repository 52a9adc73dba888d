/*
 * Forwards every ISpyTaggable call to the component held in taggableObject, so a raycast hitting
 * this object drives tagging on another one. The cast happens once in Awake, so the referenced
 * component must implement ISpyTaggable or that cast throws.
 */
using UnityEngine;

public class SpyTagBridge : MonoBehaviour, ISpyTaggable
{
    public ISpyTaggableComp taggableObject;

    private ISpyTaggable iSpyTaggable;

    private void Awake()
    {
        iSpyTaggable = (ISpyTaggable)taggableObject.iSpyTaggable;
    }

    public void OnTagHoverStart(Vector3 raycastHitPos)
    {
        iSpyTaggable.OnTagHoverStart(raycastHitPos);
    }

    public void OnTagHoverFinished()
    {
        iSpyTaggable.OnTagHoverFinished();
    }

    public void OnTagged()
    {
        iSpyTaggable.OnTagged();
    }

    public void OnTagHover(Vector3 raycastHitPos)
    {
        iSpyTaggable.OnTagHover(raycastHitPos);
    }

    public bool CanBeTagged(out string reportMessage)
    {
        return iSpyTaggable.CanBeTagged(out reportMessage);
    }
}
