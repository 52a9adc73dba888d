/*
 * Logs each tag callback by object name and hands it to a SpyTagHelper with no map icon scalers
 * that highlights this object. It can always be tagged, and a tag passes a null action, so only
 * the bark, request and highlight removal happen.
 */
using UnityEngine;

public class SpyTaggableTest : MonoBehaviour, ISpyTaggable
{
	private SpyTagHelper spyTagHelper;

	public void Awake()
	{
        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        spyTagHelper.InitHelper( this, new ControlMapIconScale[0] );
	}

	public void OnTagHoverStart( Vector3 raycastHitPos )
	{
		Debug.Log( name + " OnTagStart" );
		spyTagHelper.HandleOnTagHoverStart();
	}

	public void OnTagHoverFinished()
	{
		Debug.Log( name + " OnTagFinished" );
		spyTagHelper.HandleOnTagHoverFinished();
	}

	public void OnTagged()
	{
		Debug.Log( name + " OnTagged" );
		spyTagHelper.HandleOnTagged(null);
	}

    public void OnTagHover(Vector3 raycastHitPos)
    {
        spyTagHelper.HandleOnTagHover();
    }

    public bool CanBeTagged( out string reportMessage )
    {
        reportMessage = null;
        return true;
    }
}
